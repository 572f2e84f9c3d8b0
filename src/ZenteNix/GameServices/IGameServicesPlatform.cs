using System;

namespace ZenteNix.GameServices {
    /// <summary>
    /// One platform's game services (sign-in, achievements, leaderboards, events, quests, cloud
    /// save), used through GameServices.
    /// </summary>
    public interface IGameServicesPlatform {
        /// <summary>
        /// Raised when Initialize has finished, usually with GameServicesInitializedEventArgs.
        /// </summary>
        event EventHandler Initialized;

        /// <summary>
        /// Raised when the cloud store received new data.
        /// </summary>
        event EventHandler CloudDataChanged;

        bool Ready { get; }

        IPlatformCloudDataStore CloudDataStore { get; }

        bool SupportsReinitialization { get; }

        bool SupportsQuests { get; }

        void Initialize();

        void ShowHome();

        void ShowLeaderboards();

        void ShowLeaderboard(string leaderboardId);

        void ReportScore(string leaderboardId, long score);

        void ReportTime(string leaderboardId, long milliseconds);

        void ShowAchievements();

        void ReportAchievement(string achievementId, int numCompleted, int numRequired);

        void ReportEventProgress(string eventId, int progressDelta);

        void ShowQuestsUI(Action<object> receiveRewardsCallback);

        void HasQuestActivity(Action<bool> receiveQuestActivityCallback);
    }
}
