using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Used to send in  the app's advertiser ID and conversion key to the Mobile App Tracking library.
/// </summary>
public class MobileAppTracker : MonoBehaviour
{
	/// <summary>
	/// This is the advertiser ID for the app you are currently tracking.
	/// </summary>
	public string AdvertiserID;

	/// <summary>
	/// This is the conversion key that is aligned with the current advertiser ID.
	/// </summary>
	public string ConversionKey;

    /// <summary>
    /// Must be assigned before Start runs, or subscribing throws.
    /// </summary>
    public Startup Startup;

	[DllImport ("mobileapptracker")]
	static extern void initNativeCode(string advertiserId, string conversionKey);

	[DllImport ("mobileapptracker")]
	static extern void measureSession();

	[DllImport("mobileapptracker")]
	static extern void setUserId(string userId);
	
	/// <summary>
	/// Key name under which tracking may be switched on at runtime.
	/// </summary>
	public string RuntimeEnableKey = "UseMobileAppTracking";
	
	#region UNITY_CALLBACKS
	
    private void Start ()
	{
        // The handler runs only once startup signals completion.
        Startup.StartupComplete += OnStartupComplete;
    }
	
	private void OnStartupComplete()
	{
	}
	#endregion
}
