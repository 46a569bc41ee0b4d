using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Settings;
using Xamarin.Forms;
using ZenreMex.Utils;

[assembly: Dependency(typeof(ZenreMex.Utils.Log.CrashLogManager))]

namespace ZenreMex.Utils.Log
{
    public enum Level
    {
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }

    /// <summary>
    /// The crash log: one line per entry (time, level, tag, text) appended to crash.log in the data
    /// folder. Settings' "send logs" uploads that file and then deletes it.
    /// </summary>
    public class CrashLogManager : ICrashLogManager
    {
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        public string GetFilePath() => Path.Combine(CrossSettings.DataFolder, "crash.log");

        public async Task LogMsg(Level level, string tag, string text)
        {
            var entry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {tag}: {text}{Environment.NewLine}";
            await Gate.WaitAsync().ConfigureAwait(false);
            try
            {
                Directory.CreateDirectory(CrossSettings.DataFolder);
                using (var writer = new StreamWriter(GetFilePath(), true))
                {
                    await writer.WriteAsync(entry).ConfigureAwait(false);
                }
            }
            finally
            {
                Gate.Release();
            }
        }
    }
}
