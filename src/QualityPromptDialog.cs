/*
 * Asks the player whether they are satisfied. Each answer records a choice and hands off to a
 * follow-up dialog, or closes with a remind-later. FlowComplete fires once the follow-up dialog,
 * or this dialog when closed, reports DialogHidden.
 */
using UnityEngine;


public class QualityPromptDialog : Dialog
{
	public static readonly string CHOSE_OPINION_KEY = "ChoseRatingOpinion";
	public Button SatisfiedButton;
	public Dialog SatisfiedDialog;
	public Button DissatisfiedButton;
	public Dialog DissatisfiedDialog;
	public Button CloseButton;

	public System.Action FlowComplete { get; set; }

	void Start()
	{
		// The Satisfied and Dissatisfied handlers are only wired when both the button and its
		// dialog are set, so those handlers never see a null dialog. OnDestroy checks the same
		// conditions, so each removal matches an add.
		if (SatisfiedButton != null && SatisfiedDialog != null)
		{
			SatisfiedButton.ButtonClicked += OnSatisfied;
		}

		if (DissatisfiedButton != null && DissatisfiedDialog != null)
		{
			DissatisfiedButton.ButtonClicked += OnDissatisfied;
		}

		if (CloseButton != null)
		{
			CloseButton.ButtonClicked += OnCloseClicked;
		}
	}

	void OnDestroy()
	{
		if (SatisfiedButton != null && SatisfiedDialog != null)
		{
			SatisfiedButton.ButtonClicked -= OnSatisfied;
		}

		if (DissatisfiedButton != null && DissatisfiedDialog != null)
		{
			DissatisfiedButton.ButtonClicked -= OnDissatisfied;
		}

		if (CloseButton != null)
		{
			CloseButton.ButtonClicked -= OnCloseClicked;
		}
	}

	void OnDialogOpened()
	{
		Stats.Count("ratings", "quality_prompt_screen_open");
	}

	void OnSatisfied()
	{
		Stats.Count("ratings", "quality_prompt_yes_click");

		// RatingDialogManager checks this same key string to decide whether to show the quality
		// prompt again.
		PlayerSingleton.Get<SeenFlags>().MarkSeen(CHOSE_OPINION_KEY);

		// Subscribes before Show so the hidden event of the follow-up dialog ends the flow.
		SatisfiedDialog.DialogHidden += OnSubDialogHidden;
		SatisfiedDialog.Show();
		Hide();
	}

	void OnDissatisfied()
	{
		Stats.Count("ratings", "quality_prompt_not_really_click");

		PlayerSingleton.Get<SeenFlags>().MarkSeen(CHOSE_OPINION_KEY);
		// A dissatisfied answer also stops future rate prompts.
		PlayerSingleton.Get<RatingSchedule>().OptOut();

		DissatisfiedDialog.DialogHidden += OnSubDialogHidden;
		DissatisfiedDialog.Show();
		Hide();
	}

	void OnCloseClicked()
	{
		Stats.Count("ratings", "quality_prompt_close_click");

		PlayerSingleton.Get<RatingSchedule>().RemindLater();

		// No follow-up dialog here, so this dialog's own hide ends the flow.
		DialogHidden += OnSubDialogHidden;
		Hide();
	}

	void OnSubDialogHidden()
	{
		// Detaches from all three sources whichever one fired, so the handler cannot stack across
		// reuses or fire twice.
		DialogHidden -= OnSubDialogHidden;
		if (SatisfiedDialog != null)
		{
			SatisfiedDialog.DialogHidden -= OnSubDialogHidden;
		}
		if (DissatisfiedDialog != null)
		{
			DissatisfiedDialog.DialogHidden -= OnSubDialogHidden;
		}

		if (FlowComplete != null)
		{
			FlowComplete.Invoke();
		}
	}
}
