/*
 * Rate prompt with three outcomes, each counted in stats. Yes opts out and opens the rate page, No
 * opts out, and Later stores a new remind baseline. Every outcome then hides the dialog.
 */
using UnityEngine;

public class RatePromptDialog : Dialog
{
	public Button YesButton;
	public Button NoButton;
	public Button LaterButton;

	void Start()
	{
		// Buttons are optional; missing ones are simply not wired. OnDestroy uses the same checks.
		if (YesButton != null)
		{
			YesButton.ButtonClicked += OnYesClicked;
		}

		if (NoButton != null)
		{
			NoButton.ButtonClicked += OnNoClicked;
		}

		if (LaterButton != null)
		{
			LaterButton.ButtonClicked += OnLaterClicked;
		}
	}

	void OnDestroy()
	{
		if (YesButton != null)
		{
			YesButton.ButtonClicked -= OnYesClicked;
		}

		if (NoButton != null)
		{
			NoButton.ButtonClicked -= OnNoClicked;
		}

		if (LaterButton != null)
		{
			LaterButton.ButtonClicked -= OnLaterClicked;
		}
	}

	void OnDialogOpened()
	{
		Stats.Count("ratings", "rate_prompt_screen_open");
	}

	void OnYesClicked()
	{
		Stats.Count("ratings", "rate_prompt_sure_click");

		var ratingSchedule = PlayerSingleton.Get<RatingSchedule>();
		// Opting out first means the player is not prompted again once they have gone to the rate
		// page.
		ratingSchedule.OptOut();
		ratingSchedule.RatingPrompter.OpenRatePage();

		Hide();
	}

	void OnNoClicked()
	{
		Stats.Count("ratings", "rate_prompt_no_thanks_click");

		PlayerSingleton.Get<RatingSchedule>().OptOut();
		Hide();
	}

	void OnLaterClicked()
	{
		Stats.Count("ratings", "rate_prompt_maybe_later_click");

		// Stores today and the current rounds won as the baseline that RepeatShowCriteria is
		// measured against.
		PlayerSingleton.Get<RatingSchedule>().RemindLater();
		Hide();
	}
}
