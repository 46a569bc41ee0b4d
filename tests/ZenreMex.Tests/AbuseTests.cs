/*
 * Plays the report page and the Minsk sub-districts popup through the running program as a user
 * would: it taps texts, sets pickers, editors, entries and check boxes found in the current page's
 * view tree, and polls with Until for pages, view-model state, toasts and server data. Report
 * tests go from a fresh start to a listing's report page signed out, sign in through
 * OAuth2Authenticator.SignInEmail, pick a type and check each send's toast and the server's
 * admin/abuse list. Each report test signs in with its own email, so its reports are told apart on
 * the shared server. The "Program" collection makes xUnit share one ProgramFixture and run these
 * classes one after another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Widget;
using Binwell.Controls.FastGrid.FastGrid;
using Bravetec.Common.Core.Entities;
using Newtonsoft.Json.Linq;
using Xamarin.Auth;
using Xamarin.Forms;
using Xunit;
using ZenreMex.Entities;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using ZenreMex.Views;
using ZenreMex.Views.MainViews;
using static ZenreMex.Tests.ProgramFixture;

namespace ZenreMex.Tests
{
    /// <summary>
    /// The report page and the Minsk sub-districts popup (issue 8), played through the program as
    /// the launcher starts it.
    /// </summary>
    [Collection("Program")]
    public class AbuseTests
    {
        /// <summary>
        /// The fixture of the "Program" collection; xUnit passes the same instance to every test
        /// class in that collection.
        /// </summary>
        readonly ProgramFixture _program;

        public AbuseTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>Plays the first run in Polish with Minsk up to the feed and waits for it to fill.</summary>
        FlatsPageViewModel StartOnFeed()
        {
            // Start hands back the phone that every tap below goes through.
            var phone = _program.Start();
            // Choosing Polish first is why later taps use the Polish texts ("Dalej") or a key's
            // ProvideValue.
            Assert.True(phone.Tap("Polski"));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is DisclaimerPage, 20000));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FirstRunPage, 20000));
            // The picker is found by its items holding this value, and IndexOf on the same value
            // gives the index to select.
            var minsk = "Minsk".ProvideValue();
            OnMain(() =>
            {
                // Pickers without an ItemsSource are skipped before Cast, which would throw on
                // null.
                var picker = Descendants(phone.CurrentPage).OfType<Picker>()
                    .First(p => p.ItemsSource != null && p.ItemsSource.Cast<object>().Contains(minsk));
                // Setting SelectedIndex is how the user's choice reaches the page.
                picker.SelectedIndex = picker.ItemsSource.IndexOf(minsk);
                return 0;
            });
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FlatsPage, 20000));
            var feed = Feed;
            // The longer wait is for the first load of listings from the server.
            Assert.True(Until(() => OnMain(() => feed.Flats.Count) > 0, 30000));
            return feed;
        }

        /// <summary>
        /// Single fails the test if the root page holds no FlatsPage or more than one.
        /// </summary>
        static FlatsPage FeedPage => OnMain(() => App.RootPage.Children.OfType<FlatsPage>().Single());

        static FlatsPageViewModel Feed => (FlatsPageViewModel)OnMain(() => FeedPage.BindingContext);

        /// <summary>
        /// Items that carry an Ad are left out, so counts and id lists compare listings only.
        /// </summary>
        static List<string> FeedIds(FlatsPageViewModel feed) => OnMain(() => feed.Flats.Where(f => f.Ad == null).Select(f => f.Id).ToList());

        /// <summary>
        /// Toast.Shown keeps every toast shown so far; skipping a count taken earlier with
        /// ToastCount leaves only the newer ones.
        /// </summary>
        static List<string> ToastsSince(int count) => OnMain(() => Toast.Shown.Skip(count).Select(t => t.Text).ToList());

        static int ToastCount => OnMain(() => Toast.Shown.Count);

        FlatDetailViewModel OpenDetails(string id)
        {
            // The grid is read by reflection from the page's field; both visibility flags let it
            // be found whether the field is public or not.
            var grid = (FastGridView)typeof(FlatsPage).GetField("FastGridView",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(FeedPage);
            // The loop has no bound of its own: a second failed pass stops at Assert.Equal(0,
            // attempt), so the listing is opened at most twice.
            for (var attempt = 0; ; attempt++)
            {
                OnMain(() =>
                {
                    // SelectItem plays a tap on the listing, which opens its details page.
                    grid.SelectItem(Feed.Flats.Single(f => f.Id == id));
                    return 0;
                });
                Assert.True(Until(() => _program.Phone.CurrentPage is FlatDetailPage, 20000));
                var details = (FlatDetailViewModel)OnMain(() => _program.Phone.CurrentPage.BindingContext);
                // Waiting for this id keeps the test from reading the details of a listing opened
                // earlier.
                Assert.True(Until(() => OnMain(() => details.FlatIncluded?.Id) == id, 20000));
                // The card with the sub-district shows once the details have come. They have been
                // seen not to come now and then (the cause is not known): the listing is opened again once.
                if (Until(() => OnMain(() => details.FlatDetails) != null, 20000))
                {
                    return details;
                }
                Assert.Equal(0, attempt);
                // Going back to the feed lets the next pass select the listing again from there.
                OnMain(() => _program.Phone.CurrentPage.Navigation.PopAsync());
                Assert.True(Until(() => _program.Phone.CurrentPage is FlatsPage));
            }
        }

        /// <summary>Opens the details of the feed's first listing and its report page, signed out.</summary>
        AbusePageViewModel OpenReportPage(out string flatId)
        {
            var feed = StartOnFeed();
            flatId = FeedIds(feed).First();
            OpenDetails(flatId);
            // The report page opens from the details page's text for the "AbuseTitle" key.
            Assert.True(_program.Phone.Tap("AbuseTitle".ProvideValue()));
            Assert.True(Until(() => _program.Phone.CurrentPage is AbusePage, 20000));
            return (AbusePageViewModel)OnMain(() => _program.Phone.CurrentPage.BindingContext);
        }

        void SignIn(AbusePageViewModel report, string email)
        {
            // The email is set only for this sign-in; the finally block puts null back even when
            // an assert throws, so no later test signs in with it.
            OAuth2Authenticator.SignInEmail = email;
            try
            {
                Assert.True(_program.Phone.Tap("LoginGoogle".ProvideValue()));
                // HasUser turning true marks the end of sign-in, after which the page shows the
                // types panel instead of the sign-in text.
                Assert.True(Until(() => OnMain(() => report.HasUser), 20000));
            }
            finally
            {
                OAuth2Authenticator.SignInEmail = null;
            }
        }

        /// <summary>Picks the complaint type in the page's picker, as the user does.</summary>
        void ChooseType(AbusePageViewModel report, AbuseType type)
        {
            OnMain(() =>
            {
                // The type picker is the one whose ItemsSource is the very list of the view model,
                // so other pickers on the page are not taken.
                var picker = Descendants(_program.Phone.CurrentPage).OfType<Picker>().Single(p => ReferenceEquals(p.ItemsSource, report.AbuseItems));
                // Picker items are the types' short descriptions, so the type's description gives
                // its index.
                picker.SelectedIndex = report.AbuseItems.IndexOf(type.GetShortDescription());
                return 0;
            });
            // The view model takes the type from the picker; waiting for it keeps the next step
            // from racing ahead.
            Assert.True(Until(() => OnMain(() => report.AbuseType) == type));
        }

        /// <summary>Types into the editor of the chosen type's panel.</summary>
        void Type(string text)
        {
            OnMain(() =>
            {
                // Single needs exactly one Editor on the current page at the time of typing.
                Descendants(_program.Phone.CurrentPage).OfType<Editor>().Single().Text = text;
                return 0;
            });
        }

        /// <summary>The reports the server has of the listing from the user (the server lives through all tests).</summary>
        List<JToken> ServerReports(string flatId, string email) => JArray.Parse(_program.Get("admin/abuse"))
            .Where(a => (string)a["FlatId"] == flatId && (string)a["UserEmail"] == email).ToList();

        /// <summary>Taps send and waits for the toast it leads to.</summary>
        void SendAndExpectToast(string key)
        {
            // The mark is taken before the tap, so a toast with the same text from an earlier send
            // cannot satisfy the wait.
            var toasts = ToastCount;
            Assert.True(_program.Phone.Tap("SendToModerators".ProvideValue()));
            // On failure the message lists the toasts that came instead.
            Assert.True(Until(() => ToastsSince(toasts).Contains(key.ProvideValue()), 20000),
                string.Join(" | ", ToastsSince(toasts)));
        }

        [Fact]
        public void Report_AsksToSignIn_ThenTheTypesPanelIsShown_AndTheReportReachesTheServer_ButNotWithAnEmptyField()
        {
            // The report page is reached signed out.
            var report = OpenReportPage(out var flatId);

            // Signed out, the page asks to sign in and does not yet ask what the problem is.
            Assert.True(Until(() => _program.Phone.Texts().Contains("AbuseAuthDesc".ProvideValue())));
            Assert.DoesNotContain("WhatIsTheProblem".ProvideValue(), _program.Phone.Texts());

            SignIn(report, "reporter@example.com");
            Assert.True(Until(() => _program.Phone.Texts().Contains("WhatIsTheProblem".ProvideValue())));
            Assert.DoesNotContain("AbuseAuthDesc".ProvideValue(), _program.Phone.Texts());

            ChooseType(report, AbuseType.Other);
            Assert.True(Until(() => _program.Phone.Texts().Contains("AbuseOtherDesc".ProvideValue())));

            // With Other chosen and nothing typed, sending is refused and the page stays open.
            SendAndExpectToast("ContentCantBeEmpty");
            Assert.IsType<AbusePage>(_program.Phone.CurrentPage);

            Type("Zdjęcia z innego mieszkania");
            SendAndExpectToast("SuccessfulySent");
            // Single also proves the refused send stored nothing: only one report of this listing
            // from this email exists.
            var sent = ServerReports(flatId, "reporter@example.com").Single();
            Assert.Equal((int)AbuseType.Other, (int)sent["Type"]);
            Assert.Equal("Zdjęcia z innego mieszkania", (string)sent["UserMessage"]);
            Assert.False((bool)sent["IsVk"]);
            // After a successful send the app goes back to the listing's details.
            Assert.True(Until(() => _program.Phone.CurrentPage is FlatDetailPage, 20000));
        }

        [Fact]
        public void Report_AWrongPhoneIsNotSent_ARightOneIs()
        {
            var report = OpenReportPage(out var flatId);
            SignIn(report, "phones@example.com");
            ChooseType(report, AbuseType.Phone);
            Assert.True(Until(() => _program.Phone.Texts().Contains("TypeCorrectNumber".ProvideValue())));

            // One number is too short and one holds a letter; each is refused with
            // AbuseWrongValue.
            foreach (var wrong in new[] { "12-34", "+375 29 12x 45 67" })
            {
                Type(wrong);
                SendAndExpectToast("AbuseWrongValue");
            }
            // Neither wrong number reached the server.
            Assert.Empty(ServerReports(flatId, "phones@example.com"));

            // Spaces around the number are typed on purpose: the stored message has them trimmed
            // and the rest kept as typed.
            Type(" +375 (29) 123-45-67 ");
            SendAndExpectToast("SuccessfulySent");
            var sent = ServerReports(flatId, "phones@example.com").Single();
            Assert.Equal((int)AbuseType.Phone, (int)sent["Type"]);
            Assert.Equal("+375 (29) 123-45-67", (string)sent["UserMessage"]);
        }

        [Fact]
        public void Report_ATypeWithoutAFieldSendsNoTextTypedForAnother()
        {
            var report = OpenReportPage(out var flatId);
            SignIn(report, "rent@example.com");
            // Text is typed while Other is chosen and then the type is switched to Rent.
            ChooseType(report, AbuseType.Other);
            Type("Tekst do innego typu");
            ChooseType(report, AbuseType.Rent);
            SendAndExpectToast("SuccessfulySent");
            var sent = ServerReports(flatId, "rent@example.com").Single();
            Assert.Equal((int)AbuseType.Rent, (int)sent["Type"]);
            // Rent sends an empty message, not the text typed under Other.
            Assert.Equal("", (string)sent["UserMessage"]);
        }

        [Fact]
        public void Report_APriceNeedsACurrencyAndAPositiveNumber()
        {
            var report = OpenReportPage(out var flatId);
            SignIn(report, "prices@example.com");
            ChooseType(report, AbuseType.Price);

            OnMain(() =>
            {
                // Clearing IsUsd on the view model leaves no currency chosen, so the number alone
                // is refused as empty content.
                report.IsUsd = false;
                return 0;
            });
            Type("450");
            SendAndExpectToast("ContentCantBeEmpty");
            OnMain(() =>
            {
                // Choosing BYN switches USD off, as the next assert checks.
                report.IsByn = true;
                return 0;
            });
            Assert.False(OnMain(() => report.IsUsd));
            // A negative price is refused even with a currency.
            Type("-5");
            SendAndExpectToast("AbuseWrongValue");
            Assert.Empty(ServerReports(flatId, "prices@example.com"));

            // A comma decimal is accepted; the stored message writes it with a point and the
            // currency after it, "450.5 BYN".
            Type("450,5");
            SendAndExpectToast("SuccessfulySent");
            Assert.Equal("450.5 BYN", (string)ServerReports(flatId, "prices@example.com").Single()["UserMessage"]);
        }

        /// <summary>Taps the sub-district in the open details, which opens the popup.</summary>
        static void OpenSubDistricts(Launcher.Phone phone)
        {
            // The name shown is the enum member's text through ProvideValue; listing 9801 is
            // posted in this sub-district.
            var name = MinskSubDistrict.Kuntsevschina.ToString().ProvideValue();
            // The tap is retried until the details show the name; on failure the message gives the
            // page type and its texts.
            Assert.True(Until(() => phone.Tap(name), 20000),
                phone.CurrentPage.GetType().Name + ": " + string.Join(" | ", phone.Texts()));
            Assert.True(Until(() => phone.CurrentPage is MinskSubDistrictsFilterPage, 20000));
        }

        static MinskSubDistrictsFilterViewModel Popup(Launcher.Phone phone) =>
            (MinskSubDistrictsFilterViewModel)OnMain(() => phone.CurrentPage.BindingContext);

        static List<string> Shown(MinskSubDistrictsFilterViewModel popup) =>
            OnMain(() => popup.SubDistrictFilterItems.Select(i => i.Name).ToList());

        /// <summary>Ticks the box of the sub-district in the popup, as the user does.</summary>
        static void Tick(Launcher.Phone phone, MinskSubDistrict subDistrict)
        {
            var name = subDistrict.ToString().ProvideValue();
            OnMain(() =>
            {
                // The box is the one whose parent holds a Label with the sub-district's name;
                // Single needs exactly one such box.
                Descendants(phone.CurrentPage).OfType<CheckBox>()
                    .Single(b => Descendants(b.Parent).OfType<Label>().Any(l => l.Text == name)).IsChecked = true;
                return 0;
            });
        }

        void Search(Launcher.Phone phone, string text)
        {
            OnMain(() =>
            {
                // The popup has a single Entry, the search field.
                Descendants(phone.CurrentPage).OfType<Entry>().Single().Text = text;
                return 0;
            });
        }

        void AddListing(int siteId, MinskSubDistrict subDistrict)
        {
            // Posts a two-room Minsk rent listing in one sub-district; the feed id joins Source
            // and SiteId, so 9801 shows as "Kufar_9801", and the phone is built from the site id
            // so each listing has its own.
            _program.Post("admin/flats", $"{{\"Source\":\"Kufar\",\"SiteId\":{siteId},\"AdType\":\"Rent\",\"Region\":\"Minsk\"," +
                $"\"Size\":2,\"PriceUsd\":450,\"PriceByn\":1470,\"Location\":{{\"Address\":\"ул. Тестовая, {siteId}\"," +
                $"\"MinskSubDistricts\":[\"{subDistrict}\"]}},\"Details\":{{\"Name\":\"Хозяин\",\"Phones\":[\"+37529{siteId}000\"]," +
                "\"Info\":\"Квартира в микрорайоне\"}}");
        }

        [Fact]
        public void SubDistricts_SearchNarrows_SavingTwoFiltersTheFeed_AndResetClearsThem()
        {
            // Three listings in three sub-districts: two will be chosen and the third must leave
            // the feed and then come back.
            AddListing(9801, MinskSubDistrict.Kuntsevschina);
            AddListing(9802, MinskSubDistrict.Malinovka);
            AddListing(9803, MinskSubDistrict.Uruchie);
            var feed = StartOnFeed();
            var phone = _program.Phone;
            // All three must reach the feed first; their count with the rest is kept for the end.
            Assert.True(Until(() => new[] { "Kufar_9801", "Kufar_9802", "Kufar_9803" }.All(FeedIds(feed).Contains), 30000));
            var all = FeedIds(feed).Count;

            // The sub-district of the listing's details opens the popup.
            OpenDetails("Kufar_9801");
            OpenSubDistricts(phone);
            var popup = Popup(phone);
            // More than ten names means the full list has loaded; that count is the size without a
            // search.
            Assert.True(Until(() => Shown(popup).Count > 10));
            var count = Shown(popup).Count;

            // The search is typed in lower case.
            Search(phone, "malin");
            Assert.True(Until(() => Shown(popup).Count < count));
            // Every name left contains the search ignoring case, checked by comparing upper-cased
            // text.
            Assert.All(Shown(popup), n => Assert.Contains("MALIN", n.ToUpper()));
            Assert.Contains(MinskSubDistrict.Malinovka.ToString().ProvideValue(), Shown(popup));
            Tick(phone, MinskSubDistrict.Malinovka);
            // A box ticked while the list was narrowed must stay ticked once the search is
            // cleared.
            Search(phone, string.Empty);
            Assert.True(Until(() => Shown(popup).Count == count));
            Tick(phone, MinskSubDistrict.Kuntsevschina);
            Assert.True(phone.Tap("Save".ProvideValue()));
            Assert.True(Until(() => !(phone.CurrentPage is MinskSubDistrictsFilterPage), 20000));

            var chosen = new[] { MinskSubDistrict.Kuntsevschina, MinskSubDistrict.Malinovka };
            // OrderBy sorts by enum value, so the expected array is written with Kuntsevschina
            // before Malinovka to match.
            Assert.Equal(chosen, SettingsSaver.MinskSubDistrictsList.OrderBy(s => s));
            Assert.Equal(chosen, App.MinskSubDistrictsList.OrderBy(s => s));
            Assert.True(SettingsSaver.MinskSubDistrictsIsSet);
            OnMain(() =>
            {
                // Back from the details page returns to the feed.
                phone.Activity.OnBackPressed();
                return 0;
            });
            Assert.True(Until(() => phone.CurrentPage is FlatsPage, 20000));
            // The feed holds exactly the two listings of the chosen sub-districts; 9803 is gone.
            Assert.True(Until(() => FeedIds(feed).OrderBy(i => i).SequenceEqual(new[] { "Kufar_9801", "Kufar_9802" }), 30000),
                string.Join(" ", FeedIds(feed)));

            // Reopened, the popup shows the stored choice; Reset clears it and saving that shows all again.
            OpenDetails("Kufar_9801");
            OpenSubDistricts(phone);
            popup = Popup(phone);
            Assert.True(Until(() => Shown(popup).Count == count));
            // Reopened, the popup has exactly the two saved sub-districts ticked.
            Assert.Equal(chosen, OnMain(() => popup.SubDistrictFilterItems.Where(i => i.IsSelected).Select(i => i.EnumValue).OrderBy(s => s).ToList()));
            Assert.True(phone.Tap("Reset".ProvideValue()));
            // Reset unticks every box at once, before anything is saved.
            Assert.False(OnMain(() => popup.SubDistrictFilterItems.Any(i => i.IsSelected)));
            Assert.True(phone.Tap("Save".ProvideValue()));
            Assert.True(Until(() => !(phone.CurrentPage is MinskSubDistrictsFilterPage), 20000));
            // Saving nothing ticked stores an empty list and marks the choice as not set.
            Assert.Empty(SettingsSaver.MinskSubDistrictsList);
            Assert.False(SettingsSaver.MinskSubDistrictsIsSet);
            OnMain(() =>
            {
                phone.Activity.OnBackPressed();
                return 0;
            });
            // With no choice the feed is back to at least its earlier size and holds 9803 again.
            Assert.True(Until(() => FeedIds(feed).Count >= all && FeedIds(feed).Contains("Kufar_9803"), 30000), string.Join(" ", FeedIds(feed)));
        }
    }
}
