/*
 * Routes a string key, e.g. from an animation event, to a configured target: the first entry with
 * that key sends its message, and an unmatched key does nothing.
 */
using UnityEngine;
using System.Linq;

public class AnimationMessages : MonoBehaviour 
{

	[System.Serializable]
	public class Entry
	{
		public string AnimationKey;
		public GameObject Target;
		public string Message;
	}

	public Entry[] Entries;

	public void MessageFromAnimation( string key )
	{
		Entry entry = Entries.FirstOrDefault( x => x.AnimationKey == key );
		if( entry != null )
		{
			entry.Target.SendMessage( entry.Message, SendMessageOptions.DontRequireReceiver );
		}
	}
}
