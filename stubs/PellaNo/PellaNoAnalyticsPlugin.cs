// Stand-in for the PellaNo analytics plugin component: logs the events it is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PellaNoAnalyticsPlugin : MonoBehaviour
{
	public bool debugMode;
	public string userId;

	public void Init()
	{
		Record("init user " + userId);
	}

	public void LogEvent(string eventName, string subEvent1, string subEvent2, string subEvent3, Dictionary<string, object> fields)
	{
		string formatted = fields == null ? "{}" : "{" + string.Join(", ", fields.Select(x => x.Key + "=" + x.Value).ToArray()) + "}";
		Record("event " + eventName + " " + subEvent1 + " " + subEvent2 + " " + subEvent3 + " " + formatted);
	}

	public void LogAndroidGoogleInAppPurchase(string itemType, string productId, string price, long timestampMillis, string orderId, string currencyCode)
	{
		Record("purchase " + itemType + " " + productId + " " + price + " " + currencyCode + " order " + orderId + " at " + timestampMillis);
	}

	private void Record(string entry)
	{
		Debug.Log("PellaNo stand-in: " + entry);
	}
}
