/*
 * Coroutines that play an optional show or hide clip on this object's Animation component and wait
 * for it. With no clip assigned, they finish at once.
 */
using UnityEngine;
using System.Collections;

public class ShowHideAnimationController : MonoBehaviour {
	public AnimationClip showAnimation;
	public bool loopShow = false;
	public AnimationClip hideAnimation;
	public bool loopHide = false;

	public IEnumerator Show() {
		if(showAnimation) {
			GetComponent<Animation>().Play(showAnimation.name);
			// The wrap mode is set right after Play, choosing looped or single playback from the
			// matching inspector flag.
			GetComponent<Animation>()[showAnimation.name].wrapMode = loopShow ? WrapMode.Loop : WrapMode.Once;
			yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), showAnimation.name));
		}
	}

	public IEnumerator Hide() {
		if(hideAnimation){
			GetComponent<Animation>().Play(hideAnimation.name);
			GetComponent<Animation>()[hideAnimation.name].wrapMode = loopHide ? WrapMode.Loop : WrapMode.Once;
			yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), hideAnimation.name));
		}
	}
}
