// Stand-in for the Swrve SDK: the component's Config exists before Init and its SDK after; events are logged; a test or the host's `swrve` step delivers message actions with SwrveSDK.TestDeliverAction.
using System.Collections.Generic;
using System.Linq;
using Swrve.Messaging;
using UnityEngine;

namespace Swrve.Messaging
{
	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}

	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public class SwrveMessageFormat
	{
	}
}

public static class SwrveLog
{
	public static bool Verbose;
}

public class SwrveConfig
{
	public string UserId;
	public string AppVersion;
	public bool PushNotificationEnabled;
	public string AppStore;
}

public class SwrveComponent : MonoBehaviour
{
	public int GameId;
	public string ApiKey;

	private SwrveConfig config = new SwrveConfig();

	public SwrveConfig Config
	{
		get { return config; }
	}

	public SwrveSDK SDK { get; private set; }

	public void Init(int gameId, string apiKey)
	{
		GameId = gameId;
		ApiKey = apiKey;
		SDK = new SwrveSDK();
		SwrveSDK.Current = SDK;
		SwrveSDK.Record("init game " + gameId + ", user " + config.UserId + ", version " + config.AppVersion + ", store " + config.AppStore);
	}
}

public class SwrveSDK
{
	/// <summary>The SDK made by the last SwrveComponent.Init.</summary>
	public static SwrveSDK Current { get; internal set; }

	public ISwrveCustomButtonListener GlobalCustomButtonListener { get; set; }
	public ISwrveMessageListener GlobalMessageListener { get; set; }

	public void NamedEvent(string name, Dictionary<string, string> payload)
	{
		Record("event " + name + " " + Format(payload));
	}

	public void UserUpdate(Dictionary<string, string> attributes)
	{
		Record("user " + Format(attributes));
	}

	public void IapGooglePlay(string productId, double productPrice, string currency, string purchaseData, string dataSignature)
	{
		Record("iap " + productId + " " + productPrice + " " + currency + " " + purchaseData + " " + dataSignature);
	}

	/// <summary>
	/// Test and host call: does what the Swrve service does when an in-app message with a custom button is
	/// shown and the button pressed: show, button action, dismiss.
	/// </summary>
	public static void TestDeliverAction(string customAction)
	{
		SwrveSDK sdk = Current;
		if (sdk == null)
		{
			Debug.LogError("Swrve stand-in: no SDK initialized to deliver an action");
			return;
		}

		Record("message action " + customAction);
		var format = new SwrveMessageFormat();
		if (sdk.GlobalMessageListener != null)
		{
			sdk.GlobalMessageListener.OnShow(format);
			sdk.GlobalMessageListener.OnShowing(format);
		}
		if (sdk.GlobalCustomButtonListener != null)
		{
			sdk.GlobalCustomButtonListener.OnAction(customAction);
		}
		if (sdk.GlobalMessageListener != null)
		{
			sdk.GlobalMessageListener.OnDismiss(format);
		}
	}

	internal static void Record(string entry)
	{
		Debug.Log("Swrve stand-in: " + entry);
	}

	private static string Format(Dictionary<string, string> values)
	{
		return values == null ? "{}" : "{" + string.Join(", ", values.Select(x => x.Key + "=" + x.Value).ToArray()) + "}";
	}
}
