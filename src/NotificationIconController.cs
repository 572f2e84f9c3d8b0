/*
 * Notification badge that counts as Active while enabled and not yet used. ShowUsedEffect marks it
 * used, plays UsedAnimation and deactivates the object once the Animation stops playing.
 * Re-enabling resets the flag and plays ResetAnimation.
 */
using UnityEngine;
using System.Collections;
using ZenteNix.Unity.Animation;

public class NotificationIconController : MonoBehaviour 
{
	public AnimationClip UsedAnimation;
	public AnimationClip ResetAnimation;
	private bool notifActive = true;

	public bool Active
	{
		get {
			return gameObject.activeSelf && notifActive;
		}
	}

	public void ShowUsedEffect()
	{
		notifActive = false;
		if (GetComponent<Animation>() != null)
		{
			GetComponent<Animation>().PlayClip(UsedAnimation);
            StartCoroutine(DisableAfterAnimation());
		}
	}

    private void OnEnable()
    {
        notifActive = true;
        if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().PlayClip(ResetAnimation);
        }
    }

    /// <summary>
    /// Polls every frame; any clip still playing on the Animation delays the deactivation.
    /// </summary>
    private IEnumerator DisableAfterAnimation()
    {
        while(GetComponent<Animation>().isPlaying)
        {
            yield return 0;
        }
        
        gameObject.SetActive(false);
    }
}
