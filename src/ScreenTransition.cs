/*
 * Plays an animation clip when this screen transitions in or out, with blocker objects that must
 * finish before and after the clip. Each direction starts PlayNamedTransition, which picks an
 * entry by the other screen's name and runs its pre blockers one after another. PlayTransition
 * then loads the entry's clip under a fixed name, and PlayAnimation waits for it to end.
 * OnNamedTransitionComplete runs the post blockers and then invokes the finished callback.
 * Blockers are added to the entry lists beforehand through the phase flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZenteNix.Unity.Animation;

using UnityEngine;

[RequireComponent(typeof(Animation))]
public class ScreenTransition : MonoBehaviour
{
  public const string ANY_STATE_NAME = "Any";

  private const string TRANSITION_CLIP_NAME = "currentTransition";

  [Flags]
  public enum BlockerPhase
  {
    Pre = 1 << 0,
    Post = 1 << 1,
    In = 1 << 2,
    Out = 1 << 3
  }

  public List<ScreenTransitionEntry> inTransitions;

  public List<ScreenTransitionEntry> outTransitions;

  public Action<ScreenTransition> TransitionInFinished { get; set; }

  public Action<ScreenTransition> TransitionOutFinished { get; set; }

  public GameObject Screen { get { return this.gameObject; } }

  public void RegisterTransitionBlocker(ITransitionBlocker blocker, BlockerPhase phase, string otherScreen = ANY_STATE_NAME)
  {
    // Any value containing In selects inTransitions, and every other value, including Out alone,
    // selects outTransitions; so In|Out reaches only in-transitions, and Pre|In adds to the pre
    // blockers of every matching in-entry.
    var allTransitions = ((phase & BlockerPhase.In) != 0) ? this.inTransitions : this.outTransitions;
    foreach (ScreenTransitionEntry t in allTransitions)
    {
      // Passing ANY_STATE_NAME reaches every entry whatever its screenName, while any other name
      // reaches only entries with exactly that name.
      if (otherScreen == ANY_STATE_NAME || t.screenName == otherScreen)
      {
        var blockers = ((phase & BlockerPhase.Pre) != 0) ? t.PreBlockers : t.PostBlockers;
        blockers.Add(blocker);
      }
    }
  }

  /// <summary>
  /// Reaches the same lists only if called with the same phase and otherScreen that were used to
  /// register.
  /// </summary>
  public void UnregisterTransitionBlocker(ITransitionBlocker blocker, BlockerPhase phase, string otherScreen = ANY_STATE_NAME)
  {
    var allTransitions = ((phase & BlockerPhase.In) != 0) ? this.inTransitions : this.outTransitions;
    foreach (ScreenTransitionEntry t in allTransitions)
    {
      if (otherScreen == ANY_STATE_NAME || t.screenName == otherScreen)
      {
        var blockers = ((phase & BlockerPhase.Pre) != 0) ? t.PreBlockers : t.PostBlockers;
        blockers.Remove(blocker);
      }
    }
  }

  /// <summary>
  /// With the default "None", Any entries are skipped, so unless an entry is named exactly "None"
  /// the callback fires at once with no animation.
  /// </summary>
  private void OnScreenTransitionIn(string oldScreen = "None")
  {
    this.StartCoroutine(this.PlayNamedTransition(oldScreen, this.inTransitions, this.TransitionInFinished));
  }

  private void OnScreenTransitionOut(string newScreen = "None")
  {
    this.StartCoroutine(this.PlayNamedTransition(newScreen, this.outTransitions, this.TransitionOutFinished));
  }

  private IEnumerator PlayNamedTransition(string screenName, IEnumerable<ScreenTransitionEntry> transitions, Action<ScreenTransition> onComplete)
  {
    // An exact name match wins and stops the search, and an Any entry is kept as a fallback, with
    // a later one replacing an earlier one; with entries [Any, "Menu"], "Menu" picks Menu, "Shop"
    // picks Any and "None" picks nothing.
    ScreenTransitionEntry entryToUse = null;
    foreach (ScreenTransitionEntry entry in transitions)
    {
      if (entry.screenName == screenName)
      {
        entryToUse = entry;
        break;
      }
      else if (entry.screenName == ANY_STATE_NAME && screenName != "None")
      {
        entryToUse = entry;
      }
    }

    if (entryToUse != null)
    {
      // Let the blockers perform their prelimiary work.
      foreach (ITransitionBlocker b in entryToUse.PreBlockers)
      {
        // Pre blockers run one at a time, each polled once per frame; one that never finishes
        // stalls the clip and the callback.
        b.BeginBlocking();
        while (!b.FinishedBlocking)
        {
          yield return 0;
        }
      }

      this.PlayTransition(entryToUse, onComplete);
    }
    else if (onComplete != null)
    {
      onComplete(this);
    }
  }

  private void PlayTransition(ScreenTransitionEntry entry, Action<ScreenTransition> onComplete)
  {
    if (entry.clip == null)
    {
      Debug.LogWarning("Attempted to play screen transition with name \"" + entry.screenName + "\" on object " + this.name + " but the clip is unassigned.");
      // Even without a clip, the post blockers and the callback still run, so whoever waits on the
      // callback is released.
      this.StartCoroutine(this.OnNamedTransitionComplete(entry, onComplete));
      return;
    }

    // The previous transition clip is removed under the fixed name before the new one is added, so
    // the Animation holds one transition clip at a time.
    if (this.GetComponent<Animation>()[TRANSITION_CLIP_NAME] != null)
    {
      GetComponent<Animation>().RemoveClip(TRANSITION_CLIP_NAME);
    }
    GetComponent<Animation>().AddClip(entry.clip, TRANSITION_CLIP_NAME);
    GetComponent<Animation>().Play(TRANSITION_CLIP_NAME);

    StartCoroutine(PlayAnimation(entry, onComplete));
  }

  private IEnumerator PlayAnimation(ScreenTransitionEntry entry, Action<ScreenTransition> onComplete)
  {
    yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), TRANSITION_CLIP_NAME));

    this.StartCoroutine(this.OnNamedTransitionComplete(entry, onComplete));
  }
  
  private IEnumerator OnNamedTransitionComplete(ScreenTransitionEntry entry, Action<ScreenTransition> onComplete)
  {
    // Let the blockers wrap up after the transition is complete.
    foreach (ITransitionBlocker b in entry.PostBlockers)
    {
      b.BeginBlocking();
      while (!b.FinishedBlocking)
      {
        yield return 0;
      }
    }

    if (onComplete != null)
    {
      onComplete(this);
    }
  }
}
