// Stand-in for Google Play Games' platform: sign-in succeeds with a local player; achievements, scores, events, quests and saved games are kept in memory (static, test-readable and -settable) and logged; saved games also in a folder when the host gives one.
using System;
using System.Collections.Generic;
using System.IO;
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
		/// <summary>Test switch and the host's --quest-reward: reward data of a completed, unclaimed quest (null when there is none).</summary>
		public static byte[] ClaimableQuestReward;
		/// <summary>Test switch and the host's --signed-out: the player has signed out and declines sign-in (Authenticate fails; a signed-in player reads as signed out).</summary>
		public static bool SignedOut;

		/// <summary>The folder the saved games are kept in, a file a slot (null: in memory only).</summary>
		internal static string SavedGamesFolder;

		private static PlayGamesPlatform instance;

		private readonly Dictionary<string, string> idMap = new Dictionary<string, string>();
		private readonly LocalUser user;
		private readonly IEventsClient events = new EventsClient();
		private readonly IQuestsClient quests = new QuestsClient();
		private readonly ISavedGameClient savedGame = new SavedGameClient();
		private bool authenticated;

		private PlayGamesPlatform()
		{
			user = new LocalUser(this);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		/// <summary>The stand-in has nothing to configure: a fresh platform.</summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform();
		}

		/// <summary>
		/// The saved games start afresh: from the files of that folder, where each commit is then
		/// written too, or (folder null) empty and in memory only.
		/// </summary>
		public static void KeepSavedGamesIn(string folder)
		{
			SavedGames.Clear();
			SavedGamesFolder = folder;
			if (folder != null)
			{
				Directory.CreateDirectory(folder);
				foreach (string file in Directory.GetFiles(folder))
				{
					SavedGames[Path.GetFileName(file)] = new SavedGameRecord(Path.GetFileName(file), File.ReadAllBytes(file));
				}
			}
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
			return authenticated && !SignedOut;
		}

		public void AddIdMapping(string fromId, string toId)
		{
			idMap[fromId] = toId;
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Report(Scores, board, score, "score {1} on {0}", callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Report(Achievements, achievementID, progress, "achievement {0} at {1}%", callback);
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

		/// <summary>
		/// Keeps the value under the mapped id and logs it (logFormat: {0} id, {1} value); a report
		/// without an id, or while nobody is signed in, is refused. The callback gets whether it was kept.
		/// </summary>
		private void Report<T>(Dictionary<string, T> reported, string id, T value, string logFormat, Action<bool> callback)
		{
			string mapped = MapId(id);
			bool kept = mapped != null && IsAuthenticated();
			if (mapped == null)
			{
				Debug.LogWarning("Play Games stand-in: report without an id rejected");
			}
			else if (!kept)
			{
				Debug.Log("Play Games stand-in: " + string.Format(logFormat, mapped, value) + " refused, no user signed in");
			}
			else
			{
				reported[mapped] = value;
				Debug.Log("Play Games stand-in: " + string.Format(logFormat, mapped, value));
			}
			if (callback != null)
			{
				callback(kept);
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
				platform.authenticated = !SignedOut;
				Debug.Log(SignedOut ? "Play Games stand-in: sign-in declined" : "Play Games stand-in: signed in as the local player");
				callback(!SignedOut);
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
