using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    /// <summary>
    /// Sleeping places and amenities of a short stay. Binds the filter view model it inherits.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShortTermFilters : ContentView
    {
        public ShortTermFilters()
        {
            InitializeComponent();
        }
    }
}
