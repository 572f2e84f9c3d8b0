/*
 * Plays press and release clips on this object's Animation for every button in Buttons, whose
 * events are subscribed in Start. When the opposite clip is still running, the new clip is queued
 * through PlayQueuedAnim, which polls each frame until the Animation is idle. NeedCoins passes an
 * AnimationFeedback wrapping the same Animation to a feedback display.
 */
using System.Collections;
using ZenteNix.Unity.Animation;
using UnityEngine;

public class SpinMachine : MonoBehaviour
{
	public Button[] Buttons;
	public AnimationClip PressAnim;
	public AnimationClip ReleaseAnim;
	
	public float BlendTime = 0.3f;
	
	public void NeedCoins(InGameFeedbackDisplay feedbackDisplay)
	{
		feedbackDisplay.Show(new AnimationFeedback(GetComponent<Animation>(), this));
	}

    void Start()
    {
		foreach(var button in Buttons)
		{
			button.ButtonDown += OnButtonDown;
			button.ButtonUp += OnButtonUp;
			button.ButtonClicked += OnButtonClicked;
		}
    }
	
	void OnButtonDown()
	{
		// Animation is not a required component here, so each handler checks for it. A press while
		// idle plays at once, while the release clip runs it is queued, and while any other clip
		// runs it is dropped.
		if (GetComponent<Animation>() != null && PressAnim != null)
		{
            if (!GetComponent<Animation>().isPlaying)
            {
                GetComponent<Animation>().Play(PressAnim.name);
            }
            else if (ReleaseAnim != null && GetComponent<Animation>().IsPlaying(ReleaseAnim.name))
            {
                StartCoroutine(PlayQueuedAnim(PressAnim.name));
            }
		}
	}
	
	void OnButtonUp()
	{
		if (GetComponent<Animation>() != null && ReleaseAnim != null)
		{
            if (!GetComponent<Animation>().isPlaying)
            {
                GetComponent<Animation>().Play(ReleaseAnim.name);
            }

			// This check runs after the idle case, so a release is queued only while a press clip
			// is still running; clicks follow the same rule.
			if (PressAnim != null && GetComponent<Animation>().IsPlaying(PressAnim.name))
            {
                StartCoroutine(PlayQueuedAnim(ReleaseAnim.name));
            }
		}
	}
	
	void OnButtonClicked()
	{
		if (GetComponent<Animation>() != null && ReleaseAnim != null)
		{
            if (!GetComponent<Animation>().isPlaying)
            {
                GetComponent<Animation>().Play(ReleaseAnim.name);
            }

			if (PressAnim != null && GetComponent<Animation>().IsPlaying(PressAnim.name))
            {
                StartCoroutine(PlayQueuedAnim(ReleaseAnim.name));
            }
		}
	}

    /// <summary>
    /// Plays animName on the first frame in which no clip is playing.
    /// </summary>
    IEnumerator PlayQueuedAnim(string animName)
    {
        while (GetComponent<Animation>().isPlaying) yield return null;
        GetComponent<Animation>().Play(animName);
    }
}
