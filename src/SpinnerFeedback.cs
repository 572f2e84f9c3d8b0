/*
 * Plays the optional Animation and FlippedObject show, holds for HoldTime and then completes.
 * Hiding flips the object out before destroying it, unless immediate is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpinnerFeedback : InGameFeedback {
	
	public ShowHideAnimationController FlippedObject;
	public float HoldTime = 1.4f;
	
	public override void ShowFeedback ()
	{
		base.ShowFeedback ();
		
		// A data HoldTime of -1 keeps the current field value. Any other value overwrites the
		// field, so it persists for later shows.
		if(Data != null && (Data as SpinnerInGameFeedbackData).HoldTime != -1) {
			HoldTime = (Data as SpinnerInGameFeedbackData).HoldTime;
		}
		
		if(GetComponent<Animation>() != null) {
			GetComponent<Animation>().Play();
		}
		
		StartCoroutine(PlayFlippedAnimation());
	}
	
	public override void HideFeedback(bool immediate = false) {
		
		base.HideFeedback(immediate);
		
		if(!immediate) {
			// FlipOut destroys this object once the hide animation ends.
			StartCoroutine(FlipOut());
		} else {
			Destroy(gameObject);
		}
	}
	
	IEnumerator PlayFlippedAnimation() {
		
		if(FlippedObject != null) {
			yield return StartCoroutine(FlippedObject.Show());
		}
		yield return new WaitForSeconds(HoldTime);
		Complete = true;
		yield break;
	}
	
	IEnumerator FlipOut() {
		if(FlippedObject != null) {
			yield return StartCoroutine(FlippedObject.Hide());
		}
		Destroy(gameObject);
		yield break;
	}
}
