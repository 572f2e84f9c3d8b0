/*
 * Acts as a feedback item that flips the spinner. ShowFeedback clears Complete and raises
 * FlippedByFeedback, which SpinButtonController uses to flip its button out. Complete is set again
 * once the flip clip ends. Clone returns this same instance.
 */
using System;
using System.Collections;
using ZenteNix.Unity.Animation;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class SpinnerController : MonoBehaviour, IFeedback
{
	public AnimationClip FlipAnimation;

	public bool Complete { get; set; }
	public bool BlocksSpin { get { return false; } }
	
	public Action FlippedByFeedback { get; set; }
	
	public void ShowFeedback()
	{
		Complete = false;
		if (FlippedByFeedback != null)
			FlippedByFeedback();
		StartCoroutine(CoShowFeedback());
	}
	
	public void HideFeedback(bool immediate = false)
	{
	}
	
	public IFeedback Clone()
	{
		return this;			// We return just one
	}
	
	/// <summary>
	/// With no FlipAnimation the coroutine ends at once; SpinButtonController also yields on it
	/// during its own flips.
	/// </summary>
	public IEnumerator Flip()
	{
		if (FlipAnimation != null)
		{
			GetComponent<Animation>().Play(FlipAnimation.name);
			yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), FlipAnimation.name));
		}
		
	}
	
	IEnumerator CoShowFeedback()
	{
		yield return StartCoroutine(Flip());
		Complete = true;
	}
}
