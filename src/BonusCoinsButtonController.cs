/*
 * Runs a countdown-gated bonus button. A coroutine polls the appointment until its time remaining
 * reaches zero, then marks the button ready. It shows the notification badge only once at least
 * four levels are completed. A click on a ready button fulfills the appointment and records the
 * collection in the latest session. It then either pays at once or goes through an ad and an
 * optional dialog, and every path ends in CollectBonus, which pays, reports the achievement, plays
 * effects and restarts the countdown. Clicks before the timer ends play a reminder clip, and a
 * local notification is scheduled when notifications are registered.
 */
using ZenteNix.GameServices;
using ZenteNix.Unity.Animation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusCoinsButtonController : MonoBehaviour
{
	private static readonly string NOTIF_ENABLED_KEY = "BonusCoins.Notification.Enabled";
	private static readonly string NOTIF_TIME_KEY = "BonusCoins.Notification.Time";

	public string AppointmentKey;
	public int DefaultAwardAmount;
	public string AwardAmountServerKey;
	public string AchievementName;

	public NotificationText NotificationText;

	public CardSelectorTabButton Button;
	public DooberLauncher[] DooberLaunchers;
	public float AutoCollectDelay = 0.1f;
	public GameObject EffectPrefab;
	public CoinAmountFeedbackController ScorePopupPrefab;
	public AnimationClip UnavailableReminderAnim;

	public AdDisplay AdDisplay;
	private static readonly string AD_LOOKBACK_SESSION_COUNT = "BonusCoins.Ad.LookbackCount";
	private static readonly string AD_REQUIRED_SESSION_COUNT = "BonusCoins.Ad.RequiredCount";
	public ConfirmationDialog AdDisplayedDialog;

	private Appointments.Appointment appointment;

	/// <summary>
	/// A server value wins unless the key is empty or the lookup returns the -1 fallback. For
	/// example, a server value of 250 pays 250, and a missing key pays DefaultAwardAmount.
	/// </summary>
	public int AwardAmount {
		get {
			if (!string.IsNullOrEmpty(this.AwardAmountServerKey)) {
				int serverValue = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue(this.AwardAmountServerKey, -1);
				if (serverValue != -1) {
					return serverValue;
				}
			}
			return this.DefaultAwardAmount;
		}
	}

	private void Start()
	{
		if (Button != null)
		{
			Button.ButtonClicked += OnButtonClicked;
			Button.Selected = false;
			Button.NotificationActive = false;
		}

		// If no appointment matches the key, this stays null: no countdown starts, and clicks only
		// play the reminder clip.
		appointment = PlayerSingleton.Get<Appointments>().GetAppointmentByKey(AppointmentKey);

		NotificationSingleton.Get<NotificationManager>().RegisterNotifications += OnRegisterNotification;

		// Unity calls OnEnable before Start, while the appointment is still null, so the countdown
		// is started here for the first time.
		OnEnable();
	}

	private void OnEnable()
	{
		if (appointment != null)
		{
			this.StartCoroutine("OnTimerTick");
		}
	}

	private void OnDestroy()
	{
		if (Button != null)
		{
			Button.ButtonClicked -= OnButtonClicked;
		}
		// Unsubscribe only while the notification singleton still exists.
		if (NotificationSingleton.Instance != null)
		{
			NotificationSingleton.Get<NotificationManager>().RegisterNotifications -= OnRegisterNotification;
		}
	}

	private void OnButtonClicked()
	{
		// The timer must have reached exactly zero. Fulfill and RecordCollected run before the ad,
		// whose every ending pays the bonus.
		if (appointment != null && appointment.TimeRemaining == TimeSpan.Zero)
		{
			appointment.Fulfill();

			RecordCollected();

			if (AdDisplay != null && this.ShouldShowAd())
			{
				this.ShowAd();
			}
			else
			{
				this.CollectBonus();
			}
		}
		else if (Button != null && Button.UnselectedState != null && Button.UnselectedState.GetComponent<Animation>() != null)
		{
			Button.UnselectedState.GetComponent<Animation>().PlayClip(UnavailableReminderAnim);
		}
	}

	private IEnumerator OnTimerTick()
	{
		// Wait a frame to avoid accidental input
		yield return 0;

		while (appointment.TimeRemaining > TimeSpan.Zero)
		{
			// Sleeps until the next whole second of game time. At a time of 12.3 it waits 0.7
			// seconds; at an exact integer it waits zero and resumes on a later frame.
			yield return new WaitForSeconds(Mathf.Ceil(Time.time) - Time.time);
		}

		Button.Selected = true;

		// New players who have completed fewer than 4 levels get the ready state without the
		// notification badge.
		if (PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() < 4)
		{
			Button.NotificationActive = false;
		}
		else
		{
			Button.NotificationActive = true;
		}
	}

	private void ShowAd()
	{
		// AdFinished removes both handlers, so whichever event fires, the bonus is paid once and a
		// later ad can't trigger this one.
		this.AdDisplay.AdDisplayed += this.OnAdDisplayed;
		this.AdDisplay.AdNotDisplayed += this.OnAdNotDisplayed;
		this.AdDisplay.DisplayAd();
	}

	private void OnAdDisplayed()
	{
		this.AdFinished(true);
	}

	private void OnAdNotDisplayed()
	{
		this.AdFinished(false);
	}

	private void AdFinished(bool displayed)
	{
		this.AdDisplay.AdDisplayed -= this.OnAdDisplayed;
		this.AdDisplay.AdNotDisplayed -= this.OnAdNotDisplayed;

		// After a shown ad, coins wait until the dialog is answered; with no dialog, or no ad,
		// they are paid at once.
		if (displayed && this.AdDisplayedDialog != null)
		{
			var dialog = GameObjectUtils.InstantiateChild<ConfirmationDialog>(this.AdDisplayedDialog);
			dialog.Confirmed += this.OnAdDisplayedDialogFinished;
			dialog.Denied += this.OnAdDisplayedDialogFinished;
			dialog.Canceled += this.OnAdDisplayedDialogFinished;
		}
		else
		{
			this.CollectBonus();
		}
	}

	/// <summary>
	/// One handler serves Confirmed, Denied and Canceled; all three are removed so that a single
	/// answer pays once.
	/// </summary>
	private void OnAdDisplayedDialogFinished(object sender, EventArgs e)
	{
		var dialog = sender as ConfirmationDialog;
		dialog.Confirmed -= this.OnAdDisplayedDialogFinished;
		dialog.Denied -= this.OnAdDisplayedDialogFinished;
		dialog.Canceled -= this.OnAdDisplayedDialogFinished;

		this.CollectBonus();
	}

	private void CollectBonus()
	{
		AwardCoins();

		GameServices.Instance.ReportAchievement(AchievementName, 1, 1);

		if (Button != null)
		{
			if (EffectPrefab != null)
			{
				GameObjectUtils.InstantiateChild(EffectPrefab, Button.gameObject);
			}

			if (ScorePopupPrefab != null)
			{
				GameObjectUtils.InstantiateChild(ScorePopupPrefab, Button.gameObject).Amount = this.AwardAmount;
			}

			Button.Selected = false;
			Button.UseNotification();
		}

		// Restarts the polling coroutine so the button turns ready again when the fulfilled
		// appointment's time next runs out.
		this.StartCoroutine ("OnTimerTick");
	}

	private void AwardCoins()
	{
		PlayerSingleton.Get<CoinPurse>().ModifyModelCoins(AwardAmount, false);

		// This session's rounds-played count is sent as the round id in the currency analytics
		// event.
		int round = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;

		DralaNia.Count("bonus_collected", DralaNia.StandardCardSelectFields.AddInl(
				"amount", AwardAmount
			)
		);
		SwrveManager.Count("bonus_collected", new Dictionary<string, object>{{"amount", AwardAmount}});
		Stats.Count((float)AwardAmount, new string[]{CommonTaxonomy.ECONOMY, CommonTaxonomy.COINS_IN, "coin_bonus"});
		DralaNia.Count("currency_add", round.ToString(), "coins", AwardAmount.ToString(), DralaNia.StandardCardSelectFields.AddInl(
				"round_id",    round
			).AddInl(
				"currency_name", "coins"
			).AddInl(
				"quantity",    AwardAmount
			).AddInl(
				"source",      "coin_bonus"
			)
		);

		if (DooberLaunchers != null && DooberLaunchers.Length > 0)
		{
			int numDoobers = 1;
			int totalDoobers = DooberLaunchers.Length * numDoobers;
			// The award is split evenly across the launchers, and the remainder goes to the first
			// doober. For 100 coins and 3 launchers, each gets 33, the first gets 34, and the
			// total is 100.
			int remainderDoober = AwardAmount % totalDoobers;

			int amountPerDoober = AwardAmount / totalDoobers;

			bool appliedRemainder = true;
			foreach (var dooberLauncher in DooberLaunchers)
			{
				var doobers = dooberLauncher.LaunchDoobers(DooberMagazineMapping.DooberType.Coin, numDoobers, GlobalCoinReceiver.FindInScene());
				foreach (var doober in doobers.ComponentsIn<CoinDooberBehaviour>())
				{
					// Doesn't matter which launcher applies the remainder, as long as it only applies once.
					int amount = amountPerDoober;
					if (appliedRemainder)
					{
						amount += remainderDoober;
						appliedRemainder = false;
					}

					doober.Initialize(amount);
					// A negative delay leaves doober lifetimes alone; otherwise a lifetime can
					// only be shortened to the delay, never lengthened.
					if (AutoCollectDelay >= 0f)
					{
						doober.SecondsAlive = Mathf.Min(AutoCollectDelay, doober.SecondsAlive);
					}
				}
			}
		}

		if (GetComponent<AudioSource>() != null)
		{
			GetComponent<AudioSource>().Play();
		}
	}

	private void RecordCollected()
	{
		var stats = PlayerSingleton.Get<PlayerStatistics>();
		var actions = stats.ActionsBySession;
		// Flags only the newest session entry, then writes the list back and flushes so the flag
		// persists.
		actions[actions.Count - 1].CollectedBonus = true;
		stats.ActionsBySession = actions;
		stats.Flush();
	}

	/// <summary>
	/// Both counts default to 0, which means no ad. Otherwise it counts, among the last
	/// min(sessions, lookback) sessions, those with a collected bonus and no round played. Because
	/// RecordCollected runs first, the current session counts if no round was played. Example:
	/// lookback 5, required 3 and three such sessions in the last five gives an ad. Lookback 0 with
	/// required above 0 gives no ad, while required 0 with lookback above 0 always gives an ad.
	/// </summary>
	private bool ShouldShowAd()
	{
		var config = PlayerSingleton.Get<RuntimeConfiguration>();
		int lookbackSessions = config.GetIntValue(AD_LOOKBACK_SESSION_COUNT, 0);
		int requiredSessions = config.GetIntValue(AD_REQUIRED_SESSION_COUNT, 0);

		if (lookbackSessions > 0 || requiredSessions > 0)
		{
			var actions = PlayerSingleton.Get<PlayerStatistics>().ActionsBySession;
			int fetch = Mathf.Min(actions.Count, lookbackSessions);
			if (fetch >= requiredSessions)
			{
				int collect = 0;
				for (int i = actions.Count - fetch; i < actions.Count; ++i)
				{
					if (actions[i].CollectedBonus && !actions[i].PlayedRound)
					{
						++collect;
					}
				}

				return collect >= requiredSessions;
			}
		}

		return false;
	}

	private void OnRegisterNotification()
	{
		var mgr = PlayerSingleton.Get<RuntimeConfiguration>();
		// Zero ticks is the default DateTime, meaning the appointment has no time set.
		if (this.appointment != null && this.appointment.Time.Ticks > 0 && mgr.GetBoolValue(NOTIF_ENABLED_KEY, true))
		{
			TimeSpan cooldownOffset = mgr.GetTimeSpan(NOTIF_TIME_KEY, this.appointment.Cooldown);

			// The offset defaults to the cooldown, so the notification fires at the appointment's
			// Time. With a 4-hour cooldown and a configured 2-hour offset, it fires 2 hours before
			// Time; past moments are not scheduled.
			DateTime compare = this.appointment.Time - this.appointment.Cooldown + cooldownOffset;
			if (compare > DateTime.UtcNow)
			{
				var msg = this.NotificationText.GetRandom();
				NotificationSingleton.Get<NotificationManager>().ScheduleLocalNotification(NotificationType.FreeCoins, msg.Title, msg.Message, compare);
			}
		}
	}
}
