using System.Threading.Tasks;
using System.Windows.Input;
using Bravetec.Common.Core.Entities;
using Region = Bravetec.Common.Core.Entities.Region;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using Plugin.StoreReview;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    /// <summary>
    /// The area filters that compete with each other; the one passed to UnsetFilters is kept.
    /// </summary>
    public enum FilterType
    {
        NoFilter,
        Metro,
        SubDistrict
    }

    /// <summary>
    /// Base of every view model: the page hooks, navigation, analytics and the App values that
    /// every page binds.
    /// </summary>
    public class BaseViewModel : MvvmHelpers.BaseViewModel
    {
        private bool _progressVisibility;
        private bool _showSkippedBanner;
        private string _skippedText;

        public BaseViewModel()
        {
            GoToPremiumCommand = new Command<object>(feature =>
                App.CallPremiumPage(feature as PremiumFeature? ?? PremiumFeature.AdditionalFilters));
            MarketCommand = new Command(() => CrossStoreReview.Current.OpenStoreListing(GlobalSettings.StoreAppId));
        }

        public ICommand GoToPremiumCommand { get; }
        public ICommand MarketCommand { get; }

        public bool ProgressVisibility
        {
            get => _progressVisibility;
            set => SetProperty(ref _progressVisibility, value);
        }

        public bool ShowSkippedBanner
        {
            get => _showSkippedBanner;
            set => SetProperty(ref _showSkippedBanner, value);
        }

        public string SkippedText
        {
            get => _skippedText;
            set => SetProperty(ref _skippedText, value);
        }

        public bool SkipSubscribe { get; set; }

        public bool IsPremium => App.IsPremiumUser;
        public bool IsMinsk => App.Region == Region.Minsk;
        public bool IsWarsaw => App.Region == Region.Warsaw;
        public bool IsPoland => App.IsPoland;
        public bool IsBelarus => App.Region <= Region.Mogilev;
        public bool IsRentMode => App.AdType == AdType.Rent;
        public bool IsSaleMode => App.AdType == AdType.Sale;
        public bool IsShort => App.IsShort;
        public bool IsAndroid => App.IsAndroid;
        public bool IsSmallScreen => App.IsSmallScreen;
        public double FontSizeBig => App.FontSizeBig;
        public double FontSizeMedium => App.FontSizeMedium;
        public double FontSizeExtraBig => App.FontSizeExtraBig;
        public double FlatCardHeight => App.FlatCardHeight;

        public INavigation Navigation => Application.Current.MainPage.Navigation;

        internal virtual void OnAppearing(object lNavigationInParams)
        {
        }

        internal virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// True lets the page handle the press (go back, or exit on a second press).
        /// </summary>
        internal virtual bool HardwareButtons_BackPressed() => true;

        internal void GoBack(bool animated) => Navigation.PopAsync(animated);

        public Task Navigate(Page page) => Navigation.PushAsync(page);

        public void OnEvent(string eventName) => App.LogEvent(eventName);

        public void OnPropertiesChanged() => OnPropertyChanged(string.Empty);

        public void OnPageChanged(string eventName, PageType page)
        {
            OnEvent(eventName);
            App.CurrentPageType = page;
            App.SendMessage(new PageChangedMessage(page), GetType());
        }

        /// <summary>
        /// Turns off the area filters that compete with the one kept: the drawn map area always,
        /// metro and Minsk sub-districts unless kept.
        /// </summary>
        internal void UnsetFilters(FilterType keep)
        {
            SettingsSaver.IsMapFilterEnabled = false;
            if (keep != FilterType.Metro)
            {
                SettingsSaver.MetroFilterEnabled = false;
            }

            if (keep != FilterType.SubDistrict)
            {
                SettingsSaver.MinskSubDistrictsIsSet = false;
            }
        }
    }
}
