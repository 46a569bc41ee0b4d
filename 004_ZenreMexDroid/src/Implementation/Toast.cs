using Android.App;
using Android.Views;
using Android.Widget;
using ZenreMex.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(ZenreMex.Droid.Implementation.Toast))]

namespace ZenreMex.Droid.Implementation
{
    /// <summary>
    /// Android toasts; the centred style shows the long one in the middle of the screen.
    /// </summary>
    public class Toast : IToast
    {
        public void ShortAlert(string message)
        {
            Android.Widget.Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
        }

        public void LongAlert(string message, bool centerScreenStyle)
        {
            var toast = Android.Widget.Toast.MakeText(Application.Context, message, ToastLength.Long);
            if (centerScreenStyle)
            {
                toast.SetGravity(GravityFlags.Center, 0, 0);
            }
            toast.Show();
        }
    }
}
