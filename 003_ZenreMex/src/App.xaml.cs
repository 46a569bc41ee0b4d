/*
 * Starts the Xamarin.Forms app and holds its shared static state. The constructor opens the
 * database and records the build number. Unless the flats page is already initialized, it also
 * derives font sizes, cell and card heights from the screen size and platform, and creates the
 * data source and user manager. It then chooses the first page and subscribes to a message that
 * swaps in a fresh MainPage. OnSleep marks the app as sleeping for non-premium users with no ad
 * showing; OnStart and OnResume then reload data and send refresh messages. Message sending and UI
 * work go through BeginInvokeOnMainThread, either straight to the main thread or through
 * ActionQueue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.DataBase;
using ZenreMex.DataSource;
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Interfaces;
using ZenreMex.Messages;
using ZenreMex.Messages.Ads;
using ZenreMex.Messages.Map.Pins;
using ZenreMex.Messages.Services;
using ZenreMex.Services;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Utils.Queue;
using ZenreMex.Views;
using ZenreMex.Web;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable once CheckNamespace

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2009/xaml/presentation", "ZenreMex")]

namespace ZenreMex
{
	public partial class App : Application
    {
        public static bool DistrictsChanged;
        public static PageType CurrentPageType;
        public static bool IsPopupPresenting;
        public static bool PurchaseErrorHandled;
        public static bool PurchaseHandled;
        public static bool JustBoughtPremium;
        public static bool ChangeProgrammatically;
        public static bool SubDistrictChanged;
        public static AppDataSource AppDataSource;
        /// <summary>
        /// Incremented each time a queued action from BeginInvokeOnMainThread runs; forced actions
        /// are not counted.
        /// </summary>
        private static int TotalExecutions = 0;
        public static bool IsReviewShowed;
        public static bool FlatsPageAppeared { get; set; }
        public static MainPage RootPage { get; set; }
        public static BaseContentPage CurrentPage { get; set; }

        /// <summary>
        /// Backing field for ForceRefresh; the property setter, not this field, does the clearing
        /// work.
        /// </summary>
        private static bool _forceRefresh;
        public static bool IsAndroid;

        public App()
        {
            InitializeComponent();
            // Set here for the whole process, so static members that read IsAndroid see false
            // until an App has been constructed.
            IsAndroid = Device.RuntimePlatform == Device.Android;


            
            // Fallback for returning users: if after 7 seconds settings are non-default, at least
            // one session has been counted and FlatsPageAppeared is still false, MainPage is
            // replaced with a new MainPage on the main thread. Because SessionsCount is
            // incremented further down before this delay ends, a first launch also counts as a
            // session when the check runs.
            Task.Run(async () =>
                {
                    await Task.Delay(7000);
                    if (!SettingsSaver.IsDefault && SettingsSaver.SessionsCount > 0
                        && !FlatsPageAppeared)
                    {

                        Log.I(this, $"{Xamarin.Forms.Application.Current.GetType()}\n" +
                            $"Houston, miss me? Set main page after 7 sec\n");

                        Device.BeginInvokeOnMainThread(
                            () => Application.Current.MainPage = new NavigationPage(new MainPage()));
                    }

                })
                .Forget();

            // The database instance is created before anything below reads it, including the
            // DbWasDropped check and the AppDataSource built from a DataProvider.
            DbInstance = LiteDbEngine.GetInstance();

            // The stored build number is later compared with 420 in OnStart to decide whether the
            // device token may be sent.
            SettingsSaver.Version =
                DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber();

            // When a new App is constructed after the flats page was initialized, the sizes,
            // AppDataSource and UserManager from before are kept. The branch reads ScreenWidth,
            // ScreenHeight and FontScale, so these must already hold device values. With the
            // defaults (0, 0 and 1), the narrow-screen sizes are chosen and both heights come out
            // as 0.
            if (!FlatsPageIsInited)
            {
                // FontScale is a double, so 21 / FontScale divides as floating point: on Android
                // with FontScale 1.5 this gives 14, while iOS always gets 17 regardless of scale.
                FontSizeSupraBig = IsAndroid ? 21 / FontScale : 17;
                // Screens at least 480 wide get a fixed 26. Narrower ones get 18 / FontScale on
                // Android (12 at scale 1.5) or a fixed 15 on iOS.
                FontSizeExtraBig = ScreenWidth >= 480
                    ? 26
                    : (IsAndroid ? 18 / FontScale : 15);

                // The remaining sizes divide by FontScale on both platforms. With width 400 and
                // scale 1, Big, Medium and Small come out as 14, 12 and 9.
                FontSizeBig = ScreenWidth >= 480
                    ? (17 / FontScale)
                    : (14 / FontScale);

                FontSizeMedium = ScreenWidth >= 480
                    ? (15 / FontScale)
                    : (12 / FontScale);

                FontSizeSmall = ScreenWidth >= 480
                   ? (12 / FontScale)
                   : 9 / FontScale;

                // The major OS version is taken from the string reported by IAppVersionAndBuild.
                var versionTemp = DependencyService.Get<IAppVersionAndBuild>().GetOsVersion();
                // For "14.4.1" the split yields three parts, so the text is cut at the first dot
                // to "14" and OsVersion becomes 14. A string without a dot is parsed whole. If
                // parsing fails, OsVersion keeps its previous value, which is 0 on a first run.
                if (versionTemp.Split('.').Length > 1)
                {
                    versionTemp =
                        versionTemp.Substring(0, versionTemp.IndexOf(".", StringComparison.InvariantCulture));
                }

                if (double.TryParse(versionTemp, out var versionNumber))
                {
                    OsVersion = (int)versionNumber;
                }

                // The divisor picks how many flat cells fit the screen height: tablets 2.3 or 2.1,
                // Android phones 1.6, iOS phones 1.7 when the model string contains "SE",
                // otherwise 1.9.
                double cellRatio;
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    cellRatio = IsAndroid ? 2.3 : 2.1;
                }
                else
                {
                    if (IsAndroid)
                    {
                        cellRatio = 1.6;
                    }
                    else
                    {
                        var deviceModel = DependencyService.Get<IAppVersionAndBuild>().DeviceModel();

                        if (deviceModel.IsNotNullOrEmpty() && deviceModel.Contains("SE"))
                        {
                            cellRatio = 1.7;
                        }
                        else
                        {
                            cellRatio = 1.9;
                        }
                    }
                }

                // Example: an iPhone with ScreenHeight 812 and no "SE" in its model gets 812 / 1.9
                // = 427.4, truncated to 427.
                FlatCellHeight = (int)(ScreenHeight / cellRatio);

                // Android cards take a third-ish of the height (800 / 3.2 = 250). iOS uses 1.8
                // above 600 points (812 / 1.8 = 451.1) and 1.5 otherwise.
                if (IsAndroid)
                {
                    FlatCardHeight = ScreenHeight / 3.2;
                }
                else
                {
                    var cardRatio = ScreenHeight > 600 ? 1.8 : 1.5;
                    FlatCardHeight = ScreenHeight / cardRatio;
                }

                // The two flags overlap: a height of 550 sets both, 800 sets only IsMediumScreen,
                // and 1000 or more sets neither.
                IsMediumScreen = ScreenHeight < 1000;
                IsSmallScreen = ScreenHeight < 600;

                AppDataSource = new AppDataSource(new DataProvider());
                UserManager = new UserManager();
            }

            // Setting ForceRefresh to true runs its setter, which clears stored flats except
            // favorites and sends clear messages. AppDataSource must already exist at this point,
            // either from the block above or from an earlier App.
            if (SettingsSaver.DbWasDropped)
            {
                ForceRefresh = true;
            }

            // A first run, meaning default settings and no counted sessions, opens the language
            // page; every other start opens MainPage directly.
            MainPage = SettingsSaver.IsDefault && SettingsSaver.SessionsCount == 0
                ? new NavigationPage(new LanguagePage())
                : new NavigationPage(new MainPage());
            // One more session, counted before the first page appears (the review popup reads it there).
            SettingsSaver.SessionsCount++;

            // The subscription key is the message class name, the same key SendMessage uses, so a
            // SetMainPageMessage sent through App.SendMessage reaches this handler. Unsubscribing
            // first keeps this instance from holding the handler twice.
            MessagingCenter.Unsubscribe<SetMainPageMessage>(this, nameof(SetMainPageMessage));
            MessagingCenter.Subscribe<SetMainPageMessage>(this, nameof(SetMainPageMessage),
                message =>
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(
                            () =>
                            {
                                MainPage = new NavigationPage(new MainPage());
                            });
                    }
                    catch (Exception e)
                    {
                        // A failure while scheduling the page swap is logged and the exception is
                        // posted through TgHelper.PostToChat.
                        Log.I(this, e.Message);
                        new TgHelper().PostToChat(e);
                    }
                });
        }

        protected override void OnStart()
        {
            // Nothing happens unless OnSleep set WasSleeping, which it does only for non-premium
            // users with no ad showing. WasSleeping is static, so it carries over to a newly
            // constructed App.
            if (WasSleeping)
            {
                // The sleep count is captured so the flag is cleared at the end only if no further
                // sleep arrived while this task ran.
                var sleeps = _sleeps;
                Task.Run(
                        async () =>
                        {
                            // Data is reloaded before the refresh messages are queued, so views
                            // refresh from the updated source. The three messages are sent from
                            // one queued action, in this order.
                            await AppDataSource.UpdateByLastKnownFlat(false);

                            BeginInvokeOnMainThread(() =>
                            {
                                SendMessage(new RefreshViewMessage(), GetType());
                                SendMessage(new StartRefreshViewMessage(), GetType());
                                SendMessage(new StartAutoUpdateTaskMessage(), GetType());

                            }, typeof(App));

                            await Task.Delay(TimeSpan.FromSeconds(10));
                            // After 10 seconds, on iOS with build 420 or later, a premium user
                            // with pushes on gets the device token sent once. TokenSent then
                            // blocks later sends.
                            if (!IsAndroid && SettingsSaver.Version >= 420
                                && IsPremiumUser && Pushes && !SettingsSaver.TokenSent)
                            {
                                SendMessage(new SendDeviceTokenMessage(true), GetType());
                                SettingsSaver.TokenSent = true;
                            }

                            if (sleeps == _sleeps)
                                WasSleeping = false;
                        })
                    .Forget();
            }
        }

        protected override void OnSleep()
        {
            // Premium users, and sessions while an ad is showing, skip this block, so WasSleeping
            // stays unchanged and the next start or resume reloads nothing.
            if (!ShowsAd && !IsPremiumUser)
            {
                // The banner is hidden with ShowBannerMessage(false) before the sleep is recorded.
                SendMessage(new ShowBannerMessage(false), GetType());
                WasSleeping = true;
                _sleeps++;
                Log.D(this, $" Called");
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // This waits 10 ms on the calling thread before WasSleeping is checked.
            Task.Delay(10).Wait();

            if (WasSleeping)
            {
                // Same flow as OnStart, except the flag is checked after 3 seconds and no device
                // token is sent.
                var sleeps = _sleeps;
                Task.Run(
                        async () =>
                        {
                            await AppDataSource.UpdateByLastKnownFlat(false);

                            BeginInvokeOnMainThread(() =>
                            {
                                SendMessage(new RefreshViewMessage(), GetType());
                                SendMessage(new StartRefreshViewMessage(), GetType());
                                SendMessage(new StartAutoUpdateTaskMessage(), GetType());

                            }, typeof(App));

                            await Task.Delay(TimeSpan.FromSeconds(3));

                            // WasSleeping stays true for 3 s after refresh is requested. A resume
                            // arriving within that window starts another refresh; a sleep within it
                            // keeps the flag for the next resume.
                            if (sleeps == _sleeps)
                                WasSleeping = false;
                        })
                    .Forget();
            }
        }

        /// <summary>
        /// Replaces the static database, data source and user manager with new instances. Code
        /// reaches the new ones only through these static properties.
        /// </summary>
        public static void RestoreAppEngine()
        {
            // The database is reopened with GetInstance(false), unlike the constructor's
            // parameterless GetInstance call.
            DbInstance = LiteDbEngine.GetInstance(false);

            AppDataSource = new AppDataSource(new DataProvider());
            UserManager = new UserManager();
        }

        /// <summary>
        /// Queued, not forced, so the toast appears after earlier queued actions. text goes through
        /// ProvideValue and value is appended unchanged. Android shows a short toast; elsewhere an
        /// alert titled "Flatty" (or untitled when showHeader is false) is shown with an OK button.
        /// </summary>
        public static void ShowToast(string text, string value = null, bool showHeader = true)
        {
            BeginInvokeOnMainThread(() =>
            {
                if (IsAndroid)
                {
                    DependencyService.Get<IToast>()
                        .ShortAlert($"{text.ProvideValue()}{value}");
                }
                else
                {
                    Current.MainPage.DisplayAlert(showHeader ? "Flatty" : null,
                        $"{text.ProvideValue()}{value}", "OK");
                }
            }, typeof(App));
        }

        /// <summary>
        /// Like ShowToast, but with a long Android toast that can be centered, and an optional
        /// suffix that is also passed through ProvideValue.
        /// </summary>
        public static void ShowLongToast(string text, string value = null, string suffix = null,
            bool centerScreenStyle = false, bool showHeader = true)
        {
            string textToShow = null;
            try
            {
                // A null text shows nothing. value and suffix may be null.
                if (text != null)
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        // textToShow is filled inside the queued action, so it holds the final
                        // text only after that action has run on the main thread.
                        textToShow = $"{text.ProvideValue()}{value}{suffix.ProvideValue()}";
                        if (IsAndroid)
                        {
                            DependencyService.Get<IToast>()
                                .LongAlert(textToShow, centerScreenStyle);
                        }
                        else
                        {
                            Current.MainPage.DisplayAlert(showHeader ? "Flatty" : null,
                                textToShow, "OK");
                        }
                    }, typeof(App));
                }
            }
            catch (Exception)
            {
                // The parts of the message are posted through TgHelper.PostToChat when queuing
                // throws.
                new TgHelper().PostToChat(
                    $"ShowLongToast: {text}, {value}, {suffix}, textToShow: {textToShow}");
            }
        }

        /// <summary>
        /// The event name is wrapped in a FlurryMessage and sent through SendMessage.
        /// </summary>
        public static void LogEvent(string eventName)
        {
            SendMessage(new FlurryMessage(eventName), typeof(App));
        }

        public static ZenreMex.Entities.Ad Ad { get; set; }

        /// <summary>
        /// Setting false only stores the flag. Each set to true clears AppDataSource except
        /// favorites, then sends ClearPinsMessage with ReloadPage and ClearFlatsListMessage(true),
        /// even if the flag was already true.
        /// </summary>
        public static bool ForceRefresh
        {
            get => _forceRefresh;
            set
            {
                _forceRefresh = value;

                if (!value)
                {
                    return;
                }

                AppDataSource.ClearAllExceptFavorites();

                SendMessage(new ClearPinsMessage {ReloadPage = true}, typeof(App));
                SendMessage(new ClearFlatsListMessage(true), typeof(App));
            }
        }

        public static LiteDbEngine DbInstance { get; set; }
        public static UserManager UserManager { get; private set; }
        public static bool FlatsPageIsInited { get; set; }
        public static bool FavoriteFlatsPageIsInited { get; set; }
        public static bool FlatsVkPageIsInited { get; set; }
        /// <summary>
        /// Set by OnSleep and cleared by the OnStart or OnResume task, provided _sleeps did not
        /// change in between.
        /// </summary>
        public static bool WasSleeping { get; set; }
        // Counts the sleeps that set WasSleeping, so a refresh clears it only if none came since.
        private static int _sleeps;

        public static bool IsSmallScreen { get; set; }
        public static bool IsMediumScreen { get; set; }
        public static bool ReturningFromDetails { get; set; }
        /// <summary>
        /// True only when the stored AdType is Short.
        /// </summary>
        public static bool IsShort => AdType == AdType.Short;
        public static bool ShowsAd { get; set; }
        public static bool ShowsFlatCard { get; set; }
        public static bool IsPoland => Region.IsPolish();
        public static bool SkipPop { get; set; }
        public static string Trigger { get; set; }
        public static int SkipCount { get; set; }
        /// <summary>
        /// Each read passes the literal "RelatedText" to ProvideValue.
        /// </summary>
        public static string RelatedText => nameof(RelatedText).ProvideValue();

        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }

        public static int FlatCellHeight { get; set; }
        public static double FlatCardHeight { get; set; }


        public static double FontSizeExtraBig { get; set; }
        public static double FontSizeSupraBig { get; set; }
        public static double FontSizeBig { get; set; }
        public static double FontSizeMedium { get; set; }
        public static double FontSizeSmall { get; set; }

        public static bool IsTrialShowed { get; set; }
        public static bool IsKufarAdOpened { get; set; }

        public static bool IsDetailsScreen { get; set; }

        public static string LastLoadedFlatId { get; set; }

        public static double FontScale { get; set; } = 1;
        public static int OsVersion { get; set; }
        /// <summary>
        /// Ids of flats already counted by TryInsertShownId. Nothing in this class removes them, so
        /// each id counts once per process.
        /// </summary>
        public static HashSet<string> ShownIds { get; } = new HashSet<string>();
        /// <summary>
        /// Number of new flat ids since the last ad request; it resets to 0 when it passes 7.
        /// </summary>
        public static int FlatsWithoutAds { get; set; }

        /// <summary>
        /// MessagingCenter keys that callers write as enum names; each equals its message's class
        /// name, the key App.SendMessage sends under.
        /// </summary>
        public enum MessageTypes
        {
            ApiUpdatesMessage,
            RegionChangedMessage,
            SubDistrictsChangedMessage,
            DistrictsChangedMessage,
            SubscriptionStatusChangedMessage,
            ActualizationNeededMessage,
            ActualizationCompletedMessage
        }

        // The stored settings, loaded from SettingsSaver when App is first used; SettingsSaver's
        // setters keep them current.
        public static bool MetroFilterEnabled { get; set; } = SettingsSaver.MetroFilterEnabled;
        public static bool MetroAnyFilterEnabled { get; set; } = SettingsSaver.MetroAnyFilterEnabled;
        public static bool MetroLineFilterEnabled { get; set; } = SettingsSaver.MetroLineFilterEnabled;
        public static bool MetroStationsFilterEnabled { get; set; } = SettingsSaver.MetroStationsFilterEnabled;
        public static bool MinskDistrictsIsSet { get; set; } = SettingsSaver.MinskDistrictsIsSet;
        public static bool MinskSubDistrictsIsSet { get; set; } = SettingsSaver.MinskSubDistrictsIsSet;
        public static bool WarsawDistrictsIsSet { get; set; } = SettingsSaver.WarsawDistrictsIsSet;
        public static bool StreetSearchAllKeysEnabled { get; set; } = SettingsSaver.StreetSearchAllKeysEnabled;
        public static bool IsMapFilterEnabled { get; set; } = SettingsSaver.IsMapFilterEnabled;
        public static bool IgnoreNoSquare { get; set; } = SettingsSaver.IgnoreNoSquare;
        public static bool IgnoreNoYearBuilt { get; set; } = SettingsSaver.IgnoreNoYearBuilt;
        public static bool IgnoreFirstFloor { get; set; } = SettingsSaver.IgnoreFirstFloor;
        public static bool IgnoreLastFloor { get; set; } = SettingsSaver.IgnoreLastFloor;
        public static bool WithPhotoOnly { get; set; } = SettingsSaver.WithPhotoOnly;
        public static bool ExternalMap { get; set; } = SettingsSaver.ExternalMap;
        public static bool NoMale { get; set; } = SettingsSaver.NoMale;
        public static bool NoFemale { get; set; } = SettingsSaver.NoFemale;
        public static bool NoChildren { get; set; } = SettingsSaver.NoChildren;
        public static bool NoFamily { get; set; } = SettingsSaver.NoFamily;
        public static bool NoAnimals { get; set; } = SettingsSaver.NoAnimals;
        public static bool NoStudents { get; set; } = SettingsSaver.NoStudents;
        public static bool WiFi { get; set; } = SettingsSaver.WiFi;
        public static bool CheckInAnyTime { get; set; } = SettingsSaver.CheckInAnyTime;
        public static bool Foreign { get; set; } = SettingsSaver.Foreign;
        public static bool Animals { get; set; } = SettingsSaver.Animals;
        public static bool Children { get; set; } = SettingsSaver.Children;
        public static bool Jakuzi { get; set; } = SettingsSaver.Jakuzi;
        public static bool Balcony { get; set; } = SettingsSaver.Balcony;
        public static bool FirePlace { get; set; } = SettingsSaver.FirePlace;
        public static bool Smoke { get; set; } = SettingsSaver.Smoke;
        public static bool AccountingDocs { get; set; } = SettingsSaver.AccountingDocs;
        public static bool PreCleaning { get; set; } = SettingsSaver.PreCleaning;
        public static bool EnableLimits { get; set; } = SettingsSaver.EnableLimits;
        public static bool WallMaterialFilterEnabled { get; set; } = SettingsSaver.WallMaterialFilterEnabled;
        public static bool WallMaterialAnyFilterEnabled { get; set; } = SettingsSaver.WallMaterialAnyFilterEnabled;
        public static bool HideNoWallMaterial { get; set; } = SettingsSaver.HideNoWallMaterial;
        public static bool BuildingTypeFilterEnabled { get; set; } = SettingsSaver.BuildingTypeFilterEnabled;
        public static bool BuildingTypeAnyFilterEnabled { get; set; } = SettingsSaver.BuildingTypeAnyFilterEnabled;
        public static bool HideNoBuildingType { get; set; } = SettingsSaver.HideNoBuildingType;
        public static int MinPrice { get; set; } = SettingsSaver.MinPrice;
        public static int MaxPrice { get; set; } = SettingsSaver.MaxPrice;
        public static int MinSquare { get; set; } = SettingsSaver.MinSquare;
        public static int MaxSquare { get; set; } = SettingsSaver.MaxSquare;
        public static int MinMeterPrice { get; set; } = SettingsSaver.MinMeterPrice;
        public static int MaxMeterPrice { get; set; } = SettingsSaver.MaxMeterPrice;
        public static int MinYearBuilt { get; set; } = SettingsSaver.MinYearBuilt;
        public static int MaxYearBuilt { get; set; } = SettingsSaver.MaxYearBuilt;
        public static int SecondsOffset { get; set; } = SettingsSaver.SecondsOffset;
        public static int FilterRating { get; set; } = SettingsSaver.FilterRating;
        public static int Delay { get; set; } = SettingsSaver.Delay;
        public static int SessionsCount { get; set; } = SettingsSaver.SessionsCount;
        public static int Rating { get; set; } = SettingsSaver.Rating;
        public static int MinSilentHours { get; set; } = SettingsSaver.MinSilentHours;
        public static int MaxSilentHours { get; set; } = SettingsSaver.MaxSilentHours;
        public static bool SilentHoursIsSet { get; set; } = SettingsSaver.SilentHoursIsSet;
        public static List<MinskDistrict> MinskDistrictsList { get; set; } = SettingsSaver.MinskDistrictsList;
        public static List<MinskSubDistrict> MinskSubDistrictsList { get; set; } = SettingsSaver.MinskSubDistrictsList;
        public static List<WarsawDistrict> WarsawDistrictsList { get; set; } = SettingsSaver.WarsawDistrictsList;
        public static List<string> StreetSearches { get; set; } = SettingsSaver.StreetSearches;
        public static string StreetSearch { get; set; } = SettingsSaver.StreetSearch;
        public static List<int> SizeList { get; set; } = SettingsSaver.SizeList;
        public static List<int> CapacityList { get; set; } = SettingsSaver.CapacityList;
        public static List<int> SleepPlacesList { get; set; } = SettingsSaver.SleepPlacesList;
        public static SortType SortType { get; set; } = SettingsSaver.SortType;
        public static Language DisplayLanguage { get; set; } = SettingsSaver.DisplayLanguage;
        public static Bravetec.Common.Core.Entities.Enums.Country Country { get; set; } = SettingsSaver.Country;
        public static Bravetec.Common.Core.Entities.Region Region { get; set; } = SettingsSaver.Region;
        public static AdType AdType { get; set; } = SettingsSaver.AdType;
        public static bool IsPremiumUser { get; set; } = SettingsSaver.IsPremiumUser;
        public static bool Pushes { get; set; } = SettingsSaver.Pushes;

        /// <summary>
        /// Hours are local (DateTime.Now) and the range starts inclusive and ends exclusive. With 9
        /// and 18, hours 9 to 17 are silent. With 22 and 7, the range wraps past midnight: hours
        /// 22, 23 and 0 to 6 are silent. When both bounds are equal, for example 5 and 5, the else
        /// branch makes hours 5 to 23 silent.
        /// </summary>
        public static bool AreSilentHoursNow
        {
            get
            {
                var result = false;
                // With SilentHoursIsSet false, the result is false whatever the bounds hold.
                if (SilentHoursIsSet)
                {
                    var hourNow = DateTime.Now.Hour;
                    if (MinSilentHours < MaxSilentHours)
                    {
                        result = hourNow >= MinSilentHours && hourNow < MaxSilentHours;
                    }
                    else
                    {
                        if (hourNow >= MinSilentHours)
                        {
                            result = true;
                        }
                        else
                        {
                            result = hourNow < MaxSilentHours;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Has no effect unless ads are enabled in SettingsSaver. Duplicate ids are ignored
        /// entirely and do not update LastLoadedFlatId.
        /// </summary>
        public static void TryInsertShownId(string flatId)
        {
            if (!SettingsSaver.EnableAds)
            {
                return;
            }

            if (!ShownIds.Contains(flatId))
            {
                ShownIds.Add(flatId);
                LastLoadedFlatId = flatId;
                FlatsWithoutAds++;

                // The counter must exceed 7, so the 8th new id requests an ad. For example, ids 1
                // to 8 shown in a row send one AdRequestMessage after id 8, and the count restarts
                // from 0.
                if (FlatsWithoutAds > 7)
                {
                    SendMessage(new AdRequestMessage(), typeof(App));
                    FlatsWithoutAds = 0;
                }
            }
        }

        /// <summary>
        /// Shows the last-chance trial popup once, unless Trigger is exactly
        /// "flatty_subscription_click". IsLastChanceTrialShowed is saved before the push, so later
        /// calls fall through to the regular subscription popups.
        /// </summary>
        public static void CallPremiumPage(PremiumFeature feature = PremiumFeature.AdditionalFilters)
        {
            if (Trigger != "flatty_subscription_click"
                && SettingsSaver.EnableTrial
                && SettingsSaver.EnableLastChanceTrial
                && !SettingsSaver.IsLastChanceTrialShowed)
            {
                // Suffixes are appended to whatever Trigger already holds, and Trigger is not
                // reset here.
                Trigger = $"{Trigger}_last_trial";
                SettingsSaver.IsLastChanceTrialShowed = true;
                LogEvent("trial_on_first_premium_action");
                IsPopupPresenting = true;
                // Popups are pushed without awaiting, so this method returns before the page is
                // shown.
                PopupNavigation.Instance.PushAsync(new TrialSubscriptionsPage(), true).Forget();
            }
            else
            {
                // The variant depends on the day of the month: on day 14 SubscriptionsPage is
                // shown, on day 15 SubscriptionsPageContrast is shown and "_blue" is added to
                // Trigger.
                if (DateTime.Today.Day % 2 == 0)
                {
                    LogEvent("popup_premium_showed");
                    PopupNavigation.Instance.PushAsync(new SubscriptionsPage(feature), true).Forget();
                }
                else
                {
                    Trigger = $"{Trigger}_blue";
                    LogEvent("popup_premium_blue_showed");
                    PopupNavigation.Instance.PushAsync(new SubscriptionsPageContrast(feature), true).Forget();
                }
            }
        }

        /// <summary>
        /// Вызывает вью если это очередь вью, контролов
        /// </summary>
        /// <param name="action"></param>
        /// <param name="caller"></param>
        /// <param name="force"></param>
        /// <param name="methodName"></param>
        /// <param name="line"></param>
        public static void BeginInvokeOnMainThread(Action action, Type caller = null, bool force = false,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0)
        {
            // With force, the action is posted straight to the main thread. Otherwise it is
            // wrapped in an ExampleAction and handed to ActionQueue, and only when the queue runs
            // it is the action posted to the main thread and TotalExecutions incremented.
            if (force)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                ActionQueue.QueueAction(new ExampleAction(() =>
                {
                    Device.BeginInvokeOnMainThread(action);
                    TotalExecutions++;
                }));
            }
        }

        /// <summary>
        /// Вызывает сообщения, созданные ТОЛЬКО для messageCenter
        /// </summary> 
        /// <param name="message"></param>
        /// <param name="methodName"></param>
        /// <param name="line"></param>
        public static void SendMessage<T>(T message,
            Type caller = null,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0,
            bool skipLog = false)
            where T : MessageBase
        {
            // Messages are always sent with force, so they bypass ActionQueue. The key is the
            // runtime class name of the message, so subscribers must use that name, for example
            // through nameof or a MessageTypes member. A message sent from inside a queued action
            // is still posted again and delivered later.
            BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send(message, message.GetType().Name);
            }, typeof(App), true, methodName, line);
        }


        public static void BeginMethod(Type caller,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0)
        {
        }

        public static void EndMethod(Type caller, Stopwatch sw,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0)
        {
        }

        public static void InMethod(Type caller, Stopwatch sw,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0,
            string context = null)
        {
        }

        public static void BeginOperation(Type caller, Type messageType,
            [System.Runtime.CompilerServices.CallerMemberName]
            string context = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0)
        {
        }

        public static void EndOperation(Type caller, Type messageType, long ticks = 0,

            [System.Runtime.CompilerServices.CallerMemberName]
            string context = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0)
        {
        }

        public static void LockerRequest(Type caller,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0
        )
        {
        }

        public static void LockerApplied(Type caller, Stopwatch sw,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0
        )
        {
        }

        public static void LockerReleaseRequest(Type caller,
            [System.Runtime.CompilerServices.CallerMemberName]
            string methodName = null,
            [System.Runtime.CompilerServices.CallerLineNumber]
            int line = 0
        )
        {
        }

        public static void LockerReleased(Type caller, string methodName = null, int line = 0)
        {
        }

        public static void LockerReleaseSkipped(Type caller, string methodName = null, int line = 0)
        {
        }
    }
}
