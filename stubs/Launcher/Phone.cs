// Replaces the phone: plays what Android does to start the program (data folder, screen, the
// application, the launcher activity, its pause/resume/stop) and what a person does on the screen
// (reads the visible texts of the page on top, taps a text). Used by the launcher and by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZenreMex.Droid;
using ZenreMex.Helpers;
using ZenreMex.Web;

namespace Launcher
{
    public class Phone
    {
        static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(View) }, null);

        public MainApplication Application { get; private set; }
        public MainActivity Activity { get; private set; }

        /// <summary>True once the activity is destroyed (stopped, or finished by the app).</summary>
        public bool Finished => Activity == null || Activity.State == ActivityState.Destroyed;

        /// <summary>
        /// Starts the program: a null data folder or server keeps the default (ZENREMEX_DATA,
        /// ZENREMEX_SERVER). The phone's screen is 1080x1920 pixels at density 2.625.
        /// </summary>
        public void Start(string dataFolder = null, string serverUrl = null)
        {
            if (!string.IsNullOrEmpty(dataFolder))
            {
                CrossSettings.DataFolder = Path.GetFullPath(dataFolder);
            }
            if (!string.IsNullOrEmpty(serverUrl))
            {
                DataProvider.BaseAddress = serverUrl.TrimEnd('/') + "/";
            }
            // The server replacement plays the outside services too: Telegram, DeepL and Google.
            TgHelper.BotApiUrl = GoogleTranslateHelper.Url = DataProvider.BaseAddress;
            DeeplTranslateHelper.Url = DataProvider.BaseAddress + "v2/translate";
            AndroidHost.DataPath = Path.Combine(CrossSettings.DataFolder, "android");
            AndroidHost.SetScreen(1080, 1920, 2.625f);
            Application = AndroidHost.CreateApplication<MainApplication>();
            Activity = AndroidHost.StartActivity<MainActivity>();
            Settle();
        }

        public void Pause() => Lifecycle(AndroidHost.PauseActivity);

        public void Resume() => Lifecycle(AndroidHost.ResumeActivity);

        /// <summary>Pauses, stops and destroys the activity, and lets what that sends run.</summary>
        public void Stop() => Lifecycle(AndroidHost.DestroyActivity);

        void Lifecycle(Action<Activity> step)
        {
            if (!Finished)
            {
                step(Activity);
            }
            Settle();
        }

        /// <summary>Waits (up to a few seconds) until the main thread has nothing left to do.</summary>
        public static void Settle(int milliseconds = 3000) => UiThread.WaitIdle(milliseconds);

        /// <summary>The page on top: the last popup, else the last modal page, else the current page of the main page.</summary>
        public Page CurrentPage => UiThread.Invoke(() =>
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                return popups[popups.Count - 1];
            }
            var page = Xamarin.Forms.Application.Current?.MainPage;
            var modals = page?.Navigation.ModalStack;
            if (modals != null && modals.Count > 0)
            {
                page = modals[modals.Count - 1];
            }
            while (true)
            {
                if (page is NavigationPage navigation && navigation.CurrentPage != null)
                {
                    page = navigation.CurrentPage;
                }
                else if (page is TabbedPage tabs && tabs.CurrentPage != null)
                {
                    page = tabs.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        });

        /// <summary>The texts of the visible labels and buttons of the page on top, in tree order.</summary>
        public List<string> Texts() => UiThread.Invoke(() =>
            Visible(CurrentPage).Select(TextOf).Where(t => !string.IsNullOrEmpty(t)).ToList());

        /// <summary>
        /// Taps the first visible view whose text is the given one: a button is clicked; otherwise the tap
        /// gestures of the view or of its nearest ancestor with any run. False when nothing takes the tap.
        /// </summary>
        public bool Tap(string text)
        {
            var tapped = UiThread.Invoke(() =>
            {
                var view = Visible(CurrentPage).OfType<View>().FirstOrDefault(v => TextOf(v) == text);
                if (view is Button button)
                {
                    if (!button.IsEnabled)
                    {
                        return false;
                    }
                    button.SendClicked();
                    return true;
                }
                for (var element = view as Element; element is View target; element = element.Parent)
                {
                    var taps = target.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList();
                    if (taps.Count > 0 && target.IsEnabled)
                    {
                        taps.ForEach(t => SendTapped.Invoke(t, new object[] { target }));
                        return true;
                    }
                }
                return false;
            });
            Settle();
            return tapped;
        }

        static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.Text ?? label.FormattedText?.ToString();
                case Button button:
                    return button.Text;
                default:
                    return null;
            }
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
