// Stand-in for Amazon GameCircle: the service becomes ready on Init; scores and achievements are logged; Whispersync game data is kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AGSClient
{
	private static bool ready;

	public static event Action ServiceReadyEvent = delegate { };
	public static event Action<string> ServiceNotReadyEvent = delegate { };

	/// <summary>
	/// Sign-in succeeds at once, and ServiceReadyEvent is raised before Init returns. The real
	/// GameCircle connects asynchronously and can raise ServiceNotReadyEvent, which this stub never
	/// does.
	/// </summary>
	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		ready = true;
		Debug.Log("GameCircle stand-in: signed in as the local player");
		ServiceReadyEvent();
	}

	public static bool IsServiceReady()
	{
		return ready;
	}

	public static void ShowGameCircleOverlay()
	{
		Debug.Log("GameCircle stand-in: show overlay");
	}
}

public static class AGSLeaderboardsClient
{
	public static void ShowLeaderboardsOverlay()
	{
		Debug.Log("GameCircle stand-in: show leaderboards");
	}

	public static void SubmitScore(string leaderboardId, long score, int userData)
	{
		Debug.Log("GameCircle stand-in: score " + score + " on " + leaderboardId);
	}
}

public static class AGSAchievementsClient
{
	public static void ShowAchievementsOverlay()
	{
		Debug.Log("GameCircle stand-in: show achievements");
	}

	public static void UpdateAchievementProgress(string achievementId, float progress, int userData)
	{
		Debug.Log("GameCircle stand-in: achievement " + achievementId + " at " + progress + "%");
	}
}

/// <summary>The Whispersync game data: latest-wins strings and numbers by key, kept in memory.</summary>
public class AGSGameDataMap
{
	private readonly Dictionary<string, AGSSyncableString> strings = new Dictionary<string, AGSSyncableString>();
	private readonly Dictionary<string, AGSSyncableNumber> numbers = new Dictionary<string, AGSSyncableNumber>();

	public AGSSyncableString GetLatestString(string name)
	{
		return GetLatest(strings, name);
	}

	public AGSSyncableNumber GetLatestNumber(string name)
	{
		return GetLatest(numbers, name);
	}

	/// <summary>The value of that name, made unset when there is none.</summary>
	private static T GetLatest<T>(Dictionary<string, T> values, string name) where T : new()
	{
		T value;
		if (!values.TryGetValue(name, out value))
		{
			value = new T();
			values[name] = value;
		}
		return value;
	}
}

public class AGSSyncableString
{
	private bool isSet;
	private string value;

	public bool IsSet()
	{
		return isSet;
	}

	public string GetValue()
	{
		return value;
	}

	public void Set(string newValue)
	{
		value = newValue;
		isSet = true;
	}
}

public class AGSSyncableNumber
{
	private bool isSet;
	private double value;

	public bool IsSet()
	{
		return isSet;
	}

	public int AsInt()
	{
		return (int)value;
	}

	public float AsFloat()
	{
		return (float)value;
	}

	public void Set(double newValue)
	{
		value = newValue;
		isSet = true;
	}
}

public static class AGSWhispersyncClient
{
	private static readonly AGSGameDataMap gameData = new AGSGameDataMap();
	private static bool synchronized;

	public static event Action OnNewCloudDataEvent = delegate { };
	public static event Action OnFirstSynchronizeEvent = delegate { };
	public static event Action OnAlreadySynchronizedEvent = delegate { };
	public static event Action OnSyncFailedEvent = delegate { };

	public static AGSGameDataMap GetGameData()
	{
		return gameData;
	}

	/// <summary>
	/// No cloud exchange happens here. Only the first call raises OnFirstSynchronizeEvent, and
	/// later calls raise OnAlreadySynchronizedEvent. OnNewCloudDataEvent and OnSyncFailedEvent are
	/// never raised.
	/// </summary>
	public static void Synchronize()
	{
		if (!synchronized)
		{
			synchronized = true;
			OnFirstSynchronizeEvent();
		}
		else
		{
			OnAlreadySynchronizedEvent();
		}
	}
}
