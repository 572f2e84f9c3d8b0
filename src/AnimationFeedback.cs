using System.Collections;
using UnityEngine;

/// <summary>
/// Feedback complete once an Animation finishes; with no Animation it completes immediately.
/// </summary>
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

    public void ShowFeedback()
    {
        if (Animation != null)
        {
            Complete = false;
            CoroutineContainer.StartCoroutine(WaitForAnimation());
        }
        else
        {
            Complete = true;
        }
    }

    public void HideFeedback(bool immediate = false)
    {
        // Stopping by name only affects coroutines started by name, and this one is started by
        // enumerator.
        CoroutineContainer.StopCoroutine("WaitForAnimation");
        Complete = true;
    }

    public IFeedback Clone()
    {
        // The clone shares the same Animation and coroutine host.
        return new AnimationFeedback(Animation, CoroutineContainer);
    }

    private IEnumerator WaitForAnimation()
    {
        yield return CoroutineContainer.StartCoroutine(CustomYields.WaitForAnimation(Animation));
        Complete = true;
    }
}
