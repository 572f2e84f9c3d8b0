/*
 * Implements the game-services platform over the AGS clients. Initialize loads an alias table from
 * Resources, subscribes to service readiness and starts the client. Once the service is ready,
 * Whispersync game data is wrapped as the cloud data store, sync events are subscribed and a sync
 * is started. First sync, already-synchronized or failed sync raise Initialized with success. A
 * missing alias asset or a not-ready service raise it with failure. Report methods translate ids
 * through the alias table and drop ids without an alias; quest and event methods do nothing.
 */
using System;
using UnityEngine;

namespace ZenteNix.GameServices {
    public class AmazonPlatform : IDisposable, IGameServicesPlatform {
        private GameServicesAliasStore aliases;
        private bool disposed;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler Initialized = (_, __) => {};
        public event EventHandler CloudDataChanged = (_, __) => {};

        /// <summary>
        /// Ready stays false after Dispose, whatever the client reports.
        /// </summary>
        public bool Ready => !disposed && AGSClient.IsServiceReady();
        public IPlatformCloudDataStore CloudDataStore { get; private set; }
        public bool SupportsReinitialization => false;
        public bool SupportsQuests => false;

        public void Dispose() {
            // The flag makes repeated Dispose calls no-ops.
            if (!disposed) {
                disposed = true;
                // Removing a handler that was never added does nothing for standard C# events, so
                // this works whatever stage initialization reached.
                AGSClient.ServiceReadyEvent -= OnServiceReady;
                AGSClient.ServiceNotReadyEvent -= OnServiceNotReady;
                AGSWhispersyncClient.OnNewCloudDataEvent -= OnNewCloudData;
                AGSWhispersyncClient.OnFirstSynchronizeEvent -= OnInitialSynchronizeComplete;
                AGSWhispersyncClient.OnAlreadySynchronizedEvent -= OnInitialSynchronizeComplete;
                AGSWhispersyncClient.OnSyncFailedEvent -= OnInitialSynchronizeComplete;
            }
        }

        public void Initialize() {
            aliases = Resources.Load("GameServices/AmazonAliases") as GameServicesAliasStore;
            if (aliases == null) {
                // An empty table, so the report methods below skip every id.
                aliases = ScriptableObject.CreateInstance<GameServicesAliasStore>();
                // Initialized fires synchronously here, before any client call, so subscribers
                // must attach before calling Initialize.
                Initialized(this, new GameServicesInitializedEventArgs {
                    Succeeded = false,
                    Error = "Could not find AmazonAliases asset in Resources."
                });
                return;
            }

			AGSClient.ServiceReadyEvent += OnServiceReady;
			AGSClient.ServiceNotReadyEvent += OnServiceNotReady;
			// The result arrives later through OnServiceReady or OnServiceNotReady.
			AGSClient.Init(true, true, true);
        }

        public void ShowHome() {
            AGSClient.ShowGameCircleOverlay();
        }

        public void ShowLeaderboards() {
            AGSLeaderboardsClient.ShowLeaderboardsOverlay();
        }

        public void ShowLeaderboard(string leaderboardId) {
            // The requested id is ignored, and the general leaderboards overlay opens instead.
            ShowLeaderboards();
        }

        public void ReportScore(string leaderboardId, long score) {
            var alias = aliases.GetAlias(leaderboardId);
            if (alias != null) {
                AGSLeaderboardsClient.SubmitScore(alias, score, 0);
            }
        }

        public void ReportTime(string leaderboardId, long milliseconds) {
            var alias = aliases.GetAlias(leaderboardId);
            if (alias != null) {
                // Milliseconds are submitted as the raw score value.
                AGSLeaderboardsClient.SubmitScore(alias, milliseconds, 0);
            }
        }

        public void ShowAchievements() {
            AGSAchievementsClient.ShowAchievementsOverlay();
        }

        public void ReportAchievement(string achievementId, int numCompleted, int numRequired) {
            var alias = aliases.GetAlias(achievementId);
            if (alias != null) {
                // Progress is a percentage: 3 of 4 gives 75. The float cast avoids integer
                // division, which would give 0.
                AGSAchievementsClient.UpdateAchievementProgress(alias, (float)numCompleted / numRequired * 100, 0);
            }
        }

        public void ReportEventProgress(string eventId, int progressDelta) {
        }

        public void ShowQuestsUI(Action<object> receiveRewardsCallback) {
        }

        public void HasQuestActivity(Action<bool> receiveQuestActivityCallback) {
            // Quests aren't supported, so the callback is answered at once with false.
            receiveQuestActivityCallback(false);
        }

        private void OnServiceReady() {
            // Both readiness handlers are removed, so only the first outcome is handled.
            AGSClient.ServiceReadyEvent -= OnServiceReady;
            AGSClient.ServiceNotReadyEvent -= OnServiceNotReady;
            // CloudDataStore stays null until this point.
            CloudDataStore = new AmazonCloudDataStore {
                DataMap = AGSWhispersyncClient.GetGameData()
            };

            AGSWhispersyncClient.OnNewCloudDataEvent += OnNewCloudData;
            AGSWhispersyncClient.OnFirstSynchronizeEvent += OnInitialSynchronizeComplete;
            AGSWhispersyncClient.OnAlreadySynchronizedEvent += OnInitialSynchronizeComplete;
            // A failed sync goes to the same handler, so Initialized reports Succeeded true for
            // all three outcomes.
            AGSWhispersyncClient.OnSyncFailedEvent += OnInitialSynchronizeComplete;
            AGSWhispersyncClient.Synchronize();
        }

        private void OnServiceNotReady(string error) {
            AGSClient.ServiceReadyEvent -= OnServiceReady;
            AGSClient.ServiceNotReadyEvent -= OnServiceNotReady;
            Initialized(this, new GameServicesInitializedEventArgs {
                Succeeded = false,
                Error = error
            });
        }

        private void OnInitialSynchronizeComplete() {
            // Unsubscribing all three stops Initialized from firing on later syncs; OnNewCloudData
            // stays subscribed.
            AGSWhispersyncClient.OnFirstSynchronizeEvent -= OnInitialSynchronizeComplete;
            AGSWhispersyncClient.OnAlreadySynchronizedEvent -= OnInitialSynchronizeComplete;
            AGSWhispersyncClient.OnSyncFailedEvent -= OnInitialSynchronizeComplete;
            Initialized(this, new GameServicesInitializedEventArgs {
                Succeeded = true
            });
        }

        private void OnNewCloudData() {
            // New cloud data is forwarded as CloudDataChanged with empty args.
            CloudDataChanged(this, EventArgs.Empty);
        }
    }
}
