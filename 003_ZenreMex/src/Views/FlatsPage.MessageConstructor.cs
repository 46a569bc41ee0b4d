/*
 * Wires the page to five broadcast message types through MessagingCenter, and each handler starts
 * by calling App.BeginOperation with the page and message types. Scroll-to-top resets the grid and
 * its layout around the search bar, and ad-type changes adjust the grid margin in short mode.
 * Hiding the premium banner re-attaches the scroll handler, and stopping auto-update turns on
 * pull-to-refresh. An invalid version swaps all content for the invalid-version view.
 */
using System;
using ZenreMex.ViewModel;
using ZenreMex.Messages;
using ZenreMex.Services;
using ZenreMex.Messages.Services;
using ZenreMex.Services.Settings;
using ZenreMex.Views.Base;
using Thickness = Xamarin.Forms.Thickness;

namespace ZenreMex.Views
{
    public partial class FlatsPage : BaseContentPage
    {
        public FlatsPage()
        {
            // Has to run first, because the handlers below use the named controls it creates.
            InitializeComponent();

            MessagingCenter.Subscribe<ScrollToTopMessage>(this, message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                FastGridView.ScrollToItem(0, 0, false);
                ViewModelCasted.ShowScrollToTop = false;
                // Outside short mode, scrolling to top always shows the street search again. In
                // short mode it keeps its previous value, so either branch below can run.
                if (!App.IsShort)
                    ViewModelCasted.ShowStreetSearch = true;

                if (ViewModelCasted.ShowStreetSearch)
                {
                    FastGridView.Margin = new Thickness(0, 38, 0, 0);
                    StreetSearch.Padding = new Thickness(15, 0.1, 15, 0);
                }
                else
                {
                    FastGridView.Margin = new Thickness(0);
                    StreetSearch.Padding = new Thickness(15, 0);
                }
            });

            MessagingCenter.Subscribe<AdTypeChangedMessage>(this, message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                // Only short mode changes the margin: Android gets a top margin of -5 and other
                // platforms get zero.
                if (App.IsShort)
                    FastGridView.Margin = App.IsAndroid ? new Thickness(0, -5, 0, 0) : new Thickness(0);
            });

            MessagingCenter.Subscribe<HidePremiumBannerMessage>(this, message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                // Removing before adding keeps exactly one subscription, even when this message
                // arrives repeatedly.
                FastGridView.OnScrollEvent -= FastGridViewOnScrollEvent;
                FastGridView.OnScrollEvent += FastGridViewOnScrollEvent;
            });

            MessagingCenter.Subscribe<StopAutoUpdateTaskMessage>(this, message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                App.BeginInvokeOnMainThread(() =>
                {
                    FastGridView.IsPullToRefreshEnabled = true;
                }, GetType(), false);
            });

            MessagingCenter.Subscribe<InvalidVersionMessage>(this, message =>
            {
                App.BeginOperation(GetType(), message.GetType());
                App.BeginInvokeOnMainThread(() =>
                {
                    MyPremiumBanner.IsVisible = false;
                    MySkippedBanner.IsVisible = false;
                    StreetSearch.IsVisible = false;
                    FastGridView.IsVisible = false;
                    InvalidVersionView.IsVisible = true;
                }, GetType(), false);
            });
        }
    }
}
