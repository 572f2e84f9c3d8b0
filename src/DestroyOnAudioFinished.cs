/*
 * Destroys its GameObject once its AudioSource stops playing, checked each frame.
 */
using UnityEngine;

public class DestroyOnAudioFinished : MonoBehaviour
{
	private System.Collections.IEnumerator Start()
	{
		do
		{
			yield return 0;
		}
		while (GetComponent<AudioSource>().isPlaying);
		
		Destroy(this.gameObject);
	}
}
