namespace SettingsPages
{
    /// <summary>
    /// Internal Class provides the build number and version information.
    /// </summary>
    internal static class Version
    {
        /// <summary>
        /// Provides Build Version String.
        /// </summary>
        public const string BuildVersion = "7.0.9.0";

        /// <summary>
        /// Provides File Version String.
        /// </summary>
        public const string FileVersion = "7.0.9.0";
    }
}
