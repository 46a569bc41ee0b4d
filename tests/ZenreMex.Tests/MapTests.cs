/*
 * Drives the real program through the launcher's Phone to check the map tab: its pins built from
 * the feed's listings with coordinates, the card of a tapped pin, the zoom buttons, drawing and
 * saving an area filter, the details' address link and the map's load lock. Each test plays the
 * first run to the feed with StartOnFeed, then reaches views and private fields by reflection and
 * runs each read or action on the program's main thread through OnMain. Listings are added or
 * archived on the server replacement through Post, and SleepAndWakeUntil makes the program fetch
 * them by pausing and resuming it with an older last update time. All tests share one
 * ProgramFixture through the Program collection, so xUnit runs them one after another, each in a
 * new data folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Binwell.Controls.FastGrid.FastGrid;
using Bravetec.Common.Core.Entities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Clustering;
using Xunit;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using ZenreMex.Views;
using static ZenreMex.Tests.ProgramFixture;

namespace ZenreMex.Tests
{
    /// <summary>
    /// The map tab (issue 9): pins of the feed's listings, the card of a tapped pin, zoom, the
    /// drawn area filter, and the details' address link. Played through the program as the
    /// launcher starts it.
    /// </summary>
    [Collection("Program")]
    public class MapTests
    {
        /// <summary>
        /// TapGestureRecognizer's SendTapped that takes a View, looked up among public and
        /// non-public instance methods; TapView and the sub-district test invoke it to fire a tap
        /// recognizer with the tapped view as sender.
        /// </summary>
        static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(View) }, null);

        readonly ProgramFixture _program;

        /// <summary>
        /// xUnit passes the single ProgramFixture of the Program collection; the tests reach the
        /// server replacement and the running Phone through it.
        /// </summary>
        public MapTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>Waits generously: other programs may load the machine.</summary>
        static bool Until(Func<bool> condition, int milliseconds = 30000) => ProgramFixture.Until(condition, milliseconds);

        /// <summary>
        /// Reads an instance field, public or not, by name on the owner's runtime type. A wrong
        /// name makes GetField give null and the call throw, and a field of another type makes the
        /// cast throw.
        /// </summary>
        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        /// <summary>
        /// Single throws unless the root page has exactly one child of that page type.
        /// </summary>
        static FlatsPage FeedPage => OnMain(() => App.RootPage.Children.OfType<FlatsPage>().Single());

        static FlatsPageViewModel Feed => (FlatsPageViewModel)OnMain(() => FeedPage.BindingContext);

        static MapPage MapTab => OnMain(() => App.RootPage.Children.OfType<MapPage>().Single());

        /// <summary>
        /// The tab's ClusteredMap kept in the page's field named map; the map page opened from the
        /// details is read the same way.
        /// </summary>
        static ClusteredMap TabMap => Field<ClusteredMap>(MapTab, "map");

        /// <summary>Plays the first run up to the main page and waits for the feed to fill.</summary>
        FlatsPageViewModel StartOnFeed()
        {
            // Start stops any earlier run and starts the program in a new data folder, so each
            // test begins at the first run.
            var phone = _program.Start();
            Assert.True(phone.Tap("Polski"));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is DisclaimerPage));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FirstRunPage));
            // The item the region picker holds for Minsk, as ProvideValue gives it; the same call
            // turns the other keys here into the texts tapped or sought on screen.
            var minsk = "Minsk".ProvideValue();
            OnMain(() =>
            {
                // The picker is found by its items, not by name: the first whose ItemsSource holds
                // that value.
                var picker = Descendants(phone.CurrentPage).OfType<Picker>()
                    .First(p => p.ItemsSource != null && p.ItemsSource.Cast<object>().Contains(minsk));
                // Setting SelectedIndex to the item's position in the source is what choosing it
                // in the picker does.
                picker.SelectedIndex = picker.ItemsSource.IndexOf(minsk);
                return 0;
            });
            // The first run's view model is kept before the page closes, so its RegionChanged flag
            // can still be watched from the feed.
            var firstRun = OnMain(() => (FirstRunPageViewModel)phone.CurrentPage.BindingContext);
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FlatsPage));
            // The first run announces its city just after it closes: a person opens the map later.
            Assert.True(Until(() => !firstRun.RegionChanged));
            var feed = Feed;
            // At least one listing must arrive: later steps take the first listing or pin and
            // would fail on an empty feed.
            Assert.True(Until(() => OnMain(() => feed.Flats.Count) > 0));
            return feed;
        }

        /// <summary>Selects a tab as the tab bar does.</summary>
        static void ShowTab<T>() where T : Page
        {
            OnMain(() =>
            {
                // Setting CurrentPage on the root tabbed page switches tabs as the tab bar does.
                App.RootPage.CurrentPage = App.RootPage.Children.OfType<T>().Single();
                return 0;
            });
            Launcher.Phone.Settle();
        }

        /// <summary>The feed's listings that have coordinates, by id.</summary>
        static Dictionary<string, FlatMobile> FeedWithCoordinates(FlatsPageViewModel feed) => OnMain(() =>
            feed.Flats.Where(f => f.HasCoordinates(true)).ToDictionary(f => f.Id));

        /// <summary>
        /// Each pin's Tag as text, in map order; tests compare these with listing ids such as
        /// Kufar_9801, and a pin without a Tag gives null.
        /// </summary>
        static List<string> PinIds(Map map) => OnMain(() => map.Pins.Select(p => p.Tag?.ToString()).ToList());

        /// <summary>
        /// Sorts both sides, so order is ignored but duplicates count: b,a matches a,b, while a,a
        /// does not match a.
        /// </summary>
        static bool SameIds(IEnumerable<string> ids, IEnumerable<string> expected) =>
            ids.OrderBy(x => x).SequenceEqual(expected.OrderBy(x => x));

        /// <summary>Shows the map tab and waits until its pins are those of the feed's listings with coordinates.</summary>
        void ShowMapWithFeedPins(FlatsPageViewModel feed)
        {
            ShowTab<MapPage>();
            var map = TabMap;
            // Polls, since pins appear only once the map has loaded; the message, built when the
            // wait ends, shows the pin ids and then the feed's ids.
            Assert.True(Until(() => SameIds(PinIds(map), FeedWithCoordinates(feed).Keys)),
                string.Join(" ", PinIds(map)) + " / " + string.Join(" ", FeedWithCoordinates(feed).Keys));
        }

        /// <summary>Taps a view that has no text (an image button) as a finger does: it must be on screen.</summary>
        static void TapView(View view) => OnMain(() =>
        {
            // Walks up from the view through every VisualElement parent; a hidden ancestor fails
            // the test, as a finger could not reach the view.
            for (Element element = view; element is VisualElement visual; element = element.Parent)
            {
                Assert.True(visual.IsVisible, element.GetType().Name + " is hidden");
            }
            // Fires each tap recognizer on the view with the view as sender; a view with none is
            // tapped without effect.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                SendTapped.Invoke(tap, new object[] { view });
            }
            return 0;
        });

        /// <summary>
        /// The draw button offers a free user the premium popup: the user restores the store's
        /// subscription there, and the map loads again for a paid user.
        /// </summary>
        void RestorePremiumAtTheDrawButton(FlatsPageViewModel feed)
        {
            ShowMapWithFeedPins(feed);
            var button = Field<Image>(MapTab, "SetupFilterButton");
            // Both the button and its parent must show before the tap, or TapView would fail.
            Assert.True(Until(() => OnMain(() => button.IsVisible && ((View)button.Parent).IsVisible)));
            TapView(button);
            // For a free user the draw tap brings the premium popup; RestorePremiumInPopup
            // restores the store's subscription there and closes it.
            _program.RestorePremiumInPopup();
            Launcher.Phone.Settle();
            // ProgressVisibility going back to false marks the end of the map's reload for the now
            // paid user.
            Assert.True(Until(() => !OnMain(() => ((MapPageViewModel)MapTab.BindingContext).ProgressVisibility)));
        }

        void AddListing(int siteId, int price, double latitude, double longitude)
        {
            // Posts a one-room Kufar listing with the program's current ad type and region, so it
            // enters this feed; the tests then find it under the id Kufar_ plus siteId.
            // Coordinates use the invariant culture so a decimal comma cannot break the JSON;
            // PriceByn is three times PriceUsd, so 355 gives 1065.
            _program.Post("admin/flats", $"{{\"Source\":\"Kufar\",\"SiteId\":{siteId},\"AdType\":\"{App.AdType}\",\"Region\":\"{App.Region}\"," +
                $"\"Size\":1,\"PriceUsd\":{price},\"PriceByn\":{price * 3},\"Location\":{{\"Address\":\"ул. Картовая, {siteId}\"," +
                $"\"Latitude\":{latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}," +
                $"\"Longitude\":{longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}}}," +
                $"\"Details\":{{\"Name\":\"Хозяин\",\"Phones\":[\"+37529980{siteId}\"],\"Info\":\"Объявление для карты\"}}}}");
        }

        /// <summary>
        /// The phone sleeps past the five minutes within which a resume does not fetch, and wakes,
        /// until the condition holds: a fetch of the map's own may set the last update time again
        /// just after the phone fell asleep, and the resume then rightly skips its fetch.
        /// </summary>
        bool SleepAndWakeUntil(Func<bool> condition)
        {
            // Up to four rounds of sleep and wake, each waiting ten seconds for the condition.
            for (var i = 0; i < 4; i++)
            {
                _program.Phone.Pause();
                // Moving LastUpdated ten minutes back while paused puts it past the five-minute
                // window before Resume reads it: an update two minutes ago becomes twelve minutes
                // ago.
                SettingsSaver.LastUpdated = SettingsSaver.LastUpdated.AddMinutes(-10);
                _program.Phone.Resume();
                if (Until(condition, 10000))
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void Map_HoldsOnePinPerFeedListingWithCoordinates_AtItsPosition_AndANewListingAddsAPin()
        {
            // A listing without coordinates is in the feed but gets no pin.
            _program.Post("admin/flats", "{\"Source\":\"Kufar\",\"SiteId\":9801,\"AdType\":\"Rent\",\"Region\":\"Minsk\"," +
                "\"Size\":1,\"PriceUsd\":300,\"Location\":{\"Address\":\"ул. Без Карты, 1\"}}");
            // The listing without coordinates is posted before the start, so the first fetch
            // brings it.
            var feed = StartOnFeed();
            Assert.True(Until(() => OnMain(() => feed.Flats.Any(f => f.Id == "Kufar_9801"))));

            ShowMapWithFeedPins(feed);
            var map = TabMap;
            var flats = FeedWithCoordinates(feed);
            Assert.DoesNotContain("Kufar_9801", PinIds(map));
            // No listing has two pins: the count of ids equals the count of distinct ids.
            Assert.Equal(PinIds(map).Count, PinIds(map).Distinct().Count());
            foreach (var pin in OnMain(() => map.Pins.ToList()))
            {
                // Each pin's Tag must be the id of a feed listing with coordinates, or the
                // dictionary lookup throws.
                var location = flats[pin.Tag.ToString()].Location;
                // xUnit rounds both values to six decimal places before comparing.
                Assert.Equal(location.Latitude, pin.Position.Latitude, 6);
                Assert.Equal(location.Longitude, pin.Position.Longitude, 6);
            }

            var centre = OnMain(() => map.Pins.First().Position);
            // The new listing lies 0.003 degrees north and 0.002 degrees west of the first pin.
            AddListing(9802, 355, centre.Latitude + 0.003, centre.Longitude - 0.002);

            // The server change reaches the map only through a new fetch, which a wake past the
            // window brings.
            Assert.True(SleepAndWakeUntil(() => PinIds(map).Contains("Kufar_9802")));
            var added = OnMain(() => map.Pins.Single(p => p.Tag.ToString() == "Kufar_9802").Position);
            Assert.Equal(centre.Latitude + 0.003, added.Latitude, 6);
            Assert.Equal(centre.Longitude - 0.002, added.Longitude, 6);
            Assert.True(Until(() => OnMain(() => feed.Flats.Any(f => f.Id == "Kufar_9802"))));
        }

        [Fact]
        public void TappingAPin_ShowsItsCardWithPriceAndAddress_TheCardOpensItsDetails_AndZoomChangesTheRegion()
        {
            var feed = StartOnFeed();
            ShowMapWithFeedPins(feed);
            var page = MapTab;
            var map = TabMap;
            // A listing inside the feed's filter with both prices set, so the card has every text
            // to check.
            var flat = FeedWithCoordinates(feed).Values.First(f => OnMain(() => f.DateInFilter && f.PriceUsd > 0 && f.PriceByn > 0));
            var pin = OnMain(() => map.Pins.Single(p => p.Tag.ToString() == flat.Id));

            OnMain(() =>
            {
                // SendPinClicked raises the pin's click as a tap on it would.
                map.SendPinClicked(pin);
                return 0;
            });
            Assert.True(OnMain(() => Field<Frame>(page, "FlatCard").IsVisible));
            var texts = _program.Phone.Texts();
            Assert.Contains(OnMain(() => flat.Location.Address), texts);
            Assert.Contains(OnMain(() => flat.PriceUsdFormattedWithCzynsz), texts);
            Assert.Contains(OnMain(() => flat.PriceBynFormattedWithCzynsz), texts);

            // Tapping the address on the card opens that listing's details.
            Assert.True(_program.Phone.Tap(OnMain(() => flat.Location.Address)));
            Assert.True(Until(() => _program.Phone.CurrentPage is FlatDetailPage));
            var details = (FlatDetailViewModel)OnMain(() => _program.Phone.CurrentPage.BindingContext);
            Assert.Equal(flat.Id, OnMain(() => details.FlatIncluded.Id));
            OnMain(() =>
            {
                // The Android back press returns from the details to the map tab.
                _program.Phone.Activity.OnBackPressed();
                return 0;
            });
            Assert.True(Until(() => _program.Phone.CurrentPage is MapPage));

            // A tap on the map away from the pins hides the card.
            OnMain(() =>
            {
                // A map click, not a pin click, 0.05 degrees north of the pin.
                map.SendMapClicked(new Position(pin.Position.Latitude + 0.05, pin.Position.Longitude));
                return 0;
            });
            Assert.False(OnMain(() => Field<Frame>(page, "FlatCard").IsVisible));

            // VisibleRegion stays null until the map has shown a region.
            Assert.True(Until(() => OnMain(() => map.VisibleRegion) != null));
            var before = OnMain(() => map.VisibleRegion);
            TapView(Field<Image>(page, "PlusButton"));
            var closer = OnMain(() => map.VisibleRegion);
            // Plus halves both spans about the same centre: a latitude span of 0.2 degrees becomes
            // 0.1.
            Assert.Equal(before.LatitudeDegrees / 2, closer.LatitudeDegrees, 9);
            Assert.Equal(before.LongitudeDegrees / 2, closer.LongitudeDegrees, 9);
            Assert.Equal(before.Center, closer.Center);

            // Two minus taps from the halved region double it twice, 0.1 to 0.2 to 0.4, twice the
            // span before plus.
            TapView(Field<Image>(page, "MinusButton"));
            TapView(Field<Image>(page, "MinusButton"));
            var farther = OnMain(() => map.VisibleRegion);
            Assert.Equal(before.LatitudeDegrees * 2, farther.LatitudeDegrees, 9);
            Assert.Equal(before.Center, farther.Center);
        }

        [Fact]
        public void DrawingAnArea_StoresItsPolygon_AndTheFeedAndMapHoldOnlyTheListingsInside_UntilTheFilterIsRemoved()
        {
            var feed = StartOnFeed();
            // A paid user may draw an area.
            RestorePremiumAtTheDrawButton(feed);
            ShowMapWithFeedPins(feed);
            var page = MapTab;
            var map = TabMap;
            var mapFilter = Field<ClusteredMap>(page, "mapFilter");
            var all = FeedWithCoordinates(feed);
            // Every feed id, with coordinates or not, to compare with once the filter is removed.
            var allIds = OnMain(() => feed.Flats.Select(f => f.Id).ToList());

            // A box around the northern half of the listings.
            var latitudes = all.Values.Select(f => f.Location.Latitude).OrderBy(x => x).ToList();
            // The south edge lies midway between the two middle latitudes: with six listings at 1
            // to 6 it is 3.5, so 4, 5 and 6 fall inside.
            var south = (latitudes[latitudes.Count / 2 - 1] + latitudes[latitudes.Count / 2]) / 2;
            // Edges padded by 0.01 degree keep the northernmost, westernmost and easternmost
            // listings inside.
            var north = latitudes.Last() + 0.01;
            var west = all.Values.Min(f => f.Location.Longitude) - 0.01;
            var east = all.Values.Max(f => f.Location.Longitude) + 0.01;
            var inside = all.Values.Where(f => f.Location.Latitude > south).Select(f => f.Id).ToList();
            Assert.NotEmpty(inside);
            // The box must leave at least one listing out, or the filter would change nothing.
            Assert.True(inside.Count < all.Count);

            TapView(Field<Image>(page, "SetupFilterButton"));
            // The draw button hides the map and shows the drawing map in its place.
            Assert.True(OnMain(() => mapFilter.IsVisible && !map.IsVisible));
            var corners = new[]
            {
                new Position(south, west), new Position(north, west), new Position(north, east), new Position(south, east)
            };
            // Each click on the drawing map adds one corner, in the order south-west, north-west,
            // north-east, south-east.
            foreach (var corner in corners)
            {
                OnMain(() =>
                {
                    mapFilter.SendMapClicked(corner);
                    return 0;
                });
            }
            // The single polygon holds the corners in click order.
            Assert.Equal(corners, OnMain(() => mapFilter.Polygons.Single().Positions.ToArray()));
            Assert.True(_program.Phone.Tap("MapSetupSave".ProvideValue()));

            // The filter flag is on and the corners stored in LiteDB, ordered by Number, match the
            // click order.
            Assert.True(Until(() => App.IsMapFilterEnabled && LiteDbEngine.ReadTable<SqlItePosition>().Result
                .OrderBy(p => p.Number).Select(p => p.Position).SequenceEqual(corners)));
            Assert.True(OnMain(() => map.IsVisible && !mapFilter.IsVisible));
            // Only the listings inside the box keep pins, and the feed holds the same ids.
            Assert.True(Until(() => SameIds(PinIds(map), inside)), string.Join(" ", PinIds(map)));
            Assert.True(Until(() => SameIds(OnMain(() => feed.Flats.Select(f => f.Id).ToList()), inside)));
            // The tab's map also draws the saved area as its only polygon.
            Assert.True(Until(() => OnMain(() => map.Polygons.Count == 1 && map.Polygons[0].Positions.SequenceEqual(corners))));

            // The button is enabled once the map has loaded again.
            Assert.True(Until(() => _program.Phone.Tap("ResetAreaFilter".ProvideValue())));

            // Reset brings back every feed id and every pin, and clears the flag and the stored
            // corners.
            Assert.True(Until(() => SameIds(OnMain(() => feed.Flats.Select(f => f.Id).ToList()), allIds)));
            Assert.True(Until(() => SameIds(PinIds(map), all.Keys)), string.Join(" ", PinIds(map)));
            Assert.False(App.IsMapFilterEnabled);
            Assert.True(Until(() => !LiteDbEngine.ReadTable<SqlItePosition>().Result.Any()));
        }

        /// <summary>
        /// Sums up the details page for a failure message: the listing included, whether details
        /// arrived, the progress flag and the screen texts.
        /// </summary>
        string DetailsState() => OnMain(() =>
        {
            var vm = (FlatDetailViewModel)_program.Phone.CurrentPage.BindingContext;
            return "included=" + (vm.FlatIncluded?.Id ?? "null") + " details=" + (vm.FlatDetails != null) + " progress=" + vm.ProgressVisibility + " texts=" + string.Join(" | ", _program.Phone.Texts());
        });

        [Fact]
        public void TheDetailsAddressLink_OpensTheAppsMapAtTheListing()
        {
            var feed = StartOnFeed();
            var flat = FeedWithCoordinates(feed).Values.First();
            var address = OnMain(() => flat.Location.Address);
            OnMain(() =>
            {
                // Selecting the item in the feed's grid opens its details as a tap on its card
                // does.
                Field<FastGridView>(FeedPage, "FastGridView").SelectItem(flat);
                return 0;
            });
            Assert.True(Until(() => _program.Phone.CurrentPage is FlatDetailPage));
            Assert.True(Until(() => _program.Phone.Texts().Contains(address)), DetailsState() + " / " + address);

            // With the phone's map app chosen in the settings, the link leaves the app's pages as they are.
            SettingsSaver.ExternalMap = true;
            Assert.True(_program.Phone.Tap(address));
            // The app's own pages stay as they were: the details page is still on top.
            Assert.IsType<FlatDetailPage>(_program.Phone.CurrentPage);

            SettingsSaver.ExternalMap = false;
            Assert.True(_program.Phone.Tap(address));

            // A new MapPage, not the tab, opens for the listing.
            Assert.True(Until(() => _program.Phone.CurrentPage is MapPage page && page != MapTab));
            var opened = (MapPage)_program.Phone.CurrentPage;
            var map = Field<ClusteredMap>(opened, "map");
            // The page is titled with the address and holds a single pin at the listing's
            // position.
            Assert.Equal(address, OnMain(() => opened.Title));
            var pin = OnMain(() => map.Pins.Single());
            Assert.Equal(flat.Location.Latitude, pin.Position.Latitude, 6);
            Assert.Equal(flat.Location.Longitude, pin.Position.Longitude, 6);
            // The map is centred on that pin.
            Assert.Equal(pin.Position, OnMain(() => map.VisibleRegion.Center));
        }

        [Fact]
        public void AListingArchivedOnTheServer_LosesItsPin()
        {
            var feed = StartOnFeed();
            ShowMapWithFeedPins(feed);
            var map = TabMap;
            var centre = OnMain(() => map.Pins.First().Position);
            AddListing(9811, 415, centre.Latitude - 0.004, centre.Longitude + 0.001);
            Assert.True(SleepAndWakeUntil(() => PinIds(map).Contains("Kufar_9811")));
            // The other pins are kept to check that the archive removes only this one.
            var others = PinIds(map).Where(id => id != "Kufar_9811").ToList();

            _program.Post("admin/flats/Kufar_9811/archive", "{}");

            // Again a wake past the window brings the fetch in which the archived listing is gone.
            Assert.True(SleepAndWakeUntil(() => !PinIds(map).Contains("Kufar_9811")));
            Assert.True(SameIds(PinIds(map), others));
        }

        [Fact]
        public void Drawing_OffersSaveFromThreeCorners_UndoDropsTheLast_AndCancelLeavesNoFilter()
        {
            var feed = StartOnFeed();
            RestorePremiumAtTheDrawButton(feed);
            ShowMapWithFeedPins(feed);
            var page = MapTab;
            var map = TabMap;
            var mapFilter = Field<ClusteredMap>(page, "mapFilter");
            var pins = PinIds(map);
            var centre = OnMain(() => map.Pins.First().Position);
            var save = "MapSetupSave".ProvideValue();
            var undo = "MapSetupUndo".ProvideValue();

            TapView(Field<Image>(page, "SetupFilterButton"));
            void Corner(double dLat, double dLng) => OnMain(() =>
            {
                mapFilter.SendMapClicked(new Position(centre.Latitude + dLat, centre.Longitude + dLng));
                return 0;
            });
            // Two corners offer undo but no save; the third corner offers save.
            Corner(0.01, 0.01);
            Corner(0.01, -0.01);
            Assert.DoesNotContain(save, _program.Phone.Texts());
            Assert.Contains(undo, _program.Phone.Texts());
            Corner(-0.01, -0.01);
            Assert.Contains(save, _program.Phone.Texts());

            // Undo drops the last corner, leaving two and hiding save again.
            Assert.True(_program.Phone.Tap(undo));
            Assert.DoesNotContain(save, _program.Phone.Texts());
            Assert.Equal(2, OnMain(() => mapFilter.Polygons.Single().Positions.Count));

            Assert.True(_program.Phone.Tap("MapSetupCancel".ProvideValue()));
            // Cancel restores the tab's map, clears the drawing and stores no filter, in settings
            // or in LiteDB.
            Assert.True(OnMain(() => map.IsVisible && !mapFilter.IsVisible && mapFilter.Polygons.Count == 0));
            Assert.False(App.IsMapFilterEnabled);
            Assert.Empty(LiteDbEngine.ReadTable<SqlItePosition>().Result);
            Launcher.Phone.Settle();
            // The pins are those seen before the drawing began.
            Assert.True(SameIds(PinIds(map), pins));
        }

        [Fact]
        public void LeavingTheMapTab_ReleasesNoLoadLockItDoesNotHold()
        {
            var feed = StartOnFeed();
            ShowMapWithFeedPins(feed);
            // MapLocker is the view model's static semaphore, read by reflection to compare its
            // CurrentCount.
            var locker = (System.Threading.SemaphoreSlim)typeof(MapPageViewModel)
                .GetField("MapLocker", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The count is taken only after the map's load has ended.
            Assert.True(Until(() => !OnMain(() => ((MapPageViewModel)MapTab.BindingContext).ProgressVisibility)));
            var free = locker.CurrentCount;

            // Leave, enter and leave again: a leave that released a lock it did not hold would
            // raise CurrentCount above the saved value.
            ShowTab<FlatsPage>();
            ShowTab<MapPage>();
            ShowTab<FlatsPage>();

            Assert.Equal(free, locker.CurrentCount);
        }

        [Fact]
        public void APaidUsersMap_DrawsEachMetroLineOnce_WhenAnyStationAndAStationAreBothStored()
        {
            var feed = StartOnFeed();
            // Left stored by an earlier choice: "any station" beside a station on the blue line.
            SettingsSaver.MetroAnyFilterEnabled = true;
            SettingsSaver.MetroStationsFilterEnabled = true;
            App.DbInstance.SaveNewInTable(new MetroMinskFilterItem(Metro.Akademia)).Wait();
            LiteDbEngine.SavedMetroFilterIsInited = false;

            RestorePremiumAtTheDrawButton(feed);

            // Three polygons are expected once the paid user's map loads; the message gives the
            // count found.
            Assert.True(Until(() => OnMain(() => TabMap.Polygons.Count) == 3), OnMain(() => TabMap.Polygons.Count).ToString());
        }

        [Fact]
        public void SubDistrictsClearedAsSoonAsTheMapShowsTheirChoice_BringEveryPinBack()
        {
            var feed = StartOnFeed();
            ShowMapWithFeedPins(feed);
            var all = PinIds(TabMap);
            var button = Field<Image>(MapTab, "SetupSubDistrictsButton");
            // The sub-district's name as the popup's label shows it.
            var name = MinskSubDistrict.Kuntsevschina.ToString().ProvideValue();
            // Ticks or resets the choice in the map's sub-district popup and saves it, once the
            // button shows again (the map has loaded) while the map still fetches more.
            bool SaveSubDistricts(bool tick) => OnMain(() =>
            {
                // Gives false while the button's parent is hidden, so SpinUntil retries until the
                // map has loaded.
                if (!((View)button.Parent).IsVisible)
                {
                    return false;
                }
                button.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => SendTapped.Invoke(t, new object[] { button }));
                // The tap opened the popup, which is last on the popup stack.
                var popup = PopupNavigation.Instance.PopupStack.Last();
                if (tick)
                {
                    // The checkbox ticked is the one whose parent holds a label with the
                    // sub-district's name.
                    Descendants(popup).OfType<CheckBox>().Single(b => Descendants(b.Parent).OfType<Label>().Any(l => l.Text == name)).IsChecked = true;
                }
                // Ticking saves at once; clearing taps Reset and then Save.
                foreach (var text in tick ? new[] { "Save" } : new[] { "Reset", "Save" })
                {
                    Descendants(popup).OfType<Button>().Single(b => b.Text == text.ProvideValue()).SendClicked();
                }
                return true;
            });

            // Three rounds of tick and clear, each started while the map still fetches after the
            // last save.
            for (var round = 0; round < 3; round++)
            {
                // The map's further fetch ends first.
                System.Threading.Thread.Sleep(1000);
                // SpinUntil repeats the attempt for up to thirty seconds until the button shows.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => SaveSubDistricts(true), 30000));
                Assert.True(System.Threading.SpinWait.SpinUntil(() => SaveSubDistricts(false), 30000));
            }

            // Once cleared, every pin seen at the start is back and the button shows again.
            Assert.True(Until(() => SameIds(PinIds(TabMap), all) && OnMain(() => ((View)button.Parent).IsVisible)), string.Join(" ", PinIds(TabMap)));
        }
    }
}
