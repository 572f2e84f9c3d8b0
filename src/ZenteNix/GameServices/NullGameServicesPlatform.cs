using System;

namespace ZenteNix.GameServices {
    /// <summary>
    /// Null game services implementation.
    /// </summary>
    public class NullGameServicesPlatform : IGameServicesPlatform {
        /// <summary>
        /// Fired once this instance has completed initializing.
        /// </summary>
        public event EventHandler Initialized = delegate { };

        /// <summary>
        /// Fired when the cloud data has changed.
        /// </summary>
        public event EventHandler CloudDataChanged = delegate { };

        /// <summary>
        /// One shared instance, so CloudDataStore always returns the same object.
        /// </summary>
        private NullPlatformCloudDataStore cloudDataStore = new NullPlatformCloudDataStore();

        /// <summary>
        /// Gets a value indicating whether this instance is ready.
        /// </summary>
        public bool Ready { get { return false; } }

        /// <summary>
        /// Gets the cloud data store.
        /// </summary>
        /// <value>The cloud data store.</value>
        public IPlatformCloudDataStore CloudDataStore { get { return cloudDataStore; } }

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
            // Reports success immediately and synchronously, so listeners must be attached before
            // Initialize is called.
            Initialized(this, new GameServicesInitializedEventArgs { Succeeded = true });
        }

        /// <summary>
        /// Shows the games central hub.
        /// </summary>
        public void ShowHome() { }

        /// <summary>
        /// Shows the leaderboards list.
        /// </summary>
        public void ShowLeaderboards() { }

        /// <summary>
        /// Shows the leaderboard.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard identifier.</param>
        public void ShowLeaderboard(string leaderboardId) { }

        /// <summary>
        /// Reports the score.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard identifier.</param>
        /// <param name="score">Score.</param>
        public void ReportScore(string leaderboardId, long score) { }

        /// <summary>
        /// Sends a time score to Game Services.
        /// </summary>
        /// <param name="leaderboardId">Leaderboard Id.</param>
        /// <param name="milliseconds">Score in milliseconds.</param>
        public void ReportTime(string leaderboardId, long milliseconds) { }

        /// <summary>
        /// Shows the achievements.
        /// </summary>
        public void ShowAchievements() { }

        /// <summary>
        /// Reports achievement progress.
        /// </summary>
        /// <param name="achievementId">Achievement identifier.</param>
        /// <param name="numCompleted">Number completed.</param>
        /// <param name="numRequired">Number required.</param>
        public void ReportAchievement(string achievementId, int numCompleted, int numRequired) { }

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
    }
}
