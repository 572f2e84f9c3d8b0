/// <summary>
/// Holds the app bundle version as one fixed read-only string.
/// </summary>
public static class CurrentBundleVersion {
    public static readonly string version = "1.19.4.0g";
}
