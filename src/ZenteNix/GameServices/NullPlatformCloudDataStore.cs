namespace ZenteNix.GameServices {
    /// <summary>
    /// Null platform cloud data store.
    /// </summary>
    public class NullPlatformCloudDataStore : IPlatformCloudDataStore {
        /// <summary>
        /// Flushes this instance.
        /// </summary>
        public void Flush() { }

        /// <summary>
        /// Fetches the requested string from the data store.
        /// </summary>
        /// <param name="key">Key,</param>
        /// <param name="defaultValue">Default value.</param>
        public string GetString(string key, string defaultValue) { return defaultValue; }

        /// <summary>
        /// Sets the requested string in the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetString(string key, string value) { }

        /// <summary>
        /// Fetches the requested int from the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public int GetInt(string key, int defaultValue) { return defaultValue; }

        /// <summary>
        /// Sets the requested int in the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetInt(string key, int value) { }

        /// <summary>
        /// Fetches the requested float from the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public float GetFloat(string key, float defaultValue) { return defaultValue; }

        /// <summary>
        /// Sets the requested float in the data store.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetFloat(string key, float value) { }
    }
}
