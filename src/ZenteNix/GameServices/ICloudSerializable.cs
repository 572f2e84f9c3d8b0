namespace ZenteNix.GameServices {
    /// <summary>
    /// A saved component that also keeps its progress in the platform's cloud store. GameServices
    /// calls both after a successful sign-in and whenever the cloud data changes.
    /// </summary>
    public interface ICloudSerializable {
        /// <summary>
        /// Takes progress from the cloud store into the local state.
        /// </summary>
        void MergeCloudData(IPlatformCloudDataStore dataStore);

        /// <summary>
        /// Writes the local progress into the cloud store.
        /// </summary>
        void UpdateCloudData(IPlatformCloudDataStore dataStore);
    }
}
