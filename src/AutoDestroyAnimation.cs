/*
 * Destroys its GameObject once its Animation stops playing, after waiting at least one frame; with
 * no Animation, it is destroyed after that first frame.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroyAnimation : MonoBehaviour
{
	IEnumerator Start()
	{
        yield return 0;

        while (this.GetComponent<Animation>() != null && this.GetComponent<Animation>().isPlaying)
            yield return 0;

        Destroy(this.gameObject);
	}
}
