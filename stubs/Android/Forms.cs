// Stand-in for Android (Xamarin.Android): what Xamarin.Forms.Platform.Android gives Xamarin.Forms -
// Forms.Init (platform services on the main thread, device info from the played screen, system styles,
// renderer registration), FormsAppCompatActivity (LoadApplication and the app's start/sleep/resume), and
// the renderer base classes with ColorExtensions. Renderers run their element-changed, property-changed,
// layout and draw code against the stand-in views; nothing is drawn on a screen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.Design.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using IMenuItem = Android.Views.IMenuItem;

namespace Android.Support.V7.App
{
    /// <summary>
    /// Declares no members of its own, unlike the support library's AppCompatActivity, which adds
    /// the app-compat delegate, its own action bar and toolbar support.
    /// </summary>
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals)
            : base(handler, target, supportedVisuals)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static AContext Context { get; private set; }

        /// <summary>
        /// Gives Xamarin.Forms a platform: services that run on the main thread, the screen as device
        /// info, the phone idiom, the system text styles, and the renderers and dependencies that loaded
        /// assemblies export.
        /// </summary>
        public static void Init(AContext activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here, unlike Xamarin.Forms on Android, which picks Tablet
            // for large screens from the device configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            // Flow direction is fixed to left-to-right, unlike Xamarin.Forms on Android, which
            // takes it from the configuration's layout direction.
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new AndroidSystemResources());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        /// <summary>Xamarin.Forms' default colour (no colour) becomes transparent.</summary>
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault)
                return AColor.Transparent;
            return new AColor((int)Math.Round(self.R * 255), (int)Math.Round(self.G * 255), (int)Math.Round(self.B * 255), (int)Math.Round(self.A * 255));
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
        where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// Makes the renderer registered for the element's type (ExportRenderer), or the default one, and
        /// gives it the element.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                type = element is TabbedPage ? typeof(AppCompat.TabbedPageRenderer)
                    : element is Frame ? typeof(FrameRenderer)
                    : typeof(DefaultRenderer);
            }
            var withContext = type.GetConstructor(new[] { typeof(AContext) });
            var renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { context }) : Activator.CreateInstance(type, true));
            renderer.SetElement(element);
            renderers.Remove(element);
            renderers.Add(element, renderer);
            return renderer;
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return element != null && renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer
        where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context)
            : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            if (element != null)
                UpdateBackgroundColor();
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, e);
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                UpdateBackgroundColor();
        }

        protected virtual void UpdateBackgroundColor()
        {
            SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }

        /// <summary>Children fill the renderer.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (var i = 0; i < ChildCount; i++)
                GetChildAt(i).Layout(0, 0, r - l, b - t);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(AContext context)
            : base(context)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : AView
    {
        protected ViewRenderer(AContext context)
            : base(context)
        {
        }

        [Obsolete("Use ViewRenderer(Context) instead.")]
        protected ViewRenderer()
            : base(Forms.Context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }

    /// <summary>The legacy frame renderer: its background keeps the frame's colour, corner radius and border.</summary>
    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(AContext context)
            : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Frame.CornerRadiusProperty.PropertyName || e.PropertyName == Frame.BorderColorProperty.PropertyName)
                UpdateBackgroundColor();
        }

        protected override void UpdateBackgroundColor()
        {
            var drawable = new global::Android.Graphics.Drawables.GradientDrawable();
            drawable.SetColor(Element.BackgroundColor.ToAndroid());
            drawable.SetCornerRadius(Element.CornerRadius * Resources.DisplayMetrics.Density);
            if (!Element.BorderColor.IsDefault)
                drawable.SetStroke((int)Math.Ceiling(Resources.DisplayMetrics.Density), Element.BorderColor.ToAndroid());
            SetBackground(drawable);
        }
    }

    /// <summary>
    /// The activity that hosts a Xamarin.Forms application: LoadApplication makes it Application.Current
    /// and shows its MainPage through a renderer; the activity's first start sends the app's start,
    /// pausing sends sleep and resuming after a pause sends resume.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        Application application;
        bool appStarted;
        bool paused;

        /// <summary>
        /// These resource ids are stored but never read in this stub, unlike Xamarin.Forms, whose
        /// activity inflates them as the toolbar and the tab layout.
        /// </summary>
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        /// <summary>The renderer of the page on show (the application's MainPage).</summary>
        public IVisualElementRenderer PageRenderer { get; private set; }

        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            if (this.application != null)
                this.application.PropertyChanged -= OnApplicationPropertyChanged;
            this.application = application;
            Xamarin.Forms.Application.Current = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            ShowPage(application.MainPage);
            if (State >= global::Android.App.ActivityState.Started && !appStarted)
                StartApplication();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                ShowPage(application.MainPage);
        }

        void ShowPage(Page page)
        {
            if (PageRenderer != null)
            {
                (PageRenderer.Element as Page)?.SendDisappearing();
                PageRenderer.Dispose();
                PageRenderer = null;
            }
            if (page == null)
                return;
            PageRenderer = Platform.CreateRendererWithContext(page, this);
            var metrics = Resources.DisplayMetrics;
            PageRenderer.View.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            page.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density));
            page.SendAppearing();
            if (page is NavigationPage navigation)
            {
                // The page on top of the navigation stack gets its own renderer, as on a phone.
                var shown = navigation.CurrentPage;
                navigation.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != nameof(NavigationPage.CurrentPage) || navigation.CurrentPage == shown)
                        return;
                    // A push or pop: the page left disappears and the page on top appears.
                    shown?.SendDisappearing();
                    shown = navigation.CurrentPage;
                    RenderCurrent(navigation);
                    shown?.SendAppearing();
                };
                RenderCurrent(navigation);
            }
        }

        void RenderCurrent(NavigationPage navigation)
        {
            if (navigation.CurrentPage != null && Platform.GetRenderer(navigation.CurrentPage) == null)
                Platform.CreateRendererWithContext(navigation.CurrentPage, this);
        }

        void StartApplication()
        {
            appStarted = true;
            application.SendStart();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application != null && !appStarted)
                StartApplication();
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (application != null)
            {
                paused = true;
                application.SendSleep();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application != null && paused)
            {
                paused = false;
                application.SendResume();
            }
        }

        protected override void OnDestroy()
        {
            if (application != null)
                application.PropertyChanged -= OnApplicationPropertyChanged;
            PageRenderer?.Dispose();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !UiThread.IsCurrent;

        public OSAppTheme RequestedTheme =>
            (AndroidHostResources.Configuration.UiMode & global::Android.Content.Res.UiMode.NightMask) == global::Android.Content.Res.UiMode.NightYes
                ? OSAppTheme.Dark : OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        static global::Android.Content.Res.Resources AndroidHostResources => global::Android.App.AndroidHost.Resources;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        public Ticker CreateTicker() => new UiTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Text sizes in sp, as the phone's type scale gives them.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        /// <summary>The played phone has no named system colours.</summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore(global::Android.App.AndroidHost.Directory("isolated").Path);

        public void OpenUriAction(Uri uri)
        {
            // The URI is only added to AndroidHost.OpenedUris and no activity is started, unlike
            // Xamarin.Forms on Android, which starts a view intent for it.
            lock (global::Android.App.AndroidHost.OpenedUris)
            {
                global::Android.App.AndroidHost.OpenedUris.Add(uri);
            }
        }

        public void QuitApplication()
        {
            foreach (var activity in global::Android.App.AndroidHost.Activities)
                activity.Finish();
        }

        /// <summary>Nothing is measured, so a native view asks only for what the element requests.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Only WidthRequest and HeightRequest are used, each floored at 0, and the constraints
            // are ignored; Xamarin.Forms on Android measures the element's native view instead.
            // For example, a WidthRequest of -1 gives a width of 0.
            return new SizeRequest(new Size(Math.Max(0, view.WidthRequest), Math.Max(0, view.HeightRequest)));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            UiThread.PostDelayed(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, interval);
        }
    }

    /// <summary>Animation frames: about 60 a second, signalled on the main thread while enabled.</summary>
    sealed class UiTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => UiThread.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class IsolatedStore : IIsolatedStorageFile
    {
        readonly string root;

        public IsolatedStore(string root)
        {
            this.root = root;
        }

        string Full(string path) => Path.Combine(root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>The screen of the played phone (AndroidHost.Resources), read live.</summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics Metrics => global::Android.App.AndroidHost.Resources.DisplayMetrics;

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);

        public override double ScalingFactor => Metrics.Density;
    }

    /// <summary>The system text styles behind Device.Styles, sized by the named sizes.</summary>
    sealed class AndroidSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            Add(dictionary, Device.Styles.TitleStyleKey, NamedSize.Title);
            Add(dictionary, Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
            Add(dictionary, Device.Styles.BodyStyleKey, NamedSize.Body);
            Add(dictionary, Device.Styles.CaptionStyleKey, NamedSize.Caption);
            Add(dictionary, Device.Styles.ListItemTextStyleKey, NamedSize.Medium);
            Add(dictionary, Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
            return dictionary;
        }

        static void Add(ResourceDictionary dictionary, string key, NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            dictionary[key] = style;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// Tabs at the bottom: its first child is a BottomNavigationView whose menu has one item per child
    /// page (item id = page index, icon when the page has one). Selecting an item (SelectedItemId) makes
    /// that page current; a new current page selects its item.
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        BottomNavigationView bottomNavigation;

        public TabbedPageRenderer(AContext context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                e.OldElement.PagesChanged -= OnPagesChanged;
            if (bottomNavigation == null)
            {
                // The tab bar is always a bottom navigation view in this stub, unlike
                // Xamarin.Forms on Android, where tabs sit at the top unless the page asks for
                // bottom placement.
                bottomNavigation = new BottomNavigationView(Context);
                bottomNavigation.NavigationItemSelected += (s, a) => a.Handled = OnNavigationItemSelected(a.Item);
                AddView(bottomNavigation);
            }
            if (e.NewElement != null)
            {
                e.NewElement.PagesChanged += OnPagesChanged;
                BuildMenu();
                shownTab = e.NewElement.CurrentPage;
            }
        }

        void OnPagesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => BuildMenu();

        void BuildMenu()
        {
            var menu = bottomNavigation.Menu;
            menu.Clear();
            for (var i = 0; i < Element.Children.Count; i++)
            {
                var page = Element.Children[i];
                var item = menu.Add(0, i, i, page.Title);
                if (page.IconImageSource != null && !page.IconImageSource.IsEmpty)
                    item.SetIcon(new global::Android.Graphics.Drawables.Drawable());
            }
            SelectCurrent();
        }

        void SelectCurrent()
        {
            var index = Element.Children.IndexOf(Element.CurrentPage);
            if (index >= 0 && bottomNavigation.SelectedItemId != index)
                bottomNavigation.SelectedItemId = index;
        }

        Page shownTab;

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(TabbedPage.CurrentPage))
            {
                SelectCurrent();
                // As Android's renderer does: the tab left disappears and the tab shown appears.
                shownTab?.SendDisappearing();
                shownTab = Element.CurrentPage;
                shownTab?.SendAppearing();
            }
        }

        public virtual bool OnNavigationItemSelected(IMenuItem item)
        {
            if (Element == null || item.ItemId < 0 || item.ItemId >= Element.Children.Count)
                return false;
            Element.CurrentPage = Element.Children[item.ItemId];
            return true;
        }

        /// <summary>The tab bar takes 56 dp at the bottom.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var barHeight = (int)(56 * Resources.DisplayMetrics.Density);
            bottomNavigation?.Layout(0, b - t - barHeight, r - l, b - t);
        }
    }
}
