namespace ZenteNix.GameServices {
    /// <summary>
    /// Key/value store of a platform's cloud save. Setters change the local copy; Flush writes the
    /// changes to the cloud.
    /// </summary>
    public interface IPlatformCloudDataStore {
        void Flush();

        string GetString(string key, string defaultValue);

        void SetString(string key, string value);

        int GetInt(string key, int defaultValue);

        void SetInt(string key, int value);

        float GetFloat(string key, float defaultValue);

        void SetFloat(string key, float value);
    }
}
