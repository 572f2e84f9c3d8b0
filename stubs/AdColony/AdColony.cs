// Stand-in for the legacy AdColony SDK: Configure is logged; the game shows no AdColony video itself, so no video callbacks are raised.
using System;
using UnityEngine;

public static class AdColony
{
	public static event Action OnVideoStarted = delegate { };
	public static event Action<bool> OnVideoFinished = delegate { };
	public static event Action<bool, string, int> OnV4VCResult = delegate { };

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		Debug.Log("AdColony stand-in: configure " + appId + " (" + appVersion + "), zones " + string.Join(", ", zoneIds ?? new string[0]));
	}
}
