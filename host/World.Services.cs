using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using ZenteNix.GameServices;

/// <summary>
/// Game services in the lobby: the achievements, leaderboards and home nav buttons. Each signs in
/// first (GameServicesInitializer) behind a shared veil and opens the not-ready dialog when sign-in
/// fails. `show` prints whether the player is signed in.
/// </summary>
public static partial class World
{
    /// <summary>A new world is a new player: the Play Games stand-in's records start empty and signed in.</summary>
    private static void ResetGameServiceRecords()
    {
        PlayGamesPlatform.Achievements.Clear();
        PlayGamesPlatform.Scores.Clear();
        PlayGamesPlatform.EventCounts.Clear();
        PlayGamesPlatform.SignedOut = false;
    }

    private static void BuildGameServicesButtons(GameObject root)
    {
        GameObject nav = Child(root, "GameServicesNav");
        GameObject veil = Child(nav, "GameServicesVeil");
        veil.AddComponent<BoxCollider2D>();
        veil.SetActive(false);
        Dialog notReady = NotReadyDialog();
        NavButton<AchievementsButtonController>(nav, "AchievementsButton", veil, notReady);
        NavButton<LeaderboardsButtonController>(nav, "LeaderboardsButton", veil, notReady);
        NavButton<GameServicesHomeButtonController>(nav, "GameServicesHomeButton", veil, notReady);
    }

    private static void NavButton<T>(GameObject parent, string name, GameObject veil, Dialog notReady) where T : GameServicesNavButton
    {
        GameObject obj = Child(parent, name);
        obj.AddComponent<BoxCollider2D>();
        T controller = obj.AddComponent<T>();
        controller.Button = obj.AddComponent<CardSelectorTabButton>();
        controller.Button.ClickTrackToken = name;
        controller.Veil = veil;
        controller.NotReadyDialog = notReady;
    }

    /// <summary>Opens itself when instantiated; its close button hides it.</summary>
    private static Dialog NotReadyDialog()
    {
        Dialog dialog = NewDialog<Dialog>(null, "GameServicesNotReadyDialog", null);
        CloseButton(dialog, "NotReadyCloseButton", true);
        return dialog;
    }

    private static void DescribeGameServices(List<string> lines)
    {
        if (Player != null)
        {
            bool suppressed = Player.GetComponent<GenericDataStore>().GetBool(GameServices.SUPPRESS_LOGIN_DATA_KEY, false);
            lines.Add("game services: " + (GameServices.Instance.Ready ? "signed in" : "not signed in") + (suppressed ? ", sign-in suppressed" : ""));
        }
    }
}
