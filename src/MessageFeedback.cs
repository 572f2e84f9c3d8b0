/*
 * After the spinner feedback appears, writes the message into every text mesh and plays the named
 * sound when one is given and an SFXList is attached.
 */
using UnityEngine;

public class MessageFeedback : SpinnerFeedback {
    public TextMesh[] Texts;
    public override void ShowFeedback() {
        base.ShowFeedback();
        if (Data != null) {
            foreach (var text in Texts) {
                text.text = (Data as MessageInGameFeedbackData).message;
            }

			// if there is a clip to play, play it
			MessageInGameFeedbackData feedback = Data as MessageInGameFeedbackData;
			if (feedback != null && !string.IsNullOrEmpty(feedback.SoundName) && GetComponent<SFXList>() != null)
			{
				GetComponent<SFXList>().PlaySFX(feedback.SoundName);
			}
        }
    }
}
