using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SFX list.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SFXList : MonoBehaviour {
	/// <summary>
	/// The Entry.
	/// </summary>
	[System.Serializable]
	public class Entry {
		/// <summary>
		/// The name.
		/// </summary>
		public string Name;

		/// <summary>
		/// The clip.
		/// </summary>
		public AudioClip Clip;

		/// <summary>
		/// The game object whose AudioSource is used for playback is responsible for
		/// destroying itself, instead of being destroyed on a scene transition.
		/// </summary>
		public bool PersistGlobally;
	}

	public bool Enabled = true;

	/// <summary>
	/// The entries.
	/// </summary>
	public List<Entry> NamedEntries = new List<Entry>();

	/// <summary>
	/// Plays a sound effect.
	/// </summary>
	/// <param name="name">The clip name.</param>
	public void PlaySFX(string name)
	{
		// With Enabled off, every request is ignored, including globally persisting entries.
		if (!Enabled) return;

		// Every entry whose name matches plays, so duplicate names all fire and the last
		// non-persistent one wins the shared source.
		foreach (var entry in NamedEntries) {
			if (entry.Name == name && entry.Clip != null) {
				if (entry.PersistGlobally) {
					// A separate object under the sound singleton outlives this one and removes
					// itself once its clip ends.
					GameObject playerObj = new GameObject("AudioPlayer", typeof(AudioSource), typeof(DestroyOnAudioFinished));
					playerObj.transform.parent = SoundSingleton.Instance.transform;
					playerObj.GetComponent<AudioSource>().clip = entry.Clip;
					playerObj.GetComponent<AudioSource>().Play();
				}
				else if (GetComponent<AudioSource>() != null)
				{
					GetComponent<AudioSource>().clip = entry.Clip;
					GetComponent<AudioSource>().Play();
				}
			}
		}
	}

	private void Awake()
	{
		// Stops the shared source playing its own clip on load, since clips are assigned only on
		// request.
		if (GetComponent<AudioSource>() != null)
		{
			GetComponent<AudioSource>().playOnAwake = false;
		}
	}
}
