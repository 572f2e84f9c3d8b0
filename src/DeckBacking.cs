/*
 * Switches a deck backing between its locked and unlocked looks. It plays the lock or unlock clip
 * on its Animation where one exists, and otherwise toggles the two state objects instantly. It can
 * also run the unlocked state's completion animation as a coroutine.
 */
using ZenteNix.Unity.Animation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckBacking : MonoBehaviour
{
	public DeckBackingState UnlockedState;
	public DeckBackingState LockedState;
	public AnimationClip LockAnimation;
	public AnimationClip UnlockAnimation;

	public bool Locked {
		get;
		private set;
	}

	public void UpdateLockedState(bool locked, bool animate)
	{
		// Locked is updated even when only an animation plays; the instant path below reads it to
		// pick which state is active.
		Locked = locked;
		if (animate && GetComponent<Animation>() != null)
		{
			if (!locked && UnlockAnimation != null)
			{
                GetComponent<Animation>().Play(UnlockAnimation.name);
			}
			else if (locked && LockAnimation != null)
			{
                GetComponent<Animation>().Play(LockAnimation.name);
			}
			else
			{
				// There is no clip for this direction, so fall back to toggling the state objects
				// below.
				animate = false;
			}
		}
		
		if (!animate)
		{
            if (UnlockedState != null)
			{
				UnlockedState.gameObject.SetActive(!Locked);

				// Starts each auto-play animation under the unlocked state explicitly after it is
				// shown.
				var animations = UnlockedState.gameObject.GetComponentsInChildren<Animation>();
				foreach (var animation in animations)
				{
					if (animation.playAutomatically)
					{
						animation.Play();
					}
				}
			}
			
			if (LockedState != null)
			{
				LockedState.gameObject.SetActive(Locked);
			}
		}
	}

	public IEnumerator PlayCompletedAnimation()
	{
		if (UnlockedState != null)
		{
			yield return StartCoroutine(UnlockedState.PlayCompletedAnimation());
		}
	}
}
