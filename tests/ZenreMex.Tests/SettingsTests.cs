/*
 * Drives the running app through the VK tab, the settings tab and the pages the settings tab
 * opens, by tapping texts, setting view properties on the UI thread and reading settings and
 * LiteDB tables. An abstract base holds the shared steps. It plays the English first run, choosing
 * Minsk in the filter picker, and opens a tab as a tab bar would by sending disappearing and
 * appearing. It also waits for pushed pages, walks the logical tree of the top page and fires tap
 * gestures through reflection. Every view change runs inside OnMain and is followed by Settle or
 * an Until check before asserting. Some tests seed the server through its admin endpoints or start
 * from a prepared data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Widget;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xunit;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Helpers;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using ZenreMex.Views;
using static ZenreMex.Tests.ProgramFixture;

namespace ZenreMex.Tests.Settings
{
    /// <summary>
    /// What the VK and settings tabs' tests share: the first run in English, the tabs, the views
    /// of the page on top, and a tap on a view that has no text.
    /// </summary>
    public abstract class SettingsAreaTests
    {
        /// <summary>
        /// Looked up once, by reflection over public and non-public instance methods, by its single
        /// View parameter, so TapView can raise a tap without a platform renderer.
        /// </summary>
        static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(View) }, null);

        /// <summary>
        /// The fixture xunit passes to each test class; the tests use it to start and stop the app,
        /// call the server's endpoints and reach the phone.
        /// </summary>
        protected readonly ProgramFixture Program;

        protected SettingsAreaTests(ProgramFixture program)
        {
            Program = program;
        }

        /// <summary>Plays the first run in English (Minsk, rent) up to the main page.</summary>
        protected void FirstRun(string dataFolder = null)
        {
            // A null dataFolder is passed to Program.Start unchanged; the phone it returns takes
            // every tap of the run.
            var phone = Program.Start(dataFolder);
            Assert.True(phone.Tap("English"));
            Assert.True(phone.Tap("Continue"));
            // Each page change is awaited before the next tap, since the language page and the
            // disclaimer both show a Continue button and a tap too early would hit the old page.
            Assert.True(Until(() => phone.CurrentPage is DisclaimerPage));
            Assert.True(phone.Tap("Continue"));
            Assert.True(Until(() => phone.CurrentPage is FirstRunPage));
            // The city is matched by its localized text, which ProvideValue gives for the resource
            // key in the current language; it is looked up before entering the UI thread.
            var minsk = "Minsk".ProvideValue();
            OnMain(() =>
            {
                // The city picker is found by its items rather than by position, so another picker
                // on the page cannot be chosen; First fails the run if no picker holds the city.
                var picker = Descendants(phone.CurrentPage).OfType<Picker>()
                    .First(p => p.ItemsSource != null && p.ItemsSource.Cast<object>().Contains(minsk));
                picker.SelectedIndex = picker.ItemsSource.IndexOf(minsk);
                // Every OnMain call here gets a lambda with a result, so pure actions return a
                // dummy 0.
                return 0;
            });
            Assert.True(phone.Tap("Continue"));
            Assert.True(Until(ShowsMainPage));
        }

        /// <summary>A new data folder whose database holds a row of the table that cannot be read back.</summary>
        protected static string FolderWithUnreadableRow(string table)
        {
            // A fresh GUID without dashes names the folder, so each call gets its own database and
            // runs do not share one.
            var folder = Path.Combine(Path.GetTempPath(), "zenremex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The database file is created inside the folder and closed when the using block ends,
            // before the folder is handed to the app.
            using (var db = new LiteDB.LiteDatabase(Path.Combine(folder, "ZenreMex.db")))
            {
                // DatePosted is stored as a nested document instead of a date, which is what makes
                // the row fail to read back as the entity; the collection name is the table passed
                // in, e.g. nameof(FlatVk) gives FlatVk.
                db.GetCollection(table).Insert(new LiteDB.BsonDocument { ["_id"] = "bad", ["DatePosted"] = new LiteDB.BsonDocument { ["x"] = 1 } });
            }
            return folder;
        }

        /// <summary>The main page is up (the page on top is then one of its tabs, or a popup over it).</summary>
        protected static bool ShowsMainPage() => OnMain(() =>
            Xamarin.Forms.Application.Current?.MainPage is NavigationPage navigation && navigation.RootPage is MainPage);

        /// <summary>Opens the main page's tab that holds a page of type T and gives that page.</summary>
        protected T ShowTab<T>() where T : Page
        {
            var page = OnMain(() =>
            {
                var tabs = App.RootPage;
                // A tab matches either as a page of type T or as a NavigationPage rooted at T;
                // First throws and fails the test when no tab matches.
                var tab = tabs.Children.First(c => c is T || c is NavigationPage n && n.RootPage is T);
                var previous = tabs.CurrentPage;
                tabs.CurrentPage = tab;
                // What the tab bar's renderer does on a tapped tab (each page appears only once).
                if (previous != tab)
                {
                    // The previous tab may be null before any tab was shown, hence the
                    // null-conditional call.
                    previous?.SendDisappearing();
                }
                tab.SendAppearing();
                // For a wrapped tab the root is returned, e.g. a NavigationPage whose root is a
                // SettingsPage gives the SettingsPage, so callers can read its BindingContext.
                return (T)(tab is NavigationPage navigation ? navigation.RootPage : tab);
            });
            // The page is compared by reference with the phone's top page, then Settle runs before
            // the page is handed back to the caller.
            Assert.True(Until(() => Program.Phone.CurrentPage == page));
            Launcher.Phone.Settle();
            return page;
        }

        /// <summary>
        /// Waits for a page of type T on top and sends it its appearing, as the platform's navigation
        /// does after a push (a page appears only once, so this is harmless when it already has).
        /// </summary>
        protected T OnTop<T>() where T : Page
        {
            Assert.True(Until(() => Program.Phone.CurrentPage is T));
            // Read outside OnMain once Until has seen a T on top; the cast holds as long as the
            // top page does not change in between.
            var page = (T)Program.Phone.CurrentPage;
            OnMain(() => { page.SendAppearing(); return 0; });
            Launcher.Phone.Settle();
            return page;
        }

        /// <summary>The views of the page on top, in tree order.</summary>
        protected View[] Views() => OnMain(() => All(Program.Phone.CurrentPage).OfType<View>().ToArray());

        /// <summary>
        /// Pre-order, depth-first walk over logical children with the element itself first, e.g. a
        /// page holding a StackLayout with a Label yields page, layout, label.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> All(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in All(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>Plays a tap on a view by its own tap gestures.</summary>
        protected static void TapView(View view)
        {
            OnMain(() =>
            {
                // Only single-tap recognizers fire; each one on the view is invoked once, so a
                // view with two such recognizers runs both handlers, and a view with none does
                // nothing.
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1))
                {
                    // The view is passed as the sender, as a real tap on it would pass.
                    SendTapped.Invoke(tap, new object[] { view });
                }
                return 0;
            });
            // Settle runs after leaving the UI thread so the work started by the tap can finish
            // before the test asserts.
            Launcher.Phone.Settle();
        }

        protected static void Click(Button button)
        {
            // SendClicked raises Clicked and runs the button's Command, as a press does.
            OnMain(() => { button.SendClicked(); return 0; });
            Launcher.Phone.Settle();
        }

        /// <summary>The texts the Telegram replacement keeps for a chat (messages, captions, file contents).</summary>
        protected string TelegramChat(string chatId)
        {
            // The server keeps each chat's texts under admin/telegram/<chatId>; an empty chat
            // makes the request fail.
            try
            {
                // Only an AggregateException wrapping an HttpRequestException is caught, so other
                // failures still fail the test; the empty result lets a polling Contains return
                // false instead of throwing.
                return Program.Get("admin/telegram/" + chatId);
            }
            catch (AggregateException e) when (e.InnerException is System.Net.Http.HttpRequestException)
            {
                // No message in that chat yet.
                return string.Empty;
            }
        }
    }

    /// <summary>The VK tab (issue 10): the city's posts from the server, more, search, a tapped post.</summary>
    [Collection("Program")]
    public class VkTabTests : SettingsAreaTests
    {
        public VkTabTests(ProgramFixture program) : base(program)
        {
        }

        [Fact]
        public void VkTab_ListsCityPosts_LoadsMore_SearchShowsMatches_TapMarksViewed()
        {
            // More Minsk posts than the server's page of 20, posted before the ones of data.json.
            for (var i = 0; i < 21; i++)
            {
                // The JSON is built by hand, with doubled braces for literal braces in the
                // interpolated string. The date uses the round-trip "o" format and is three days
                // back minus i minutes. OwnerId 900000+i keeps owners distinct, e.g. i=5 gives
                // vk_t5 owned by 900005.
                Program.Post("admin/vk", $"{{\"Id\":\"vk_t{i}\",\"VkLink\":\"https://vk.com/wall1_{i}\",\"Message\":\"Тестовый пост {i}\"," +
                    $"\"OwnerName\":\"Тест\",\"OwnerId\":{900000 + i},\"Region\":\"Minsk\",\"DatePosted\":\"{DateTime.UtcNow.AddDays(-3).AddMinutes(-i):o}\"}}");
            }
            // The server's whole Minsk list, with a limit of 100 to pass its page of 20, is the
            // set of ids the first page and the loaded-more list are checked against.
            var server = JObject.Parse(Program.Get("api/vk?region=Minsk&limit=100"))["VkFlats"].Select(p => (string)p["Id"]).ToList();
            FirstRun();

            var page = ShowTab<VKFlatsPage>();
            var model = OnMain(() => (VkFlatsPageViewModel)page.BindingContext);
            // The list is read only once it has items and the progress indicator is off, so a
            // half-filled list is not counted.
            Assert.True(Until(() => model.FlatsVk.Count > 0 && !model.ProgressVisibility));
            var first = OnMain(() => model.FlatsVk.ToList());
            // Exactly one server page of 20 is shown before Load more, although 21 test posts
            // alone exceed it.
            Assert.Equal(20, first.Count);
            Assert.All(first, p => Assert.Contains(p.Id, server));
            Assert.Contains(first[0].Message, Program.Phone.Texts());

            Assert.True(Program.Phone.Tap("LoadMoreVk".ProvideValue()));
            // After Load more the model holds every server post, compared below without regard to
            // order.
            Assert.True(Until(() => OnMain(() => model.FlatsVk.Count) == server.Count));
            Assert.Equal(server.OrderBy(x => x), OnMain(() => model.FlatsVk.Select(p => p.Id).OrderBy(x => x).ToList()));

            // The first AdvancedEntry on the page is the search box.
            var entry = Views().OfType<Plugin.InputKit.Shared.Controls.AdvancedEntry>().First();
            // A search shows all its matches, more than a page.
            OnMain(() => entry.Text = "Тестовый");
            // The search button is found by its Command being the model's SearchCommand, not by
            // its text.
            Click(Views().OfType<Button>().First(b => b.Command == model.SearchCommand));
            // 21 matches all the seeded posts, one more than a page, so a search is not cut to one
            // page.
            Assert.True(Until(() => OnMain(() => model.FlatsVk.Count) == 21));
            OnMain(() => entry.Text = "Каменной");
            Click(Views().OfType<Button>().First(b => b.Command == model.SearchCommand));
            // CancelSearchIsVisible with progress off marks a finished search, before the results
            // are read.
            Assert.True(Until(() => OnMain(() => model.CancelSearchIsVisible && !model.ProgressVisibility)));
            var found = OnMain(() => model.FlatsVk.ToList());
            // Only the server's post vk_101 matches this word.
            Assert.Equal("vk_101", Assert.Single(found).Id);

            // Tapping the post's text marks it viewed, first on the model object and then in the
            // FlatVk table.
            Assert.True(Program.Phone.Tap(found[0].Message));
            Assert.True(Until(() => found[0].Viewed));
            Assert.True(Until(() => LiteDbEngine.ReadTable<FlatVk>().Result.Any(p => p.Id == "vk_101" && p.Viewed)));
        }

        [Fact]
        public void VkTab_ListsPostsWhenAStoredPostCannotBeRead()
        {
            // The stored FlatVk row with a bad date must not keep the tab from listing posts.
            FirstRun(FolderWithUnreadableRow(nameof(FlatVk)));

            var page = ShowTab<VKFlatsPage>();
            var model = OnMain(() => (VkFlatsPageViewModel)page.BindingContext);
            Assert.True(Until(() => model.FlatsVk.Count > 0 && !model.ProgressVisibility));
        }
    }

    /// <summary>The settings tab (issue 10): language, photos only, clearing, restoring hidden, logs.</summary>
    [Collection("Program")]
    public class SettingsTabTests : SettingsAreaTests
    {
        public SettingsTabTests(ProgramFixture program) : base(program)
        {
        }

        [Fact]
        public void SwitchingLanguage_ChangesTheTextsOfTheNextPageShown()
        {
            FirstRun();
            ShowTab<SettingsPage>();
            // The language picker is the first picker with items on the settings page.
            var picker = Views().OfType<Picker>().First(p => p.ItemsSource != null);

            // Index 1 is Polish, as the next assertion expects.
            OnMain(() => picker.SelectedIndex = 1);

            Assert.Equal(Bravetec.Common.Core.Entities.Language.Polish, SettingsSaver.DisplayLanguage);
            // FAQ is tapped by its literal text, which is the same label in Polish.
            Assert.True(Program.Phone.Tap("FAQ"));
            OnTop<FaqPage>();
            Assert.Contains("Dlaczego nie dostaję powiadomień?", Program.Phone.Texts());
        }

        [Fact]
        public void PhotosOnly_HidesListingsWithoutPhotoFromTheFeed()
        {
            FirstRun();
            // The room without a photo has 14 m², below the area the first run stores.
            SettingsSaver.MinSquare = 10;
            // The listing without a photo must be in the feed first, or its absence after the
            // switch would prove nothing.
            Assert.True(Until(() => App.AppDataSource.GetFlatsAsync(0).Result.Any(f => f.Id == "Kufar_1002")));
            ShowTab<SettingsPage>();

            // The photos-only switch is the first Switch on the settings page.
            var photosOnly = Views().OfType<Switch>().First();
            OnMain(() => photosOnly.IsToggled = true);

            Assert.True(SettingsSaver.WithPhotoOnly);
            // The feed is read straight after the toggle, with no wait, so the setting applies at
            // once.
            var feed = App.AppDataSource.GetFlatsAsync(0, true).Result.ToList();
            Assert.NotEmpty(feed);
            Assert.DoesNotContain(feed, f => f.Id == "Kufar_1002");
            Assert.Contains(feed, f => f.Id == "Kufar_1001");
        }

        [Fact]
        public void ACityChosenInTheFilters_ReachesTheFeedAndTheMap()
        {
            FirstRun();
            var map = ShowTab<MapPage>();
            // The page's map is read through reflection on the non-public field named map; its
            // Pins collection is kept and checked again after the city changes.
            var pins = ((Xamarin.Forms.GoogleMaps.Map)typeof(MapPage).GetField("map", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map)).Pins;
            Assert.True(Until(() => OnMain(() => pins.Count) > 0));
            ShowTab<SettingsPage>();
            // The Filters button opens the first-run page again, this time as the filter editor.
            Assert.True(Program.Phone.Tap("Filters".ProvideValue()));
            Assert.True(Until(() => Program.Phone.CurrentPage is FirstRunPage));
            var warsaw = "Warsaw".ProvideValue();
            OnMain(() =>
            {
                var picker = Views().OfType<Picker>().First(p => p.ItemsSource != null && p.ItemsSource.Cast<object>().Contains(warsaw));
                picker.SelectedIndex = picker.ItemsSource.IndexOf(warsaw);
                // Warsaw's rents are above the English default range: the price slider goes to its end.
                var filters = (BaseSettingsPageViewModel)Program.Phone.CurrentPage.BindingContext;
                // The assignment's value is returned so OnMain gets a result.
                return filters.MaxPrice = filters.MaxPriceValue;
            });

            Assert.True(Program.Phone.Tap("OK"));

            // A listing not found gives a null region, which never equals Warsaw, so unknown ids
            // count as outside Warsaw.
            bool InWarsaw(string id) => App.AppDataSource.GetFlat(id)?.Region == Bravetec.Common.Core.Entities.Region.Warsaw;
            var feed = OnMain(() => (FlatsPageViewModel)App.RootPage.Children.OfType<FlatsPage>().Single().BindingContext);
            // Ads (rows with Ad set) are left out of the region check; only listings must all be
            // in Warsaw.
            Assert.True(Until(() => OnMain(() => feed.Flats.Count > 0 && feed.Flats.Where(f => f.Ad == null).All(f => InWarsaw(f.Id)))));
            // Each pin's Tag holds the id of its listing.
            Assert.True(Until(() => OnMain(() => pins.Count > 0 && pins.All(p => InWarsaw(p.Tag.ToString())))));
            // The sub-district button, read by reflection, is hidden for Warsaw.
            Assert.False(OnMain(() => ((View)typeof(MapPage).GetField("SetupSubDistrictsButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map)).IsVisible));
        }

        [Fact]
        public void Filters_KeepEveryCityInShortTermMode_AndAUsableSaleRange()
        {
            FirstRun();
            // Polish lists Warsaw first: the short-term label takes Minsk's place, not Warsaw's.
            App.DisplayLanguage = Bravetec.Common.Core.Entities.Language.Polish;
            App.AdType = Bravetec.Common.Core.Entities.AdType.Short;
            // The view model is built on the UI thread after the language and ad type changes, so
            // its city list reflects both.
            var filters = OnMain(() => new FirstRunPageViewModel(false, false));
            Assert.Contains("Warsaw".ProvideValue(), filters.Regions);
            Assert.Contains("MinskShort".ProvideValue(), filters.Regions);

            // Stored sale prices 20 apart: the max is reset above the min.
            App.AdType = Bravetec.Common.Core.Entities.AdType.Sale;
            // Chained assignments set the in-memory value and the stored setting together.
            App.MinPrice = SettingsSaver.MinPrice = 50000;
            App.MaxPrice = SettingsSaver.MaxPrice = 50020;
            filters = OnMain(() => new FirstRunPageViewModel(false, false));
            // Only a strict max above min is required, whatever value the max is reset to.
            Assert.True(filters.MaxPrice > filters.MinPrice);
        }

        [Fact]
        public void ClearData_EmptiesTheCache()
        {
            FirstRun();
            // The listing and, once the VK tab has loaded, the post 300707 must be cached before
            // their flags are changed.
            Assert.True(Until(() => App.AppDataSource.GetFlat("Kufar_1001") != null));
            ShowTab<VKFlatsPage>();
            Assert.True(Until(() => App.AppDataSource.GetVkFlat(300707) != null));
            // What only this phone knows: a hidden listing and a read post.
            var flat = App.AppDataSource.GetFlat("Kufar_1001");
            flat.Hidden = true;
            // Wait blocks until the change is stored, so the clear starts from a saved hidden
            // listing.
            App.DbInstance.SaveChangesInTable(flat).Wait();
            var post = App.AppDataSource.GetVkFlat(300707);
            post.Viewed = true;
            App.DbInstance.SaveChangesInTable(post).Wait();
            ShowTab<SettingsPage>();

            Assert.True(Program.Phone.Tap("ClearData".ProvideValue()));

            Assert.True(Until(() => Toast.LastText == "Cleared".ProvideValue()));
            // The VK tab's init flag is reset, so the tab loads again the next time it shows.
            Assert.False(App.FlatsVkPageIsInited);
            Assert.DoesNotContain(LiteDbEngine.ReadTable<FlatMobile>().Result, f => f.Hidden);
            Assert.DoesNotContain(LiteDbEngine.ReadTable<FlatVk>().Result, p => p.Viewed);
            // NotSame shows the cache hands out new objects after the clear instead of the
            // instances changed above.
            Assert.NotSame(flat, App.AppDataSource.GetFlat("Kufar_1001"));
            Assert.NotSame(post, App.AppDataSource.GetVkFlat(300707));
        }

        [Fact]
        public void ShowHidden_BringsHiddenListingsBack()
        {
            FirstRun();
            Assert.True(Until(() => App.AppDataSource.GetFlatsAsync(0).Result.Any(f => f.Id == "Kufar_1001")));
            var flat = App.AppDataSource.GetFlat("Kufar_1001");
            flat.Hidden = true;
            App.DbInstance.SaveChangesInTable(flat).Wait();
            // A hidden listing is left out of the feed before the restore.
            Assert.DoesNotContain(App.AppDataSource.GetFlatsAsync(0).Result, f => f.Id == "Kufar_1001");
            ShowTab<SettingsPage>();

            Assert.True(Program.Phone.Tap("ShowHidden".ProvideValue()));

            // Single also fails if the listing is missing or stored twice.
            Assert.True(Until(() => LiteDbEngine.ReadTable<FlatMobile>().Result.Single(f => f.Id == "Kufar_1001").Hidden == false));
            Assert.Contains(App.AppDataSource.GetFlatsAsync(0).Result, f => f.Id == "Kufar_1001");
        }

        [Fact]
        public void SendLogs_PutsTheCrashLogFileInTheTelegramChat()
        {
            FirstRun();
            // The crash log path comes from the platform service; the unique mark appended to it
            // is what the chat is searched for.
            var path = DependencyService.Get<ICrashLogManager>().GetFilePath();
            var mark = "crash-" + Guid.NewGuid().ToString("N");
            File.AppendAllText(path, mark + Environment.NewLine);
            ShowTab<SettingsPage>();

            Assert.True(Program.Phone.Tap("SendLogs".ProvideValue()));

            // A larger limit is passed to Until, since the file travels through the server's chat
            // endpoint.
            Assert.True(Until(() => TelegramChat(TgHelper.ChatId).Contains(mark), 20000));
            // The log file is deleted once it has been sent.
            Assert.True(Until(() => !File.Exists(path)));
        }
    }

    /// <summary>The pages the settings tab opens (issue 10): news, FAQ, street search, the review popup.</summary>
    [Collection("Program")]
    public class SettingsPagesTests : SettingsAreaTests
    {
        public SettingsPagesTests(ProgramFixture program) : base(program)
        {
        }

        [Fact]
        public void News_ListsTheServersSystemMessages()
        {
            // The server's titles for Minsk rent are the expected news; an empty list would make
            // the test meaningless.
            var titles = JObject.Parse(Program.Get("api/flats?region=Minsk&adType=Rent"))["SystemMessages"].Select(m => (string)m["Title"]).ToList();
            Assert.NotEmpty(titles);
            FirstRun();
            // The news has come from the server.
            Assert.True(Until(() => LiteDbEngine.ReadTable<ZenreMex.Entities.Base.SystemMessage>().Result.Count() >= titles.Count));
            ShowTab<SettingsPage>();

            Assert.True(Program.Phone.Tap("News".ProvideValue()));

            OnTop<NewsPage>();
            // The method group takes one snapshot of the texts per check, and every title must be
            // in it.
            Assert.True(Until(() => titles.All(Program.Phone.Texts().Contains)));
        }

        [Fact]
        public void News_LoadsWhenAStoredMessageCannotBeRead()
        {
            // A stored SystemMessage row with a bad date must not keep the news page from loading.
            FirstRun(FolderWithUnreadableRow(nameof(SystemMessage)));
            ShowTab<SettingsPage>();

            Assert.True(Program.Phone.Tap("News".ProvideValue()));

            var page = OnTop<NewsPage>();
            var model = OnMain(() => (NewsPageViewModel)page.BindingContext);
            Assert.True(Until(() => model.SystemMessages.Count > 0 && !model.ProgressVisibility));
        }

        [Fact]
        public void Faq_SectionExpandsAndCollapses()
        {
            FirstRun();
            ShowTab<SettingsPage>();
            Assert.True(Program.Phone.Tap("FAQ"));
            OnTop<FaqPage>();
            // The answer is hidden until its header is tapped; a second tap on the same header
            // hides it again.
            var answer = "FaqText1Part1".ProvideValue();
            Assert.DoesNotContain(answer, Program.Phone.Texts());

            Assert.True(Program.Phone.Tap("FaqHeader1".ProvideValue()));
            Assert.Contains(answer, Program.Phone.Texts());

            Assert.True(Program.Phone.Tap("FaqHeader1".ProvideValue()));
            Assert.DoesNotContain(answer, Program.Phone.Texts());
        }

        /// <summary>
        /// Opens street search from the settings tab, waits for the page, types into its first
        /// AdvancedEntry and returns the page's view model.
        /// </summary>
        StreetSearchViewModel OpenStreetSearchAndType(string text)
        {
            ShowTab<SettingsPage>();
            Assert.True(Program.Phone.Tap("StreetSearch".ProvideValue()));
            var page = OnTop<StreetSearchPage>();
            var entry = Views().OfType<Plugin.InputKit.Shared.Controls.AdvancedEntry>().First();
            OnMain(() => entry.Text = text);
            return OnMain(() => (StreetSearchViewModel)page.BindingContext);
        }

        [Fact]
        public void StreetSearch_PromptsMinskStreets_PremiumSavesOneThatFiltersTheFeed()
        {
            FirstRun();
            ShowTab<SettingsPage>();
            Assert.True(Program.Phone.Tap("StreetSearch".ProvideValue()));
            // The first tap, as a free user, raises the premium popup; premium is restored there,
            // so the helper's second tap opens the page.
            Program.RestorePremiumInPopup();
            var model = OpenStreetSearchAndType("Приты");

            var prompts = OnMain(() => model.SearchPrompts.Select(s => s.Name).ToList());
            Assert.Equal("Притыцкого", Assert.Single(prompts));
            var list = Views().OfType<ListView>().First();
            // NotifyRowTapped(0) picks the first prompt, as a tap on that row would, and the
            // tapped image then saves it.
            OnMain(() => { list.NotifyRowTapped(0, null); return 0; });
            TapView(Views().OfType<Image>().First(i => i.GestureRecognizers.Count > 0));

            Assert.Contains("Притыцкого", SettingsSaver.StreetSearches);
            var before = App.AppDataSource.GetFlatsAsync(0, true).Result.ToList();
            // The expected ids are the feed's listings whose address holds the street; the feed
            // must also hold others, or the filter would show nothing.
            var expected = before.Where(f => f.Location.Address.Contains("Притыцкого")).Select(f => f.Id).OrderBy(x => x).ToList();
            Assert.NotEmpty(expected);
            Assert.True(before.Count > expected.Count);
            // The feed's street picker lists the saved search; choosing it filters the feed.
            SettingsSaver.StreetSearchAllKeysEnabled = false;
            SettingsSaver.StreetSearch = "Притыцкого";
            var feed = App.AppDataSource.GetFlatsAsync(0, true).Result.ToList();
            Assert.Equal(expected, feed.Select(f => f.Id).OrderBy(x => x));

            // A typed street is saved after a picked one; picking a saved street again and the page
            // showing again after a page over it add no row.
            var entry = Views().OfType<Plugin.InputKit.Shared.Controls.AdvancedEntry>().First();
            OnMain(() => entry.Text = "Сурганова");
            TapView(Views().OfType<Image>().First(i => i.GestureRecognizers.Count > 0));
            OnMain(() => entry.Text = "Приты");
            OnMain(() => { list.NotifyRowTapped(0, null); return 0; });
            TapView(Views().OfType<Image>().First(i => i.GestureRecognizers.Count > 0));
            // A plain page is pushed and popped without animation to cover the search page; OnTop
            // then sends its appearing again.
            var navigation = OnMain(() => App.RootPage.Navigation);
            OnMain(() => navigation.PushAsync(new ContentPage(), false));
            Assert.True(Until(() => !(Program.Phone.CurrentPage is StreetSearchPage)));
            OnMain(() => navigation.PopAsync(false));
            OnTop<StreetSearchPage>();
            // Two rows remain, the picked street and the typed one; the repeated pick and the
            // second appearing added none.
            Assert.Equal(2, SettingsSaver.StreetSearches.Count);
            // The page lists the saved searches in the same order as the stored ones.
            Assert.Equal(SettingsSaver.StreetSearches, OnMain(() => model.SavedSearches.Select(s => s.Name).ToList()));
        }

        [Fact]
        public void StreetSearch_FreeUserGetsThePremiumPopup()
        {
            FirstRun();
            Assert.False(App.IsPremiumUser);
            ShowTab<SettingsPage>();

            Assert.True(Program.Phone.Tap("StreetSearch".ProvideValue()));

            // A popup is on top, and it is not the review popup.
            Assert.True(Until(() => Program.Phone.CurrentPage is PopupPage && !(Program.Phone.CurrentPage is ReviewPage)));
            Assert.False(OnMain(() => App.RootPage.Navigation.NavigationStack.OfType<StreetSearchPage>().Any()));
        }

        /// <summary>Starts the program again in the same data folder after some sessions, with the review due.</summary>
        void StartWithReviewDue()
        {
            FirstRun();
            // The data folder is kept so the restart reads the same database and settings.
            var folder = Plugin.Settings.CrossSettings.DataFolder;
            Program.Stop();
            // The session count is set while the app is stopped, so the restart reads it.
            SettingsSaver.SessionsCount = 4;
            // A new process starts with nothing shown yet.
            App.IsReviewShowed = false;
            App.IsPopupPresenting = false;
            Program.Start(folder);
            Assert.True(Until(ShowsMainPage));
            // ShowIfDue's task is discarded; the wait below checks the popup instead.
            OnMain(() => { _ = ReviewPage.ShowIfDue(); return 0; });
            Assert.True(Until(() => Program.Phone.CurrentPage is ReviewPage));
        }

        [Fact]
        public void ReviewPopup_FirstShowsAtTheThirdStart()
        {
            FirstRun();
            var folder = Plugin.Settings.CrossSettings.DataFolder;
            // Each start is a new process, with nothing shown yet.
            App.IsReviewShowed = App.IsPopupPresenting = false;
            Program.Start(folder);
            Assert.True(Until(ShowsMainPage));
            Assert.False(Program.Phone.CurrentPage is ReviewPage);
            App.IsReviewShowed = App.IsPopupPresenting = false;
            Program.Start(folder);
            Assert.True(Until(() => Program.Phone.CurrentPage is ReviewPage));
        }

        [Fact]
        public void ReviewPopup_SendsItsTextToTheReviewChat()
        {
            StartWithReviewDue();
            // No leads to the text editor for the review.
            Assert.True(Program.Phone.Tap("No".ProvideValue()));
            var text = "Не хватает фильтра по этажу " + Guid.NewGuid().ToString("N");
            var editor = Views().OfType<Editor>().First();
            OnMain(() => editor.Text = text);

            Assert.True(Program.Phone.Tap("SendReviewSendButton".ProvideValue()));

            Assert.True(Until(() => TelegramChat(TgHelper.ReviewsChatId).Contains(text), 20000));
            Assert.True(Until(() => !(Program.Phone.CurrentPage is ReviewPage)));
            // Sending marks the review as clicked, and the popup is then no longer due.
            Assert.True(SettingsSaver.ReviewClicked);
            Assert.False(ReviewPage.IsDue);
        }

        [Fact]
        public void ReviewPopup_RateOpensTheStore_LaterPutsItOffFiveDays_NotDueBeforeTheThirdSession()
        {
            StartWithReviewDue();
            Assert.True(Program.Phone.Tap("Yes".ProvideValue()));
            Assert.True(Program.Phone.Tap("Rate".ProvideValue()));
            // Rate opens the store page of the app's own id.
            Assert.Equal(GlobalSettings.StoreAppId, Plugin.StoreReview.CrossStoreReview.Current.LastOpenedAppId);

            Assert.True(Program.Phone.Tap("Later".ProvideValue()));

            Assert.True(Until(() => !(Program.Phone.CurrentPage is ReviewPage)));
            // Later stores a date between 4.9 and 5 days ahead, compared in UTC.
            Assert.InRange(SettingsSaver.LaterReviewOn.ToUniversalTime(), DateTime.UtcNow.AddDays(4.9), DateTime.UtcNow.AddDays(5));
            // The shown flag is cleared so IsDue depends only on the date and the session count.
            App.IsReviewShowed = false;
            Assert.False(ReviewPage.IsDue);
            // A date a minute in the past makes the popup due again; a session count of 2 then
            // makes it not due.
            SettingsSaver.LaterReviewOn = DateTime.UtcNow.AddMinutes(-1);
            Assert.True(ReviewPage.IsDue);
            SettingsSaver.SessionsCount = 2;
            Assert.False(ReviewPage.IsDue);
        }
    }
}
