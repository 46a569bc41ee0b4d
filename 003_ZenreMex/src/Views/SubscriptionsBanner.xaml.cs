/*
 * A subscription offer pop-up whose month and week rows act as a two-way choice, writing the
 * chosen plan's index into SubscriptionsBannerViewModel. While the page is visible it listens for
 * SubscriptionStatusChangedMessage. When a subscription becomes active, it logs the event and may
 * ask once, via a Yes/No alert, whether to turn on pushes. It then pops the top pop-up. Closing
 * with the cross logs, pops and always announces SubscriptionWindowClosedMessage.
 */
using ZenreMex.Helpers;
using ZenreMex.Messages.Services;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using Bravetec.Common.Core.Utils.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionsBanner : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Image file names assigned to MonthImage and WeekImage to show which row is selected.
        /// </summary>
        private readonly string _emptyCircle;
        private readonly string _fullCircle;
        protected BaseViewModel MViewModel;

        /// <summary>
        /// Yields null if MViewModel ever holds another type, and every handler below would then
        /// throw on access.
        /// </summary>
        private SubscriptionsBannerViewModel ViewModelCasted => MViewModel as SubscriptionsBannerViewModel;

        public SubscriptionsBanner()
        {
            _emptyCircle = "empty_circle.png";
            _fullCircle = "full_circle.png";
            InitializeComponent();
            MViewModel = new SubscriptionsBannerViewModel(new PurchaseHelper());
            BindingContext = MViewModel;
        }

        /// <summary>
        /// Mirror of WeekTapped: the tapped row gets the #F5F5F5 background and filled circle, and
        /// the other row is reset to white and an empty circle.
        /// </summary>
        private void MonthTapped(object sender, EventArgs e)
        {
            MonthFrame.BackgroundColor = Color.FromHex("#F5F5F5");
            MonthImage.Source = _fullCircle;
            WeekFrame.BackgroundColor = Color.White;
            WeekImage.Source = _emptyCircle;
            // Stores the plan's index in Plans; if "bravetec_month" is absent, IndexOf gives -1.
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("bravetec_month");
        }

        private void WeekTapped(object sender, EventArgs e)
        {
            MonthFrame.BackgroundColor = Color.White;
            MonthImage.Source = _emptyCircle;
            WeekFrame.BackgroundColor = Color.FromHex("#F5F5F5");
            WeekImage.Source = _fullCircle;
            ViewModelCasted.SelectedPlan = ViewModelCasted.Plans.IndexOf("bravetec_week");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.BeginInvokeOnMainThread(() => ViewModelCasted.OnAppearing(null), GetType());

            // Unsubscribing first keeps repeated OnAppearing calls from registering the same
            // handler twice, which would run the body once per registration.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
            MessagingCenter.Subscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                if (message.IsActiveNow)
                    App.LogEvent("popup2x_subscription_activated");
                // The alert is offered only when activation is reported and App.Pushes is still
                // false.
                if (message.IsActiveNow && !App.Pushes)
                {
                    App.BeginInvokeOnMainThread(async () =>
                    {
                        // Random.Next(10, 300) excludes the upper bound, so the wait is 10 to 299
                        // ms. Only a handler that finds PurchaseHandled still false afterwards
                        // shows the alert, and it sets the flag at once.
                        await Task.Delay(new Random((int) DateTime.Now.Ticks).Next(10, 300));
                        if (App.PurchaseHandled)
                            return;
                        App.PurchaseHandled = true;
                        App.IsPopupPresenting = true;
                        var result = await DisplayAlert("", TranslateExtension.ProvideValue("SubEnablePushes"), TranslateExtension.ProvideValue("Yes"), TranslateExtension.ProvideValue("No"));
                        if (result)
                        {
                            SettingsSaver.Pushes = true;
                            App.SendMessage(new SubscriptionEnablePushesMessage(), GetType());
                            // Not awaited: after 11111 ms on the thread pool it sends
                            // SendDeviceTokenMessage(true), while the alert code carries on to its
                            // IsPopupPresenting cleanup.
                            Task.Run(async () =>
                            {
                                await Task.Delay(11111).ConfigureAwait(false);
                                App.SendMessage(new SendDeviceTokenMessage(true), GetType());
                            }).Forget();
                        }
                        App.IsPopupPresenting = false;
                        // IsPopupPresenting is cleared after the prompt closes and set again 300
                        // ms later if a pop-up is still open; this continuation runs off the UI
                        // thread because of ConfigureAwait(false).
                        await Task.Delay(300).ConfigureAwait(false);
                        App.IsPopupPresenting = PopupNavigation.Instance.PopupStack.Count > 0;
                    }, GetType());
                }
                // This runs on every activation, whether or not the alert was queued. PopAsync is
                // not awaited, so only exceptions thrown before it returns reach this catch.
                if (message.IsActiveNow)
                {
                    try
                    {
                        App.IsPopupPresenting = false;
                        PopupNavigation.Instance.PopAsync();
                    }
                    catch (Exception e)
                    {
                        Console.Write($"EXCEPTION: {e}");
                    }
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so status messages are ignored while the
            // page is hidden.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
        }

        private void CrossTapped(object sender, EventArgs e)
        {
            try
            {
                App.LogEvent("popup2x_cross_clicked");
                App.IsPopupPresenting = false;
                PopupNavigation.Instance.PopAsync();
            }
            catch (Exception ex)
            {
                Console.Write($"EXCEPTION: {ex}");
            }
            finally
            {
                // In finally so listeners learn of the close even when popping throws.
                App.SendMessage(new SubscriptionWindowClosedMessage(), GetType());
            }
        }
    }
}
