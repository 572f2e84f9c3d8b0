/*
 * Shows whether this object has been used by driving its legacy Animation component. SetUsedState
 * jumps straight to the first or last pose of the unavailable clip, while the UseCard and
 * MakeAvailable coroutines play a clip and wait until it ends. Each coroutine first snaps any
 * running clip to its end, so the new clip starts from a settled pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReelUnavailableDisplayController : MonoBehaviour
{
    public AnimationClip UnavailableAnimation;

    public AnimationClip AvailableAnimation;

    public bool Used
    {
        get;
        set;
    }

    public void SetUsedState(bool used)
    {
        Used = used;

        if (used)
        {
            // Sampling at the clip's length poses the object at its last frame without playing it;
            // sampling at 0 below gives the first frame.
            UnavailableAnimation.SampleAnimation(gameObject, UnavailableAnimation.length);
        }
        else
        {
            UnavailableAnimation.SampleAnimation(gameObject, 0.0f);
        }
    }

    public IEnumerator UseCard()
    {
        Used = true;

        FinishCurrentAnimation();

        GetComponent<Animation>().Play(UnavailableAnimation.name);

        yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), UnavailableAnimation.name));
    }

    public IEnumerator MakeAvailable()
    {
        Used = false;

        FinishCurrentAnimation();

        GetComponent<Animation>().Play(AvailableAnimation.name);

        yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), AvailableAnimation.name));
    }

    void FinishCurrentAnimation()
    {
        //Finish current animation
        foreach (AnimationState animationState in GetComponent<Animation>())
        {
            // Only the first playing state is completed, because of the break; Stop then halts any
            // others where they are.
            if (GetComponent<Animation>().IsPlaying(animationState.name))
            {
                animationState.clip.SampleAnimation(gameObject, animationState.length);
                break;
            }
        }
        GetComponent<Animation>().Stop();
    }
}
