// Stand-in for the UniRate rating-prompt component: connectivity checks succeed; opening the rate page is logged.
using System;
using System.Collections;
using UnityEngine;

public class UniRate : MonoBehaviour
{
	public string applicationVersion;

	public IEnumerator GetConnectivity(Action<bool> callback)
	{
		yield return null;
		callback(true);
	}

	public void OpenRatePage()
	{
		Debug.Log("UniRate stand-in: open rate page (version " + applicationVersion + ")");
	}
}
