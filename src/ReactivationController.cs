using System;

/// <summary>
/// Offers the returning-player bonus at most once per UTC day, after a long enough gap between the
/// last two play days.
/// </summary>
public class ReactivationController : MotdController
{
	private const string LAST_REACTIVATION_KEY = "LastReactivationBonus";
	private const int DEFAULT_MINIMUM_DAYS = 7;

	public ReactivationDialog MOTD;

 	public override bool Exclusive
	{
		get { return false; }
	}

	public override bool ShouldShow()
	{
		return IsMOTDAvailable() && MOTD != null;
	}

	public override void Show()
	{
		// Marked before the dialog opens, so closing the app mid-dialog still counts as shown
		// today.
		PlayerSingleton.Get<SeenFlags>().MarkSeen(LAST_REACTIVATION_KEY, 1, DateTime.UtcNow.Date);

		var dialog = GameObjectUtils.InstantiateChild<ReactivationDialog>(MOTD, gameObject);
		dialog.Finished += OnDialogComplete;
	}

	private void OnDialogComplete(object sender, EventArgs e)
	{
		var dialog = sender as ReactivationDialog;
		if (dialog != null)
		{
			dialog.Finished -= OnDialogComplete;
			DispatchComplete();
		}
	}

	private bool IsMOTDAvailable()
	{
		var lastShown = PlayerSingleton.Get<SeenFlags>().LastSeen(LAST_REACTIVATION_KEY);
		var today = DateTime.UtcNow.Date;

		// First check if they have seen the MOTD today.
		if (lastShown == -1 || lastShown != today.Ticks)
		{

			var requiredGap = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("Reactivation.MinimumDays", DEFAULT_MINIMUM_DAYS);
			var daysPlayed = PlayerSingleton.Get<PlayerStatistics>().DaysPlayed;

			// There needs to be at least 2 days in the list to potentially qualify
			if (daysPlayed.Count > 1)
			{

				// Uses the second-to-last play day, assuming the last entry is the current
				// session. Example: last play day 10 days before today with MinimumDays 7
				// qualifies.
				var dayDiff = today - daysPlayed[daysPlayed.Count - 2];

				// If the two days' gap is at least the minimum days parameter, return true.
				return dayDiff.TotalDays >= requiredGap;
			}
		}

		return false;
	}
}
