using System;
using System.Threading.Tasks;
using ZenreMex.Helpers;

namespace ZenreMex.Utils
{
    /// <summary>
    /// Sends the app's state (the filter, the language, premium and the last update) to the team's
    /// chat, under the device header, to look into a user's problem.
    /// </summary>
    public static class DiagnosticsSender
    {
        public static Task SendDiagnostics() => Task.Run(() => new TgHelper().PostToChat(Describe()));

        private static string Describe() => string.Join(Environment.NewLine,
            "Diagnostics:",
            $"Region: {SettingsSaver.Region}. AdType: {SettingsSaver.AdType}. Language: {SettingsSaver.DisplayLanguage}.",
            $"Premium: {SettingsSaver.IsPremiumUser}. WithPhotoOnly: {SettingsSaver.WithPhotoOnly}. MaxPins: {SettingsSaver.MaxPins}.",
            $"LastUpdated: {SettingsSaver.LastUpdated:o}. SecondsOffset: {SettingsSaver.SecondsOffset}.",
            $"Server: {Web.DataProvider.BaseAddress}");
    }
}
