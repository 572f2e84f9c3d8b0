using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>The host's `show`: what the screen shows, in text.</summary>
public static partial class World
{
    public static string Describe()
    {
        var lines = new List<string>();
        lines.Add("== " + (StateSwitch != null ? StateSwitch.CurrentState : "?") + " (t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s) ==");
        CoinPurse purse = Player != null ? Player.GetComponent<CoinPurse>() : null;
        if (purse != null)
        {
            lines.Add("coins: " + purse.Coins);
            PlayerStatistics stats = Player.GetComponent<PlayerStatistics>();
            lines.Add("player: installed " + stats.InstallDate.ToString("u", CultureInfo.InvariantCulture) + ", device " + Player.GetComponent<Identity>().DeviceId
                + ", install id " + Player.GetComponent<Identity>().InstallId + ", session " + stats.TotalSessions);
        }
        DescribeGameServices(lines);
        lines.AddRange(Notifications());
        foreach (Dialog dialog in Object.FindObjectsOfType<Dialog>())
        {
            lines.Add("dialog: " + dialog.name);
        }
        DescribeDialogs(lines);
        DescribeLobby(lines);
        DescribeBoard(lines);
        DescribeQuests(lines);
        foreach (TextMesh text in Object.FindObjectsOfType<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)))
        {
            lines.Add("text " + text.name + ": " + text.text.Replace("\\n", " | "));
        }
        var sb = new StringBuilder();
        foreach (string line in lines)
        {
            sb.AppendLine(line);
        }
        return sb.ToString();
    }

    /// <summary>The notifications the device has scheduled: kind, time (UTC), title and message.</summary>
    public static IEnumerable<string> Notifications()
    {
        return Device.LocalNotifications.Scheduled.Select(n => "notification: " + n.Kind + " at " + n.FireTimeUtc.ToString("u", CultureInfo.InvariantCulture) + ": " + n.Title + " | " + n.Message);
    }

    static partial void DescribeLobby(List<string> lines);
    static partial void DescribeBoard(List<string> lines);
    static partial void DescribeDialogs(List<string> lines);
}
