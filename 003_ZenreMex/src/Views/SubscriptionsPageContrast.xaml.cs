/*
 * Shows a pop-up page for picking a subscription plan, backed by a
 * SubscriptionsPageViewModelContrast that the constructor builds for the given feature. Tapping
 * one of three plan frames highlights it and stores that plan's index in the view model's
 * SelectedPlan. While the page is visible it listens for subscription-status messages and, when a
 * subscription becomes active, may ask once whether to turn on push notifications. Closing through
 * the cross pops the page and then sends a window-closed message.
 */
using ZenreMex.Controls;
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Messages.Services;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using Bravetec.Common.Core.Utils.Extensions;
using PanCardView;
using PanCardView.EventArgs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenreMex.Views
{
    public partial class SubscriptionsPageContrast : PopupPage
    {
        /// <summary>
        /// Read from the app's resources in the constructor; the tapped plan frame gets this border
        /// colour and the other two get Blue.
        /// </summary>
        private readonly Color AccentColor;
        private readonly Color Blue;
        protected readonly BaseViewModel MViewModel;

        /// <summary>
        /// MViewModel is set once in the constructor to a SubscriptionsPageViewModelContrast, so
        /// this cast gives that instance.
        /// </summary>
        private SubscriptionsPageViewModelContrast ViewModelCasted => MViewModel as SubscriptionsPageViewModelContrast;

        public SubscriptionsPageContrast(PremiumFeature feature)
        {
            AccentColor = (Color)Application.Current.Resources["AccentGreen"];
            Blue = (Color)Application.Current.Resources["ContrastFill"];
            InitializeComponent();
            FeaturesGallery.ItemTemplate = CreateFeatureTemplate();
            var vm = new SubscriptionsPageViewModelContrast(new PurchaseHelper(), feature);
            MViewModel = vm;
            BindingContext = vm;
            // Runs after layout has had 100 ms. Each gallery child is moved by its own Y minus the
            // smallest Y, then reset to 0 after 50 ms. For Y values 40, 10 and 25, the smallest is
            // 10, so the offsets are 30, 0 and 15.
            App.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                var views = FeaturesGallery.Children;
                var yCoords = new double[views.Count];
                for (var i = 0; i < views.Count; i++)
                    yCoords[i] = views[i].Bounds.Y;
                var min = yCoords.Min();
                for (var i = 0; i < views.Count; i++)
                    FeaturesGallery.Children[i].TranslationY = yCoords[i] - min;
                await Task.Delay(050);
                for (var i = 0; i < views.Count; i++)
                    FeaturesGallery.Children[i].TranslationY = 0;
            });
        }

        #region Plans Selection

        void MonthTapped(object sender, EventArgs e)
        {
            SetActiveFrame(MonthFrame, WeekFrame, ThreeMonthFrame);
            // The index is looked up by plan identifier, so the selection follows the order of the
            // view model's Plans.
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("flatty_month");
        }
        void WeekTapped(object sender, EventArgs e)
        {
            SetActiveFrame(WeekFrame, MonthFrame, ThreeMonthFrame);
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("flatty_week");
        }
        void ThreeMonthTapped(object sender, EventArgs e)
        {
            SetActiveFrame(ThreeMonthFrame, WeekFrame, MonthFrame);
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("flatty_3month");
        }
        /// <summary>
        /// The tapped frame comes first. It gets a border of 10 on Android and 3 elsewhere, and the
        /// other two get 5 and 1.
        /// </summary>
        void SetActiveFrame(RoundedContentView active, RoundedContentView inactive1, RoundedContentView inactive2)
        {
            inactive1.BorderColor = Blue;
            inactive1.BorderSize = App.IsAndroid ? 5 : 1;
            inactive2.BorderColor = Blue;
            inactive2.BorderSize = App.IsAndroid ? 5 : 1;
            active.BorderColor = AccentColor;
            active.BorderSize = App.IsAndroid ? 10 : 3;
        }

        #endregion

        private bool _userInteracted;
        private const int delay = 5000;

        void FeaturesGallery_OnUserInteracted(CardsView view, UserInteractedEventArgs args)
        {
            // Records that the user has touched the card gallery.
            _userInteracted = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.BeginInvokeOnMainThread(() =>
            {
                // Auto-navigation animation is off while the view model's OnAppearing runs, and is
                // turned back on afterwards.
                FeaturesGallery.IsAutoNavigatingAnimationEnabled = false;
                ViewModelCasted.OnAppearing(null);
                FeaturesGallery.IsAutoNavigatingAnimationEnabled = true;
            });

            // Unsubscribing first means repeated appearances leave only one handler registered on
            // this page.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
            MessagingCenter.Subscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), nameof(OnAppearing));
                if (message.IsActiveNow)
                    App.LogEvent("popup_premium_subscription_activated");
                if (message.IsActiveNow && !App.Pushes)
                    App.BeginInvokeOnMainThread(async () =>
                    {
                        // Next(10, 300) waits 10 to 299 ms before the shared flag is checked.
                        await System.Threading.Tasks.Task.Delay(new System.Random((int)DateTime.Now.Ticks).Next(10, 300));
                        // App.PurchaseHandled is shared app state. The first handler to reach this
                        // point sets it, and any handler that arrives later returns without
                        // showing the alert.
                        if (App.PurchaseHandled)
                            return;
                        App.PurchaseHandled = true;
                        App.IsPopupPresenting = true;
                        // A true result means the user chose "Yes", which saves the push setting
                        // and announces it.
                        if (await DisplayAlert("", TranslateExtension.ProvideValue("SubEnablePushes"), TranslateExtension.ProvideValue("Yes"), TranslateExtension.ProvideValue("No")))
                        {
                            SettingsSaver.Pushes = true;
                            App.SendMessage(new SubscriptionEnablePushesMessage(), GetType());
                            // The device-token message is sent from a background task after a
                            // fixed delay. The task is not awaited, so the alert code goes on at
                            // once.
                            Task.Run(async () =>
                            {
                                await Task.Delay(11111).ConfigureAwait(false);
                                App.SendMessage(new SendDeviceTokenMessage(true), GetType());
                            }).Forget();
                        }
                        App.IsPopupPresenting = false;
                        // App.IsPopupPresenting is cleared for 300 ms after the alert closes, then
                        // set again if this pop-up (or another) is still showing.
                        await Task.Delay(300).ConfigureAwait(false);
                        App.IsPopupPresenting = PopupNavigation.Instance.PopupStack.Count > 0;
                    });
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The handler is removed when the page is hidden, so status messages are only handled
            // while the page is showing.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
        }

        void CrossTapped(object sender, EventArgs e)
        {
            try
            {
                App.LogEvent("popup_premium_cross_clicked");
                App.IsPopupPresenting = false;
                // The pop is started without waiting for it. The finally block sends the closed
                // message whether or not an exception is caught here.
                PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception t)
            {
                Console.Write($"EXCEPTION: {t}");
            }
            finally
            {
                App.SendMessage(new SubscriptionWindowClosedMessage(), GetType());
            }
        }

        void RestoreTapped(object sender, EventArgs e)
        {
            // Restore is delegated to the view model's command with no parameter.
            ViewModelCasted.RestoreCommand.Execute(null);
        }
    }
}
