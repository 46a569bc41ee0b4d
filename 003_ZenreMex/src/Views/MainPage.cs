using Xamarin.Forms;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Views
{
    /// <summary>
    /// The tabbed root page (feed, map, VK, favourites, settings); the Android head's
    /// ExtendedTabbedPageRenderer draws its bottom bar.
    /// </summary>
    public class MainPage : TabbedPage
    {
        public MainPage()
        {
            App.RootPage = this;
            Children.Add(new FlatsPage { Title = "Feed".ProvideValue() });
            Children.Add(new MapPage { Title = "Map".ProvideValue() });
            Children.Add(new VKFlatsPage { Title = "VK".ProvideValue() });
            Children.Add(new FavoritesPage { Title = "Favorites".ProvideValue() });
            Children.Add(new SettingsPage { Title = "Settings".ProvideValue() });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The review popup opens when its own rules say it is due.
            ReviewPage.ShowIfDue();
        }
    }
}
