// Stand-in for the iOS native plugin's Game Center manager: sign-in succeeds; scores and achievements are kept in memory (static, test-readable) and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Result
{
	public ISN_Result(bool isSucceeded)
	{
		IsSucceeded = isSucceeded;
	}

	public bool IsSucceeded { get; private set; }
}

public static class GameCenterManager
{
	public static event Action<ISN_Result> OnAuthFinished = delegate { };

	/// <summary>Test-readable: registered achievement ids.</summary>
	public static readonly List<string> RegisteredAchievements = new List<string>();
	/// <summary>Test-readable and -settable: achievement id to percent complete.</summary>
	public static readonly Dictionary<string, float> Achievements = new Dictionary<string, float>();
	/// <summary>Test-readable and -settable: leaderboard id to last reported score.</summary>
	public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

	public static void init()
	{
		Debug.Log("GameCenter stand-in: signed in as the local player");
		OnAuthFinished(new ISN_Result(true));
	}

	public static void registerAchievement(string achievementId)
	{
		RegisteredAchievements.Add(achievementId);
	}

	public static void showAchievements()
	{
		Debug.Log("GameCenter stand-in: show achievements");
	}

	public static void showLeaderBoards()
	{
		Debug.Log("GameCenter stand-in: show leaderboards");
	}

	public static void showLeaderBoard(string leaderboardId)
	{
		Debug.Log("GameCenter stand-in: show leaderboard " + leaderboardId);
	}

	public static void reportScore(long score, string leaderboardId)
	{
		Scores[leaderboardId] = score;
		Debug.Log("GameCenter stand-in: score " + score + " on " + leaderboardId);
	}

	public static void submitAchievement(float percent, string achievementId)
	{
		Achievements[achievementId] = percent;
		Debug.Log("GameCenter stand-in: achievement " + achievementId + " at " + percent + "%");
	}
}
