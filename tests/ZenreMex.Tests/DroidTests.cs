/*
 * Plays the Android head's jobs through ProgramFixture and AndroidHost: crash logging and posting,
 * activity and service lifecycle, push-token sending through the admin/tokens list, renderers
 * drawn on a recording Canvas, touch reports, tab tints and ads that unlock a listing's phone.
 * Many checks read shared static state (SettingsSaver, App, AdSdk, AutoUpdateService), so ad tests
 * put the ad length back with CloseAds. Like AbuseTests, the class runs in the "Program"
 * collection on the shared fixture.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenreMex.Controls;
using ZenreMex.Controls.Toggle;
using ZenreMex.Droid.Implementation;
using ZenreMex.Droid.Renderers;
using ZenreMex.Droid.Services;
using ZenreMex.Helpers;
using ZenreMex.Messages;
using ZenreMex.Messages.Services;
using ZenreMex.Utils;
using ZenreMex.ViewModel;
using ZenreMex.Views;
using static ZenreMex.Tests.ProgramFixture;
using AColor = Android.Graphics.Color;
using Color = Xamarin.Forms.Color;

namespace ZenreMex.Tests
{
    /// <summary>
    /// The Android head's own jobs (issue 11): crash reports, activity bookkeeping, push-token
    /// refresh, renderers and ads, played through the program as the launcher starts it.
    /// </summary>
    [Collection("Program")]
    public class DroidTests
    {
        readonly ProgramFixture _program;

        public DroidTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>The messages of a chat of the Telegram replacement, as JSON text ("" while it has none).</summary>
        string Chat(string chatId)
        {
            // Result blocks until the reply comes; a failed status gives "", so a Contains on it
            // keeps Until polling.
            var response = _program.Server.GetAsync("admin/telegram/" + chatId).Result;
            return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "";
        }

        static string CrashLog()
        {
            // The log file may not exist before the first report, so "" stands for an empty log.
            var path = DependencyServiceExt.Get<ICrashLogManager>().GetFilePath();
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>A task that fails and that nobody observes; it is left for the collector.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FailUnobserved(string message)
        {
            // The task faults and is only waited on through its handle, which does not observe the
            // exception the way Wait or Result would; NoInlining keeps the task local to this
            // frame, so nothing holds it after return.
            var task = Task.Run(() => throw new InvalidOperationException(message));
            ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
        }

        /// <summary>
        /// Messages are sent through App.SendMessage inside OnMain, which needs a result, hence the
        /// 0.
        /// </summary>
        static void Send<T>(T message) where T : MessageBase => OnMain(() =>
        {
            App.SendMessage(message);
            return 0;
        });

        [Fact]
        public void BackgroundTaskException_EndsInTheCrashLog_AndInTheCrashChat()
        {
            _program.Start();
            var text = "Background failure " + Guid.NewGuid().ToString("N");

            FailUnobserved(text);

            Assert.True(Until(() =>
            {
                // Collecting and running finalizers lets the runtime finalize the faulted task and
                // raise TaskScheduler.UnobservedTaskException, which writes the log.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return CrashLog().Contains(text);
            }, 20000));
            // The line is logged as Critical with the AggregateException that wraps the task's
            // failure.
            Assert.Contains(" Critical System.AggregateException: ", CrashLog().Split('\n').First(l => l.Contains(text)));
            // The same text reaches the crash chat on the server.
            Assert.True(Until(() => Chat(TgHelper.ChatId).Contains(text)));
        }

        [Fact]
        public void AnExceptionOnTheJavaSide_IsLoggedEachTime_ButPostedOnce()
        {
            _program.Start();
            var text = "Java failure " + Guid.NewGuid().ToString("N");
            // A long message (a server's error page, say) is written to the log in more than one go.
            var message = text + " " + string.Concat(Enumerable.Repeat("Server error. ", 400));

            // The report is written before the call returns, so the asserts right after need no
            // wait.
            AndroidHost.RaiseUnhandledException(new Java.Lang.IllegalArgumentException(message));
            // The runtime ends the process once the handler returns: by then the report is out.
            Assert.Contains(text, CrashLog());
            Assert.Contains(text, Chat(TgHelper.ChatId));
            AndroidHost.RaiseUnhandledException(new Java.Lang.IllegalArgumentException(message));

            // Each of the two raises logs one line with the text, since only the first piece of
            // the long message holds it.
            Assert.True(Until(() => CrashLog().Split('\n').Count(l => l.Contains(text)) == 2));
            Assert.True(Until(() => Chat(TgHelper.ChatId).Contains(text)));
            // The pause leaves time for a second post to arrive before the chat is counted.
            Thread.Sleep(1000);
            // Only one chat message holds the text: the repeat was logged but not posted; a
            // message without Text counts as "".
            Assert.Single(Newtonsoft.Json.Linq.JArray.Parse(Chat(TgHelper.ChatId)), m => ((string)m["Text"] ?? "").Contains(text));
        }

        [Fact]
        public void ResumingSendsARefresh_AndDestroyingMainActivityStopsTheUpdateAndRefreshServices()
        {
            var phone = _program.Start();
            Send(new StartAutoUpdateTaskMessage());
            Send(new StartRefreshViewMessage());
            // Both services must run before the activity is paused and stopped.
            Assert.True(Until(() => AndroidHost.RunningServices.OfType<AutoUpdateService>().Any()
                && AndroidHost.RunningServices.OfType<RefreshViewService>().Any()));
            var refreshes = 0;
            OnMain(() =>
            {
                // Counts every RefreshViewMessage sent after this point.
                MessagingCenter.Subscribe<RefreshViewMessage>(this, nameof(RefreshViewMessage), m => refreshes++);
                return 0;
            });

            // Pausing marks the app as probably not in the foreground.
            phone.Pause();
            Assert.False(phone.Application.AppProbablyInForeground.Get());
            var before = refreshes;
            // Resuming sends a refresh, marks the app as in the foreground and makes this activity
            // the current one.
            phone.Resume();
            Assert.True(Until(() => refreshes > before));
            Assert.True(phone.Application.AppProbablyInForeground.Get());
            Assert.Same(phone.Activity, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);

            // Set true so the next asserts show that stopping the activity clears it.
            App.FlatsPageIsInited = true;
            phone.Stop();
            Assert.True(Until(() => !AndroidHost.RunningServices.OfType<AutoUpdateService>().Any()
                && !AndroidHost.RunningServices.OfType<RefreshViewService>().Any()));
            Assert.False(App.FlatsPageIsInited);
            // Stopping also drops the live-update client.
            Assert.True(Until(() => AutoUpdateService._signalRClient == null));
        }

        [Fact]
        public void ARefreshedPushToken_IsStored_AndReachesTheHubOnlyWithPushesOn()
        {
            _program.Start();
            Send(new StartAutoUpdateTaskMessage());
            Assert.True(Until(() => AutoUpdateService._signalRClient != null));
            var off = "token-off-" + Guid.NewGuid().ToString("N");
            var on = "token-on-" + Guid.NewGuid().ToString("N");

            // With pushes off, the refreshed token is stored on the device but not sent.
            SettingsSaver.Pushes = false;
            AndroidHost.RefreshPushToken(off);
            Assert.Equal(off, SettingsSaver.DeviceToken);
            // Longer than the refresh's wait for the live-update client.
            Thread.Sleep(3000);
            // admin/tokens lists what the hub has registered.
            Assert.DoesNotContain(off, _program.Get("admin/tokens"));

            SettingsSaver.Pushes = true;
            AndroidHost.RefreshPushToken(on);
            Assert.Equal(on, SettingsSaver.DeviceToken);
            Assert.True(Until(() => _program.Get("admin/tokens").Contains(on)));
            // admin/tokens is an object whose property values are entries with Token, ClientId,
            // PushesEnabled and Registered.
            var tokens = Newtonsoft.Json.Linq.JObject.Parse(_program.Get("admin/tokens"));
            var entry = tokens.Properties().Select(p => p.Value).Single(v => (string)v["Token"] == on);
            Assert.Equal(SettingsSaver.ClientId, (string)entry["ClientId"]);
            Assert.True((bool)entry["PushesEnabled"]);
        }

        [Fact]
        public void AnUnchangedPushToken_IsNotSentAgain()
        {
            _program.Start();
            Send(new StartAutoUpdateTaskMessage());
            SettingsSaver.Pushes = true;
            var token = "token-same-" + Guid.NewGuid().ToString("N");
            AndroidHost.RefreshPushToken(token);
            Assert.True(Until(() => _program.Get("admin/tokens").Contains(token)));
            // Registered is the stored value of the token's entry; an unchanged value means the
            // token was not registered again.
            string Registered() => (string)Newtonsoft.Json.Linq.JObject.Parse(_program.Get("admin/tokens")).Properties()
                .Select(p => p.Value).Single(v => (string)v["Token"] == token)["Registered"];
            var first = Registered();

            AndroidHost.RefreshPushToken(token);
            // The same wait as in the test before, long enough for a send to have happened.
            Thread.Sleep(3000);

            Assert.Equal(first, Registered());
        }

        [Fact]
        public void ATokenTheHubMissed_GoesAtTheNextStart_AndTheSwitchSendsItsFlag()
        {
            _program.Start();
            SettingsSaver.Pushes = true;
            // The hub is out of reach for this run's live-update client.
            Web.DataProvider.BaseAddress = "http://127.0.0.1:9/";
            Send(new StartAutoUpdateTaskMessage());
            Assert.True(Until(() => AutoUpdateService._signalRClient != null));
            var token = "token-late-" + Guid.NewGuid().ToString("N");
            AndroidHost.RefreshPushToken(token);
            // The wait lets the refresh give up on the unreachable hub.
            Thread.Sleep(3000);

            // Passing the current data folder carries the stored token and Pushes setting into the
            // next start.
            _program.Start(Plugin.Settings.CrossSettings.DataFolder);
            Send(new StartAutoUpdateTaskMessage());
            // Gives null while the hub has no entry for the token, so Until keeps polling.
            bool? Pushes() => (bool?)Newtonsoft.Json.Linq.JObject.Parse(_program.Get("admin/tokens")).Properties()
                .Select(p => p.Value).SingleOrDefault(v => (string)v["Token"] == token)?["PushesEnabled"];
            Assert.True(Until(() => Pushes() == true));

            // The switch sends the token again with pushes off, and the hub's flag follows.
            Send(new SendDeviceTokenMessage(false));
            Assert.True(Until(() => Pushes() == false));
        }

        [Fact]
        public void RenderedFrames_RoundedTakesBorderColourAndRadius_MyFrameDrawsThreeOutlines()
        {
            var phone = _program.Start();
            // Sizes set in device-independent units are checked as pixels, multiplied by the
            // display density.
            var density = AndroidHost.Resources.DisplayMetrics.Density;
            OnMain(() =>
            {
                var rounded = new RoundedFrame { BorderSize = 3, BorderColor = Color.Red, CornerRadius = 8, BackgroundColor = Color.Blue };
                var renderer = Assert.IsType<RoundedFrameRenderer>(Platform.CreateRendererWithContext(rounded, phone.Activity));
                var background = Assert.IsType<GradientDrawable>(renderer.Control.Background);
                // StrokeWidth is whole pixels, hence the cast of 3 times the density.
                Assert.Equal((int)(3 * density), background.StrokeWidth);
                Assert.Equal(Color.Red.ToAndroid(), background.StrokeColor);
                Assert.Equal(8 * density, background.CornerRadius);
                Assert.Equal(Color.Blue.ToAndroid(), background.Color);
                rounded.BorderSize = 5;
                // Changing BorderSize updates the drawable already shown.
                Assert.Equal((int)(5 * density), ((GradientDrawable)renderer.Control.Background).StrokeWidth);

                var frame = new MyFrame { BorderWidth = 4, BorderColor = Color.Green, CornerRadius = 12, BackgroundColor = Color.White, BackColor = Color.Gray };
                var frameRenderer = Assert.IsType<MyFrameRenderer>(Platform.CreateRendererWithContext(frame, phone.Activity));
                // The Canvas records each shape drawn on it, so the frame's outlines can be read
                // back.
                var canvas = new Canvas(300, 200);
                frameRenderer.Draw(canvas);
                Assert.Equal(3, canvas.Shapes.Count);
                // Three stroked rounded rectangles: the outer one on the full bounds in BackColor,
                // then border and inner both inset to 7 in BorderColor and BackgroundColor.
                var (outer, border, inner) = (canvas.Shapes[0], canvas.Shapes[1], canvas.Shapes[2]);
                Assert.Equal("RectF(0, 0, 300, 200)", outer.Rect.ToString());
                Assert.Equal((10f, 4f, Color.Gray.ToAndroid()), (outer.Rx, outer.Paint.StrokeWidth, outer.Paint.Color));
                Assert.Equal("RectF(7, 7, 293, 193)", border.Rect.ToString());
                Assert.Equal((12f, 6f, Color.Green.ToAndroid()), (border.Rx, border.Paint.StrokeWidth, border.Paint.Color));
                Assert.Equal("RectF(7, 7, 293, 193)", inner.Rect.ToString());
                Assert.Equal((12f, 4f, Color.White.ToAndroid()), (inner.Rx, inner.Paint.StrokeWidth, inner.Paint.Color));
                Assert.All(canvas.Shapes, s => Assert.Equal(Paint.Style.Stroke, s.Paint.GetStyle()));

                // A transparent BackColor leaves the outer ring in the background colour.
                frame.BackColor = Color.Transparent;
                canvas = new Canvas(300, 200);
                frameRenderer.Draw(canvas);
                Assert.Equal(Color.White.ToAndroid(), canvas.Shapes[0].Paint.Color);
                return 0;
            });
        }

        [Fact]
        public void ATouchOnATouchAwareView_ReportsItsCoordinatesInTheUnitAsked()
        {
            var phone = _program.Start();
            var density = AndroidHost.Resources.DisplayMetrics.Density;
            OnMain(() =>
            {
                // Relative positions in device-independent units.
                var view = new TouchAwareView { EventsCoords = TouchAwareView.ReportedEventsCoords.Relative, EventsUnit = TouchAwareView.ReportedEventsUnit.Dp };
                var reports = new System.Collections.Generic.List<string>();
                view.TouchDown += (s, e) => reports.Add($"down {e.X:0.##} {e.Y:0.##}");
                view.TouchMove += (s, e) => reports.Add($"move {e.X:0.##} {e.Y:0.##}");
                view.TouchUp += (s, e) => reports.Add($"up {e.X:0.##} {e.Y:0.##}");
                var renderer = Assert.IsType<TouchAwareViewRenderer>(Platform.CreateRendererWithContext(view, phone.Activity));
                // Layout takes left, top, right and bottom, so the view sits at 100, 200 on the
                // screen.
                renderer.Layout(100, 200, 400, 500);

                // Raw positions are density times the expected values, so the Dp conversion gives
                // back 20 and 40; true means the touch was handled.
                Assert.True(renderer.RaiseTouch(MotionEventActions.Down, 20 * density, 40 * density));
                renderer.RaiseTouch(MotionEventActions.Move, 30 * density, 40 * density);
                renderer.RaiseTouch(MotionEventActions.Up, 30 * density, 50 * density);
                Assert.Equal(new[] { "down 20 40", "move 30 40", "up 30 50" }, reports);

                // Screen coordinates, raw: the view's place on the screen is added.
                reports.Clear();
                view.EventsCoords = TouchAwareView.ReportedEventsCoords.Screen;
                view.EventsUnit = TouchAwareView.ReportedEventsUnit.Raw;
                renderer.RaiseTouch(MotionEventActions.Down, 10, 20);
                renderer.RaiseTouch(MotionEventActions.Up, 10, 20);
                // The view's place is added: 10 + 100 = 110 and 20 + 200 = 220.
                Assert.Equal(new[] { "down 110 220", "up 110 220" }, reports);

                // Pixels: the platform's positions are pixels already.
                reports.Clear();
                view.EventsUnit = TouchAwareView.ReportedEventsUnit.Px;
                renderer.RaiseTouch(MotionEventActions.Down, 10, 20);
                renderer.RaiseTouch(MotionEventActions.Up, 10, 20);
                Assert.Equal(new[] { "down 110 220", "up 110 220" }, reports);

                // None reports nothing, and a move without a down is not reported.
                reports.Clear();
                view.EventsCoords = TouchAwareView.ReportedEventsCoords.None;
                // With None the touch is not handled, so RaiseTouch gives false.
                Assert.False(renderer.RaiseTouch(MotionEventActions.Down, 10, 20));
                view.EventsCoords = TouchAwareView.ReportedEventsCoords.Relative;
                // The move follows a down that went unhandled, so it is not reported either.
                renderer.RaiseTouch(MotionEventActions.Move, 10, 20);
                Assert.Empty(reports);
                return 0;
            });
        }

        [Fact]
        public void TheTabBar_TintsTheSelectedTabIcon_AndTheOthers()
        {
            var phone = _program.Start();
            OnMain(() =>
            {
                var tabs = new TabbedPage { SelectedTabColor = Color.Red, UnselectedTabColor = Color.Gray };
                tabs.Children.Add(new ContentPage { Title = "A", IconImageSource = "a.png" });
                tabs.Children.Add(new ContentPage { Title = "B", IconImageSource = "b.png" });
                var renderer = Assert.IsType<ExtendedTabbedPageRenderer>(Platform.CreateRendererWithContext(tabs, phone.Activity));
                // The renderer is laid out full-screen so the bottom bar is built.
                renderer.Layout(0, 0, 1080, 1920);
                var bar = (Android.Support.Design.Widget.BottomNavigationView)renderer.GetChildAt(0);
                // Each tab's tint is read from the color filter on its menu icon.
                AColor Tint(int i) => ((BlendModeColorFilter)bar.Menu.GetItem(i).Icon.ColorFilter).Color;
                Assert.Equal(Color.Red.ToAndroid(), Tint(0));
                Assert.Equal(Color.Gray.ToAndroid(), Tint(1));

                // Selecting the second item switches the page and swaps the two tints.
                bar.SelectedItemId = 1;
                Assert.Same(tabs.Children[1], tabs.CurrentPage);
                Assert.Equal(Color.Gray.ToAndroid(), Tint(0));
                Assert.Equal(Color.Red.ToAndroid(), Tint(1));
                return 0;
            });
        }

        /// <summary>
        /// Plays the first run up to the feed and opens the details of a fresh listing, with ads of
        /// the given length (the ads asked for after enough listings too, which play first).
        /// </summary>
        FlatDetailViewModel OpenFreshListing(int siteId, TimeSpan adLength)
        {
            // Anything still playing from an earlier test is closed before the new ad length is
            // set.
            CloseAds();
            AdSdk.AdLength = adLength;
            var phone = _program.Start();
            // No city is picked here, so the listing below is posted with the app's current AdType
            // and Region to land in this feed.
            Assert.True(phone.Tap("Polski"));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is DisclaimerPage));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FirstRunPage));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FlatsPage));
            // Ads are switched on only after the first run.
            SettingsSaver.EnableAds = true;
            _program.Post("admin/flats", $"{{\"Source\":\"Kufar\",\"SiteId\":{siteId},\"AdType\":\"{App.AdType}\",\"Region\":\"{App.Region}\"," +
                $"\"Size\":1,\"PriceUsd\":400,\"Location\":{{\"Address\":\"ул. Тестовая, 1\"}}," +
                $"\"Details\":{{\"Name\":\"Хозяин\",\"Phones\":[\"+37529{siteId}000\"],\"Info\":\"Новое\"}}}}");
            var page = OnMain(() => App.RootPage.Children.OfType<FlatsPage>().Single());
            var feed = (FlatsPageViewModel)OnMain(() => page.BindingContext);
            var grid = (Binwell.Controls.FastGrid.FastGrid.FastGridView)typeof(FlatsPage)
                .GetField("FastGridView", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .GetValue(page);
            var id = $"Kufar_{siteId}";
            // Until the new listing shows, the grid is refreshed each time no refresh is already
            // running.
            Assert.True(Until(() =>
            {
                if (OnMain(() => feed.Flats.Any(f => f.Id == id)))
                {
                    return true;
                }
                if (!OnMain(() => feed.IsRefreshing))
                {
                    OnMain(() =>
                    {
                        grid.Refresh();
                        return 0;
                    });
                }
                return false;
            }, 30000));
            OnMain(() =>
            {
                grid.SelectItem(feed.Flats.Single(f => f.Id == id));
                return 0;
            });
            Assert.True(Until(() => phone.CurrentPage is FlatDetailPage));
            var details = (FlatDetailViewModel)OnMain(() => phone.CurrentPage.BindingContext);
            Assert.True(Until(() => OnMain(() => details.FlatDetails) != null));
            // A freshly posted listing starts with its phone behind an ad.
            Assert.True(OnMain(() => details.AdProtected));
            return details;
        }

        /// <summary>Closes what plays and puts back the length of an ad, for the tests after.</summary>
        static void CloseAds()
        {
            // Closing is repeated because another ad may follow the one closed.
            Assert.True(Until(() =>
            {
                AdSdk.Close();
                return !AdSdk.IsPlaying;
            }));
            // Later tests get back an ad length of 15 seconds.
            AdSdk.AdLength = TimeSpan.FromSeconds(15);
        }

        [Fact]
        public void WatchingAnAdInTheDetails_LiftsThePhoneProtection()
        {
            // A one-second ad plays to its end within the wait.
            var details = OpenFreshListing(9811, TimeSpan.FromSeconds(1));

            OnMain(() =>
            {
                details.ShowAdCommand.Execute(null);
                return 0;
            });

            Assert.True(Until(() => !OnMain(() => details.AdProtected)));
            // The phone is the one posted for 9811: "+37529" + 9811 + "000".
            Assert.Equal("+37529" + 9811 + "000", OnMain(() => details.Phone));
            Assert.False(App.ShowsAd);
            CloseAds();
        }

        [Fact]
        public void AnAdClosedBeforeItsEnd_KeepsThePhoneProtected()
        {
            // A thirty-second ad does not end during the test, so it can only be closed early.
            var details = OpenFreshListing(9812, TimeSpan.FromSeconds(30));

            OnMain(() =>
            {
                details.ShowAdCommand.Execute(null);
                return 0;
            });
            Assert.True(Until(() => AdSdk.IsPlaying));
            // The person closes what plays (an ad asked for after enough listings may come first).
            Assert.True(Until(() =>
            {
                AdSdk.Close();
                return !App.ShowsAd;
            }));
            Assert.True(OnMain(() => details.AdProtected));
            // The phone stays hidden after an ad closed early.
            Assert.Null(OnMain(() => details.Phone));
            CloseAds();
        }
    }
}
