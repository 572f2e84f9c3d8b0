/*
 * Configures and starts the Adjust SDK, then keeps its offline mode in step with device
 * reachability. Initialize builds a config from AndroidAppToken, since AppToken returns that field
 * on every platform, and uses the sandbox environment in debug builds. It routes attribution to
 * DralaNia, starts the SDK, launches the polling coroutine and sends launch and retention events.
 */
using UnityEngine;
using com.adjust.sdk;
using System.Collections;

public class AdjustInitializer: MonoBehaviour
{
	public string AndroidAppToken;
	public string IosAppToken;
	public string AmazonAppToken;

	public AdjustLogLevel LogLevel;
	public bool EventBuffering;
	public float OnlinePollSeconds = 30.0f;

	public string AppToken
	{
		get { return AndroidAppToken; }
	}

	public void Initialize()
	{
		if (AppToken != null)
		{
			AdjustConfig config = new AdjustConfig(AppToken, Debug.isDebugBuild ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production);
			config.setLogLevel(LogLevel);
			config.setEventBufferingEnabled(EventBuffering);
			// The first attribution Adjust delivers is forwarded to DralaNia as a one-time install
			// event.
			config.setAttributionChangedDelegate(DralaNia.AttributeInstall, "Adjust");
			Adjust.start(config);
			StartCoroutine(PollOnlineMode());

			AdjustAnalytics.Instance.SendEvent("launch_count");
			// Retention is sent on every launch once DaysPlayed holds two or more entries, not
			// only on the second day.
			if (PlayerSingleton.Get<PlayerStatistics>().DaysPlayed.Count >= 2) {
				AdjustAnalytics.Instance.SendEvent("day_2_retention");
			}
		}
	}

	private IEnumerator PollOnlineMode()
	{
		// The coroutine starts out assuming the device is online, so setOfflineMode is called only
		// when reachability actually changes.
		var currentlyOnline = true;

		while (true)
		{
			if (currentlyOnline && Application.internetReachability == NetworkReachability.NotReachable)
			{
				currentlyOnline = false;
				com.adjust.sdk.Adjust.setOfflineMode(true);
			}
			else if (!currentlyOnline && Application.internetReachability != NetworkReachability.NotReachable)
			{
				currentlyOnline = true;
				com.adjust.sdk.Adjust.setOfflineMode(false);
			}

			yield return new WaitForSeconds(OnlinePollSeconds);
		}
	}
}
