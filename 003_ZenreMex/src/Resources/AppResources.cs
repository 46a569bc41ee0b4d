using ZenreMex.Utils.Extensions;

namespace ZenreMex.Resources
{
    /// <summary>
    /// The translated texts the settings page and the premium banner name in code, by their keys in the Wording tables,
    /// in the language shown now.
    /// </summary>
    public static class AppResources
    {
        public static string RestartRequired => Text(nameof(RestartRequired));
        public static string Exited => Text(nameof(Exited));
        public static string Cleared => Text(nameof(Cleared));
        public static string LogsSent => Text(nameof(LogsSent));
        public static string OK => Text(nameof(OK));
        public static string DoneRestoreHidden => Text(nameof(DoneRestoreHidden));
        public static string NoHiddenAds => Text(nameof(NoHiddenAds));
        public static string EmailFormat => Text(nameof(EmailFormat));
        public static string English => Text(nameof(English));
        public static string Polish => Text(nameof(Polish));
        public static string Ukrainian => Text(nameof(Ukrainian));
        public static string Russian => Text(nameof(Russian));
        public static string Belarussian => Text(nameof(Belarussian));
        public static string Belaruskaja => Text(nameof(Belaruskaja));
        public static string Georgian => Text(nameof(Georgian));
        public static string CantConnectToBilling => Text(nameof(CantConnectToBilling));

        private static string Text(string key) => TranslateExtension.ProvideValue(key);
    }
}
