namespace ZenreMex.Utils
{
    /// <summary>
    /// Fixed app settings.
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>
        /// Rent flats older than this many days are dropped from the local cache at start.
        /// </summary>
        public const int ArchiveTermDays = 30;

        /// <summary>
        /// Sale flats and VK posts are kept this many days.
        /// </summary>
        public const int ArchiveTermLong = 90;

        /// <summary>
        /// How often the lists redraw their "found ... ago" texts.
        /// </summary>
        public const int RefreshViewDelaySec = 60;

        /// <summary>
        /// The app's id in the store, which is its package name.
        /// </summary>
        public const string StoreAppId = "com.zenremex.app";
    }
}
