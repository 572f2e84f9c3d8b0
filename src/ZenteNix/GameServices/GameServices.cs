using System;
using System.Linq;
using UnityEngine;

namespace ZenteNix.GameServices {
    /// <summary>
    /// The game's single entry to game services. It picks the platform for the device it runs on
    /// (or takes one set through Platform), forwards every call to it, and keeps the cloud save in
    /// step: after a successful sign-in and whenever the platform reports new cloud data, every
    /// ICloudSerializable component of the player merges the cloud values and writes its own back.
    /// </summary>
    public class GameServices {
        /// <summary>
        /// GenericDataStore flag: true when automatic sign-in is to be skipped on launch.
        /// </summary>
        public const string SUPPRESS_LOGIN_DATA_KEY = "GameServices.SuppressLogin";

        private static GameServices instance;

        private IGameServicesPlatform platform;

        public static GameServices Instance {
            get {
                if (instance == null) {
                    instance = new GameServices();
                }
                return instance;
            }
        }

        /// <summary>
        /// Raised with this facade as sender and the platform's event args when the platform has
        /// finished initializing.
        /// </summary>
        public event EventHandler Initialized = delegate { };

        /// <summary>
        /// The platform in use; the device's own one unless another is set first. Setting one
        /// replaces (and disposes) the previous.
        /// </summary>
        public IGameServicesPlatform Platform {
            get {
                if (platform == null) {
                    Platform = CreateDevicePlatform();
                }
                return platform;
            }
            set {
                if (platform == value) {
                    return;
                }
                if (platform != null) {
                    platform.Initialized -= OnPlatformInitialized;
                    platform.CloudDataChanged -= OnPlatformCloudDataChanged;
                    IDisposable disposable = platform as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
                platform = value;
                if (platform != null) {
                    platform.Initialized += OnPlatformInitialized;
                    platform.CloudDataChanged += OnPlatformCloudDataChanged;
                }
            }
        }

        public bool Ready { get { return Platform.Ready; } }

        public bool SupportsReinitialization { get { return Platform.SupportsReinitialization; } }

        public bool SupportsQuests { get { return Platform.SupportsQuests; } }

        public void Initialize() {
            Platform.Initialize();
        }

        public void ShowHome() {
            Platform.ShowHome();
        }

        public void ShowAchievements() {
            Platform.ShowAchievements();
        }

        public void ShowLeaderboards() {
            Platform.ShowLeaderboards();
        }

        public void ReportScore(string leaderboardId, long score) {
            Platform.ReportScore(leaderboardId, score);
        }

        public void ReportAchievement(string achievementId, int numCompleted, int numRequired) {
            Platform.ReportAchievement(achievementId, numCompleted, numRequired);
        }

        public void ReportEventProgress(string eventId, int progressDelta) {
            Platform.ReportEventProgress(eventId, progressDelta);
        }

        public void ShowQuestsUI(Action<object> receiveRewardsCallback) {
            Platform.ShowQuestsUI(receiveRewardsCallback);
        }

        public void HasQuestActivity(Action<bool> receiveQuestActivityCallback) {
            Platform.HasQuestActivity(receiveQuestActivityCallback);
        }

        /// <summary>
        /// Merges the cloud store into every ICloudSerializable component on the player, writes
        /// their progress back and flushes the store. Merges only raise values, so running it
        /// again changes nothing. Does nothing while the platform is not signed in.
        /// </summary>
        public void SyncCloudData() {
            IPlatformCloudDataStore store = Platform.CloudDataStore;
            if (!Platform.Ready || store == null || PlayerSingleton.Instance == null) {
                return;
            }

            ICloudSerializable[] components = PlayerSingleton.Instance.GetComponents<MonoBehaviour>().OfType<ICloudSerializable>().ToArray();
            foreach (ICloudSerializable component in components) {
                component.MergeCloudData(store);
            }
            foreach (ICloudSerializable component in components) {
                component.UpdateCloudData(store);
            }
            store.Flush();
        }

        private static IGameServicesPlatform CreateDevicePlatform() {
            switch (Application.platform) {
                case RuntimePlatform.Android:
#if AMAZON
                    return new AmazonPlatform();
#else
                    return new GooglePlayPlatform();
#endif
                case RuntimePlatform.IPhonePlayer:
                    return new IOSPlatform();
                default:
                    return new NullGameServicesPlatform();
            }
        }

        private void OnPlatformInitialized(object sender, EventArgs e) {
            // Platforms that raise plain EventArgs are judged by Ready alone (in SyncCloudData).
            GameServicesInitializedEventArgs args = e as GameServicesInitializedEventArgs;
            if (args == null || args.Succeeded) {
                SyncCloudData();
            }
            Initialized(this, e);
        }

        private void OnPlatformCloudDataChanged(object sender, EventArgs e) {
            SyncCloudData();
        }
    }
}
