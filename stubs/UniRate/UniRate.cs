// Stand-in for the UniRate rating-prompt component: connectivity checks succeed; opening the rate page is logged and counted.
using System;
using System.Collections;
using UnityEngine;

public class UniRate : MonoBehaviour
{
	/// <summary>Test-readable count of OpenRatePage calls.</summary>
	public static int RatePageOpenCount;

	public string applicationVersion;

	public IEnumerator GetConnectivity(Action<bool> callback)
	{
		yield return null;
		callback(true);
	}

	public void OpenRatePage()
	{
		RatePageOpenCount++;
		Debug.Log("UniRate stand-in: open rate page (version " + applicationVersion + ")");
	}
}
