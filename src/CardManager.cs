/*
 * Drives one card's visual and audio state on a Unity object. It forwards rank and suit to every
 * attached view, plays the use, highlight and glow animations, and reports mouse clicks through
 * the Clicked callback. Before the use and highlight clips start, the Used flag is pushed to the
 * views and any playing clip is jumped to its last frame and stopped. Column and Row hold the
 * card's grid position for callers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CardManager : MonoBehaviour
{
    public AnimationClip useAnimation;
    public AnimationClip useHighlightAnimation;
    public AnimationClip highlightAnimation;
    public ShowHideAnimationController glow;
	public CardViewController[] ViewControllers;
    public AudioClip useSound;

	public Action<CardManager> Clicked { get; set; }
	public bool Used { get; set; }
	public int Column { get; set; }
	public int Row { get; set; }
	
	
	public CardManager()
	{
		// Starting with an empty handler lets OnMouseDown invoke Clicked without a null check,
		// unless a caller assigns null.
		Clicked += (_) => {};
		Used = false;
	}
	
	public void SetCardType(CardRank rank, CardSuit suit)
	{
		foreach (CardViewController controller in ViewControllers)
		{
			controller.SetCardType(rank, suit);
		}
	}
	
	public void SetUsedState(bool used)
	{
		Used = used;
		if (used)
		{
			// Sampling at the clip's full length snaps the object to the use clip's end pose
			// without playback; sampling at 0 below restores its start pose.
			useAnimation.SampleAnimation(gameObject, useAnimation.length);
		}
		else
		{
			useAnimation.SampleAnimation(gameObject, 0);
		}
	}
	
	public IEnumerator UseCard()
	{
		Used = true;
        if (useSound != null)
        {
            GetComponent<AudioSource>().clip = useSound;
            GetComponent<AudioSource>().Play();
        }
        UpdateUsedState();
        FinishCurrentAnimation();

        GetComponent<Animation>().Play(useAnimation.name);
		// A caller that yields on UseCard resumes only after this nested coroutine ends.
		yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), useAnimation.name));
	}
	
	public void OnHighlight()
    {
        if (highlightAnimation != null)
        {
            UpdateUsedState();
            FinishCurrentAnimation();
            GetComponent<Animation>().Play(highlightAnimation.name);
        }
	}

    public void OnUseHighlight()
    {
        if (useHighlightAnimation != null)
        {
            UpdateUsedState();
            FinishCurrentAnimation();
            GetComponent<Animation>().Play(useHighlightAnimation.name);
        }
    }

    public void StartGlow()
    {
        // The glow coroutine runs on this card's MonoBehaviour, so it halts if this object is
        // disabled or destroyed.
        if (glow != null) StartCoroutine(glow.Show());
    }
                
    public void StopGlow()
    {
        if (glow != null) StartCoroutine(glow.Hide());
    }
    
    //================================================================================
	// Private methods
	//================================================================================

    void OnMouseDown()
    {
        Clicked(this);
    }

    void UpdateUsedState()
    {
        foreach (CardViewController viewController in ViewControllers)
        {
            viewController.SetUsedState(Used, false);
        }
    }

    void FinishCurrentAnimation()
    {
        // Only the first playing state is sampled to its end before the break; Stop then halts all
        // states.
        foreach (AnimationState anim in GetComponent<Animation>())
        {
            if (GetComponent<Animation>().IsPlaying(anim.name))
            {
                anim.clip.SampleAnimation(gameObject, anim.length);
                break;
            }
        }
    
        GetComponent<Animation>().Stop();
    }
}
