/*
 * Plays an animation each time the object is enabled, optionally skipping only the first enable,
 * then samples it so the first frame's pose shows at once.
 */
using UnityEngine;

public class AnimateOnEnable : MonoBehaviour 
{

	public Animation Animation;
	public AnimationClip Clip;
	public bool SkipFirst;

	Animation TargetAnimation
	{
		get
		{
			return Animation != null ? Animation : GetComponent<Animation>();
		}
	}

	void OnEnable () 
	{
		if( SkipFirst )
		{
			SkipFirst = false;
		}
		else
		{
			if (TargetAnimation != null)
			{
				if (Clip != null)
				{
					TargetAnimation.Play(Clip.name);
				}
				else
				{
					TargetAnimation.Play();
				}

				TargetAnimation.Sample();
			}
		}
	}
}
