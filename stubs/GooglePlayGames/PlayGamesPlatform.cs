// Stand-in for Google Play Games' platform: sign-in succeeds with a local player; achievements, scores, events, quests and saved games are kept in memory (static, test-readable and -settable) and logged.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		/// <summary>Test-readable and -settable: achievement id (after id mapping) to percent complete.</summary>
		public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		/// <summary>Test-readable and -settable: leaderboard id (after id mapping) to last reported score.</summary>
		public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		/// <summary>Test-readable and -settable: event id to its incremented count.</summary>
		public static readonly Dictionary<string, ulong> EventCounts = new Dictionary<string, ulong>();
		/// <summary>Test-readable and -settable: saved-game slots by filename.</summary>
		public static readonly Dictionary<string, SavedGameRecord> SavedGames = new Dictionary<string, SavedGameRecord>();
		/// <summary>Test switch: reward data of a completed, unclaimed quest (null when there is none).</summary>
		public static byte[] ClaimableQuestReward;

		private static PlayGamesPlatform instance;

		private readonly Dictionary<string, string> idMap = new Dictionary<string, string>();
		private readonly LocalUser user;
		private readonly IEventsClient events = new EventsClient();
		private readonly IQuestsClient quests = new QuestsClient();
		private readonly ISavedGameClient savedGame = new SavedGameClient();
		private bool authenticated;

		private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			user = new LocalUser(this);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
				}
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		public IEventsClient Events
		{
			get { return events; }
		}

		public IQuestsClient Quests
		{
			get { return quests; }
		}

		public ISavedGameClient SavedGame
		{
			get { return savedGame; }
		}

		public bool IsAuthenticated()
		{
			return authenticated;
		}

		public void AddIdMapping(string fromId, string toId)
		{
			idMap[fromId] = toId;
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			string id = MapId(board);
			if (id == null)
			{
				Reject(callback);
				return;
			}
			Scores[id] = score;
			Debug.Log("Play Games stand-in: score " + score + " on " + id);
			if (callback != null)
			{
				callback(true);
			}
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			string id = MapId(achievementID);
			if (id == null)
			{
				Reject(callback);
				return;
			}
			Achievements[id] = progress;
			Debug.Log("Play Games stand-in: achievement " + id + " at " + progress + "%");
			if (callback != null)
			{
				callback(true);
			}
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Play Games stand-in: show achievements");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Play Games stand-in: show leaderboards");
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Debug.Log("Play Games stand-in: show leaderboard " + MapId(leaderboardId));
		}

		private static void Reject(Action<bool> callback)
		{
			Debug.LogWarning("Play Games stand-in: report without an id rejected");
			if (callback != null)
			{
				callback(false);
			}
		}

		private string MapId(string id)
		{
			string mapped;
			return id != null && idMap.TryGetValue(id, out mapped) ? mapped : id;
		}

		private class LocalUser : ILocalUser
		{
			private readonly PlayGamesPlatform platform;

			public LocalUser(PlayGamesPlatform platform)
			{
				this.platform = platform;
			}

			public void Authenticate(Action<bool> callback)
			{
				platform.authenticated = true;
				Debug.Log("Play Games stand-in: signed in as the local player");
				callback(true);
			}
		}

		private class EventsClient : IEventsClient
		{
			public void IncrementEvent(string eventId, uint stepsToIncrement)
			{
				if (eventId == null)
				{
					Debug.LogWarning("Play Games stand-in: event without an id ignored");
					return;
				}
				ulong count;
				EventCounts.TryGetValue(eventId, out count);
				EventCounts[eventId] = count + stepsToIncrement;
				Debug.Log("Play Games stand-in: event " + eventId + " +" + stepsToIncrement);
			}
		}
	}
}
