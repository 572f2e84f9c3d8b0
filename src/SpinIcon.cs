/*
 * Swaps an icon between its UnusedState and UsedState objects, with clips played on one Animation.
 * Use shows the used object at once and, unless immediate, hides the unused one only after the use
 * clip ends. Reset and Reveal restore the unused look.
 */
using System.Collections;
using ZenteNix.Unity.Animation;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class SpinIcon : MonoBehaviour
{
	public GameObject UnusedState;
	public GameObject UsedState;
	public AnimationClip UseAnimation;
	public AnimationClip ResetAnimation;
	public AnimationClip RevealAnimation;
	
	public void Reset()
	{
		UnusedState.SetActive(true);
		UsedState.SetActive(false);
		GetComponent<Animation>().PlayClip(ResetAnimation);
		// Sample applies the reset clip's pose in this frame instead of on the next animation
		// update.
		GetComponent<Animation>().Sample();
	}

	public void Use(bool immediate = false)
	{
		// Both paths turn UsedState on; the animated path hides UnusedState after the clip finishes.
		UsedState.SetActive(true);
		if (immediate)
		{
			UnusedState.SetActive(false);
		}
		else
		{
			StartCoroutine(PlayUseAnim());
		}
	}

	IEnumerator PlayUseAnim()
	{
		GetComponent<Animation>().PlayClip(UseAnimation);
		yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), UseAnimation.name));
		UnusedState.SetActive(false);
	}
			
	public void Reveal()
	{
		UnusedState.SetActive(true);
		UsedState.SetActive(false);
		GetComponent<Animation>().PlayClip(RevealAnimation);
	}
}
