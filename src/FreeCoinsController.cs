/*
 * Schedules a local free-coins notification each time the notification manager asks for
 * registrations, and pays out the bonus once that notification has been seen. SetAppointment picks
 * a random message, formats the title from CallToAction with CoinBonus, and schedules only when a
 * matching date exists. CheckAppointment runs from OnScreenTransitionInFinished.
 */
using UnityEngine;
using System;
using ZenteNix.Unity;

public partial class FreeCoinsController : MonoBehaviour
{
    public string IosNotifTitle;
    public string CallToAction;
    public string[] NotifMessages;
    public int CoinBonus;
    public CoinAwardDialog FreeCoinBonusDialog;
    public DayOfWeek[] NotificationDays;
    public SerializableTimeSpan NotificationTime;
    public SerializableTimeSpan MinimumTimeDelta;

    void Start()
    {
        // register for future notifications
        NotificationManager manager = NotificationSingleton.Get<NotificationManager>();
        manager.RegisterNotifications += SetAppointment;
    }
    private void OnScreenTransitionInFinished()
    {
        CheckAppointment();
    }
    private void SetAppointment()
    {
        string notifTitle = string.Empty;
        // The title is built from CallToAction with the bonus written in N0 format, for example
        // 1,000.
        string message = NotifMessages[UnityEngine.Random.Range(0, NotifMessages.Length)];
        notifTitle = string.Format(CallToAction, CoinBonus.ToString("N0"));

        DateTime notifTime;
        bool shouldSchedule = TryDetermineNewAwardDate(out notifTime);
        if (shouldSchedule)
        {
            NotificationManager manager = NotificationSingleton.Get<NotificationManager>();
            // The local award time is converted to UTC when it is scheduled.
            manager.ScheduleLocalNotification(NotificationType.FreeCoins, notifTitle, message, notifTime.ToUniversalTime());
        }
    }
    /// <summary>
    /// The first NotificationTime, on one of NotificationDays, that is at least MinimumTimeDelta
    /// away from now (local time). False when no day is set.
    /// </summary>
    private bool TryDetermineNewAwardDate(out DateTime awardDate)
    {
        // Checks eight days (0 to 7 inclusive), so when today's slot has already passed, the same
        // weekday a week later is still found. Example: now Monday 20:00, delta 1h, time 19:00,
        // days {Monday} gives earliest Monday 21:00; day 0 is too early and day 7 gives the next
        // Monday 19:00. Null or empty days return false.
        DateTime earliest = DateTime.Now + (TimeSpan)MinimumTimeDelta;
        for (int day = 0; NotificationDays != null && day <= 7; day++)
        {
            awardDate = earliest.Date.AddDays(day) + (TimeSpan)NotificationTime;
            if (awardDate >= earliest && Array.IndexOf(NotificationDays, awardDate.DayOfWeek) >= 0)
            {
                return true;
            }
        }
        awardDate = DateTime.MinValue;
        return false;
    }
    private void CheckAppointment()
    {
        NotificationManager manager = NotificationSingleton.Get<NotificationManager>();
        if (manager.HasSeenNotification(NotificationType.FreeCoins))
        {
            // The seen flag is cleared before the award so the next check does not pay the bonus
            // again.
            manager.ClearSeenNotification(NotificationType.FreeCoins);
            CoinAwardDialog dialog = Instantiate(FreeCoinBonusDialog, FreeCoinBonusDialog.transform.localPosition, Quaternion.identity) as CoinAwardDialog;
            dialog.gameObject.SendMessage("SetText", new object[] { string.Format("{0}", CoinBonus.ToString("N0")) });
            dialog.SetCoinAmount(CoinBonus);
            PlayerSingleton.Get<CoinPurse>().ModifyModelCoins(CoinBonus, false);
        }
    }
}
