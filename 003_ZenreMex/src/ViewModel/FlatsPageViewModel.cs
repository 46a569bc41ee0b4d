/*
 * Keeps the feed's list of listings in step with the stored data. ReloadAsync replaces the whole
 * list with as many listings as are shown (a page at least), and LoadMoreAsync appends the next
 * page after the shown listings. Both share the _isLoading flag, so one load runs at a time. A
 * reload asked for meanwhile is queued in _pendingReload and run afterwards, while a load-more
 * asked for meanwhile is dropped. Messages from elsewhere in the app start a reload, edit the
 * shown items in place or toggle the banners. Each load applies its result through RunOnMainThread
 * and then calls AfterLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using MvvmHelpers;
using Xamarin.Forms;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Messages.UserNotes;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views;

namespace ZenreMex.ViewModel
{
    /// <summary>
    /// The feed (first tab): the stored listings that pass the stored filters, in the stored sort,
    /// a page at a time; pull to refresh asks the server for what is new. It follows the server
    /// updates, the filter changes and what is done to a listing on its details page.
    /// </summary>
    public class FlatsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Listings per load: a reload fetches at least this many, and each load-more fetches
        /// exactly this many.
        /// </summary>
        private const int PageSize = 20;

        /// <summary>
        /// A reload replaces the whole collection, which raises a property change through the Flats
        /// setter; a load-more appends to it. It may hold one ad row at index 0, which
        /// ListingsCount leaves out.
        /// </summary>
        private ObservableRangeCollection<FlatMobile> _flats = new ObservableRangeCollection<FlatMobile>();
        private bool _isRefreshing;
        private bool _isLoading;
        /// <summary>
        /// Null means no reload is queued. True or false is the forceRefresh of the reload to run
        /// when the current load ends.
        /// </summary>
        private bool? _pendingReload;
        private bool _isFlatClicked;
        private bool _noFlats;
        private bool _showStreetSearch;
        private bool _showScrollToTop;
        private bool _showLoadMore;
        private bool _showPremiumBanner;
        private int _streetSearchIndex;

        public FlatsPageViewModel()
        {
            ItemSelectedCommand = new Command(ItemSelected);
            RefreshCommand = new Command(async () => await RefreshAsync());
            LoadMoreCommand = new Command(async () => await LoadMoreAsync(false));
            LoadMoreButtonCommand = new Command(async () => await LoadMoreAsync(true));
            ScrollCommand = new Command(() => App.SendMessage(new ScrollToTopMessage(), GetType()));

            // Saved street searches with null or empty entries dropped; a null setting gives an
            // empty list.
            var streets = SettingsSaver.StreetSearches?.Where(x => x.IsNotNullOrEmpty()).ToList() ?? new List<string>();
            // With more than one saved street the first entry keeps them all.
            SearchStreets = streets.Count > 1
                ? new[] { "StreetSearchMySearches".ProvideValue() }.Concat(streets).ToList()
                : streets;
            // The street picker shows only when there is a saved street and the feed is not
            // short-term.
            _showStreetSearch = !App.IsShort && streets.Count > 0;
            // Clamps the stored index into the list: with three saved streets (four entries
            // counting the "my searches" one), a stored 7 becomes 3.
            _streetSearchIndex = Math.Min(SettingsSaver.StreetSearchIndex, Math.Max(SearchStreets.Count - 1, 0));
            _showPremiumBanner = !App.IsPremiumUser && !App.IsShort && !SettingsSaver.IsPremiumBannerClosed;
            // AfterLoad hides this once a load has been applied.
            ProgressVisibility = true;

            Subscribe<ApiUpdatesMessage>(message =>
            {
                // A message without an archived list removes nothing but still starts a reload.
                var archived = message.ArchivedFlats ?? new List<string>();
                App.BeginInvokeOnMainThread(() =>
                {
                    // ToArray snapshots the matches first, because removing from Flats while
                    // enumerating a query over it would throw.
                    foreach (var flat in Flats.Where(x => archived.Contains(x.Id)).ToArray())
                    {
                        Flats.Remove(flat);
                    }
                }, GetType());
                ReloadAsync(false).Forget();
            });
            Subscribe<ClearFlatsListMessage>(message =>
            {
                // The clear is posted while the reload starts at once; the reload's result
                // replaces the list when it lands.
                App.BeginInvokeOnMainThread(() => Flats.Clear(), GetType());
                if (message.Reload)
                {
                    ReloadAsync(true).Forget();
                }
            });
            // A deal-type change forces a server refresh, while region, district and
            // hidden-listing changes only re-read the store.
            Subscribe<AdTypeChangedMessage>(message => ReloadAsync(true).Forget());
            Subscribe<RegionChangedMessage>(message => ReloadAsync(false).Forget());
            Subscribe<DistrictsChangedMessage>(message => ReloadAsync(false).Forget());
            Subscribe<SubDistrictsChangedMessage>(message => ReloadAsync(false).Forget());
            Subscribe<ResetHiddenMessage>(message => ReloadAsync(false).Forget());
            // Recomputes the relative times of the shown listings without reloading them.
            Subscribe<RefreshViewMessage>(message => App.BeginInvokeOnMainThread(RefreshMined, GetType()));
            Subscribe<IsRefreshingMessage>(message => IsRefreshing = message.IsRefreshing);
            Subscribe<HidePremiumBannerMessage>(message => ShowPremiumBanner = false);
            Subscribe<SubscriptionStatusChangedMessage>(message =>
            {
                // Here the banner can only be turned off, never back on.
                ShowPremiumBanner = !App.IsPremiumUser && ShowPremiumBanner;
                ReloadAsync(false).Forget();
            });
            // Like and note changes edit the shown items in place; an id that is not in the feed
            // changes nothing.
            Subscribe<ChangeLikeMessage>(message =>
            {
                foreach (var flat in Flats.Where(x => x.Id == message.FlatId))
                {
                    flat.IsLiked = message.NewValue;
                }
            });
            Subscribe<NoteAddedMessage>(message =>
            {
                foreach (var flat in Flats.Where(x => x.Id == message.Id))
                {
                    flat.UserNote = message.NoteText;
                }
            });
            Subscribe<NoteRemovedMessage>(message =>
            {
                foreach (var flat in Flats.Where(x => x.Id == message.Id))
                {
                    flat.UserNote = null;
                }
            });
        }

        public ICommand ItemSelectedCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand LoadMoreButtonCommand { get; }
        public ICommand ScrollCommand { get; }

        public ObservableRangeCollection<FlatMobile> Flats
        {
            get => _flats;
            set => SetProperty(ref _flats, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool NoFlats
        {
            get => _noFlats;
            set => SetProperty(ref _noFlats, value);
        }

        public bool ShowStreetSearch
        {
            get => _showStreetSearch;
            set => SetProperty(ref _showStreetSearch, value);
        }

        public bool ShowScrollToTop
        {
            get => _showScrollToTop;
            set => SetProperty(ref _showScrollToTop, value);
        }

        public bool ShowLoadMore
        {
            get => _showLoadMore;
            set
            {
                // LoadMoreWasShown latches true the first time the button becomes visible and is
                // not reset here.
                if (SetProperty(ref _showLoadMore, value) && value)
                {
                    LoadMoreWasShown = true;
                }
            }
        }

        public bool LoadMoreWasShown { get; private set; }

        public bool ShowPremiumBanner
        {
            get => _showPremiumBanner;
            set => SetProperty(ref _showPremiumBanner, value);
        }

        public List<string> SearchStreets { get; }

        /// <summary>
        /// Picking a saved street filters the feed by it; the "my searches" entry (first, when
        /// there are several) by any of them.
        /// </summary>
        public int StreetSearchIndex
        {
            get => _streetSearchIndex;
            set
            {
                // Out-of-range and unchanged indexes are ignored, so nothing is saved and no
                // reload runs.
                if (value < 0 || value >= SearchStreets.Count || !SetProperty(ref _streetSearchIndex, value))
                {
                    return;
                }

                // Index 0 means all saved streets only when the first entry is the "my searches"
                // one. The first real street (index 1) is then stored as the current search, with
                // the all-keys flag set. For example, with the entries [my searches, A, B],
                // picking 0 stores A with the flag set, and picking 2 stores B with the flag
                // cleared.
                var all = SearchStreets.Count > 1 && value == 0;
                SettingsSaver.StreetSearchIndex = value;
                SettingsSaver.StreetSearchAllKeysEnabled = all;
                SettingsSaver.StreetSearch = all ? SearchStreets[1] : SearchStreets[value];
                OnEvent(Events.LentaStreetSearchChanged);
                OnPropertyChanged(nameof(StreetSearch));
                ReloadAsync(false).Forget();
            }
        }

        /// <summary>
        /// The picked entry, clamped to the last one; empty when there are no saved streets.
        /// </summary>
        public string StreetSearch =>
            SearchStreets.Count == 0 ? string.Empty : SearchStreets[Math.Min(_streetSearchIndex, SearchStreets.Count - 1)];

        public bool NoFlatsSearchSelected => App.StreetSearch.IsNotNullOrEmpty();

        /// <summary>
        /// The city and the deal type the feed is filtered by.
        /// </summary>
        public string NoFlatsFilterText =>
            $"{App.Region.ToString().ProvideValue()}, {(App.IsShort ? "ShortTerm" : App.AdType.ToString()).ProvideValue()}";

        public bool ShowWillNotify => App.Pushes;

        public string WillNotifyText => "NoFlatsWillNotify".ProvideValue();

        public string MarketName => App.IsAndroid ? "Google Play" : "App Store";

        public Color BackGroundColor => Color.FromHex("#E5E5E5");

        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);

            App.FlatsPageAppeared = true;
            // Reports a move to the feed only when another page was current.
            if (App.CurrentPageType != PageType.Default)
            {
                OnPageChanged("navbar_lenta_click", PageType.Default);
            }

            // The first show loads the page; later ones (a tab switch, or back from a listing)
            // apply what changed meanwhile: the filters and sort, a listing hidden.
            var first = !App.FlatsPageIsInited || Flats.Count == 0;
            App.FlatsPageIsInited = true;
            // Only the first show may force a server refresh, and then only when App.ForceRefresh
            // is set; later shows re-read the store.
            ReloadAsync(first && App.ForceRefresh).Forget();
        }

        /// <summary>
        /// Each message type is subscribed under its own type name, and this view model's earlier
        /// subscription for that type is removed first, so repeating the call leaves one handler.
        /// </summary>
        private void Subscribe<T>(Action<T> action) where T : MessageBase
        {
            MessagingCenter.Unsubscribe<T>(this, typeof(T).Name);
            MessagingCenter.Subscribe<T>(this, typeof(T).Name, message =>
            {
                // Each handler first reports the operation with this view model's type and the
                // message's type.
                App.BeginOperation(GetType(), message.GetType());
                action(message);
            });
        }

        private void ItemSelected(object item)
        {
            // Ignores anything that is not a listing, and taps that come while a tap is being
            // handled.
            if (!(item is FlatMobile flat) || _isFlatClicked)
            {
                return;
            }

            // The ad row opens the ad's page, not a listing.
            if (flat.Ad != null)
            {
                if (flat.Ad.LeadUrl.IsNotNullOrEmpty())
                {
                    Xamarin.Essentials.Launcher.OpenAsync(flat.Ad.LeadUrl).Forget();
                }

                return;
            }

            _isFlatClicked = true;
            OnEvent(Events.LentaCardClick);
            // The navigation is started but not awaited, so the flag is cleared as soon as this
            // call returns.
            Navigate(new FlatDetailPage(new FlatDetailViewModel(flat.Id))).Forget();
            _isFlatClicked = false;
        }

        private async Task RefreshAsync()
        {
            IsRefreshing = true;
            OnEvent(Events.LentaPullToRefresh);
            // Waits, polling every 50 ms, for a running load to end. Otherwise ReloadAsync would
            // only queue itself and return at once, and the refresh spinner would hide before the
            // new listings arrive.
            while (_isLoading)
            {
                await Task.Delay(50);
            }

            // What was placed, changed and archived since the last update, then the newest page.
            await App.AppDataSource.UpdateByLastKnownFlat(true);
            await ReloadAsync(true);
            IsRefreshing = false;
        }

        /// <summary>
        /// Loads as many listings as are shown (a page at least); forceRefresh first asks the
        /// server for its newest ones.
        /// </summary>
        private async Task ReloadAsync(bool forceRefresh)
        {
            // A queued forced reload stays forced: a queued true followed by a false call keeps
            // true, and a queued false followed by a true call becomes true.
            if (_isLoading)
            {
                // Runs once more after the load in progress, so no change is missed.
                _pendingReload = _pendingReload == true || forceRefresh;
                return;
            }

            _isLoading = true;
            try
            {
                // Reloads as many listings as are shown, so the list keeps its depth. With 45
                // listings shown (plus the ad row) it asks for 45; with 3 shown it asks for 20.
                var count = Math.Max(ListingsCount, PageSize);
                // ConfigureAwait(false) lets the rest continue off the main thread, which is why
                // the list is replaced through RunOnMainThread.
                var flats = (await App.AppDataSource.GetFlatsAsync(0, forceRefresh, count).ConfigureAwait(false)).ToList();
                // A free user sees the server's ad as the first row.
                if (!App.IsPremiumUser && App.Ad != null && flats.Count > 0)
                {
                    // The ad row is an item with only Ad set; ListingsCount and ItemSelected tell
                    // it apart by that.
                    flats.Insert(0, new FlatMobile { Ad = App.Ad });
                }

                await RunOnMainThread(() =>
                {
                    Flats = new ObservableRangeCollection<FlatMobile>(flats);
                    AfterLoad();
                });
            }
            catch (Exception e)
            {
                // A failure at any step, including the main-thread update, is logged and not
                // rethrown.
                Log.E(this, nameof(ReloadAsync), e);
            }
            finally
            {
                // Cleared before the pending check, so the queued reload below can run.
                _isLoading = false;
            }

            // The queued request is taken and cleared, then run with its forceRefresh; requests
            // made meanwhile queue behind it.
            if (_pendingReload is bool pending)
            {
                _pendingReload = null;
                await ReloadAsync(pending);
            }
        }

        /// <summary>
        /// The next page of the stored listings; fromServer (the "load more" button) asks the
        /// server for the listings past those shown.
        /// </summary>
        private async Task LoadMoreAsync(bool fromServer)
        {
            // Unlike a reload, a load-more asked for during a load is dropped, not queued.
            if (_isLoading)
            {
                return;
            }

            _isLoading = true;
            try
            {
                // The offset skips the ad row: with the ad and 20 listings shown, the next page
                // starts at 20.
                var offset = ListingsCount;
                var flats = (await App.AppDataSource.GetFlatsAsync(offset, fromServer, PageSize).ConfigureAwait(false)).ToList();
                await RunOnMainThread(() =>
                {
                    // Listings already shown (matched by Id) are skipped.
                    Flats.AddRange(flats.Where(x => Flats.All(f => f.Id != x.Id)));
                    // The button appears only when the store has no more listings, so that the
                    // next tap asks the server. After a server fetch it hides, even when nothing
                    // came back.
                    ShowLoadMore = flats.Count == 0 && !fromServer;
                    AfterLoad();
                });
            }
            catch (Exception e)
            {
                Log.E(this, nameof(LoadMoreAsync), e);
            }
            finally
            {
                _isLoading = false;
            }
        }

        /// <summary>
        /// The listings shown, without the ad row.
        /// </summary>
        private int ListingsCount => Flats.Count(x => x.Ad == null);

        private void AfterLoad()
        {
            // Runs on the main thread after each load has changed Flats.
            RefreshMined();
            ProgressVisibility = false;
            NoFlats = Flats.Count == 0;

            // Free users see how many fresh listings the limits hold back.
            ShowSkippedBanner = !App.IsPremiumUser && !App.IsShort && App.EnableLimits && App.SkipCount > 0;
            if (ShowSkippedBanner)
            {
                // Counts above 30 show as "30+": 12 shows "12", and 45 shows "30+".
                SkippedText = string.Format("SkippedTextFormat".ProvideValue(), App.SkipCount > 30 ? "30+" : App.SkipCount.ToString());
            }

            // These read App state directly, so their changes are raised by hand after each load.
            OnPropertyChanged(nameof(NoFlatsSearchSelected));
            OnPropertyChanged(nameof(NoFlatsFilterText));
            OnPropertyChanged(nameof(ShowWillNotify));
        }

        private void RefreshMined()
        {
            foreach (var flat in Flats)
            {
                // A null relative-time string becomes empty.
                flat.Mined = flat.DateParsed.ToRelativeTimeString() ?? "";
            }
        }

        /// <summary>
        /// Posts the action to the main thread and returns a task that completes once the action
        /// has run. Any exception is carried back to the awaiting load, so its catch logs it.
        /// </summary>
        private static Task RunOnMainThread(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}
