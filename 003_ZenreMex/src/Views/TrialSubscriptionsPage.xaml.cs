/*
 * Shows the trial popup. Appearing starts the view model's loading on the main thread and listens
 * for subscription status changes until the page disappears. Either an activation or the cross
 * clears App.IsPopupPresenting and pops the popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.ViewModel;

namespace ZenreMex.Views
{
    /// <summary>
    /// The trial offer (flatty_week_trial): one price line and Continue. The view model closes it
    /// when the store gives no price; it closes itself once the subscription is active.
    /// </summary>
    public partial class TrialSubscriptionsPage : PopupPage
    {
        private readonly TrialSubscriptionsPageViewModel _viewModel;

        public TrialSubscriptionsPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new TrialSubscriptionsPageViewModel(new PurchaseHelper());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.BeginInvokeOnMainThread(() => _viewModel.OnAppearing(null), GetType());

            // Unsubscribing first keeps one handler when OnAppearing runs again, so one message
            // cannot pop twice.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
            MessagingCenter.Subscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage), message =>
            {
                // An inactive status leaves the popup open.
                if (!message.IsActiveNow)
                    return;
                App.LogEvent(Events.TrialBannerSubscriptionActivated);
                App.IsPopupPresenting = false;
                PopupNavigation.Instance.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without this, a later status change would still pop whichever popup is on top.
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, nameof(SubscriptionStatusChangedMessage));
        }

        private void CrossTapped(object sender, EventArgs e)
        {
            App.LogEvent(Events.TrialBannerCrossClick);
            App.IsPopupPresenting = false;
            PopupNavigation.Instance.PopAsync();
            // Only the cross sends this message; closing on activation does not.
            App.SendMessage(new SubscriptionWindowClosedMessage(), GetType());
        }
    }
}
