/*
 * A post-game award step that may show a rating dialog and then signals completion to the card
 * collection. It shows the quality prompt on first eligibility or if no opinion has been chosen.
 * Otherwise it shows the leave-a-review dialog on repeat eligibility, and in every other case it
 * completes at once.
 */
using UnityEngine;
using System;

public class RatingDialogManager : MonoBehaviour, IPostGameAwardStep
{
	public static readonly string CHOSE_OPINION_KEY = "ChoseRatingOpinion";

	public SwipableCardCollection CardCollection;
	public QualityPromptDialog QualityPromptDialog;
	public Dialog LeaveAReviewDialog;

	public event EventHandler PostGameAwardStepComplete = (a, b) => { };

	public void BeginPostGameAwardStep(bool hadAwards)
	{
		bool firstTime;
		// The check runs only after rounds with awards, and eligibility is judged without assuming
		// an extra win.
		if (hadAwards && PlayerSingleton.Get<RatingSchedule>().IsEligibleToRate(out firstTime, false))
		{
			if (QualityPromptDialog != null)
			{
				// firstTime is true when no valid last-shown record exists.
				if (firstTime || !PlayerSingleton.Get<SeenFlags>().HasSeen(CHOSE_OPINION_KEY))
				{
					QualityPromptDialog.FlowComplete += OnRatingFlowComplete;
					QualityPromptDialog.Show(false);

					return;
				}
			}

			// Reached on repeat eligibility once an opinion has been chosen, or when no quality
			// prompt is assigned.
			if (LeaveAReviewDialog != null && !firstTime)
			{
				LeaveAReviewDialog.DialogHidden += OnRatingFlowComplete;
				LeaveAReviewDialog.Show(false);

				return;
			}
		}

		// Ineligible, or no suitable dialog: the step finishes immediately so later steps are not
		// held up.
		PostGameAwardStepComplete(this, EventArgs.Empty);
	}

	void OnRatingFlowComplete()
	{
		// Both unsubscribes run whichever dialog was used, for each reference that is assigned.
		if (QualityPromptDialog != null)
		{
			QualityPromptDialog.FlowComplete -= OnRatingFlowComplete;
		}
		if (LeaveAReviewDialog != null)
		{
			LeaveAReviewDialog.DialogHidden -= OnRatingFlowComplete;
		}

		PostGameAwardStepComplete(this, EventArgs.Empty);
	}

	void Start()
	{
		if (CardCollection != null)
		{
			// Registration happens in Start and is undone in OnDestroy, so the step is only
			// offered while this object exists.
			CardCollection.RegisterPostGameAwardStep(this);
		}
	}

	void OnDestroy()
	{
		if (CardCollection != null)
		{
			CardCollection.UnregisterPostGameAwardStep(this);
		}
	}
}
