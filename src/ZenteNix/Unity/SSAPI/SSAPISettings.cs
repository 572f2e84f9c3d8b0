namespace ZenteNix.Unity.SSAPI {
    /// <summary>
    /// Request defaults, and the name of the ClusterSettings cluster whose server is used.
    /// </summary>
    public static class SSAPISettings {
        public static bool Debug = false;
        public static string DefaultApiVersion = "v1";
        public static float DefaultTimeoutSeconds = 30f;
        public static string ClusterName = "Default";
    }
}
