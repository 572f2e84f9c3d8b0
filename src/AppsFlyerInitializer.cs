/*
 * Holds AppsFlyer settings and subscribes to the assigned Startup's completion event when the
 * component starts, so Startup must be set.
 */
using UnityEngine;

public class AppsFlyerInitializer : MonoBehaviour
{
	public string RuntimeEnableKey = "UseAppsFlyer";
	public string DevKey;
	public string AppleID;

	public Startup Startup;

	private void Start()
	{
		Startup.StartupComplete += OnStartupComplete;
	}

	private void OnStartupComplete()
	{
	}
}
