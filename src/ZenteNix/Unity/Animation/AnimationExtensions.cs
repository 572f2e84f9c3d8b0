/*
 * Helpers on UnityEngine.Animation that add a clip under its own name only when no state has that
 * name, play a clip after making sure it is added, and jump the playing animation to its end.
 */
using UnityEngine;


namespace ZenteNix.Unity.Animation
{
	public static class AnimationExtensions
	{
		public static bool TryAddClip( this UnityEngine.Animation animation, AnimationClip clip )
		{
			if( clip != null && animation[clip.name] == null )
			{
				animation.AddClip( clip, clip.name );
				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool TryAddClip( this UnityEngine.Animation animation, AnimationClip clip, int firstFrame, int lastFrame, bool addLoopFrame = false )
		{
			if( clip != null && animation[clip.name] == null )
			{
				animation.AddClip( clip, clip.name, firstFrame, lastFrame, addLoopFrame );
				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool PlayClip( this UnityEngine.Animation animation, AnimationClip clip, PlayMode mode = PlayMode.StopSameLayer )
		{
			if( clip != null )
			{
				// If a state already uses this clip's name, that existing state is what plays.
				animation.TryAddClip( clip );
				return animation.Play( clip.name, mode );
			}

			return false;
		}

		public static void FinishCurrent( this UnityEngine.Animation animation )
		{
			foreach( AnimationState state in animation )
			{
				if(animation.IsPlaying(state.name))
				{                    
					// Only the first playing state is snapped to its last frame before every state
					// stops.
					state.clip.SampleAnimation(animation.gameObject, state.length);
					break;
				}
			}

			animation.Stop();
		}
	}
}
