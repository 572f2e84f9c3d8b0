using System;
using System.Collections.Generic;
using AmplitudeNS.MiniJSON;

namespace ZenteNix.GameServices {
    /// <summary>
    /// Data store for iOS.
    /// </summary>
    public class IOSCloudDataStore : IPlatformCloudDataStore {
        /// <summary>
        /// All values live in one JSON object under this single cloud key, so every save rewrites
        /// the whole store.
        /// </summary>
        private const string STORAGE_KEY = "player";

        /// <summary>
        /// Fired when this instance initializes.
        /// </summary>
        public event EventHandler Initialized = delegate { };

        /// <summary>
        /// Fired when cloud data changes.
        /// </summary>
        public event EventHandler CloudDataChanged = delegate { };

        private bool isInitialized;
        private bool dirty;
        /// <summary>
        /// Holds values as MiniJSON returns them, so a number read back from the cloud may not be
        /// the type it was set with; the getters convert rather than cast.
        /// </summary>
        private Dictionary<string, object> localDataStore = new Dictionary<string, object>();

        /// <summary>
        /// Initializes the cloud data store.
        /// </summary>
        public void Initialize() {
            // Handlers are attached before init() so no callback raised during init is missed;
            // calling Initialize twice would attach them twice.
            iCloudManager.instance.OnCloundInitAction += OnICloudInitialized;
            iCloudManager.instance.OnCloundDataChangedAction += OnICloudDataChanged;
            iCloudManager.instance.OnCloudDataReceivedAction += OnReceivedICloudData;
            iCloudManager.instance.init();
        }

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        public void Flush() {
            // The flag is cleared before saving, so a failed save is not retried by a later Flush
            // unless another value changes.
            if (dirty) {
                dirty = false;
                Save();
            }
        }

        /// <summary>
        /// Fetches the requested string from the data store.
        /// </summary>
        /// <param name="key">Key,</param>
        /// <param name="defaultValue">Default value.</param>
        public string GetString(string key, string defaultValue) {
            // A stored value that is not a string comes back as null, not as the default.
            return localDataStore.ContainsKey(key) ? localDataStore[key] as string : defaultValue;
        }

        /// <summary>
        /// Sets the requested string in the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetString(string key, string value) {
            // Setting an unchanged value leaves the store clean, so Flush sends nothing.
            if (!localDataStore.ContainsKey(key) || (localDataStore[key] as string) != value) {
                localDataStore[key] = value;
                dirty = true;
            }
        }

        /// <summary>
        /// Fetches the requested int from the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public int GetInt(string key, int defaultValue) {
            // Convert.ToInt32 accepts the long or double that JSON parsing yields; a non-numeric
            // value throws.
            return localDataStore.ContainsKey(key) ? Convert.ToInt32(localDataStore[key]) : defaultValue;
        }

        /// <summary>
        /// Sets the requested int in the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetInt(string key, int value) {
            if (!localDataStore.ContainsKey(key) || Convert.ToInt32(localDataStore[key]) != value) {
                localDataStore[key] = value;
                dirty = true;
            }
        }

        /// <summary>
        /// Fetches the requested float from the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public float GetFloat(string key, float defaultValue) {
            return localDataStore.ContainsKey(key) ? Convert.ToSingle(localDataStore[key]) : defaultValue;
        }

        /// <summary>
        /// Sets the requested float in the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetFloat(string key, float value) {
            // Floats round-trip through JSON as doubles, so the comparison is done after
            // converting back to float.
            if (!localDataStore.ContainsKey(key) || Convert.ToSingle(localDataStore[key]) != value) {
                localDataStore[key] = value;
                dirty = true;
            }
        }

        /// <summary>
        /// A failed iCloud init still reports initialization, with the store left empty, so startup
        /// is never blocked.
        /// </summary>
        private void OnICloudInitialized(ISN_Result result) {
            if (result.IsSucceeded) {
                RequestPlayer();
            } else {
                isInitialized = true;
                Initialized(this, EventArgs.Empty);
            }
        }

        private void RequestPlayer() {
            iCloudManager.instance.requestDataForKey(STORAGE_KEY);
        }

        private void OnReceivedICloudData(iCloudData data) {
            // If the payload is not a JSON object, the current local values are kept rather than
            // cleared.
            var newStore = Json.Deserialize(data.stringValue) as Dictionary<string, object>;
            if (newStore != null) {
                localDataStore = newStore;
            }

            // Initialized fires only for the first received data; later arrivals raise only
            // CloudDataChanged.
            if (!isInitialized) {
                isInitialized = true;
                Initialized(this, EventArgs.Empty);
            }
            CloudDataChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A remote change is not read directly; the whole player entry is requested again and
        /// replaces the local store when it arrives.
        /// </summary>
        private void OnICloudDataChanged() {
            RequestPlayer();
        }

        private void Save() {
            iCloudManager.instance.setString(STORAGE_KEY, Json.Serialize(localDataStore));
        }
    }
}
