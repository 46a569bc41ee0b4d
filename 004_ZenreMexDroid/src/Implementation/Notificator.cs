using System.Collections.Generic;
using ZenreMex.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenreMex.Droid.Implementation.Notificator))]

namespace ZenreMex.Droid.Implementation
{
    /// <summary>
    /// The app's notifications in the status bar, by id; cancelling "" (or null) clears them all.
    /// </summary>
    public class Notificator : INotificator
    {
        private static readonly Dictionary<string, string> Shown = new Dictionary<string, string>();

        public static IReadOnlyDictionary<string, string> Notifications
        {
            get
            {
                lock (Shown)
                {
                    return new Dictionary<string, string>(Shown);
                }
            }
        }

        public void Notify(string id, string text)
        {
            lock (Shown)
            {
                Shown[id ?? string.Empty] = text;
            }
        }

        public void CancelNotify(string id)
        {
            lock (Shown)
            {
                if (string.IsNullOrEmpty(id))
                {
                    Shown.Clear();
                }
                else
                {
                    Shown.Remove(id);
                }
            }
        }
    }
}
