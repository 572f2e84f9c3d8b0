/*
 * Picks the line clear visual whose NumLines matches the number of cleared lines and spawns it as
 * a child. It also plays a daub sound chosen by SuccessiveIndex. The feedback becomes complete
 * when the child raises Complete, or at once if no entry matches.
 */
using UnityEngine;
using System.Linq;

public class LineClearFeedback : InGameFeedback {
	
	[System.Serializable]
	public class FeedbackEntry {
		public int NumLines;
		public BaseLineClearFeedback Feedback;
	}
	
	public FeedbackEntry[] FeedbackEntries;
	public AudioClip[] DaubSounds;
	
	private BaseLineClearFeedback feedbackInstance;
	
	public override void HideFeedback(bool immedate = false) {
		
		if(feedbackInstance != null) {
			Destroy(feedbackInstance.gameObject);
		}
		
		// Destroying this object also removes the child spawned under it.
		Destroy(gameObject);
		
		base.HideFeedback(immedate);
	}
	
	public override void ShowFeedback ()
	{
		base.ShowFeedback ();
		
		LineClearInGameFeedbackData instanceData = Data as LineClearInGameFeedbackData;
		
		if(GetComponent<AudioSource>() != null) {
			// SuccessiveIndex counts from 1: an index of 1 plays DaubSounds[0].
			GetComponent<AudioSource>().clip = DaubSounds[instanceData.SuccessiveIndex-1];
			GetComponent<AudioSource>().Play();
		}
		
		FeedbackEntry feedback = FeedbackEntries.FirstOrDefault(x => x.NumLines == instanceData.clearedLines.Count);
		if(feedback != null) {
			feedbackInstance = GameObjectUtils.InstantiateChild<BaseLineClearFeedback>(feedback.Feedback);
			feedbackInstance.Complete += OnComplete;
			feedbackInstance.Show(this, instanceData);
		} else {
			OnComplete();
		}
	}
	
	private void OnComplete() {
		Complete = true;
	}
}
