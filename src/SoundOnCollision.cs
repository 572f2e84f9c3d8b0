using UnityEngine;

/// <summary>
/// Plays a sound on any collision that the rigidbody is involved in.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundOnCollision : MonoBehaviour {
	/// <summary>
	/// The sound to play.
	/// </summary>
	public AudioClip Sound;

	// Called when a collision occurs (2D).
	private void OnCollisionEnter2D(Collision2D collision) {
		PlaySound();
	}

	private void OnCollisionEnter(Collision collision) {
		PlaySound();
	}

	/// <summary>
	/// Plays the sound.
	/// </summary>
	private void PlaySound() {
		if (Sound != null) {
			// Replaces the clip, so a new collision cuts off any sound still playing.
			GetComponent<AudioSource>().clip = Sound;
			GetComponent<AudioSource>().Play();
		}
	}
}
