/*
 * Drives one visual variant of a board card by pushing rank, suit and used state to its card views
 * and playing clips on its Animation component. Before most clips start, FinishCurrentAnimation
 * snaps whichever clip is playing to its last frame and stops it, so a new clip never starts from
 * a half-finished pose. Glow is tracked by a flag: it plays a start clip, waits for it, then plays
 * a loop clip until StopGlow restores the non-glow objects. A clip field left null makes the
 * matching call do nothing.
 */
using UnityEngine;
using System.Collections;

using ZenteNix.Unity.Animation;

public class BoardCardManagerSubState : MonoBehaviour
{
    public AnimationClip UseAnimation;
    public AnimationClip UseHighlightAnimation;
    public AnimationClip HighlightAnimation;
    public AnimationClip UnusedHighlightAnimation;

    public GameObject GlowObject;
    public GameObject NonGlowObject;

    public AnimationClip GlowStartAnimation;
    public AnimationClip GlowLoopAnimation;

    public AnimationClip DanceAnimation;

    public CardViewController[] ViewControllers;

    /// <summary>
    /// True from the start of Glow until StopGlow, so a second Glow call cannot restart the start
    /// clip.
    /// </summary>
    private bool glowing = false;

	void Awake()
	{
        // prevents a lingering Unity issue that affects Animation state interactions
        GetComponent<Animation>().IsPlaying("Unity animation bug workaround");
	}

    public void SetCardType(CardRank rank, CardSuit suit)
    {
        foreach (CardViewController viewController in ViewControllers)
        {
            viewController.SetCardType(rank, suit);
        }
    }

    public void SetUsedState(bool used)
    {
        foreach (CardViewController viewController in ViewControllers)
        {
            // resetStart is true only here; the animated paths pass false through UpdateUsedState.
            viewController.SetUsedState(used, true);
        }

        // Sampling the use clip at its end or at time zero shows the final used pose or the start
        // pose at once, without playing the clip.
        if (used)
        {
            UseAnimation.SampleAnimation(gameObject, UseAnimation.length);
        }
        else
        {
            UseAnimation.SampleAnimation(gameObject, 0);
        }
    }

    public IEnumerator UseCard()
    {
        // The views are put in their unused look first, and the use clip then plays from there.
        UpdateUsedState(false);
        FinishCurrentAnimation();
        GetComponent<Animation>().Play(UseAnimation.name);
        yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), UseAnimation.name));
    }
    
    public void OnHighlight(bool used)
    {
        UpdateUsedState(used);
        FinishCurrentAnimation();

        // Picks the clip by used state; if the matching clip is unset, the views are updated and
        // the running clip is finished, but nothing new plays.
        if (used && HighlightAnimation != null)
        {
            GetComponent<Animation>().PlayClip(HighlightAnimation);
        }
        else if (!used && UnusedHighlightAnimation != null)
        {
            GetComponent<Animation>().PlayClip(UnusedHighlightAnimation);
        }
    }

    public void OnUseHighlight(bool used)
    {
        // Unlike OnHighlight, nothing changes at all when this clip is unset.
        if (UseHighlightAnimation != null)
        {
            UpdateUsedState(used);
            FinishCurrentAnimation();
            GetComponent<Animation>().Play(UseHighlightAnimation.name);
        }
    }
    
    public IEnumerator Glow()
    {
        if (!glowing && GlowStartAnimation != null && GlowLoopAnimation != null)
        {
            FinishCurrentAnimation();
            glowing = true;

            if (GlowObject != null)
            {
                GlowObject.SetActive(true);
            }

            if (NonGlowObject != null)
            {
                NonGlowObject.SetActive(false);
            }

            GetComponent<Animation>().PlayClip(GlowStartAnimation);
            yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), GlowStartAnimation.name));

            GetComponent<Animation>().PlayClip(GlowLoopAnimation);
        }
    }
    
    public void StopGlow()
    {
        if (glowing)
        {
            glowing = false;

            FinishCurrentAnimation();

            // Stops coroutines started by this component, such as the wait on the glow-start clip,
            // so the loop clip is not played after glow has ended.
            StopAllCoroutines();

            if (GlowObject != null)
            {
                GlowObject.SetActive(false);
            }

            if (NonGlowObject != null)
            {
                NonGlowObject.SetActive(true);
            }
        }
    }

    public void Dance()
    {
        if (DanceAnimation != null)
        {
            FinishCurrentAnimation();
            GetComponent<Animation>().PlayClip(DanceAnimation);
        }
    }


    private void UpdateUsedState(bool used)
    {
        foreach (CardViewController viewController in ViewControllers)
        {
            viewController.SetUsedState(used, false);
        }
    }

    private void FinishCurrentAnimation()
    {
        // Only the first playing state is sampled at its full length before the loop ends; Stop
        // then halts every state.
        foreach (AnimationState state in GetComponent<Animation>())
        {
            if (GetComponent<Animation>().IsPlaying(state.name))
            {
                state.clip.SampleAnimation(gameObject, state.length);
                break;
            }
        }

        GetComponent<Animation>().Stop();
    }
}
