/*
 * Plays the completion clip on this object's Animation and yields until the wait helper finishes.
 * Without a clip or an Animation, the coroutine ends at once.
 */
using ZenteNix.Unity.Animation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckBackingState : MonoBehaviour
{

	public AnimationClip CompletedAnimation;

	public IEnumerator PlayCompletedAnimation()
	{
		if (CompletedAnimation != null && GetComponent<Animation>() != null)
		{
            GetComponent<Animation>().Play(CompletedAnimation.name);
			yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), CompletedAnimation.name));
		}
	}
}
