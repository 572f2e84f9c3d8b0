using System;
using System.Linq;

namespace ZenteNix.GameServices {
    /// <summary>
    /// Game services implementation for iOS.
    /// </summary>
    public class IOSPlatform : IGameServicesPlatform {
        /// <summary>
        /// Fired once this instance has completed initializing.
        /// </summary>
        public event EventHandler Initialized = delegate { };

        /// <summary>
        /// Fired when the cloud data has changed.
        /// </summary>
        public event EventHandler CloudDataChanged = delegate { };

        private GameServicesAliasStore aliases;
        private bool useICloud;

        /// <summary>
        /// Gets a value indicating whether this instance is ready.
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// Gets the cloud data store.
        /// </summary>
        /// <value>The cloud data store.</value>
        public IPlatformCloudDataStore CloudDataStore { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance supports reinitialization.
        /// </summary>
        public bool SupportsReinitialization { get { return false; } }

        /// <summary>
        /// Gets a value indicating whether this instance supports quests.
        /// </summary>
        /// <value><c>true</c> if supports quests; otherwise, <c>false</c>.</value>
        public bool SupportsQuests { get { return false; } }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public void Initialize() {
            // iCloud is on unless the runtime configuration turns it off.
            useICloud = PlayerSingleton.Get<RuntimeConfiguration>().GetBoolValue("iCloud.Enabled", true);

            // Aliases map game-side ids to Game Center ids; the methods below dereference this
            // field without a null check, so a missing asset leaves an empty table.
            aliases = UnityEngine.Resources.Load("GameServices/ITunesAliases") as GameServicesAliasStore;
            if (aliases != null) {
                foreach (var ach in aliases.Entries.Where(x => x.IsAchievement)) {
                    GameCenterManager.registerAchievement(ach.ResourceId);
                }
            } else {
                aliases = UnityEngine.ScriptableObject.CreateInstance<GameServicesAliasStore>();
                // Initialized can fire here and again after authentication, so listeners may see
                // it twice.
                Initialized(this, new GameServicesInitializedEventArgs { Succeeded = false, Error = "Could not find ITunesAliases asset in Resources." });
            }

            // Subscribing before init() ensures the authentication result is received.
            GameCenterManager.OnAuthFinished += OnGameCenterAuthFinished;
            GameCenterManager.init();
        }

        /// <summary>
        /// Shows the games central hub.
        /// </summary>
        public void ShowHome() {
            GameCenterManager.showAchievements();
        }

        /// <summary>
        /// Shows the leaderboards list.
        /// </summary>
        public void ShowLeaderboards() {
            GameCenterManager.showLeaderBoards();
        }

        /// <summary>
        /// Shows the leaderboard.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard identifier.</param>
        public void ShowLeaderboard(string leaderboardId) {
            // An id with no alias is ignored rather than sent to Game Center.
            string id = aliases.GetAlias(leaderboardId);
            if (id != null) {
                GameCenterManager.showLeaderBoard(id);
            }
        }

        /// <summary>
        /// Reports the score.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard identifier.</param>
        /// <param name="score">Score.</param>
        public void ReportScore(string leaderboardId, long score) {
            string id = aliases.GetAlias(leaderboardId);
            if (id != null) {
                GameCenterManager.reportScore(score, id);
            }
        }

        /// <summary>
        /// Sends a time score to Game Services.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard Id.</param>
        /// <param name="milliseconds">Score in milliseconds.</param>
        public void ReportTime(string leaderboardId, long milliseconds) {
            string id = aliases.GetAlias(leaderboardId);
            if (id != null) {
                // Need to convert to seconds
                long score = (long)(milliseconds / 1000.0);
                GameCenterManager.reportScore(score, id);
            }
        }

        /// <summary>
        /// Shows the achievements.
        /// </summary>
        public void ShowAchievements() {
            GameCenterManager.showAchievements();
        }

        /// <summary>
        /// Reports achievement progress.
        /// </summary>
        /// <param name="achievementId">Achievement identifier.</param>
        /// <param name="numCompleted">Number completed.</param>
        /// <param name="numRequired">Number required.</param>
        public void ReportAchievement(string achievementId, int numCompleted, int numRequired) {
            // Progress is a percentage, e.g. 3 of 4 gives 75. A zero numRequired divides by zero
            // in float and yields infinity or NaN.
            string id = aliases.GetAlias(achievementId);
            if (id != null) {
                GameCenterManager.submitAchievement((float)numCompleted / (float)numRequired * 100.0f, id);
            }
        }

        /// <summary>
        /// Reports event progress to game services.
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="progressDelta">Progress delta to report.</param>
        public void ReportEventProgress(string eventId, int progressDelta) { }

        /// <summary>
        /// Shows the quests UI.
        /// </summary>
        /// <param name="receiveRewardsCallback">Receive rewards callback.</param>
        public void ShowQuestsUI(Action<object> receiveRewardsCallback) { }

        /// <summary>
        /// Receives a callback for whether there is any quest activity,
        /// which might include completed quests pending redemption.
        /// </summary>
        /// <param name="receiveQuestActivityCallback">Receive quest activity callback.</param>
        public void HasQuestActivity(Action<bool> receiveQuestActivityCallback) { receiveQuestActivityCallback(false); }

        private void OnGameCenterAuthFinished(ISN_Result result) {
            // Ready follows only the Game Center result; the cloud store may still be loading when
            // it becomes true.
            Ready = result.IsSucceeded;

            if (Ready) {
                // Initialized is raised only after the chosen store reports ready, so
                // CloudDataStore is set before listeners run.
                if (useICloud) {
                    var cloudDataStore = new IOSCloudDataStore();
                    CloudDataStore = cloudDataStore;
                    cloudDataStore.Initialized += OnDataStoreInitialized;
                    cloudDataStore.CloudDataChanged += (sender, e) => CloudDataChanged(this, e);
                    cloudDataStore.Initialize();
                } else {
                    CloudDataStore = new NullPlatformCloudDataStore();
                    // The null store has no async load, so completion is signalled at once.
                    OnDataStoreInitialized(this, EventArgs.Empty);
                }
            } else {
                // On failed authentication CloudDataStore stays unset and no store is created.
                Initialized(this, new GameServicesInitializedEventArgs { Succeeded = false, Error = "Game Center authentication failed." });
            }
        }

        private void OnDataStoreInitialized(object sender, EventArgs e) {
            Initialized(this, new GameServicesInitializedEventArgs { Succeeded = true });
        }
    }
}
