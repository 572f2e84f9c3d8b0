// Stand-in for the Adjust SDK: logs what it is sent; a null event is ignored.
using System;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}

	public enum AdjustLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert,
		Suppress
	}

	public class AdjustAttribution
	{
		public string trackerToken;
		public string trackerName;
		public string network;
		public string campaign;
		public string adgroup;
		public string creative;
	}

	public class AdjustConfig
	{
		private string appToken;
		private AdjustEnvironment environment;
		private AdjustLogLevel logLevel;
		private bool eventBuffering;

		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		public void setLogLevel(AdjustLogLevel logLevel)
		{
			this.logLevel = logLevel;
		}

		public void setEventBufferingEnabled(bool eventBufferingEnabled)
		{
			eventBuffering = eventBufferingEnabled;
		}

		public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName)
		{
			// The stand-in has no attribution to deliver, so the callback is never called.
		}

		public override string ToString()
		{
			return appToken + " " + environment + " log " + logLevel + " buffering " + eventBuffering;
		}
	}

	public class AdjustEvent
	{
		private string eventToken;
		private string revenue;
		private string receipt;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void setRevenue(double amount, string currency)
		{
			revenue = " revenue " + amount + " " + currency;
		}

		public void setReceipt(string receipt, string transactionId)
		{
			this.receipt = " receipt " + receipt + " transaction " + transactionId;
		}

		public override string ToString()
		{
			return eventToken + revenue + receipt;
		}
	}

	public static class Adjust
	{
		public static void start(AdjustConfig adjustConfig)
		{
			Record("start " + adjustConfig);
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (adjustEvent == null)
			{
				return;
			}
			Record("event " + adjustEvent);
		}

		public static void setOfflineMode(bool enabled)
		{
			Record("offline " + enabled);
		}

		/// <summary>
		/// Every call only ends up in the Unity log, and nothing is sent to Adjust's servers,
		/// unlike the real SDK.
		/// </summary>
		private static void Record(string entry)
		{
			UnityEngine.Debug.Log("Adjust stand-in: " + entry);
		}
	}
}
