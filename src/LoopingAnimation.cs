/*
 * On each enable, plays the given clip on this object's Animation and sets its state to loop;
 * nothing happens without a clip.
 */
using UnityEngine;

[RequireComponent( typeof( Animation ) )]
public class LoopingAnimation : MonoBehaviour 
{

	public AnimationClip Clip;

	void OnEnable () 
	{
		if (Clip == null)
		{
			return;
		}

		this.GetComponent<Animation>().Play(Clip.name);

		if(Clip != null && GetComponent<Animation>()[Clip.name] != null)
		{
			GetComponent<Animation>()[Clip.name].wrapMode = WrapMode.Loop;
		}
	}
}
