using System.IO;
using Plugin.CurrentActivity;
using Plugin.Settings;
using ZenreMex.DataBase;

[assembly: Xamarin.Forms.Dependency(typeof(ZenreMex.Droid.Implementation.SqLite))]

namespace ZenreMex.Droid.Implementation
{
    /// <summary>
    /// Deletes a damaged database (LiteDbEngine's ZenreMex.db in the data folder, with its log file)
    /// and closes the app, which starts with a new one next time.
    /// </summary>
    public class SqLite : ISqLite
    {
        public void DropDataBaseFileAndExit()
        {
            foreach (var name in new[] { "ZenreMex.db", "ZenreMex-log.db" })
            {
                File.Delete(Path.Combine(CrossSettings.DataFolder, name));
            }
            CrossCurrentActivity.Current.Activity?.Finish();
        }
    }
}
