/*
 * Starts or stops the Animation on this object when Play or Stop arrive, e.g. by SendMessage,
 * optionally setting every state to loop after playing.
 */
using UnityEngine;

public class AnimationMessageReceiver : MonoBehaviour 
{
    public bool loop;

	void Play () 
	{
		GetComponent<Animation>().Play();

        if (loop)
        {
            foreach (AnimationState state in GetComponent<Animation>())
            {
                state.wrapMode = WrapMode.Loop;
            }
        }
	}

	void Stop ()
	{
		GetComponent<Animation>().Stop();
	}
}
