// Stand-in for the Google Analytics v4 component: becomes the instance in Awake; hits are logged.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static GoogleAnalyticsV4 instance;

	public string bundleVersion;

	private string userId;

	public static GoogleAnalyticsV4 getInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public void SetUserIDOverride(string userIDOverride)
	{
		userId = userIDOverride;
	}

	public void StartSession()
	{
		Record("session start, user " + userId + ", version " + bundleVersion);
	}

	public void StopSession()
	{
		Record("session stop");
	}

	public void DispatchHits()
	{
		Record("dispatch");
	}

	public void LogScreen(string title)
	{
		Record("screen " + title);
	}

	public void LogItem(string transId, string name, string sku, string category, double price, long quantity, string currencyCode)
	{
		Record("item " + transId + " " + name + " " + sku + " " + category + " " + price + " x" + quantity + " " + currencyCode);
	}

	private static void Record(string entry)
	{
		// Hits only go to the Unity log in this stub, while the real plugin sends them to Google
		// Analytics.
		Debug.Log("GoogleAnalyticsV4 stand-in: " + entry);
	}
}
