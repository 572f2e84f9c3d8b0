namespace ZenteNix.GameServices {
    /// <summary>
    /// Cloud data store over the Whispersync game data map. Each value is a latest-wins syncable
    /// entry of the map; Flush asks Whispersync to synchronize, and only when a value changed.
    /// </summary>
    public class AmazonCloudDataStore : IPlatformCloudDataStore {
        private bool dirty;

        /// <summary>
        /// The game data map from AGSWhispersyncClient.GetGameData().
        /// </summary>
        public AGSGameDataMap DataMap { get; set; }

        public void Flush() {
            // Only changed values trigger a sync, so a sync answered by new-data events settles.
            if (dirty) {
                dirty = false;
                AGSWhispersyncClient.Synchronize();
            }
        }

        public string GetString(string key, string defaultValue) {
            AGSSyncableString value = DataMap.GetLatestString(key);
            return value.IsSet() ? value.GetValue() : defaultValue;
        }

        public void SetString(string key, string value) {
            AGSSyncableString entry = DataMap.GetLatestString(key);
            if (!entry.IsSet() || entry.GetValue() != value) {
                entry.Set(value);
                dirty = true;
            }
        }

        public int GetInt(string key, int defaultValue) {
            AGSSyncableNumber value = DataMap.GetLatestNumber(key);
            return value.IsSet() ? value.AsInt() : defaultValue;
        }

        public void SetInt(string key, int value) {
            AGSSyncableNumber entry = DataMap.GetLatestNumber(key);
            if (!entry.IsSet() || entry.AsInt() != value) {
                entry.Set(value);
                dirty = true;
            }
        }

        public float GetFloat(string key, float defaultValue) {
            AGSSyncableNumber value = DataMap.GetLatestNumber(key);
            return value.IsSet() ? value.AsFloat() : defaultValue;
        }

        public void SetFloat(string key, float value) {
            AGSSyncableNumber entry = DataMap.GetLatestNumber(key);
            if (!entry.IsSet() || entry.AsFloat() != value) {
                entry.Set(value);
                dirty = true;
            }
        }
    }
}
