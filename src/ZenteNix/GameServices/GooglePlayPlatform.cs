/*
 * Adapts Unity's Social API and the Google Play Games plugin to IGameServicesPlatform. Initialize
 * sets up the plugin, the id aliases and the cloud data store once, and it asks for sign-in on
 * every call. A successful sign-in starts a cloud load, and Initialized reports success only when
 * that first load completes; a failed sign-in reports failure right away. Data updates from the
 * store are raised again as CloudDataChanged, and the other members pass through to leaderboard,
 * achievement, event and quest calls, several of them by casting Social.Active to
 * PlayGamesPlatform.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Quests;
using System.Collections.Generic;

namespace ZenteNix.GameServices
{
	public class GooglePlayPlatform : IGameServicesPlatform
	{
		public event EventHandler Initialized = (a, b) => {};

		public event EventHandler CloudDataChanged = (a, b) => {};

		/// <summary>
		/// True only after Initialize has run and while the plugin reports an authenticated user.
		/// </summary>
		public bool Ready {
			get {
				return initialized && PlayGamesPlatform.Instance.IsAuthenticated ();
			}
		}

		public IPlatformCloudDataStore CloudDataStore {
			get {
				return cloudDataStore;
			}
		}

		public bool SupportsReinitialization {
			get {
				return true;
			}
		}

		public bool SupportsQuests {
			get {
				return true;
			}
		}

		public void Initialize()
		{
			// Plugin setup and store creation happen only once, but the Authenticate call below
			// runs on every call, which lets a repeated Initialize retry sign-in.
			if (!initialized)
			{
				initialized = true;

				PlayGamesPlatform.InitializeInstance (new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build());
				PlayGamesPlatform.Activate ();

				// If this resource is missing, no id mappings are added and ReportEventProgress
				// does nothing.
				aliases = Resources.Load ("GameServices/GooglePlayAliases") as GameServicesAliasStore;

				if (aliases != null)
				{
					foreach (var entry in aliases.Entries) {
						(Social.Active as PlayGamesPlatform).AddIdMapping (entry.Name, entry.ResourceId);
					}
				}

				cloudDataStore = new GooglePlayCloudDataStore ();
				// Subscribed only here, because the store is created only once.
				cloudDataStore.DataUpdated += OnCloudDataUpdated;
			}

			Social.localUser.Authenticate (OnAuthenticated);
		}

		public void ShowHome()
		{
			ShowAchievements ();
		}

		public void ShowLeaderboards()
		{
			Social.ShowLeaderboardUI ();
		}

		public void ShowLeaderboard(string leaderboardId)
		{
			(Social.Active as PlayGamesPlatform).ShowLeaderboardUI (leaderboardId);
		}

		public void ReportScore (string leaderboardId, long score)
		{
			Social.ReportScore (score, leaderboardId, _ => {});
		}

		public void ReportTime (string leaderboardId, long milliseconds)
		{
			// A time is reported as a plain score counted in milliseconds.
			Social.ReportScore (milliseconds, leaderboardId, _ => {});
		}

		public void ShowAchievements()
		{
			Social.ShowAchievementsUI ();
		}

		public void ReportAchievement (string achievementId, int numCompleted, int numRequired)
		{
			// Converts progress to a percentage; for example, 3 of 4 is reported as 75.0.
			Social.ReportProgress (achievementId, (double)numCompleted / (double)numRequired * 100.0, _ => {});
		}

		public void ReportEventProgress (string eventId, int progressDelta)
		{
			// Negative deltas are dropped because the uint cast would wrap them; for example, -1
			// would become 4294967295.
			if (aliases == null || progressDelta < 0) {
				return;
			}
			(Social.Active as PlayGamesPlatform).Events.IncrementEvent (aliases.GetAlias (eventId), (uint)progressDelta);
		}

		public void ShowQuestsUI(Action<object> receiveRewardsCallback)
		{
			IQuestsClient questsClient = (Social.Active as PlayGamesPlatform).Quests;

			// Only quest acceptance and milestone claiming are handled, and rewards go to the
			// callback only after a successful claim, possibly as null when they cannot be
			// decoded.
			questsClient.ShowAllQuestsUI ((QuestUiResult result, IQuest quest, IQuestMilestone milestone) => {
				if (result == QuestUiResult.UserRequestsQuestAcceptance)
				{
					questsClient.Accept (quest, (QuestAcceptStatus status, IQuest acceptedQuest) => {});
				}
				
				if (result == QuestUiResult.UserRequestsMilestoneClaiming)
				{
					questsClient.ClaimMilestone (milestone, (QuestClaimMilestoneStatus status, IQuest claimedQuest, IQuestMilestone claimedMilestone) => {
						if (status == QuestClaimMilestoneStatus.Success)
						{
							receiveRewardsCallback.Invoke (DeserializeMilestoneReward (claimedMilestone.CompletionRewardData));
						}
					});
				}
			});
		}

		public void HasQuestActivity(Action<bool> receiveQuestActivityCallback)
		{
			IQuestsClient questsClient = (Social.Active as PlayGamesPlatform).Quests;

			// Asks the network first and, on failure, falls back to cache, where stale data also
			// counts; the result is true when at least one open or completed-but-unclaimed quest
			// is found.
			questsClient.FetchMatchingState(DataSource.ReadNetworkOnly,
				QuestFetchFlags.Open | QuestFetchFlags.CompletedNotClaimed, (ResponseStatus response, List<IQuest> matchingQuests) => {
				if (response != ResponseStatus.Success)
				{
					// try to get cached data
					questsClient.FetchMatchingState(DataSource.ReadCacheOrNetwork,
						QuestFetchFlags.Open | QuestFetchFlags.CompletedNotClaimed, (ResponseStatus cacheResponse,
							List<IQuest> cacheMatchingQuests) => {

						receiveQuestActivityCallback.Invoke ((cacheResponse == ResponseStatus.Success || cacheResponse == ResponseStatus.SuccessWithStale)
							&& cacheMatchingQuests != null && cacheMatchingQuests.Count > 0);
					});
				}
				else
				{
					receiveQuestActivityCallback.Invoke (matchingQuests != null && matchingQuests.Count > 0);
				}
			});
		}

		private void OnAuthenticated(bool success)
		{
			if (success)
			{
				// Added on each successful sign-in, and it removes itself after it first runs.
				cloudDataStore.LoadCompleted += OnFirstCloudDataLoadComplete;
				cloudDataStore.LoadState ();
			}
			else
			{
				Initialized.Invoke (this, new GameServicesInitializedEventArgs () {
					Succeeded = false
				});
			}
		}

		private void OnFirstCloudDataLoadComplete(object sender, EventArgs e)
		{
			// Unsubscribing keeps later loads from raising Initialized again.
			cloudDataStore.LoadCompleted -= OnFirstCloudDataLoadComplete;

			Initialized.Invoke (this, new GameServicesInitializedEventArgs () {
				Succeeded = true
			});
		}

		private void OnCloudDataUpdated(object sender, EventArgs e)
		{
			CloudDataChanged.Invoke (this, EventArgs.Empty);
		}

		private object DeserializeMilestoneReward(byte[] rewardData)
		{
			try
			{
				string rewardDataString = System.Text.Encoding.UTF8.GetString (rewardData);

				// Returns whatever MiniJSON parses; decoding errors are logged and yield null.
				return AmplitudeNS.MiniJSON.Json.Deserialize (rewardDataString);
			}
			catch (Exception e)
			{
				Debug.LogException (e);
				return null;
			}
		}

		private bool initialized = false;

		private GameServicesAliasStore aliases;

		private GooglePlayCloudDataStore cloudDataStore;
	}
}
