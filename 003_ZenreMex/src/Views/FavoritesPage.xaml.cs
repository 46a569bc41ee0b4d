/*
 * Sets up the favorites screen: the fast grid renders FlatMobile items as FavoriteFlatCell at full
 * screen width, and the page binds to a new favorites view model.
 */
using Binwell.Controls.FastGrid.FastGrid;
using ZenreMex.Entities;
using ZenreMex.FastGrid;
using ZenreMex.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZenreMex.Views
{
    public partial class FavoritesPage
    {
        public FavoritesPage() : base(null, false)
        {
            // Must run first, because it creates fastGridView from the XAML before the grid is
            // configured below.
            InitializeComponent();

            // Fast grid
            fastGridView.ItemTemplateSelector = new FastGridTemplateSelector(new FastGridDataTemplate[]
            {
                new FastGridDataTemplate(nameof(FlatMobile), typeof(FavoriteFlatCell),
                    new Size(App.ScreenWidth, App.FlatCellHeight))
            });

            MViewModel = new FavoritesPageViewModel();
            BindingContext = MViewModel;
        }
    }
}
