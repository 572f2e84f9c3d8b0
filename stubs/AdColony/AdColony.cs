// Stand-in for the legacy AdColony SDK: Configure is recorded (AdColony.ConfiguredZoneIds) and logged; the game shows no AdColony video itself, so no video callbacks are raised.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	/// <summary>Test-readable: the zone ids from the last Configure.</summary>
	public static readonly List<string> ConfiguredZoneIds = new List<string>();

	public static event Action OnVideoStarted = delegate { };
	public static event Action<bool> OnVideoFinished = delegate { };
	public static event Action<bool, string, int> OnV4VCResult = delegate { };

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		ConfiguredZoneIds.Clear();
		if (zoneIds != null)
		{
			ConfiguredZoneIds.AddRange(zoneIds);
		}
		Debug.Log("AdColony stand-in: configure " + appId + " (" + appVersion + "), zones " + string.Join(", ", ConfiguredZoneIds.ToArray()));
	}
}
