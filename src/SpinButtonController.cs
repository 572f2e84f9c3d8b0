/*
 * Keeps one button container per State, activates only the container for CurrentState, and plays
 * flip animations when switching between them. FlipToState stores the coin cost and starts
 * CoFlipToState. That coroutine notifies the containers and then flips in with a transition clip,
 * flips in with the default clip, or enables the new container at once. A spinner feedback event
 * sets FlippedOut through OnSpinnerFlipped, and the next flip clears it again. Showing a container
 * starts an idle timer, and Update uses it to show hints after HintSeconds. Start forwards each
 * container's click events to this object's Action properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenteNix.Unity.Animation;

[RequireComponent(typeof(Animation))]
public class SpinButtonController : MonoBehaviour
{
	public enum State
	{
		None,			// Spinning, inputs locked
		Free,
		Paid,
		Ante_INVALID,
		SinglePaid_INVALID,
		PostWinPaid,
		W2E,
		PostWinW2E
	}
	
	/// <summary>
	/// Links a State to the container shown for it. Transition clips are looked up on the entry
	/// being left, keyed by the state being entered.
	/// </summary>
	[Serializable]
	public class StateEntry
	{
		[Serializable]
		public class Transition
		{
			public State NewState;
			public AnimationClip Animation;
		}
		
		public State State;
		public SpinButtonContainer Container;
		public float InteractiveDelay;			// How long to wait before becoming interactive after flipping in
		public Transition[] Transitions;		// Optional, flip in specific animation for each transition

		/// <summary>
		/// Returns the first transition whose NewState matches, or null when none does, in which
		/// case CoFlipToState enables the new container without a flip clip.
		/// </summary>
		public Transition GetTransition(State newState) 
		{ return Transitions.FirstOrDefault(t => t.NewState == newState); }
	}
	
	public SpinnerController Spinner;

	public float HintSeconds = 4f;

	public Action SpinClicked { get; set; }
	public Action PaidClicked { get; set; }
	public Action QuitClicked { get; set; }
	public Action W2ESucceeded { get; set; }
	public Action W2EFailed { get; set; }

	public AnimationClip FlipOutAnim;
	public AnimationClip FlipInAnim;
	
	public StateEntry[] States;
	public ShowHideAnimationController[] Hints;

	public State CurrentState { get; private set; }
	public bool FlippedOut { get; private set; }
	
	/// <summary>
	/// Holds the Time.time at which the current container was last shown; 0 means no hint countdown
	/// is running, and both Update and ClearHints set it back to 0.
	/// </summary>
	float idleStartTime;

	bool showCurrentContainerOnEnable;		// For initial spin

	/// <summary>
	/// Write-only, and applies the same flag to every container, not only the current one.
	/// </summary>
	public bool Interactive
	{ set { foreach(var state in States) state.Container.Interactive = value; } }

	/// <summary>
	/// The default no-op handlers let the relays set up in Start invoke these without null checks.
	/// </summary>
	public SpinButtonController()
	{
		CurrentState = State.None;
		SpinClicked = () => {};
		PaidClicked = () => {};
		QuitClicked = () => {};
		W2ESucceeded = () => {};
		W2EFailed = () => {};
	}
	
	/// <summary>
	/// Resets to Free rather than to None, the state set in the constructor.
	/// </summary>
	public void Reset()
	{
		CurrentState = State.Free;
		transform.localScale = Vector3.one;
		transform.rotation = Quaternion.identity;

		foreach(var state in States)
			state.Container.Reset();
	}

	/// <summary>
	/// The coroutine's first part runs inside StartCoroutine before the assignment below, so it
	/// still reads the previous CurrentState as the old state. Unknown states are ignored, and
	/// hints are hidden on every accepted flip.
	/// </summary>
	public void FlipToState(State state, int coinCost = 0)
	{
		showCurrentContainerOnEnable = false;
				
		var stateEntry = GetState(state);
		if (stateEntry != null)
		{
			stateEntry.Container.CoinCost = coinCost;
			StartCoroutine(CoFlipToState(state));
			CurrentState = state;
			ClearHints();
		}
	}
	
	/// <summary>
	/// If the container is inactive, the show is deferred until EnableCurrentContainer activates
	/// it.
	/// </summary>
	public void ShowCurrentState()
	{
		var stateEntry = GetState(CurrentState);
		if (stateEntry != null)
		{
			if (!stateEntry.Container.gameObject.activeSelf)
				showCurrentContainerOnEnable = true;
			else
				ShowContainer(stateEntry);
		}
	}

	public void HideCurrentState()
	{
		ClearHints();

		var stateEntry = GetState(CurrentState);
		if (stateEntry != null)
			stateEntry.Container.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// A null argument falls back to FlipInAnim; if that is also null, the current container is
	/// enabled directly with no change to interactivity. Otherwise input stays off until the
	/// Spinner flip finishes and InteractiveDelay has passed, which expects a StateEntry for
	/// CurrentState.
	/// </summary>
	public IEnumerator FlipIn(AnimationClip flipClip = null)
	{
		if (flipClip == null)
			flipClip = FlipInAnim;		// Default

		if (flipClip != null)
		{
			Interactive = false;
			GetComponent<Animation>().PlayClip(flipClip);
			if (Spinner != null)
				yield return StartCoroutine(Spinner.Flip());
			StartCoroutine(MakeInteractiveAfterDelay(GetState(CurrentState).InteractiveDelay));
		}
		else
			EnableCurrentContainer();
	}

	public IEnumerator FlipOut()
	{
		if (FlipOutAnim != null)
		{
			Interactive = false;
			GetComponent<Animation>().Play(FlipOutAnim.name);
			if (Spinner != null)
				yield return StartCoroutine(Spinner.Flip());
		}
	}

	/// <summary>
	/// Activates only containers whose State equals CurrentState and deactivates the rest; a show
	/// deferred by ShowCurrentState is consumed once here.
	/// </summary>
	public void EnableCurrentContainer()
	{
		foreach(var state in States)
		{
			state.Container.gameObject.SetActive(CurrentState == state.State);
			if (CurrentState == state.State)		// This is the current state
			{
				if (showCurrentContainerOnEnable)
				{
					showCurrentContainerOnEnable = false;
					ShowContainer(state);
				}
			}
		}
	}
	
	public void HideContainers()
	{
		foreach(var state in States)
			state.Container.gameObject.SetActive(false);
	}
	
	public SpinButtonContainer GetStateContainer(State state)
	{
		var stateEntry = GetState(state);
		return (stateEntry == null) ? null : stateEntry.Container;
	}
	
    /// <summary>
    /// Each relay calls the property as it stands at click time, so handlers assigned after Start
    /// still receive events.
    /// </summary>
    void Start()
    {
		foreach(var state in States)
		{
			state.Container.SpinClicked += () => SpinClicked();
			state.Container.PaidClicked += () => PaidClicked();
			state.Container.QuitClicked += () => QuitClicked();
			state.Container.W2ESucceeded += () => W2ESucceeded();
			state.Container.W2EFailed += () => W2EFailed();
		}

		if (Spinner != null)
			Spinner.FlippedByFeedback += OnSpinnerFlipped;
    }

	void Update()
	{
		// Example: a container shown at Time.time 10 with HintSeconds 4 shows hints on the first
		// frame at or after 14; resetting to 0 stops them repeating.
		if (idleStartTime != 0f && Time.time >= idleStartTime + HintSeconds)
		{
			idleStartTime = 0f;
			foreach(var hint in Hints)
			{
				if (hint.gameObject.activeInHierarchy)
					StartCoroutine(hint.Show());
			}
		}
	}
	
	StateEntry GetState(State state)
	{ return States.FirstOrDefault(s => s.State == state); }

	void ClearHints()
	{
		idleStartTime = 0f;
		foreach(var hint in Hints)
		{
			if (hint.gameObject.activeInHierarchy)
				StartCoroutine(hint.Hide());
		}
	}
	
	/// <summary>
	/// Runs when the spinner's feedback starts. FlippedOut makes repeat calls do nothing until
	/// CoFlipToState clears it and flips back in.
	/// </summary>
	void OnSpinnerFlipped()
	{
		if (!FlippedOut && FlipOutAnim != null)
		{
			FlippedOut = true;
			Interactive = false;
			GetComponent<Animation>().Play(FlipOutAnim.name);
		}
	}
	
	IEnumerator CoFlipToState(State state)
	{
		// Notify new and old states that they are invisible/visible
		var newState = GetState(state);
		var oldState = GetState(CurrentState);
		// Notifications fire only on a real change, so flipping to the same state skips them.
		if (newState != oldState)
		{
			if (newState != null)
				newState.Container.OnBecomeActiveState();
			if (oldState != null)
				oldState.Container.OnBecomeInactiveState();
		}
		
		CurrentState = state;

		// A pending flip-out always flips back in with FlipInAnim. Otherwise, a change away from a
		// known state with a matching transition plays that clip, and any other known new state is
		// enabled at once.
		if (!FlippedOut)
		{
			StateEntry.Transition transition = (oldState == null) ? null : oldState.GetTransition(state);
			if (newState != oldState && oldState != null && transition != null)
			{
				yield return StartCoroutine(FlipIn(transition.Animation));
			}
			else if (newState != null)
			{
				EnableCurrentContainer();
			}
		}
		else
		{
			FlippedOut = false;
			yield return StartCoroutine(FlipIn());
		}
	}
	
	void OnFlipComplete()
	{
	}
	
	/// <summary>
	/// The idle timer starts here, so hints appear only after a container has actually been shown.
	/// </summary>
	void ShowContainer(StateEntry state)
	{
		state.Container.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		idleStartTime = Time.time;
	}
	
	IEnumerator MakeInteractiveAfterDelay(float interactiveDelay)
	{
		yield return new WaitForSeconds(interactiveDelay);
		Interactive = true;
	}
}
