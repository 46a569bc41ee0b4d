/*
 * Code-behind for a settings screen: it creates and binds its own view model, then forwards row
 * taps to view model commands or opens external documents in the system launcher. It listens
 * through MessagingCenter for region and language change messages and adjusts the area settings
 * view and the language picker in response. The filters row opens a popup and blocks repeated taps
 * with a flag and a progress indicator held for a fixed delay.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Resources;
using ZenreMex.Services;
using ZenreMex.ViewModel;
using ZenreMex.Views.FlattyControls;
using Newtonsoft.Json;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Telegram.Bot;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        /// <summary>
        /// True while the filters popup is being opened; further taps on that row return at once
        /// until it is cleared.
        /// </summary>
        private bool _isSettingsClicked;
        /// <summary>
        /// Null unless MViewModel holds a SettingsPageViewModel, which the constructor assigns, so
        /// the tap handlers rely on construction having finished.
        /// </summary>
        private SettingsPageViewModel ViewModelCasted => MViewModel as SettingsPageViewModel;

        public SettingsPage() : base(null, false)
        {
            InitializeComponent();

            var vm = new SettingsPageViewModel();

            MViewModel = vm;
            BindingContext = vm;

            // Unsubscribing first leaves this page with one handler even if the subscription is
            // made again.
            MessagingCenter.Unsubscribe<RegionChangedMessage>(this, "RegionChangedMessage");
            MessagingCenter.Subscribe<RegionChangedMessage>(this, "RegionChangedMessage", message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                // Area settings are shown only while vm.IsMinsk is true after a region change.
                AreaSettingsView.IsVisible = vm.IsMinsk;
            }, null);

            MessagingCenter.Unsubscribe<LanguageChangedMessage>(this, "LanguageChangedMessage");
            MessagingCenter.Subscribe<LanguageChangedMessage>(this, "LanguageChangedMessage", message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                // Removing focus closes the picker once the language has changed.
                LanguagePicker.Unfocus();
            }, null);
        }

        private void LanguagePickerTapped(object sender, EventArgs e)
        {
            LanguagePicker.Focus();
        }

        private void NewsTapped(object sender, EventArgs e)
        {
            ViewModelCasted.NewsCommand.Execute(null);
        }

        private void RateTapped(object sender, EventArgs e)
        {
            ViewModelCasted.MarketCommand.Execute(null);
        }

        private void ShowHiddenTapped(object sender, EventArgs e)
        {
            ViewModelCasted.ShowHiddenCommand.Execute(null);
        }

        private void SubscriptionTapped(object sender, EventArgs e)
        {
            App.Trigger = "flatty_subscription_click";
            ViewModelCasted.GoToPremiumCommand.Execute(null);
        }

        private void TermsOfUseTapped(object sender, EventArgs e)
        {
            App.LogEvent("settings_termsofuse_click");
            // OpenAsync is not awaited, so the handler returns before the launch completes.
            Launcher.OpenAsync(new Uri("https://legal-docs.example/terms_of_use"));
        }

        private void PrivacyPolicyTapped(object sender, EventArgs e)
        {
            App.LogEvent("settings_privacypolicy_click");
            Launcher.OpenAsync(new Uri("https://legal-docs.example/privacy_policy"));
        }

        private async void BasicFiltersTapped(object sender, EventArgs e)
        {
            if (_isSettingsClicked)
                return;
            _isSettingsClicked = true;
            ViewModelCasted.ProgressVisibility = true;
            App.LogEvent("filter_click");
            App.IsPopupPresenting = true;
            await PopupNavigation.Instance.PushAsync(new FirstRunPage(new FirstRunPageViewModel(false, false)), false);
            // Keeps the progress indicator visible and the tap guard set for 1300 ms after the
            // popup push returns.
            await Task.Delay(1300);
            ViewModelCasted.ProgressVisibility = false;
            _isSettingsClicked = false;
        }

        private void FAQTapped(object sender, EventArgs e)
        {
            ViewModelCasted.FaqCommand.Execute(null);
        }

        private void StreetSearchTapped(object sender, EventArgs e)
        {
            ViewModelCasted.StreetSearchCommand.Execute(null);
        }
    }
}
