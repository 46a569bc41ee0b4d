/*
 * Checks the app's start end to end. A first run in Polish goes through the language, disclaimer
 * and filter pages; later starts use the same data folder. The listing cache fills from the server
 * and refreshes after a resume, the auto-update service is driven by messages, and the premium
 * popup buys and restores against a test billing store. Results are read from LiteDB tables,
 * settings, running services and toasts after Until checks.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Widget;
using Bravetec.Common.Core.Entities;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Region = Bravetec.Common.Core.Entities.Region;
using Xunit;
using ZenreMex.DataBase;
using ZenreMex.Droid.Services;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Services;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using ZenreMex.Views;
using static ZenreMex.Tests.ProgramFixture;

namespace ZenreMex.Tests
{
    /// <summary>The start (issue 6): first run, later starts, the feed cache, auto-update, premium popups.</summary>
    [Collection("Program")]
    public class StartTests
    {
        readonly ProgramFixture _program;

        public StartTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>Plays the first run in Polish up to the main page.</summary>
        void FirstRun()
        {
            var phone = _program.Start();
            // The first start shows the language page at once, before any tap.
            Assert.IsType<LanguagePage>(phone.CurrentPage);
            Assert.True(phone.Tap("Polski"));
            // After Polski the page texts are Polish, so the following taps use the Polish button
            // label.
            Assert.Contains("Dalej", phone.Texts());
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is DisclaimerPage));
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(() => phone.CurrentPage is FirstRunPage));
            var minsk = "Minsk".ProvideValue();
            OnMain(() =>
            {
                var picker = Descendants(phone.CurrentPage).OfType<Picker>()
                    .First(p => p.ItemsSource != null && p.ItemsSource.Cast<object>().Contains(minsk));
                picker.SelectedIndex = picker.ItemsSource.IndexOf(minsk);
                return 0;
            });
            Assert.True(phone.Tap("Dalej"));
            Assert.True(Until(OnMainPage));
        }

        /// <summary>
        /// The top of the navigation stack must be the main page, so a page pushed over it makes
        /// this false.
        /// </summary>
        static bool OnMainPage() =>
            OnMain(() => (Xamarin.Forms.Application.Current.MainPage as NavigationPage)?.CurrentPage is MainPage);

        /// <summary>
        /// Ids of the cached FlatMobile rows, read from the table rather than from memory; the part
        /// after the underscore is the SiteId.
        /// </summary>
        static string[] CachedIds() =>
            LiteDbEngine.ReadTable<FlatMobile>().Result.Select(f => f.Id).ToArray();

        [Fact]
        public void FirstStart_GoesFromLanguageThroughFiltersToMainPage_AndStoresThem()
        {
            FirstRun();

            // After a first run the settings are no longer the defaults, and Polish is stored.
            Assert.False(SettingsSaver.IsDefault);
            Assert.Equal(Language.Polish, SettingsSaver.DisplayLanguage);
        }

        [Fact]
        public void LaterStart_GoesStraightToMainPage_WithStoredSettings()
        {
            FirstRun();
            var folder = Plugin.Settings.CrossSettings.DataFolder;
            _program.Stop();

            _program.Start(folder);

            // Checked once with no wait: a later start must land on the main page straight away.
            Assert.True(OnMainPage());
            Assert.Equal(Language.Polish, App.DisplayLanguage);
            // The localized Continue text resolves to Polish after the restart.
            Assert.Equal("Dalej", "Continue".ProvideValue());
        }

        [Fact]
        public void FeedCache_FillsFromServerOnStart_AndResumeAfterSleepRefreshesIt()
        {
            // Settings stored by an earlier run in Minsk, with no listings cached yet.
            Plugin.Settings.CrossSettings.DataFolder = Path.Combine(Path.GetTempPath(), "zenremex-tests", Guid.NewGuid().ToString("N"));
            // Settings are written into a fresh folder as an earlier run would have left them,
            // with no listings cached.
            SettingsSaver.IsDefault = false;
            SettingsSaver.SessionsCount = 1;
            SettingsSaver.Region = Region.Minsk;
            SettingsSaver.AdType = AdType.Rent;
            _program.Start(Plugin.Settings.CrossSettings.DataFolder);

            // The server's listings for the stored region and ad type, requested with their
            // integer values.
            var expected = _program.Get($"api/flats?region={(int)App.Region}&adType={(int)App.AdType}");
            // Each cached id must appear as a SiteId in the server's JSON. The trailing comma
            // keeps, e.g., an id ending _1001 from matching SiteId 10012. On failure the cached
            // ids are shown.
            Assert.True(Until(() => CachedIds().Length > 0
                && CachedIds().All(id => expected.Contains("\"SiteId\":" + id.Split('_')[1] + ",")), 20000),
                string.Join(" ", CachedIds()));

            _program.Phone.Pause();
            // The phone sleeps past the five minutes within which a resume does not fetch again.
            SettingsSaver.LastUpdated = SettingsSaver.LastUpdated.AddMinutes(-10);
            // A new listing is posted while the phone sleeps; only a fetch on resume can bring it
            // into the cache.
            _program.Post("admin/flats", "{\"Source\":\"Kufar\",\"SiteId\":9601,\"AdType\":\"Rent\",\"Region\":\"Minsk\"," +
                "\"Size\":2,\"PriceUsd\":410,\"Location\":{\"Address\":\"ул. Сурганова, 5\",\"Latitude\":53.92,\"Longitude\":27.59}}");
            _program.Phone.Resume();

            Assert.True(Until(() => CachedIds().Contains("Kufar_9601"), 20000));
        }

        [Fact]
        public void AutoUpdate_StartsWithItsMessage_FetchesOnAutoUpdateMessage_AndStops()
        {
            FirstRun();
            OnMain(() => { App.SendMessage(new StartAutoUpdateTaskMessage()); return 0; });
            // The start message must launch the auto-update service.
            Assert.True(Until(() => AndroidHost.RunningServices.OfType<AutoUpdateService>().Any()));

            _program.Post("admin/flats", "{\"Source\":\"Kufar\",\"SiteId\":9602,\"AdType\":\"Rent\",\"Region\":\"Minsk\"," +
                "\"Size\":1,\"PriceUsd\":300,\"Location\":{\"Address\":\"ул. Кальварийская, 7\",\"Latitude\":53.91,\"Longitude\":27.52}}");
            // The auto-update message makes the app fetch, which brings in the listing posted just
            // above.
            OnMain(() => { App.SendMessage(new AutoUpdateMessage(false)); return 0; });
            Assert.True(Until(() => CachedIds().Contains("Kufar_9602"), 20000));

            OnMain(() => { App.SendMessage(new StopAutoUpdateTaskMessage()); return 0; });
            // The stop message must remove the service from the running ones.
            Assert.True(Until(() => !AndroidHost.RunningServices.OfType<AutoUpdateService>().Any()));
        }

        [Fact]
        public void PremiumPopup_WithBillingUnpaid_FailsToBuyAndRestore_BuyRestoresAnOwnedOne()
        {
            FirstRun();
            // The billing store starts with no owned products, so buying and restoring both fail.
            CrossInAppBilling.TestOwnedProducts.Clear();
            SettingsSaver.EnableLastChanceTrial = false;

            OnMain(() => { App.CallPremiumPage(PremiumFeature.NoAds); return 0; });
            Assert.True(Until(() => _program.Phone.CurrentPage is PopupPage));
            var model = (SubscriptionsPageViewModelBase)OnMain(() => _program.Phone.CurrentPage.BindingContext);

            // Only toasts shown after this point are searched.
            var toasts = Toast.Shown.Count;
            OnMain(() => { model.BuyCommand.Execute(null); return 0; });
            Assert.True(Until(() => Toast.Shown.Skip(toasts).Any(t => t.Text == "CantPurchase".ProvideValue())));
            OnMain(() => { model.RestoreCommand.Execute(null); return 0; });
            Assert.True(Until(() => Toast.Shown.Skip(toasts).Any(t => t.Text == "RestoreFailed".ProvideValue())));

            Assert.False(SettingsSaver.IsPremiumUser);
            Assert.False(App.IsPremiumUser);

            // The store holds a subscription: a buy restores it and announces it as the restore
            // does (the popup then offers pushes).
            CrossInAppBilling.TestOwnedProducts.Add("flatty_month");
            // The flag is reset before the buy, so the wait below sees this purchase handled.
            App.PurchaseHandled = false;
            OnMain(() => { model.BuyCommand.Execute(null); return 0; });
            Assert.True(Until(() => App.IsPremiumUser));
            Assert.True(Until(() => App.PurchaseHandled, 5000));
            // The owned product is cleared so later tests start without a subscription.
            CrossInAppBilling.TestOwnedProducts.Clear();
        }
    }
}
