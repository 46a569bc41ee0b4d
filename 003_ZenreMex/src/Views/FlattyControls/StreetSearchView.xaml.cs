using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    /// <summary>
    /// The row that opens the street filter; the page that holds it handles the tap. Binds the filter view model it inherits.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StreetSearchView : ContentView
    {
        public StreetSearchView()
        {
            InitializeComponent();
        }
    }
}
