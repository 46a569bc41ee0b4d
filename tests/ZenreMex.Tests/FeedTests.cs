/*
 * Drives the whole app through the shared program fixture and checks the feed, favourites and
 * listing details against the server. Each test starts a fresh phone and taps through the
 * language, disclaimer and first-run pages. StartOnFeed then picks a region and waits for the
 * feed's view model to fill. Tests change stored settings or post listings to the server's admin
 * endpoints, pull to refresh, and compare the feed's listing ids with the server's. UI objects are
 * read and changed only inside OnMain, and every asynchronous result is awaited with Until. The
 * tests share the static App and SettingsSaver state and one fixture collection, so they do not
 * run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Binwell.Controls.FastGrid.FastGrid;
using Bravetec.Common.Core.Entities;
using Region = Bravetec.Common.Core.Entities.Region;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using ZenreMex.Droid.Implementation;
using ZenreMex.Entities;
using ZenreMex.FastGrid;
using ZenreMex.Messages;
using ZenreMex.Utils;
using ZenreMex.ViewModel;
using ZenreMex.Views;
using static ZenreMex.Tests.ProgramFixture;

namespace ZenreMex.Tests
{
    /// <summary>
    /// The feed and favourites tabs and the listing details (issue 7), played through the program
    /// as the launcher starts it.
    /// </summary>
    [Collection("Program")]
    public class FeedTests
    {
        /// <summary>
        /// One fixture is shared by every test in the collection, so each test starts its phone
        /// from it rather than owning the program.
        /// </summary>
        readonly ProgramFixture _program;

        public FeedTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Reads a named field by reflection so tests can reach controls that pages keep as fields.
        /// A wrong name makes GetField return null, and the call then throws a
        /// NullReferenceException. A wrong type throws an InvalidCastException.
        /// </summary>
        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        /// <summary>Plays the first run in the language up to its first-run page.</summary>
        Launcher.Phone StartOnFirstRunPage(string language, string next)
        {
            // Tap reports whether it found and pressed a control with that text, so each assert
            // stops the test at the first screen that did not appear.
            var phone = _program.Start();
            Assert.True(phone.Tap(language));
            Assert.True(phone.Tap(next));
            Assert.True(Until(() => phone.CurrentPage is DisclaimerPage));
            // The same "next" label is tapped again on the disclaimer page to reach the first-run
            // page.
            Assert.True(phone.Tap(next));
            Assert.True(Until(() => phone.CurrentPage is FirstRunPage));
            return phone;
        }

        /// <summary>Plays the first run up to the main page and waits for the feed to fill.</summary>
        FlatsPageViewModel StartOnFeed()
        {
            // Polish, with its label for the "next" button.
            var phone = StartOnFirstRunPage("Polski", "Dalej");
            // The region name is translated into the chosen language so that it equals the item
            // the picker displays.
            var minsk = ZenreMex.Utils.Extensions.TranslateExtension.ProvideValue("Minsk");
            OnMain(() =>
            {
                // Finds the picker whose items include the translated region name. First throws if
                // no picker on the page lists it.
                var picker = Descendants(phone.CurrentPage).OfType<Picker>()
                    .First(p => p.ItemsSource != null && p.ItemsSource.Cast<object>().Contains(minsk));
                // Setting SelectedIndex on the main thread acts as the user's choice of region
                // before the first run is confirmed.
                picker.SelectedIndex = picker.ItemsSource.IndexOf(minsk);
                return 0;
            });
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FlatsPage));
            var feed = Feed;
            // The first load comes from the server, so it gets a longer timeout than the default.
            Assert.True(Until(() => OnMain(() => feed.Flats.Count) > 0, 20000));
            return feed;
        }

        /// <summary>
        /// Single throws if the tab bar holds no feed page or more than one.
        /// </summary>
        static FlatsPage FeedPage => OnMain(() => App.RootPage.Children.OfType<FlatsPage>().Single());

        static FlatsPageViewModel Feed => (FlatsPageViewModel)OnMain(() => FeedPage.BindingContext);

        static FastGridView FeedGrid => Field<FastGridView>(FeedPage, "FastGridView");

        /// <summary>
        /// Rows with an Ad set are ad rows, not listings. They are dropped so the ids can be
        /// compared with the server's ids.
        /// </summary>
        static List<string> FeedIds(FlatsPageViewModel feed) => OnMain(() => feed.Flats.Where(f => f.Ad == null).Select(f => f.Id).ToList());

        /// <summary>Selects a tab as the tab bar does.</summary>
        static void ShowTab<T>() where T : Page
        {
            OnMain(() =>
            {
                // Setting CurrentPage switches tabs the way a tap on the tab bar does, and Settle
                // lets the page's appearing handlers run.
                App.RootPage.CurrentPage = App.RootPage.Children.OfType<T>().Single();
                return 0;
            });
            Launcher.Phone.Settle();
        }

        /// <summary>
        /// The server's live listings of the stored region and deal type within the stored price
        /// (in dollars) and area, newest first.
        /// </summary>
        List<string> ServerIds() =>
            JObject.Parse(_program.Get($"api/flats?region={(int)App.Region}&adType={(int)App.AdType}"))["NewFlats"]
                .Where(f => (float)f["PriceUsd"] <= App.MaxPrice && ((int?)f.SelectToken("Options.TotalSquare") ?? App.MinSquare) >= App.MinSquare)
                .Select(f => $"{(FlatSource)(int)f["Source"]}_{f["SiteId"]}").ToList();

        /// <summary>
        /// Builds the listing JSON by string interpolation, so info must not contain quotes and
        /// options must be a JSON object; it is inserted as written. PriceByn is three times the
        /// dollar price, for example 333 gives 999. The deal type is taken from App.AdType so the
        /// listing matches the current feed. Posting the same siteId again changes that listing's
        /// price.
        /// </summary>
        void AddListing(int siteId, string region, string phone, int price, string info = "Новое объявление", string options = "{}")
        {
            _program.Post("admin/flats", $"{{\"Source\":\"Kufar\",\"SiteId\":{siteId},\"AdType\":\"{App.AdType}\",\"Region\":\"{region}\"," +
                $"\"Size\":1,\"PriceUsd\":{price},\"PriceByn\":{price * 3},\"Location\":{{\"Address\":\"ул. Тестовая, {siteId}\"}}," +
                $"\"Options\":{options},\"Details\":{{\"Name\":\"Хозяин\",\"Phones\":[\"{phone}\"],\"Info\":\"{info}\"}}}}");
        }

        void PullToRefresh()
        {
            OnMain(() =>
            {
                // Refresh on the grid starts the same reload as a pull-down gesture.
                FeedGrid.Refresh();
                return 0;
            });
            // The pull counts as done once the view model stops reporting IsRefreshing.
            Assert.True(Until(() => !OnMain(() => Feed.IsRefreshing), 20000));
        }

        FlatDetailViewModel OpenDetails(string id)
        {
            // Single throws unless exactly one feed row has the id.
            var flat = OnMain(() => Feed.Flats.Single(f => f.Id == id));
            OnMain(() =>
            {
                // Selecting the item in the grid acts as a tap on its cell and opens the details
                // page.
                FeedGrid.SelectItem(flat);
                return 0;
            });
            Assert.True(Until(() => _program.Phone.CurrentPage is FlatDetailPage));
            var details = (FlatDetailViewModel)OnMain(() => _program.Phone.CurrentPage.BindingContext);
            // The page can appear before its details arrive from the server, so the wait continues
            // until FlatDetails is set.
            Assert.True(Until(() => OnMain(() => details.FlatDetails) != null));
            return details;
        }

        [Fact]
        public void Feed_ShowsTheServersListingsOfTheFilters_NewestFirst_AndANewOneAfterPullToRefresh()
        {
            var feed = StartOnFeed();
            // The first load is compared with the first twenty of the server's matching ids, in
            // the server's order.
            var expected = ServerIds().Take(20);
            Assert.True(Until(() => FeedIds(feed).SequenceEqual(expected), 20000));
            var dates = OnMain(() => feed.Flats.Where(f => f.Ad == null).Select(f => f.DateParsed).ToList());
            // If the dates are already sorted newest first, sorting them again by descending date
            // leaves them unchanged.
            Assert.Equal(dates.OrderByDescending(d => d), dates);

            // Chooses a region other than the stored one, so listing 9702 must stay out of the
            // feed.
            var otherRegion = App.Region == Region.Minsk ? "Warsaw" : "Minsk";
            AddListing(9701, App.Region.ToString(), "+375297001111", 333);
            AddListing(9702, otherRegion, "+375297002222", 344);
            PullToRefresh();

            // Listing 9701 was added last, so a newest-first feed must show it at the top after
            // the pull.
            Assert.True(Until(() => FeedIds(feed).FirstOrDefault() == "Kufar_9701"));
            Assert.DoesNotContain("Kufar_9702", FeedIds(feed));
        }

        [Fact]
        public void Feed_ChangingTheSort_ReordersIt()
        {
            var feed = StartOnFeed();

            // The sort is changed in storage and only takes effect when the feed tab is shown
            // again, hence the switch away and back.
            SettingsSaver.SortType = SortType.PriceAscending;
            ShowTab<FavoritesPage>();
            // With nothing liked the favourites show their empty message, without the spinner.
            var favourites = (FavoritesPageViewModel)OnMain(() => App.RootPage.Children.OfType<FavoritesPage>().Single().BindingContext);
            Assert.True(Until(() => OnMain(() => favourites.NoFlats)));
            Assert.False(OnMain(() => favourites.ProgressVisibility));
            ShowTab<FlatsPage>();

            Assert.True(Until(() =>
            {
                var prices = OnMain(() => feed.Flats.Select(f => f.PriceByn + f.Czynsz).ToList());
                // The second condition rules out lists that are also sorted descending, such as an
                // empty list or all-equal prices like [5, 5], which would pass the first check
                // without showing that any reordering happened.
                return prices.SequenceEqual(prices.OrderBy(p => p)) && !prices.SequenceEqual(prices.OrderByDescending(p => p));
            }));
        }

        [Fact]
        public void Details_ShowTheListingsFields_AndLikeAddsItToFavourites_UnlikeRemovesIt()
        {
            var feed = StartOnFeed();
            var id = FeedIds(feed).First();
            // The server's own copy of the listing gives the expected name and info text.
            var server = JObject.Parse(_program.Get($"api/flats/{id}"));

            var details = OpenDetails(id);
            Assert.Equal((string)server["Name"], OnMain(() => details.FlatDetails.Name));
            var address = OnMain(() => details.FlatIncluded.Location.Address);
            // Waits for both the address and the info to appear among the texts on screen. On
            // failure the message lists the page, its texts and the expected values.
            Assert.True(Until(() => _program.Phone.Texts().Contains(address) && _program.Phone.Texts().Contains((string)server["Info"])),
                _program.Phone.CurrentPage + ": " + string.Join(" | ", _program.Phone.Texts()) + " / " + address + " / " + server["Info"]);

            OnMain(() =>
            {
                // LikeCommand toggles the listing. The first call adds the id to the stored likes
                // at once, as the next assert requires.
                details.LikeCommand.Execute(null);
                return 0;
            });
            Assert.Contains(id, SettingsSaver.Likes);
            ShowTab<FavoritesPage>();
            var favourites = (FavoritesPageViewModel)OnMain(() => App.RootPage.Children.OfType<FavoritesPage>().Single().BindingContext);
            Assert.True(Until(() => OnMain(() => favourites.FavoritesFlats.Any(f => f.Id == id))));

            OnMain(() =>
            {
                // The second call on the same details removes the like again, and the favourites
                // tab drops the listing without being reopened.
                details.LikeCommand.Execute(null);
                return 0;
            });
            Assert.True(Until(() => OnMain(() => favourites.FavoritesFlats.All(f => f.Id != id))));
            Assert.DoesNotContain(id, SettingsSaver.Likes);
        }

        [Fact]
        public void Details_ANoteIsSavedAndShownInTheFeedCell_ThenDeleted_AndHideRemovesItFromTheFeed()
        {
            var feed = StartOnFeed();
            var id = FeedIds(feed).First();
            var details = OpenDetails(id);

            OnMain(() =>
            {
                // The note editor is opened first, as the UI does, before the text is set and
                // saved.
                details.AddNoteTapped();
                details.NoteText = "звонить вечером";
                details.SaveNoteCommand.Execute(null);
                return 0;
            });
            // The feed cell bound to the listing must already exist, and its private note label
            // must show the new text at once.
            var cell = OnMain(() => FeedGrid.Cells.OfType<FlatCell>().Single(c => ((FlatMobile)c.BindingContext).Id == id));
            Assert.Contains("звонить вечером", OnMain(() => Field<Label>(cell, "_note").Text));
            // The note reaches the local database asynchronously, so the test polls it, blocking
            // on Result each time.
            Assert.True(Until(() => ZenreMex.DataBase.LiteDbEngine.ReadTable<FlatMobile>().Result.Single(f => f.Id == id).UserNote == "звонить вечером"));

            OnMain(() =>
            {
                details.DeleteNoteCommand.Execute(null);
                return 0;
            });
            // Deleting the note clears it on the feed's own listing object straight away.
            Assert.Null(OnMain(() => feed.Flats.Single(f => f.Id == id).UserNote));

            OnMain(() =>
            {
                // Hiding is expected to remove the listing from the feed and return to the feed
                // page.
                details.Hide(false);
                return 0;
            });
            Assert.True(Until(() => !FeedIds(feed).Contains(id)));
            Assert.True(Until(() => _program.Phone.CurrentPage is FlatsPage));
            // After a fresh pull the listing stays out, so the hidden state outlives the in-memory
            // list.
            PullToRefresh();
            Assert.DoesNotContain(id, FeedIds(feed));
        }

        [Fact]
        public void Details_RelatedListingsAndPriceHistoryComeFromTheServer_AndTranslateShowsItsAnswer()
        {
            var feed = StartOnFeed();
            // Listings 9711 and 9712 share a phone number, which is expected to make each one
            // related to the other.
            AddListing(9711, App.Region.ToString(), "+375297110000", 400, "Квартира у парка");
            AddListing(9712, App.Region.ToString(), "+375297110000", 420);
            // Posting 9711 again at 380 after 400 expects a price history of two records, oldest
            // first.
            AddListing(9711, App.Region.ToString(), "+375297110000", 380, "Квартира у парка");
            PullToRefresh();
            Assert.True(Until(() => FeedIds(feed).Contains("Kufar_9711")));

            var details = OpenDetails("Kufar_9711");

            Assert.True(Until(() => OnMain(() => details.RelatedFlats.Any(f => f.Id == "Kufar_9712"))));
            // A listing is never among its own related listings.
            Assert.DoesNotContain("Kufar_9711", OnMain(() => details.RelatedFlats.Select(f => f.Id).ToList()));
            Assert.True(Until(() => OnMain(() => details.PriceRecords.Count) == 2));
            Assert.Equal(new[] { 400f, 380f }, OnMain(() => details.PriceRecords.Select(p => p.Price).ToArray()));

            OnMain(() =>
            {
                details.TranslateCommand.Execute(null);
                return 0;
            });
            // The translation is expected to return the info text prefixed with the Polish
            // language tag.
            Assert.True(Until(() => OnMain(() => details.TranslatedInfo) == "[PL] Квартира у парка"));
            Assert.Contains("[PL] Квартира у парка", _program.Phone.Texts());
        }

        [Fact]
        public void Details_AnAdUnlocksOnlyItsListing_NoPhotosShowThePlaceholder_AndRelatedHaveTheirText()
        {
            var feed = StartOnFeed();
            // With ads enabled, each details page is expected to start protected until an ad is
            // watched.
            SettingsSaver.EnableAds = true;
            AddListing(9721, App.Region.ToString(), "+375297210000", 390);
            AddListing(9722, App.Region.ToString(), "+375297210000", 395);
            PullToRefresh();
            Assert.True(Until(() => FeedIds(feed).Contains("Kufar_9722")));
            var first = OpenDetails("Kufar_9721");
            // The related-listings heading shows up once related listings for the shared phone
            // have loaded.
            Assert.True(Until(() => _program.Phone.Texts().Contains("Inne ogłoszenia z tym numerem")));
            // The posted listings carry no photos, so the error placeholder image is visible.
            Assert.True(OnMain(() => Field<Image>(_program.Phone.CurrentPage, "ErrorImage").IsVisible));
            OnMain(() =>
            {
                // The back press goes through the activity on the main thread, the same way the
                // hardware button does.
                _program.Phone.Activity.OnBackPressed();
                return 0;
            });
            Assert.True(Until(() => _program.Phone.CurrentPage is FlatsPage));

            var second = OpenDetails("Kufar_9722");
            // MainActivity plays the ad through the ad stand-in, watched to its end.
            AdSdk.AdLength = TimeSpan.FromSeconds(1);
            OnMain(() =>
            {
                second.ShowAdCommand.Execute(null);
                return 0;
            });
            // Watching the ad lifts the protection on the second listing.
            Assert.True(Until(() => !OnMain(() => second.AdProtected)));
            AdSdk.AdLength = TimeSpan.FromSeconds(15);
            // The first listing stays protected, so an ad unlocks only the listing it was watched
            // for.
            Assert.True(OnMain(() => first.AdProtected));
        }

        [Fact]
        public void Favourites_ListTheLikedListings_AndOpenTheirDetails()
        {
            var feed = StartOnFeed();
            var ids = FeedIds(feed).Take(2).ToList();
            foreach (var id in ids)
            {
                var details = OpenDetails(id);
                OnMain(() =>
                {
                    details.LikeCommand.Execute(null);
                    // Likes the listing and goes back in one main-thread step, then waits for the
                    // feed before the next listing is opened.
                    _program.Phone.Activity.OnBackPressed();
                    return 0;
                });
                Assert.True(Until(() => _program.Phone.CurrentPage is FlatsPage));
            }

            ShowTab<FavoritesPage>();
            var page = OnMain(() => App.RootPage.Children.OfType<FavoritesPage>().Single());
            var favourites = (FavoritesPageViewModel)OnMain(() => page.BindingContext);
            // Ids are sorted on both sides because the favourites' order is not checked, only that
            // they hold exactly the two liked listings.
            Assert.True(Until(() => OnMain(() => favourites.FavoritesFlats.Select(f => f.Id).OrderBy(x => x).SequenceEqual(ids.OrderBy(x => x)))));

            // The favourites page keeps its grid under a field name with a lower-case first
            // letter, unlike the feed page.
            var grid = Field<FastGridView>(page, "fastGridView");
            OnMain(() =>
            {
                grid.SelectItem(favourites.FavoritesFlats.First(f => f.Id == ids[1]));
                return 0;
            });
            Assert.True(Until(() => _program.Phone.CurrentPage is FlatDetailPage));
            var opened = (FlatDetailViewModel)OnMain(() => _program.Phone.CurrentPage.BindingContext);
            // The details opened from favourites belong to the second liked listing.
            Assert.Equal(ids[1], OnMain(() => opened.FlatIncluded.Id));
        }

        [Fact]
        public void Feed_KeepsToTheStoredPriceAreaFloorsAndSaleRanges()
        {
            var feed = StartOnFeed();
            // Area 40 to 80, listings without an area excluded, first floors excluded.
            SettingsSaver.MinSquare = 40;
            SettingsSaver.MaxSquare = 80;
            SettingsSaver.IgnoreNoSquare = true;
            SettingsSaver.IgnoreFirstFloor = true;
            var region = App.Region.ToString();
            // 9731 passes every filter. 9732 differs only by its price of 5000, 9733 by an area of
            // 150 above 80, 9734 by having no area, and 9735 by being on the first floor, so only
            // 9731 is expected.
            AddListing(9731, region, "+375297310000", 300, options: "{\"TotalSquare\":50,\"FloorNumber\":3,\"FloorTotal\":9}");
            AddListing(9732, region, "+375297320000", 5000, options: "{\"TotalSquare\":50}");
            AddListing(9733, region, "+375297330000", 300, options: "{\"TotalSquare\":150}");
            AddListing(9734, region, "+375297340000", 300);
            AddListing(9735, region, "+375297350000", 300, options: "{\"TotalSquare\":50,\"FloorNumber\":1,\"FloorTotal\":9}");
            PullToRefresh();
            Assert.True(Until(() => FeedIds(feed).Contains("Kufar_9731")));
            Assert.Empty(FeedIds(feed).Intersect(new[] { "Kufar_9732", "Kufar_9733", "Kufar_9734", "Kufar_9735" }));

            // Sales: the price per m² (dollars, from the server's price and area) and the year built.
            SettingsSaver.AdType = AdType.Sale;
            // The new price range and the minimum year take effect on the next pull, together with
            // the sale deal type.
            SettingsSaver.MinPrice = 20000;
            SettingsSaver.MaxPrice = 150000;
            SettingsSaver.MinYearBuilt = 1950;
            // 9736 and 9737 differ only in price: 60000 and 100000 over 50 m², that is 1200 and
            // 2000 per m². Only 9736 is expected. 9738 differs from 9736 only by the year 1930,
            // which is below the minimum of 1950.
            AddListing(9736, region, "+375297360000", 60000, options: "{\"TotalSquare\":50,\"YearBuiltInt\":2000}");
            AddListing(9737, region, "+375297370000", 100000, options: "{\"TotalSquare\":50,\"YearBuiltInt\":2000}");
            AddListing(9738, region, "+375297380000", 60000, options: "{\"TotalSquare\":50,\"YearBuiltInt\":1930}");
            PullToRefresh();
            Assert.True(Until(() => FeedIds(feed).Contains("Kufar_9736")));
            Assert.Empty(FeedIds(feed).Intersect(new[] { "Kufar_9737", "Kufar_9738" }));
        }

        [Fact]
        public void FirstRunInRussian_ShowsTheRussianPricePerSquareMetreRange_ForSales()
        {
            var phone = StartOnFirstRunPage("Русский", "Продолжить");
            // Choosing purchase on the Russian first-run page should show the price per m² bounds
            // of 2500 and 10000 among its texts.
            Assert.True(phone.Tap("Покупка"));
            Assert.True(Until(() => phone.Texts().Contains("2500") && phone.Texts().Contains("10000")), string.Join(" | ", phone.Texts()));
        }

        [Fact]
        public void PullToRefresh_DropsAnArchivedListing_AndShowsAChangedPrice()
        {
            var feed = StartOnFeed();
            var ids = FeedIds(feed);
            // The first listing is archived on the server, and a partial post with only an Id and
            // PriceUsd changes the second listing's price to 222.
            _program.Post($"admin/flats/{ids[0]}/archive", "{}");
            _program.Post("admin/flats", $"{{\"Id\":\"{ids[1]}\",\"PriceUsd\":222}}");
            // The "load more" button asks a full page before the pull.
            OnMain(() =>
            {
                feed.LoadMoreButtonCommand.Execute(null);
                return 0;
            });
            PullToRefresh();
            // A single pull must both drop the archived listing and show the new price.
            Assert.True(Until(() => !FeedIds(feed).Contains(ids[0]) && OnMain(() => feed.Flats.Single(f => f.Id == ids[1]).PriceUsd) == 222));
        }

        [Fact]
        public void LoadMore_BringsEveryListing_AlsoAfterManyNewOnes()
        {
            var feed = StartOnFeed();
            // Adds 46 listings with site ids 9740 to 9785, each with its own phone number ending
            // in 1000 plus the index, so the feed needs several load-more steps.
            for (var i = 0; i < 46; i++)
            {
                AddListing(9740 + i, App.Region.ToString(), "+37529974" + (1000 + i), 300);
            }

            PullToRefresh();
            var expected = ServerIds();
            // The load-more button is found by its translated label.
            var more = ZenreMex.Utils.Extensions.TranslateExtension.ProvideValue("LoadMoreVk");
            Assert.True(Until(() =>
            {
                OnMain(() =>
                {
                    // Each poll scrolls to the end so the button is realized, then taps it. The
                    // tap result is ignored because the button may not be there yet. The poll
                    // stops once the feed's ids match every server id, in order.
                    FeedGrid.ScrollTo(double.MaxValue);
                    return 0;
                });
                Launcher.Phone.Settle();
                _program.Phone.Tap(more);
                return FeedIds(feed).SequenceEqual(expected);
            }, 60000), string.Join(" ", FeedIds(feed)));
        }

        [Fact]
        public void Feed_ShowsTheServersAd_AsItsFirstRow()
        {
            var feed = StartOnFeed();
            // The server's ad is expected as the first row, with campaign id "campaign-1".
            Assert.True(Until(() => OnMain(() => feed.Flats.First().Ad?.CampaignId) == "campaign-1"));
            Assert.Single(OnMain(() => feed.Flats.Where(f => f.Ad != null).ToList()));
            // The first grid cell shows its ad frame.
            Assert.True(OnMain(() => Field<Frame>(FeedGrid.Cells[0], "_adFrame").IsVisible));
        }

        [Fact]
        public void FirstLoad_StoresEveryListingItShows()
        {
            var feed = StartOnFeed();
            var ids = FeedIds(feed);
            // Each poll reads the stored table once and checks that every id shown on the first
            // load is in it.
            Assert.True(Until(() => ids.All(ZenreMex.DataBase.LiteDbEngine.ReadTable<FlatMobile>().Result.Select(f => f.Id).Contains)));
        }

        [Fact]
        public void ShownListings_AskForAnAd_EveryEightDistinctOnes()
        {
            StartOnFeed();
            SettingsSaver.EnableAds = true;
            var requests = 0;
            var counts = OnMain(() =>
            {
                // Each ad request message bumps the counter. FlatsWithoutAds is reset to 0 so the
                // counts start from a known value.
                MessagingCenter.Subscribe<AdRequestMessage>(this, nameof(AdRequestMessage), m => requests++);
                App.FlatsWithoutAds = 0;
                var seen = new List<int>();
                for (var i = 0; i < 20; i++)
                {
                    App.TryInsertShownId("ad-test-" + i);
                    // Inserting the same id a second time must not change the count.
                    App.TryInsertShownId("ad-test-" + i);
                    seen.Add(App.FlatsWithoutAds);
                }

                return seen;
            });
            // Settle lets the queued ad request messages be delivered before the counter is
            // checked.
            Launcher.Phone.Settle();

            // A repeat never counts; the eighth and the sixteenth new listing ask for an ad.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 0, 1, 2, 3, 4, 5, 6, 7, 0, 1, 2, 3, 4 }, counts);
            // The eighth and sixteenth new ids each reset the count to 0 and ask for an ad, so at
            // least two requests arrive.
            Assert.True(requests >= 2);
        }
    }
}
