using Xamarin.Forms;

namespace ZenreMex.Utils
{
    /// <summary>
    /// Platform services that the settings page reaches through DependencyServiceExt.
    /// </summary>
    public static class DependencyServiceExt
    {
        public static T Get<T>() where T : class => DependencyService.Get<T>();
    }

    /// <summary>
    /// The platform's crash log file.
    /// </summary>
    public interface ICrashLogManager
    {
        string GetFilePath();
    }
}
