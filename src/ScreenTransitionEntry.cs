using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The clip a screen plays when it transitions to or from screenName ("Any" for all), and the
/// blockers registered at run time before and after it.
/// </summary>
[Serializable]
public class ScreenTransitionEntry
{
	public string screenName;
	public AnimationClip clip;

	public ScreenTransitionEntry()
	{
		PreBlockers = new List<ITransitionBlocker>();
		PostBlockers = new List<ITransitionBlocker>();
	}

	public List<ITransitionBlocker> PreBlockers { get; private set; }

	public List<ITransitionBlocker> PostBlockers { get; private set; }
}
