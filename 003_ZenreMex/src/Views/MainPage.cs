using Xamarin.Forms;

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
        }
    }
}
