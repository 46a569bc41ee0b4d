/*
 * Shows VK posts in a list fed by App.AppDataSource. The first appearance loads the first page,
 * LoadMoreAsync appends the next page after the posts shown, and SearchAsync replaces the list
 * with the server's matches until CancelSearch reloads the first page. Each load awaits the data
 * source and then hands the list update and the visibility flags to App.BeginInvokeOnMainThread.
 * LoadMoreIsEnabled doubles as the guard against overlapping load-mores; the first-page load and
 * the search have no such guard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bravetec.Common.Core.Utils.Extensions;
using MvvmHelpers;
using Xamarin.Forms;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Views;

namespace ZenreMex.ViewModel
{
    /// <summary>
    /// The VK tab: the posts of the user's city, newest first, from the cache and then the server
    /// page by page; a search asks the server for the posts that hold the text.
    /// </summary>
    public class VkFlatsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The server's page of VK posts.
        /// </summary>
        private const int PageSize = 20;

        private string _searchText;
        private bool _showSearch;
        private bool _showFlats;
        private bool _cancelSearchIsVisible;
        private bool _loadMoreIsVisible;
        private bool _loadMoreIsEnabled;
        private bool _showBottomSpinner;

        public VkFlatsPageViewModel()
        {
            // The commands start their tasks without awaiting them.
            LoadMoreCommand = new Command(() => LoadMoreAsync().Forget());
            SearchCommand = new Command(() => SearchAsync().Forget());
            CancelSearchCommand = new Command(CancelSearch);

            // Posts of another city are stale: the next appearance loads the new city's.
            MessagingCenter.Subscribe<RegionChangedMessage>(this, nameof(RegionChangedMessage),
                message => App.FlatsVkPageIsInited = false);
        }

        /// <summary>
        /// One collection for the page's lifetime; loads replace or extend its contents in place.
        /// </summary>
        public ObservableRangeCollection<FlatVk> FlatsVk { get; } = new ObservableRangeCollection<FlatVk>();

        public ICommand LoadMoreCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand CancelSearchCommand { get; }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public bool ShowSearch
        {
            get => _showSearch;
            set => SetProperty(ref _showSearch, value);
        }

        public bool ShowFlats
        {
            get => _showFlats;
            set => SetProperty(ref _showFlats, value);
        }

        public bool CancelSearchIsVisible
        {
            get => _cancelSearchIsVisible;
            set => SetProperty(ref _cancelSearchIsVisible, value);
        }

        public bool LoadMoreIsVisible
        {
            get => _loadMoreIsVisible;
            set => SetProperty(ref _loadMoreIsVisible, value);
        }

        public bool LoadMoreIsEnabled
        {
            get => _loadMoreIsEnabled;
            set => SetProperty(ref _loadMoreIsEnabled, value);
        }

        public bool ShowBottomSpinner
        {
            get => _showBottomSpinner;
            set => SetProperty(ref _showBottomSpinner, value);
        }

        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);
            // Each appearance reports the page opening, even when nothing is loaded.
            OnEvent(Events.OpenVkPage);

            // Loaded once; clearing the data or changing the city resets the flag.
            if (App.FlatsVkPageIsInited)
                return;

            App.FlatsVkPageIsInited = true;
            LoadFirstPageAsync().Forget();
        }

        private async Task LoadFirstPageAsync()
        {
            ProgressVisibility = true;
            // Offset 0 gives the newest posts.
            var posts = await App.AppDataSource.GetVkFlatsAsync(0, PageSize);
            App.BeginInvokeOnMainThread(() =>
            {
                FlatsVk.ReplaceRange(posts);
                CancelSearchIsVisible = false;
                // A short first page (fewer than 20 posts) means there are no more, so the button
                // hides; a full page keeps it.
                LoadMoreIsVisible = posts.Count >= PageSize;
                // Also resets the load-more guard and shows the search box and the list, which
                // start hidden.
                LoadMoreIsEnabled = true;
                ShowSearch = true;
                ShowFlats = true;
                ProgressVisibility = false;
                App.SendMessage(new VkPageInitedMessage(), GetType());
            }, GetType(), true);
        }

        private async Task LoadMoreAsync()
        {
            // A running load-more holds this false, so taps during it are ignored.
            if (!LoadMoreIsEnabled)
                return;

            LoadMoreIsEnabled = false;
            ShowBottomSpinner = true;
            // The offset is the number of posts listed: with 40 shown it asks for the 20 after
            // them.
            var posts = await App.AppDataSource.GetVkFlatsAsync(FlatsVk.Count, PageSize);
            App.BeginInvokeOnMainThread(() =>
            {
                // The server's page can repeat posts already listed; only new ones are added.
                var added = posts.Where(post => FlatsVk.All(x => x.Id != post.Id)).ToList();
                FlatsVk.AddRange(added);
                // The button hides once a page brings nothing new, even if the server returned
                // only repeats.
                LoadMoreIsVisible = added.Count > 0;
                ShowBottomSpinner = false;
                LoadMoreIsEnabled = true;
            }, GetType(), true);
        }

        private async Task SearchAsync()
        {
            // Nothing happens without a query.
            if (SearchText.IsNullOrEmpty())
                return;

            ProgressVisibility = true;
            // Null when the server finds nothing.
            var posts = await App.AppDataSource.GetVkFlatsAsync(SearchText.Trim()) ?? new List<FlatVk>();
            App.BeginInvokeOnMainThread(() =>
            {
                FlatsVk.ReplaceRange(posts);
                // Search results have no further pages here; the cancel button brings back the
                // paged feed.
                CancelSearchIsVisible = true;
                LoadMoreIsVisible = false;
                ProgressVisibility = false;
            }, GetType(), true);
        }

        private void CancelSearch()
        {
            // Clears the query, then reloads the first page, which also hides the cancel button.
            SearchText = string.Empty;
            LoadFirstPageAsync().Forget();
        }

        /// <summary>
        /// Opens the complaint page for a VK post.
        /// </summary>
        public void GoToAbuse(string id)
        {
            // Tells the current page that a new view opens on top of it, then makes the complaint
            // page current before navigating.
            App.CurrentPage?.OnNewViewOpenedOnStack();
            var page = new AbusePage(new AbusePageViewModel(id, true));
            App.CurrentPage = page;
            Navigate(page).Forget();
        }
    }
}
