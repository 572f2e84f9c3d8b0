using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that wait on engine state.
/// </summary>
public static class CustomYields
{
	/// <summary>
	/// Waits while any clip of the animation plays; ends at once without an Animation.
	/// </summary>
	public static IEnumerator WaitForAnimation(Animation animation)
	{
		while (animation != null && animation.isPlaying)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits while the named clip plays; an unknown clip ends the wait at once.
	/// </summary>
	public static IEnumerator WaitForAnimation(Animation animation, string clipName)
	{
		while (animation != null && animation.IsPlaying(clipName))
		{
			yield return null;
		}
	}
}
