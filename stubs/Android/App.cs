// Stand-in for Android (Xamarin.Android): the application, activity, service, context, intent,
// bundle, resources and toast types that the Android head calls, and AndroidHost, through which
// a caller plays the OS (creates the application, drives activities through their lifecycle, starts
// services, raises crashes and push-token refreshes). Lifecycle calls run on the main thread (UiThread).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30
    }

    public static class Build
    {
        /// <summary>
        /// SdkInt here can be set by a caller and starts at Q (API 29), so
        /// AppVersionAndBuild.GetOsVersion gives "10" unless a caller changes it; on Android it is
        /// read-only and reports the device's own API level.
        /// </summary>
        public static class VERSION
        {
            /// <summary>The API level of the played phone; a caller may change it.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
        }
    }

    public interface IBinder
    {
    }

    /// <summary>Android's Bundle, as the lifecycle passes it; the app keeps nothing in it.</summary>
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
        LayoutDirection = 8192,
        FontScale = 0x40000000
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Sensor = 4
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
    }

    [Flags]
    public enum UiMode
    {
        NightNo = 16,
        NightYes = 32,
        NightMask = 48
    }

    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1;
        public UiMode UiMode { get; set; } = UiMode.NightNo;
    }

    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Content
{
    public class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The context is ignored and only the class is kept, unlike Android, whose ComponentName
        /// also takes the package name from the context.
        /// </summary>
        public ComponentName(Context context, Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public ComponentName Component { get; set; }
    }

    public abstract class Context : Java.Lang.Object
    {
        protected Context()
        {
        }

        protected Context(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// In this stub every context shares one Resources object: the screen starts at 1080 by
        /// 1920 pixels, density 3 and font scale 1, and AndroidHost.SetScreen changes it. On
        /// Android, each context gets its resources from its own package and configuration.
        /// </summary>
        public virtual Resources Resources => Android.App.AndroidHost.Resources;

        public virtual ComponentName StartService(Intent service)
        {
            return Android.App.AndroidHost.StartService(this, service);
        }

        public virtual bool StopService(Intent service)
        {
            return Android.App.AndroidHost.StopService(service.Component?.Type);
        }

        public virtual void StartActivity(Intent intent)
        {
            UiThread.Post(() => Android.App.AndroidHost.StartActivity(intent.Component.Type, null, intent));
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }

    public class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>The application context of the played phone (the created Application).</summary>
        public static Context Context => AndroidHost.Application;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
            {
                callbacks.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
            {
                callbacks.Remove(callback);
            }
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] current;
            lock (callbacks)
            {
                current = callbacks.ToArray();
            }
            foreach (var callback in current)
                call(callback);
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    /// <summary>
    /// An activity. Its base On* methods inform the application's lifecycle callbacks, as Android's do,
    /// so an override must call the base method.
    /// </summary>
    public class Activity : ContextWrapper
    {
        public Application Application => AndroidHost.Application;
        public Intent Intent { get; set; }
        public bool IsDestroyed { get; private set; }
        public ActivityState State { get; internal set; }

        public void Finish()
        {
            UiThread.Post(() => AndroidHost.DestroyActivity(this));
        }

        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        internal void PerformCreate(Bundle bundle)
        {
            State = ActivityState.Created;
            OnCreate(bundle);
        }

        internal void PerformStart()
        {
            State = ActivityState.Started;
            OnStart();
        }

        internal void PerformResume()
        {
            State = ActivityState.Resumed;
            OnResume();
        }

        internal void PerformPause()
        {
            State = ActivityState.Paused;
            OnPause();
        }

        internal void PerformStop()
        {
            State = ActivityState.Stopped;
            OnStop();
            var outState = new Bundle();
            OnSaveInstanceState(outState);
            Application?.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        }

        internal void PerformDestroy()
        {
            State = ActivityState.Destroyed;
            IsDestroyed = true;
            OnDestroy();
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : ContextWrapper
    {
        protected Service()
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Application Application => AndroidHost.Application;

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>
    /// Plays the OS for the app: there is no phone, so a caller (a launcher or a test) uses this to
    /// create the application, move activities through their lifecycle, start and stop services,
    /// raise a crash or a push-token refresh, and set the screen. Each call runs its Android callbacks
    /// on the main thread and returns when they have returned.
    /// </summary>
    public static class AndroidHost
    {
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<Service> services = new List<Service>();
        static int startId;

        public const string InstanceIdEvent = "com.google.firebase.INSTANCE_ID_EVENT";

        public static Application Application { get; private set; }
        public static Resources Resources { get; } = NewResources();

        /// <summary>Where the app's isolated storage is made.</summary>
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "android-host");

        /// <summary>Activities created and not yet destroyed, oldest first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (activities)
                {
                    return activities.ToArray();
                }
            }
        }

        /// <summary>Services started and not yet stopped.</summary>
        public static IReadOnlyList<Service> RunningServices
        {
            get
            {
                lock (services)
                {
                    return services.ToArray();
                }
            }
        }

        /// <summary>Uris the app asked the OS to open.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        static Resources NewResources()
        {
            var resources = new Resources();
            SetScreen(resources, 1080, 1920, 3f, 1f);
            return resources;
        }

        static void SetScreen(Resources resources, int widthPixels, int heightPixels, float density, float fontScale)
        {
            var metrics = resources.DisplayMetrics;
            metrics.WidthPixels = widthPixels;
            metrics.HeightPixels = heightPixels;
            metrics.Density = density;
            resources.Configuration.FontScale = fontScale;
        }

        public static void SetScreen(int widthPixels, int heightPixels, float density, float fontScale = 1f)
        {
            SetScreen(Resources, widthPixels, heightPixels, density, fontScale);
        }

        internal static Java.IO.File Directory(string name)
        {
            var path = Path.Combine(DataPath, name);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// Makes the application object (through its (IntPtr, JniHandleOwnership) constructor when it has
        /// one, otherwise its parameterless one) and runs its OnCreate.
        /// </summary>
        public static Application CreateApplication(Type applicationType)
        {
            return UiThread.Invoke(() =>
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var activation = applicationType.GetConstructor(flags, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
                var app = activation != null
                    ? (Application)activation.Invoke(new object[] { Handles.Reserve(), JniHandleOwnership.DoNotTransfer })
                    : (Application)Activator.CreateInstance(applicationType, true);
                Application = app;
                app.OnCreate();
                return app;
            });
        }

        public static T CreateApplication<T>()
            where T : Application
        {
            return (T)CreateApplication(typeof(T));
        }

        /// <summary>Creates an activity and takes it through OnCreate, OnStart and OnResume.</summary>
        public static Activity StartActivity(Type activityType, Bundle savedInstanceState = null, Intent intent = null)
        {
            return UiThread.Invoke(() =>
            {
                if (Application == null)
                    Application = new Application();
                var activity = (Activity)Activator.CreateInstance(activityType, true);
                activity.Intent = intent ?? new Intent(Application, activityType);
                lock (activities)
                {
                    activities.Add(activity);
                }
                activity.PerformCreate(savedInstanceState);
                activity.PerformStart();
                activity.PerformResume();
                return activity;
            });
        }

        public static T StartActivity<T>(Bundle savedInstanceState = null, Intent intent = null)
            where T : Activity
        {
            return (T)StartActivity(typeof(T), savedInstanceState, intent);
        }

        public static void PauseActivity(Activity activity)
        {
            UiThread.Invoke(() =>
            {
                if (activity.State == ActivityState.Resumed)
                    activity.PerformPause();
            });
        }

        /// <summary>Brings a paused or stopped activity back: OnStart (if it was stopped), then OnResume.</summary>
        public static void ResumeActivity(Activity activity)
        {
            UiThread.Invoke(() =>
            {
                if (activity.State == ActivityState.Stopped)
                    activity.PerformStart();
                if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started)
                    activity.PerformResume();
            });
        }

        /// <summary>Pauses the activity if needed, then OnStop and OnSaveInstanceState.</summary>
        public static void StopActivity(Activity activity)
        {
            UiThread.Invoke(() =>
            {
                PauseActivity(activity);
                if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started)
                    activity.PerformStop();
            });
        }

        public static void DestroyActivity(Activity activity)
        {
            UiThread.Invoke(() =>
            {
                if (activity.State == ActivityState.Destroyed)
                    return;
                // Each destroy here goes through StopActivity, so OnSaveInstanceState and the
                // save-instance-state callbacks run even for an activity that is finishing;
                // Android does not save instance state for an activity that is being finished.
                StopActivity(activity);
                activity.PerformDestroy();
                lock (activities)
                {
                    activities.Remove(activity);
                }
            });
        }

        /// <summary>
        /// Raises AndroidEnvironment.UnhandledExceptionRaiser as the runtime does for an exception that
        /// nothing caught; returns whether a handler set Handled.
        /// </summary>
        public static bool RaiseUnhandledException(Exception exception)
        {
            return UiThread.Invoke(() => AndroidEnvironment.Raise(exception));
        }

        internal static ComponentName StartService(Context context, Intent intent)
        {
            var type = intent.Component?.Type;
            if (type == null)
                return null;
            UiThread.Post(() =>
            {
                var service = RunningServices.FirstOrDefault(s => s.GetType() == type);
                if (service == null)
                {
                    service = (Service)Activator.CreateInstance(type, true);
                    lock (services)
                    {
                        services.Add(service);
                    }
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, ++startId);
            });
            return intent.Component;
        }

        internal static bool StopService(Type type)
        {
            var service = RunningServices.FirstOrDefault(s => s.GetType() == type);
            if (service == null)
                return false;
            lock (services)
            {
                services.Remove(service);
            }
            UiThread.Post(service.OnDestroy);
            return true;
        }

        /// <summary>
        /// Gives the phone a new push token and delivers the refresh to each FirebaseInstanceIdService that
        /// the app declares for the instance-id event ([Service] with that [IntentFilter]): the service is
        /// made, OnCreate, OnTokenRefresh on a worker thread as Firebase does, then OnDestroy.
        /// </summary>
        public static void RefreshPushToken(string token)
        {
            Firebase.Iid.FirebaseInstanceId.Instance.Token = token;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            if (Application != null && !assemblies.Contains(Application.GetType().Assembly))
                assemblies.Add(Application.GetType().Assembly);
            var types = assemblies.Where(a => !a.IsDynamic).SelectMany(LoadableTypes)
                .Where(t => typeof(Firebase.Iid.FirebaseInstanceIdService).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttribute<ServiceAttribute>() != null
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(InstanceIdEvent)));
            foreach (var type in types)
            {
                var service = UiThread.Invoke(() =>
                {
                    var s = (Firebase.Iid.FirebaseInstanceIdService)Activator.CreateInstance(type, true);
                    s.OnCreate();
                    return s;
                });
                Task.Run(() => service.OnTokenRefresh()).Wait();
                UiThread.Invoke(service.OnDestroy);
            }
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Context context)
            : base(context)
        {
        }
    }

    /// <summary>A toast: Show records it (the last one in LastText, all in Shown); nothing is displayed.</summary>
    public class Toast : Java.Lang.Object
    {
        public static readonly List<Toast> Shown = new List<Toast>();

        public static string LastText { get; private set; }

        public string Text { get; private set; }
        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast { Text = text, Duration = duration };
        }

        /// <summary>
        /// The gravity and offsets are ignored in this stub, so the centred style of LongAlert
        /// changes nothing here; on Android, SetGravity sets where the toast appears on the screen.
        /// </summary>
        public void SetGravity(Android.Views.GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        public void Show()
        {
            lock (Shown)
            {
                Shown.Add(this);
                LastText = Text;
            }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The phone's push token; AndroidHost.RefreshPushToken sets it.</summary>
        public string Token { get; set; }
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }
}

namespace Plugin.CurrentActivity
{
    using Android.App;

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    /// <summary>
    /// Follows the current activity through the application's lifecycle callbacks, registered once by
    /// Init.
    /// </summary>
    class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
    {
        WeakReference<Activity> current = new WeakReference<Activity>(null);
        Application registeredWith;

        public Activity Activity
        {
            get => current.TryGetTarget(out var a) ? a : null;
            set => current = new WeakReference<Activity>(value);
        }

        void Init(Application application)
        {
            if (application == null || application == registeredWith)
                return;
            registeredWith?.UnregisterActivityLifecycleCallbacks(this);
            application.RegisterActivityLifecycleCallbacks(this);
            registeredWith = application;
        }

        public void Init(Activity activity, Bundle bundle)
        {
            Init(activity.Application);
            Activity = activity;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityDestroyed(Activity activity) { }
        public void OnActivityPaused(Activity activity) => Activity = activity;
        public void OnActivityResumed(Activity activity) => Activity = activity;
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityStarted(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
    }
}
