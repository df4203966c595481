namespace InfinitySeven {
    /// <summary>
    /// Defines Version Details.
    /// </summary>
    public static class Version {
        /// <summary>
        /// Gets Major Build Number.
        /// </summary>
        public const string BuildMajorVersion = "7";

        /// <summary>
        /// Gets Minor Build Number.
        /// </summary>
        public const string BuildMinorVersion = "1";

        /// <summary>
        /// Gets Number Build Number.
        /// </summary>
        public const string BuildNumberVersion = "0";

        /// <summary>
        /// Gets Revision number.
        /// </summary>
        public const string BuildRevisionVersion = "0";

        /// <summary>
        /// Gets Display Version.
        /// </summary>
        public const string DisplayVersion = "7.1";

        /// <summary>
        /// Gets File Version.
        /// </summary>
        public const string FileVersion = "7.1.0.0";

        /// <summary>
        /// Gets Full Version.
        /// </summary>
        public const string FullVersion = "7.1.0.0";
    }
}
