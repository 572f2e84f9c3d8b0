using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Board container controller.
/// </summary>
public class BoardContainerController : MonoBehaviour
{
	/// <summary>
	/// The board.
	/// </summary>
	public BoardManager Board;

	/// <summary>
	/// The first spin display.
	/// </summary>
	public GameObject FirstSpinDisplay;

	/// <summary>
	/// The first matches display.
	/// </summary>
	public GameObject FirstMatchesDisplay;

	/// <summary>
	/// The after first matches display.
	/// </summary>
	public GameObject AfterFirstMatchesDisplay;

	/// <summary>
	/// The first spin offset.
	/// </summary>
	public float FirstSpinOffset;

	/// <summary>
	/// The first matches offset.
	/// </summary>
	public float FirstMatchesOffset;

	/// <summary>
	/// The fir spin tutorial message.
	/// </summary>
	public string FirstSpinnerMessage = "Great!";

	public float FirstMessageHoldTime = 3.0f;

	/// <summary>
	/// The spin spin tutorial message.
	/// </summary>
	public string SecondSpinnerMessage = "Good Luck!";

	public float SecondMessageHoldTime = 1.0f;

	/// <summary>
	/// The spin button controller.
	/// </summary>
	public SpinButtonController SpinButtons;

	/// <summary>
	/// The anim after first spin.
	/// </summary>
	public AnimationClip AnimAfterFirstSpin;
	
	/// <summary>
	/// The anim to first matches.
	/// </summary>
	public AnimationClip AnimToFirstMatches;
	
	/// <summary>
	/// The anim after first matches.
	/// </summary>
	public AnimationClip AnimAfterFirstMatches;

	public String SecondMessageSoundName;

	/// <summary>
	/// The FTUE.
	/// </summary>
	private FTUE ftue;
	
	private void Start()
	{
		// Without the tutorial component, no first-play steps are set up and both tutorial
		// displays keep their scene state.
		ftue = PlayerSingleton.Instance.GetComponent<FTUE>();
		
		if (ftue != null)
		{
			SetInitialState();
		}
	}
	
	private void SetInitialState()
	{
		FirstMatchesDisplay.SetActive(false);
		FirstSpinDisplay.SetActive(false);
		
		// Only the first ready step is set up; the later steps are chained from the handlers.
		if (Board != null && ftue.StepIsReady(FTUEStep.FirstSpin))
		{
			// The load stat is recorded once per player, guarded by a seen flag.
			if (!PlayerSingleton.Get<SeenFlags>().HasSeen("TrackedInitialLoad"))
			{
				PlayerSingleton.Get<SeenFlags>().MarkSeen("TrackedInitialLoad");
				
				PlayerSingleton.Get<FTUE>().RecordStat("game-load-successful");
			}
			
			// Each step moves the board to its own vertical position.
			GameObjectUtils.SetY(Board.transform, FirstSpinOffset);
			
			FirstSpinDisplay.SetActive(true);
			
			if (SpinButtons != null)
			{
				// Each handler unsubscribes itself first, so every step fires once.
				SpinButtons.SpinClicked += OnFirstSpin;
			}
		}
		else if (Board != null && ftue.StepIsReady(FTUEStep.FirstMatches))
		{
			GameObjectUtils.SetY(Board.transform, FirstMatchesOffset);
			
			Board.ForceHints();
			
			FirstMatchesDisplay.SetActive(true);
			
			Board.FinishedMatching += OnFinishedMatching;
		}
		else if (SpinButtons != null && ftue.StepIsReady(FTUEStep.FirstNaturalSpin))
		{
			SpinButtons.SpinClicked += OnFirstNaturalSpin;
		}
	}
	
	private void OnFirstSpin()
	{
		SpinButtons.SpinClicked -= OnFirstSpin;
		
		PlayerSingleton.Get<FTUE>().RecordStat("round1-touch-spin-clicked");
		
		// play any effect you want
		if (GetComponent<Animation>() != null)
		{
			if (AnimAfterFirstSpin != null)
			{
				GetComponent<Animation>().Play(AnimAfterFirstSpin.name);
			}
		}
		
		// Hints can only be forced once the reels have settled, so the matching step waits for
		// this event.
		Board.ReelsFinishedSpinning += OnReelsFinishedSpinning;
	}
	
	private void OnReelsFinishedSpinning()
	{
		Board.ReelsFinishedSpinning -= OnReelsFinishedSpinning;
		
		FirstMatchesDisplay.SetActive(true);
		
		Board.ForceHints();

		// play any effect you want
		if (GetComponent<Animation>() != null)
		{
			if (AnimToFirstMatches != null)
			{
				GetComponent<Animation>().Play(AnimToFirstMatches.name);
			}
		}
		
		Board.FinishedMatching += OnFinishedMatching;
	}
	
	private void OnFinishedMatching()
	{
		Board.FinishedMatching -= OnFinishedMatching;

		// The step is marked complete before the feedback is queued, so leaving mid-animation does
		// not repeat it.
		this.ftue.MarkAsComplete(FTUEStep.FirstMatches, true);

		// A fresh queue drops earlier feedback, so the two messages play alone and in order.
		Board.ReelFeedbackQueue = new InGameFeedbackQueue();

		// make the strings have upper casing explicitly so we don't have to accommodate the
		// lowercase or difference in character size in the mapped prefab
		string localizedMsg1 = ZenteNix.Localization.LocalizationManager.Instance.GetString(this.FirstSpinnerMessage).ToUpper();
		MessageInGameFeedbackData data = new MessageInGameFeedbackData(localizedMsg1, FirstMessageHoldTime);
		Board.ReelFeedbackQueue.Add(Board.feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.PositiveMessage, data));

		string localizedMsg2 = ZenteNix.Localization.LocalizationManager.Instance.GetString(this.SecondSpinnerMessage).ToUpper();
		MessageInGameFeedbackData data2 = new MessageInGameFeedbackData(localizedMsg2, SecondMessageHoldTime);
		data2.SoundName = SecondMessageSoundName;
		Board.ReelFeedbackQueue.Add(Board.feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.PositiveMessage, data2));

		Board.feedbackDisplay.Show(Board.ReelFeedbackQueue);

		AfterFirstMatchesDisplay.SetActive(true);
		
		// play any effect you want
		if (GetComponent<Animation>() != null)
		{
			if (AnimAfterFirstMatches != null)
			{
				GetComponent<Animation>().Play(AnimAfterFirstMatches.name);
			}
		}

		// The next spin the player makes counts as their first natural spin.
		SpinButtons.SpinClicked += OnFirstNaturalSpin;
	}
	
	private void OnFirstNaturalSpin()
	{
		SpinButtons.SpinClicked -= OnFirstNaturalSpin;
		
		PlayerSingleton.Get<FTUE>().RecordStat("round1-first-natural-spin");
		
		this.ftue.MarkAsComplete(FTUEStep.FirstNaturalSpin, true);
	}
	
	private void DancePatternCards()
	{
		// Only rows 0 to 2 of the current pattern take part.
		var cards = Board.CardObjects(Board.AllCoords().Where(rc => rc.Row < 3 && Board.CurrentBoardPattern.GetValue(rc.Row, rc.Column) == true));
		
		foreach (var card in cards.ComponentsIn<BoardCardManager>())
		{
			card.Dance();
		}
	}
}
