/*
 * Stands in for a game services platform by logging each call instead of contacting a service, and
 * registers itself as the GameServices platform on Awake. Inspector fields set what it reports: an
 * initialization error, quest support, quest activity, and the JSON reward strings the quests UI
 * hands out. Cloud data is kept only in memory in a nested store. SimulateCloudDataChanged lets
 * tests raise the change event by hand.
 */
using UnityEngine;
using ZenteNix.GameServices;
using System;
using System.Collections.Generic;

public class TestGameServicesPlatform : MonoBehaviour, IGameServicesPlatform
{
	/// <summary>
	/// Starting from an empty delegate lets Initialize and SimulateCloudDataChanged invoke the
	/// events without a null check.
	/// </summary>
	public event EventHandler Initialized = delegate {};

	public string InitializationError { get; set; }

	public bool Ready { get; set; }

	public event EventHandler CloudDataChanged = delegate {};

	public IPlatformCloudDataStore CloudDataStore
	{
		get { return cloudDataStore; }
	}

	public bool SupportsReinitialization { get { return true; } }

	public bool SupportsQuests { get { return _supportsQuests; } }
	[SerializeField] bool _supportsQuests;

	public void Initialize()
	{
		Debug.Log("Initializing game services platform");

		// A null or empty InitializationError means success, and any other text is reported as the
		// failure reason. Ready is set true in both cases.
		var args = string.IsNullOrEmpty(InitializationError) ?
			new GameServicesInitializedEventArgs() { Succeeded = true } :
			new GameServicesInitializedEventArgs() { Succeeded = false,  Error = InitializationError };
		Ready = true;
		Initialized(this, args);
	}

	public void ShowHome()
	{
		Debug.Log("Showing home screen");
	}

	public void ShowLeaderboards()
	{
		Debug.Log("Showing all leaderboards");
	}

	public void ShowLeaderboard(string leaderboardId)
	{
		Debug.Log("Showing leaderboard with ID [" + leaderboardId + "]");
	}

	public void ReportScore(string leaderboardId, long score)
	{
		Debug.Log("Reporting score [" + score + "] to leaderboard with ID [" + leaderboardId + "]");
	}

	public void ReportTime(string leaderboardId, long milliseconds)
	{
		Debug.Log("Reporting time [" + milliseconds + "ms] to leaderboard with ID [" + leaderboardId + "]");
	}
	
	public void ShowAchievements()
	{
		Debug.Log("Showing achievements");
	}

	public void ReportAchievement(string achievementId, int numCompleted, int numRequired)
	{
		Debug.Log("Reporting achievement [" + achievementId + "], progress: " + numCompleted + "/" + numRequired);
	}

	public void ReportEventProgress(string eventId, int progressDelta)
	{
		Debug.Log("Reporting Event Progress [" + eventId + "], progress: " + progressDelta);
	}

	public void ShowQuestsUI(Action<object> receiveRewardsCallback)
	{
		Debug.Log("Showing Quests UI");

		// Each non-empty entry is parsed as JSON and passed to the callback, once per entry,
		// before this method returns.
		foreach (string rewards in _claimRewards) {
			if (!string.IsNullOrEmpty(rewards)) {
				Debug.Log("Granting quest reward:\n" + rewards);
				receiveRewardsCallback(AmplitudeNS.MiniJSON.Json.Deserialize(rewards));
			}
		}
	}
	[SerializeField] string[] _claimRewards = new string[0];

	public void HasQuestActivity(Action<bool> receiveQuestActivityCallback)
	{
		Debug.Log("Polling for quest activity (returning " + _hasQuestActivity + ")");
		// The callback runs at once with the inspector value.
		receiveQuestActivityCallback(_hasQuestActivity);
	}
	[SerializeField] bool _hasQuestActivity;

	public void SimulateCloudDataChanged()
	{
		CloudDataChanged(this, EventArgs.Empty);
	}

	/// <summary>
	/// Each value type has its own dictionary, so one key can hold a string, an int and a float
	/// independently. A Get for a missing key returns the default, and Flush only logs.
	/// </summary>
	private class TestCloudDataStore : IPlatformCloudDataStore
	{
		public void Flush()
		{
			Debug.Log("Flushing cloud data");
		}

		public string GetString(string key, string defaultValue)
		{
			return strings.ContainsKey(key) ? strings[key] : defaultValue;
		}

		public void SetString(string key, string value)
		{
			Debug.Log("Setting cloud string " + key + " to " + value);
			strings[key] = value;
		}

		public int GetInt(string key, int defaultValue)
		{
			return ints.ContainsKey(key) ? ints[key] : defaultValue;
		}

		public void SetInt(string key, int value)
		{
			Debug.Log("Setting cloud int " + key + " to " + value);
			ints[key] = value;
		}

		public float GetFloat(string key, float defaultValue)
		{
			return floats.ContainsKey(key) ? floats[key] : defaultValue;
		}

		public void SetFloat(string key, float value)
		{
			Debug.Log("Setting cloud float " + key + " to " + value);
			floats[key] = value;
		}

		public Dictionary<string, string> strings = new Dictionary<string, string>();
		public Dictionary<string, int> ints = new Dictionary<string, int>();
		public Dictionary<string, float> floats = new Dictionary<string, float>();
	}
	private TestCloudDataStore cloudDataStore = new TestCloudDataStore();

	void Awake()
	{
		GameServices.Instance.Platform = this;
	}
}
