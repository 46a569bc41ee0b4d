/*
 * Drives the favourites list. It loads favourite flats from App.AppDataSource into an observable
 * collection, keeps each flat's relative "mined" time text current, and opens a detail page when a
 * flat is tapped. OnAppearing is the entry point: it arms a one-shot PageChangedMessage handler,
 * hides the flat card, reports the page change, and calls InitialiseIfNeeded. InitialiseIfNeeded
 * performs the first load and subscribes to the messages that later trigger reloads or time-text
 * updates. Work on the list is posted through App.BeginInvokeOnMainThread, and IsBusy,
 * ProgressVisibility and NoFlats track overlapping loads and what the view shows.
 */
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views;
using MvvmHelpers;
using Rg.Plugins.Popup.Services;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    public class FavoritesPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set while a detail navigation is being awaited, so a second tap cannot open another
        /// detail page.
        /// </summary>
        bool IsFlatClicked { get; set; }

        // устанавливаем - показывать ли сообщение, что квартир не найдено
        private bool _noFlats;
        public bool NoFlats
        {
            get => _noFlats;
            set => SetProperty(ref _noFlats, value, nameof(NoFlats));
        }

        // состояние - идет ли в данный момент обновление ленты
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value, nameof(IsRefreshing));
        }

        // действие для обновления ленты свайпом вниз
        private ICommand _refreshCommand;
        /// <summary>
        /// Created lazily once and then cached, so every binding gets the same Command instance.
        /// </summary>
        public ICommand RefreshCommand =>
            _refreshCommand ?? (_refreshCommand = new Command(async () => await RefreshCommandAsync()));

        // действие при нажатии на элемент в ленте
        private ICommand _itemSelectedCommand;
        public ICommand ItemSelectedCommand =>
            _itemSelectedCommand ?? (_itemSelectedCommand = new Command(ItemSelectedCommandImpl));


        private ObservableRangeCollection<FlatMobile> _favoritesFlats = new ObservableRangeCollection<FlatMobile>();
        public ObservableRangeCollection<FlatMobile> FavoritesFlats
        {
            get => _favoritesFlats;
            set
            {
                _favoritesFlats = value;

                OnPropertyChanged(nameof(FavoritesFlats));
            }
        }

        /// <summary>
        /// Pull-to-refresh does not fetch from the data source again; it only recomputes the
        /// relative time strings of flats already shown.
        /// </summary>
        async Task RefreshCommandAsync()
        {

            IsRefreshing = true;

            RefreshDateMined();

            // RefreshDateMined only queues its work, so this pause is what keeps the refresh
            // indicator visible for about half a second.
            await Task.Delay(500);

            IsRefreshing = false;
        }

        private async void ItemSelectedCommandImpl(object item)
        {
            // Arguments that are not FlatMobile, including null, are ignored, and so are taps
            // while IsFlatClicked is set.
            if (item is FlatMobile flat && !IsFlatClicked)
            {
                IsFlatClicked = true;

                // The flag is cleared only once the details page has been pushed.
                await Navigate(new FlatDetailPage(new FlatDetailViewModel(flat.Id)));

                IsFlatClicked = false;
            }
        }

        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);

            // When a PageChangedMessage reports the favourites page, the handler removes itself
            // and sets SkipSubscribe so the nested call does not register it again. It then
            // re-runs all of the appearing logic.
            if (!SkipSubscribe)
            {
                MessagingCenter.Unsubscribe<PageChangedMessage>(this, nameof(PageChangedMessage));
                MessagingCenter.Subscribe<PageChangedMessage>(this, nameof(PageChangedMessage), message =>
                {
                    if (message.PageType == PageType.FavoritesPage)
                    {
                        MessagingCenter.Unsubscribe<PageChangedMessage>(this, nameof(PageChangedMessage));

                        SkipSubscribe = true;

                        OnAppearing(null);
                    }
                });
            }

            // Coming back from a detail page leaves the current list and its subscriptions as they
            // are.
            if (App.ReturningFromDetails) return;

            if (App.ShowsFlatCard) App.SendMessage(new HideFlatCardMessage(), GetType());

            // OnPageChanged is called only when the app was on another page, so showing this page
            // again does not report it again.
            if (App.CurrentPageType != PageType.FavoritesPage) OnPageChanged("navbar_fav_click", PageType.FavoritesPage);

            // After the app has slept, the list is reloaded with forceRefresh, even if a load is
            // already running.
            if (App.WasSleeping) RefreshView(true);

            InitialiseIfNeeded();
        }

        private void InitialiseIfNeeded()
        {
            // An empty list also counts as not initialised, so an empty or failed load is retried
            // on the next appearance and the handlers are registered again.
            if (!App.FavoriteFlatsPageIsInited || FavoritesFlats.Count == 0)
            {
                ProgressVisibility = true;

                App.FavoriteFlatsPageIsInited = true;

                RefreshView();

                // Each subscription is removed first, so there is exactly one handler per message
                // even though this block can run many times.
                MessagingCenter.Unsubscribe<RefreshViewMessage>(this, nameof(RefreshViewMessage));
                // RefreshViewMessage only updates the time strings, while the two handlers below
                // reload the whole list; each handler is timed between BeginOperation and
                // EndOperation.
                MessagingCenter.Subscribe<RefreshViewMessage>(this, nameof(RefreshViewMessage), message =>
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    App.BeginOperation(GetType(), message.GetType(), nameof(InitialiseIfNeeded));
                    RefreshDateMined();
                    sw.Stop();
                    App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds, nameof(InitialiseIfNeeded));
                });

                MessagingCenter.Unsubscribe<ChangeLikeMessage>(this, nameof(ChangeLikeMessage));
                MessagingCenter.Subscribe<ChangeLikeMessage>(this, nameof(ChangeLikeMessage), message =>
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    App.BeginOperation(GetType(), message.GetType(), nameof(InitialiseIfNeeded));
                    RefreshView(true);
                    sw.Stop();
                    App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds, nameof(InitialiseIfNeeded));
                });

                MessagingCenter.Unsubscribe<ApiUpdatesMessage>(this, nameof(ApiUpdatesMessage));
                MessagingCenter.Subscribe<ApiUpdatesMessage>(this, nameof(ApiUpdatesMessage), message =>
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    App.BeginOperation(GetType(), message.GetType(), nameof(InitialiseIfNeeded));
                    RefreshView(true);
                    sw.Stop();
                    App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds, nameof(InitialiseIfNeeded));
                });
            }
        }
        /// <summary>
        /// A non-forced call does nothing while IsBusy is set. A forced call skips that guard, so
        /// it can overlap a load that is already in progress.
        /// </summary>
        private void RefreshView(bool forceRefresh = false)
        {
            App.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (forceRefresh) ProgressVisibility = true;

                    if (IsBusy && !forceRefresh) return;

                    IsBusy = true;

                    // The new empty collection clears the view before the await. Example: if two
                    // forced loads overlap, whichever finishes first adds into the collection that
                    // is current at that moment, and the Contains check then skips flats that are
                    // already present.
                    FavoritesFlats = new ObservableRangeCollection<FlatMobile>();

                    // The rest of this lambda continues on the main thread.
                    var flats = await App.AppDataSource.GetFavoritesFlatsAsync();

                    foreach (var flat in flats)
                    {
                        if (FavoritesFlats.Contains(flat)) continue;

                        // ToRelativeTimeString may return null, which is stored as an empty
                        // string.
                        flat.Mined = flat.DateParsed.ToRelativeTimeString(false) ?? "";

                        FavoritesFlats.Add(flat);
                    }

                    Log.I(this, $"FavoritesFlats contains {FavoritesFlats.Count} elements");

                    // The progress indicator is hidden; with zero flats NoFlats becomes true.
                    ProgressVisibility = false;

                    IsBusy = false;

                    NoFlats = FavoritesFlats.Count == 0;

                    OnPropertiesChanged();
                }
                catch (Exception ex)
                {
                    // On failure only the busy and progress flags are reset; the list and NoFlats
                    // keep whatever values they had.
                    Log.E(this, "FavoritesPageViewModel.RefreshView", ex);

                    IsBusy = false;

                    ProgressVisibility = false;
                }
            }, GetType());
        }

        /// <summary>
        /// Rewrites Mined only on the flats already in the list; nothing is fetched.
        /// </summary>
        private void RefreshDateMined()
        {
            App.BeginInvokeOnMainThread(() =>
            {
                foreach (var flat in FavoritesFlats)
                {
                    flat.Mined = flat.DateParsed.ToRelativeTimeString(false) ?? "";
                }
            }, GetType());
        }
    }
}
