/*
 * After a delay, shows the spin manager and waits for its reveal of the new adjusted spins, then
 * marks itself complete.
 */
using UnityEngine;
using System.Collections;

public class SpinRevealFeedback : InGameFeedback {
	
	public float DefaultDelay = 0;
	
	public override void ShowFeedback ()
	{
		base.ShowFeedback ();
		StartCoroutine(RevealSpins());
	}
	
	public override void HideFeedback(bool immedate = false) {
		// Stopping the reveal first keeps it from continuing after hiding.
		StopAllCoroutines();
		Destroy(gameObject);
		base.HideFeedback(immedate);
	}
	
	private IEnumerator RevealSpins() {
		
		yield return new WaitForSeconds(GetDelay());
		
		SpinRevealInGameFeedbackData revealData = Data as SpinRevealInGameFeedbackData;

		revealData.SpinManager.Show(true);
		
        yield return StartCoroutine(revealData.SpinManager.RevealSpins(revealData.NewAdjustedSpins));
		Complete = true;
		yield break;
	}
	
	private float GetDelay() {
		
		float delay = (Data as SpinRevealInGameFeedbackData).Delay;
		// A negative data delay falls back to DefaultDelay. For example, -1 gives 0 with the
		// default setting, and a delay of 0 is kept.
		return delay < 0 ? DefaultDelay : delay;
	}
}
