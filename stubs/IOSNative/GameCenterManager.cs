// Stand-in for the iOS native plugin's Game Center manager: sign-in succeeds; scores and achievements are logged.
using System;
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

	public static void init()
	{
		Debug.Log("GameCenter stand-in: signed in as the local player");
		OnAuthFinished(new ISN_Result(true));
	}

	public static void registerAchievement(string achievementId)
	{
		// Nothing reads the registered ids; the stand-in only takes the call.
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
		Debug.Log("GameCenter stand-in: score " + score + " on " + leaderboardId);
	}

	public static void submitAchievement(float percent, string achievementId)
	{
		Debug.Log("GameCenter stand-in: achievement " + achievementId + " at " + percent + "%");
	}
}
