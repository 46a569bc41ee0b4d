using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZenreMex.Droid.Implementation;
using ZenreMex.Droid.Services;
using ZenreMex.Messages;
using ZenreMex.Messages.Ads;
using ZenreMex.Messages.Services;

namespace ZenreMex.Droid
{
    /// <summary>
    /// The app's one activity: starts Xamarin.Forms with the screen's size and font scale, loads
    /// App, starts or stops the update and refresh services and plays the ads when the app asks for it.
    /// </summary>
    [Activity(Label = "ZenreMex", Icon = "@drawable/app_icon", Theme = "@style/MainTheme", MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);

            // App sizes its fonts and cells from these, in Xamarin.Forms units (pixels / density).
            var metrics = Resources.DisplayMetrics;
            App.ScreenWidth = (int)(metrics.WidthPixels / metrics.Density);
            App.ScreenHeight = (int)(metrics.HeightPixels / metrics.Density);
            App.FontScale = Resources.Configuration.FontScale;

            SubscribeServiceMessages();
            LoadApplication(new App());
        }

        /// <summary>
        /// App.SendMessage sends under the message's class name. The subscriptions outlive OnDestroy, so
        /// the stop messages that MainApplication sends on destroy still stop the services.
        /// </summary>
        private void SubscribeServiceMessages()
        {
            Subscribe<StartAutoUpdateTaskMessage>(() => StartService(new Intent(this, typeof(AutoUpdateService))));
            Subscribe<StopAutoUpdateTaskMessage>(() => StopService(new Intent(this, typeof(AutoUpdateService))));
            Subscribe<StartRefreshViewMessage>(() => StartService(new Intent(this, typeof(RefreshViewService))));
            Subscribe<StopRefreshViewMessage>(() => StopService(new Intent(this, typeof(RefreshViewService))));
            // The pushes switch and the premium popups register the stored token with their pushes flag.
            Subscribe<SendDeviceTokenMessage>(message => AutoUpdateService._signalRClient?.RegisterDeviceToken(message.IsActive));

            // The rewarded ad of the details reports whether it was watched to the end, unless this
            // activity is gone by then; the ad asked for after enough listings and the banner need no answer.
            Subscribe<ShowAdMessage>(async () =>
            {
                var watched = await AdSdk.Play();
                if (!IsDestroyed)
                    App.SendMessage(new AdWatchedMessage(watched), GetType());
            });
            Subscribe<AdRequestMessage>(() => AdSdk.Play());
            Subscribe<ShowBannerMessage>(message => AdSdk.ShowBanner(message.Show));
        }

        private void Subscribe<T>(System.Action action) where T : class => Subscribe<T>(_ => action());

        private void Subscribe<T>(System.Action<T> action) where T : class
        {
            MessagingCenter.Unsubscribe<T>(this, typeof(T).Name);
            MessagingCenter.Subscribe<T>(this, typeof(T).Name, action);
        }
    }
}
