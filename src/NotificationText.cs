using System;

/// <summary>
/// Alternative notification texts; one is picked at random for each notification.
/// </summary>
[Serializable]
public class NotificationText
{
	[Serializable]
	public class Entry
	{
		public string Title;
		public string Message;
	}

	public Entry[] Entries;

	public Entry GetRandom()
	{
		return Entries[UnityEngine.Random.Range(0, Entries.Length)];
	}
}
