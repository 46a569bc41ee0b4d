/*
 * A popup page that shows subscription plans next to a card gallery of premium features. Five
 * seconds after construction, the gallery advances one card unless the user has touched it first.
 * Tapping a plan frame highlights that frame's border and stores the plan's position in the view
 * model. While the page is visible it listens for subscription status messages. On an activation
 * while pushes are off, it asks once, app-wide, whether to enable pushes, guarded by
 * App.PurchaseHandled.
 */
using System;
using System.Threading.Tasks;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Controls;
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Messages.Services;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using PanCardView;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Device = Xamarin.Forms.Device;

namespace ZenreMex.Views
{
    public partial class SubscriptionsPage : PopupPage
    {
        private readonly Color _accentColor;
        private readonly Color _gray;
        /// <summary>
        /// Milliseconds to wait before the single automatic gallery slide.
        /// </summary>
        private const int delay = 5000; // 5 seconds
        protected readonly BaseViewModel MViewModel;

        /// <summary>
        /// Set by any gallery interaction and read only once, after the delay, so a touch within
        /// five seconds cancels the auto-slide.
        /// </summary>
        private bool _userInteracted;
        private SubscriptionsPageViewModel ViewModelCasted => MViewModel as SubscriptionsPageViewModel;

        public SubscriptionsPage(PremiumFeature feature)
        {
            _accentColor = (Color) Application.Current.Resources["AccentColor"];
            _gray = Color.FromHex("#acacac");

            InitializeComponent();
            FeaturesGallery.ItemTemplate = CreateFeatureTemplate();
            var viewModel = new SubscriptionsPageViewModel(new PurchaseHelper(), feature);
            BindingContext = MViewModel = viewModel;

            App.BeginInvokeOnMainThread(async delegate
            {
                await Task.Delay(delay);
                // There is no loop, so at most one card advance happens automatically.
                if (!_userInteracted)
                {
                    await FeaturesGallery.SlideToNextCardCommand.ExecuteAsync(null).ConfigureAwait(true);
                }
            }, GetType());
        }

        private void MonthTapped(object sender, EventArgs e)
        {
            SetActiveFrame(MonthFrame, WeekFrame, ThreeMonthFrame);
            // SelectedPlan holds the index of the product id within Plans, not the id itself.
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("flatty_month");
        }

        private void WeekTapped(object sender, EventArgs e)
        {
            SetActiveFrame(WeekFrame, MonthFrame, ThreeMonthFrame);
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("flatty_week");
        }

        private void ThreeMonthTapped(object sender, EventArgs e)
        {
            SetActiveFrame(ThreeMonthFrame, WeekFrame, MonthFrame);
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("flatty_3month");
        }

        /// <summary>
        /// Android gets thicker borders (10 active, 5 inactive) than other platforms (3 and 1). The
        /// two inactive frames are reset first, so only the active one shows the accent color.
        /// </summary>
        private void SetActiveFrame(RoundedContentView active, RoundedContentView inactive1, RoundedContentView inactive2)
        {
            inactive1.BorderColor = _gray;
            inactive1.BorderSize = App.IsAndroid ? 5 : 1;
            inactive2.BorderColor = _gray;
            inactive2.BorderSize = App.IsAndroid ? 5 : 1;
            active.BorderColor = _accentColor;
            active.BorderSize = App.IsAndroid ? 10 : 3;
        }

        private void FeaturesGallery_OnUserInteracted(CardsView view, PanCardView.EventArgs.UserInteractedEventArgs args)
        {
            _userInteracted = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.BeginInvokeOnMainThread(delegate
            {
                // Animation is switched off while the view model loads, so any card change it
                // causes happens without animation, then it is switched back on.
                FeaturesGallery.IsAutoNavigatingAnimationEnabled = false;
                ViewModelCasted.OnAppearing(null);
                FeaturesGallery.IsAutoNavigatingAnimationEnabled = true;
            }, GetType());
            // Removing any earlier registration before subscribing keeps repeated appearances from
            // stacking duplicate handlers.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
            MessagingCenter.Subscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage), delegate(SubscriptionStatusChangedMessage message)
            {
                App.BeginOperation(GetType(), message.GetType());
                if (message.IsActiveNow)
                {
                    App.LogEvent("popup_premium_subscription_activated");
                }

                if (message.IsActiveNow && !App.Pushes)
                {
                    App.BeginInvokeOnMainThread(async delegate
                    {
                        // Next(10, 300) gives 10 to 299 ms. The PurchaseHandled check after this
                        // wait lets only the first handler to get through show the prompt.
                        await Task.Delay(new Random((int)DateTime.Now.Ticks).Next(10, 300));
                        if (App.PurchaseHandled)
                        {
                            return;
                        }

                        // The flag is set before the alert is awaited, so a handler arriving
                        // during the dialog returns early.
                        App.PurchaseHandled = true;
                        App.IsPopupPresenting = true;
                        if (await DisplayAlert("", TranslateExtension.ProvideValue("SubEnablePushes"), TranslateExtension.ProvideValue("Yes"), TranslateExtension.ProvideValue("No")))
                        {
                            SettingsSaver.Pushes = true;
                            App.SendMessage(new SubscriptionEnablePushesMessage(), GetType());
                            // The device token message goes out on a background task about 11
                            // seconds after pushes are enabled. The alert flow does not wait for
                            // it.
                            Task.Run(async () =>
                            {
                                await Task.Delay(11111).ConfigureAwait(false);
                                App.SendMessage(new SendDeviceTokenMessage(true), GetType());
                            }).Forget();
                        }

                        // IsPopupPresenting goes false for 300 ms after the alert, then back to
                        // true if this popup (or another) is still open.
                        App.IsPopupPresenting = false;
                        await Task.Delay(300).ConfigureAwait(false);
                        App.IsPopupPresenting = PopupNavigation.Instance.PopupStack.Count > 0;
                    }, GetType());
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without this unsubscribe, a hidden page would still react to status changes and
            // could show the push prompt.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
        }

        private void CrossTapped(object sender, EventArgs e)
        {
            try
            {
                App.LogEvent("popup_premium_cross_clicked");
                App.IsPopupPresenting = false;
                PopupNavigation.Instance.PopAsync();
            }
            catch (Exception ex)
            {
                Console.Write($"EXCEPTION: {ex}");
            }
            finally
            {
                // Sent in finally, so listeners learn the window closed even when logging or the
                // pop call throws.
                App.SendMessage(new SubscriptionWindowClosedMessage(), GetType());
            }
        }

        private void RestoreTapped(object sender, EventArgs e)
        {
            // Restoring is left entirely to the view model's command.
            ViewModelCasted.RestoreCommand.Execute(null);
        }
    }
}
