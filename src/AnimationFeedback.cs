/*
 * Wraps an Animation as an IFeedback that never blocks spinning and runs its coroutines on a
 * borrowed MonoBehaviour. ShowFeedback clears Complete and starts a wait that sets it when the
 * clip ends. HideFeedback stops that wait and sets Complete at once.
 */
using System.Collections;
using UnityEngine;

public class AnimationFeedback : IFeedback
{
    public AnimationFeedback(Animation animation, MonoBehaviour coroutineContainer)
    {
        Animation = animation;
        CoroutineContainer = coroutineContainer;
    }

    public bool Complete { get; set; }

    public bool BlocksSpin { get { return false; } }

    public Animation Animation { get; private set; }

    public MonoBehaviour CoroutineContainer { get; private set; }

    private Coroutine waitRoutine;

    public void ShowFeedback()
    {
        // With no Animation there is nothing to wait for, so the feedback counts as done
        // immediately.
        if (Animation != null)
        {
            Complete = false;
            waitRoutine = CoroutineContainer.StartCoroutine(WaitForAnimation());
        }
        else
        {
            Complete = true;
        }
    }

    public void HideFeedback(bool immediate = false)
    {
        // Stops the running wait, so it cannot mark a later showing complete.
        if (waitRoutine != null)
            CoroutineContainer.StopCoroutine(waitRoutine);
        Complete = true;
    }

    public IFeedback Clone()
    {
        // The copy refers to the same Animation and container, but has its own Complete flag and
        // no running wait.
        return new AnimationFeedback(Animation, CoroutineContainer);
    }

    private IEnumerator WaitForAnimation()
    {
        yield return CoroutineContainer.StartCoroutine(CustomYields.WaitForAnimation(Animation));
        Complete = true;
    }
}
