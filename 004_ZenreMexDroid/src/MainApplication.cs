/*
 * Sets up global crash reporting and activity lifecycle tracking for the Android app. OnCreate
 * subscribes three unhandled-exception handlers, then registers the instance for its own activity
 * lifecycle callbacks. Each handler writes a critical entry through CrashLogManager and then
 * passes the exception to the shared static TgHelper. The lifecycle callbacks keep
 * CrossCurrentActivity pointing at the latest activity and maintain a foreground flag. They also
 * send messages through App.SendMessage to refresh views, stop updates, or post news.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Android.OS;
using Plugin.CurrentActivity;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Droid.Implementation;
using ZenreMex.Helpers;
using ZenreMex.Messages;
using ZenreMex.Messages.Services;
using ZenreMex.Utils.Log;
using Java.Util.Concurrent.Atomic;
using Task = System.Threading.Tasks.Task;

namespace ZenreMex.Droid
{
	[MetaData("com.google.android.maps.v2.API_KEY", Value = "YOUR_GOOGLE_MAPS_API_KEY")]
	[Application(Label = "Flatty", Icon = "@drawable/app_icon", Theme = "@style/MainTheme", ResizeableActivity = true)]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Created once in the static constructor, so OnCreate's catch block and every handler can
        /// use it.
        /// </summary>
        private static readonly TgHelper _tgHelper;

        static MainApplication() 
            => _tgHelper = new TgHelper();

        protected MainApplication()
        { }

        /// <summary>
        /// Constructor taking a JNI handle, which the Xamarin runtime uses to wrap the existing
        /// Java-side instance.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) 
            : base(handle, transfer)
        { }

        /// <summary>
        /// Set to true in OnActivityResumed and false in OnActivityPaused; it is atomic so any
        /// thread can read it.
        /// </summary>
        public readonly AtomicBoolean AppProbablyInForeground = new AtomicBoolean(false);
        public override void OnCreate()
        {
			try
			{
                // Unsubscribing before subscribing leaves exactly one subscription, even if this
                // code runs again.
                AndroidEnvironment.UnhandledExceptionRaiser -= UnhandledExceptionRaiser;
                AndroidEnvironment.UnhandledExceptionRaiser += UnhandledExceptionRaiser;

                AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

                System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

                RegisterActivityLifecycleCallbacks(this);
                base.OnCreate();
			}
			catch (Exception e)
			{
                // Setup failures are reported here instead of propagating out of OnCreate.
                _tgHelper.PostToChat(e);
			}
        }

        private async void TaskSchedulerOnUnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            await new CrashLogManager().LogMsg(Level.Critical, e.Exception.GetType().ToString(), e.Exception.ToString());
            _tgHelper.PostToChat(e.Exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex)
            {
                // Wait blocks until the log write finishes, before the process goes down.
                new CrashLogManager().LogMsg(Level.Critical, ex.GetType().ToString(), ex.ToString()).Wait();
                _tgHelper.PostToChat(ex);
            }
        }

        private static void UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs unhandledExceptionEventArgs)
        {
            new CrashLogManager().LogMsg(Level.Critical, unhandledExceptionEventArgs.Exception.GetType().ToString(), unhandledExceptionEventArgs.Exception.ToString()).Wait();
            _tgHelper.PostToChat(unhandledExceptionEventArgs.Exception);
        }

        public override void OnTerminate()
		{
			base.OnTerminate();
			UnregisterActivityLifecycleCallbacks(this);
		}
		
		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			CrossCurrentActivity.Current.Init(activity, savedInstanceState);
			CrossCurrentActivity.Current.Activity = activity;

			 // This is fire-and-forget, and every created activity schedules its own copy. Two
			 // activity creations therefore send two SystemNewsMessage posts, each 20000 ms after
			 // its own creation.
			 Task.Run(async () =>
            {
                await Task.Delay(20000);
                App.SendMessage(new SystemNewsMessage(), GetType());
            }).Forget();
        }
		
		public void OnActivityDestroyed(Activity activity)
		{
			// These flags are cleared when any activity is destroyed, not only MainActivity.
			App.FlatsPageIsInited = false;
			App.FavoriteFlatsPageIsInited = false;
			App.FlatsVkPageIsInited = false;

			// The stop messages are sent only when the destroyed activity is a MainActivity and
			// IsDestroyed is already true.
			if (activity is MainActivity && activity.IsDestroyed)
			{
				App.SendMessage(new StopAutoUpdateTaskMessage(), GetType());
				App.SendMessage(new StopRefreshViewMessage(), GetType());
			}
		}
		
		public void OnActivityPaused(Activity activity)
		{
			AppProbablyInForeground.Set(false);
		}
		
		public void OnActivityResumed(Activity activity)
		{
			AppProbablyInForeground.Set(true);
			CrossCurrentActivity.Current.Activity = activity;
			// Each resume, including a return from the background, asks the views to refresh.
			App.SendMessage(new RefreshViewMessage(), GetType());
		}
		
		public void OnActivitySaveInstanceState(Activity activity, Bundle outState){ }
		
		public void OnActivityStarted(Activity activity)
		{
			CrossCurrentActivity.Current.Activity = activity;
		}
		
		public void OnActivityStopped(Activity activity){}
	}
}
