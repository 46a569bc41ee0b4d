/*
 * Hosts a fast grid of flats and keeps the street search bar, scroll-to-top button and load-more
 * prompt in step with the scroll position. The constructor sets up the cell template and view
 * model, then wires grid scroll events and MessagingCenter messages. The two scroll handlers ask
 * the grid for its current position through GetScrollPositionCommand and update view-model flags
 * and the grid margin from it. The view model and _maxY are the only state the handlers share.
 */
using System;
using Binwell.Controls.FastGrid.FastGrid;
using ZenreMex.Entities;
using ZenreMex.FastGrid;
using ZenreMex.Messages;
using ZenreMex.Messages.Services;
using ZenreMex.ViewModel;
using ZenreMex.Views.FlattyControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    public partial class FlatsPage : BaseContentPage
    {
        /// <summary>
        /// Largest vertical offset seen when scrolling stops. It only ever grows and is the
        /// reference point for the load-more thresholds.
        /// </summary>
        private double _maxY;

        /// <summary>
        /// Null unless MViewModel is a FlatsPageViewModel. The constructor assigns it before any
        /// handler can read it.
        /// </summary>
        private FlatsPageViewModel ViewModelCasted => MViewModel as FlatsPageViewModel;

        public FlatsPage()
        {
            InitializeComponent();

            // Every cell is a FlatCell, keyed by nameof(FlatMobile) and sized to full screen width
            // by App.FlatCellHeight.
            FastGridView.ItemTemplateSelector = new FastGridTemplateSelector(
                new FastGridDataTemplate(
                    nameof(FlatMobile),
                    typeof(FlatCell),
                    new Size(App.ScreenWidth, App.FlatCellHeight)));

            // This must come before the ShowStreetSearch reads below, because ViewModelCasted is
            // derived from MViewModel.
            BindingContext = MViewModel = new FlatsPageViewModel();

            if (ViewModelCasted.ShowStreetSearch)
            {
                // The 38-unit top margin leaves room for the street search bar above the grid. The
                // same value is the show threshold in the scroll handler.
                FastGridView.Margin = new Thickness(0, 38, 0, 0);
            }

            // Removing the handler before adding it keeps it attached once. The same pattern is
            // used for every subscription below.
            FastGridView.OnStopScrollEvent -= FastGridViewOnStopScrollEvent;
            FastGridView.OnStopScrollEvent += FastGridViewOnStopScrollEvent;

            if (ViewModelCasted.ShowStreetSearch)
            {
                // The scroll handler is attached here only when search starts visible. Otherwise
                // HidePremiumBannerMessage attaches it later.
                FastGridView.OnScrollEvent -= FastGridViewOnScrollEvent;
                FastGridView.OnScrollEvent += FastGridViewOnScrollEvent;
            }

            MessagingCenter.Unsubscribe<ScrollToTopMessage>(this, nameof(ScrollToTopMessage));
            MessagingCenter.Subscribe<ScrollToTopMessage>(this, nameof(ScrollToTopMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType());

                FastGridView.ScrollToItem(0, 0);
                ViewModelCasted.ShowScrollToTop = false;

                // On short screens the search flag is left unchanged, so the margin follows its
                // current value.
                if (!App.IsShort)
                {
                    ViewModelCasted.ShowStreetSearch = true;
                }

                if (ViewModelCasted.ShowStreetSearch)
                {
                    FastGridView.Margin = new Thickness(0, 38, 0, 0);
                    StreetSearch.Padding = new Thickness(15, .1, 15, 0);
                }
                else
                {
                    FastGridView.Margin = new Thickness(0);
                    StreetSearch.Padding = new Thickness(15, 0);
                }
            });

            MessagingCenter.Unsubscribe<AdTypeChangedMessage>(this, nameof(AdTypeChangedMessage));
            MessagingCenter.Subscribe<AdTypeChangedMessage>(this, nameof(AdTypeChangedMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType());

                if (App.IsShort)
                {
                    FastGridView.Margin = App.IsAndroid ? new Thickness(0, -5, 0, 0) : new Thickness(0);
                }
            });

            MessagingCenter.Unsubscribe<HidePremiumBannerMessage>(this, nameof(HidePremiumBannerMessage));
            MessagingCenter.Subscribe<HidePremiumBannerMessage>(this,
                nameof(HidePremiumBannerMessage), message =>
                {
                    App.BeginOperation(GetType(), message.GetType());

                    FastGridView.OnScrollEvent -= FastGridViewOnScrollEvent;
                    FastGridView.OnScrollEvent += FastGridViewOnScrollEvent;
                });

            MessagingCenter.Unsubscribe<StopAutoUpdateTaskMessage>(this, nameof(StopAutoUpdateTaskMessage));
            MessagingCenter.Subscribe<StopAutoUpdateTaskMessage>(this, nameof(StopAutoUpdateTaskMessage),
                message =>
                {
                    App.BeginOperation(GetType(), message.GetType());

                    // Pull-to-refresh is re-enabled on the main thread.
                    App.BeginInvokeOnMainThread(() => { FastGridView.IsPullToRefreshEnabled = true; }, GetType(), false);
                });

            MessagingCenter.Unsubscribe<InvalidVersionMessage>(this, nameof(InvalidVersionMessage));
            MessagingCenter.Subscribe<InvalidVersionMessage>(this,
                nameof(InvalidVersionMessage), message =>
                {
                    App.BeginOperation(GetType(), message.GetType());

                    App.BeginInvokeOnMainThread(() =>
                    {
                        // Every content view is hidden so that only the invalid-version view
                        // remains.
                        MyPremiumBanner.IsVisible = false;
                        MySkippedBanner.IsVisible = false;
                        StreetSearch.IsVisible = false;
                        FastGridView.IsVisible = false;

                        InvalidVersionView.IsVisible = true;
                    }, GetType(), false);
                });
        }

        private void FastGridViewOnScrollEvent(object sender, ControlScrollEventArgs e)
        {
            // Search visibility is not toggled while the premium banner shows or on short screens.
            if (ViewModelCasted.ShowPremiumBanner || App.IsShort)
            {
                return;
            }

            // Hysteresis: search hides beyond Y 168 and reappears only below 38. For example, Y
            // 100 keeps whichever state is current.
            Func<Point, object> setShowStreetSearch = point =>
            {
                if (point.Y > 168 && ViewModelCasted.ShowStreetSearch)
                {
                    ViewModelCasted.ShowStreetSearch = false;
                    FastGridView.Margin = new Thickness(0, 0, 0, 0);
                }

                if (point.Y < 38 && !ViewModelCasted.ShowStreetSearch)
                {
                    ViewModelCasted.ShowStreetSearch = true;
                    FastGridView.Margin = new Thickness(0, 38, 0, 0);
                }

                return null;
            };
            // If the command is unset, the null-conditional call makes this a no-op.
            FastGridView.GetScrollPositionCommand?.Execute(setShowStreetSearch);
        }

        private void FastGridViewOnStopScrollEvent(object sender, ControlScrollEventArgs e)
        {
            Func<Point, object> setShowScrollToTop = point =>
            {
                var y = (float) point.Y;

                // The scroll-to-top button is shown only beyond offset 1500.
                ViewModelCasted.ShowScrollToTop = y > 1500;

                if (point.Y > _maxY)
                {
                    _maxY = point.Y;
                }

                // Load-more hides after scrolling back more than 85 from _maxY and reappears
                // within 45 of it, if LoadMoreWasShown. For example, with _maxY 2000, stopping at
                // 1900 hides it (below 1915) and stopping at 1960 shows it (at least 1955).
                // Between those two thresholds nothing changes.
                if (point.Y < _maxY - 85 && ViewModelCasted.ShowLoadMore)
                {
                    ViewModelCasted.ShowLoadMore = false;
                }

                if (point.Y >= _maxY - 45 && ViewModelCasted.LoadMoreWasShown && !ViewModelCasted.ShowLoadMore)
                {
                    ViewModelCasted.ShowLoadMore = true;
                }

                return null;
            };
            FastGridView.GetScrollPositionCommand?.Execute(setShowScrollToTop);
        }

        private void StreetSearchPickerTapped(object sender, EventArgs e)
        {
            // Tapping the search area opens the picker by focusing it.
            StreetSearchPicker.Focus();
        }
    }
}
