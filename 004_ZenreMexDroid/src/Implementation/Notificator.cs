using ZenreMex.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenreMex.Droid.Implementation.Notificator))]

namespace ZenreMex.Droid.Implementation
{
    /// <summary>
    /// The app's notifications in the status bar: it shows none here, so there is nothing to cancel.
    /// </summary>
    public class Notificator : INotificator
    {
        public void CancelNotify(string id)
        {
        }
    }
}
