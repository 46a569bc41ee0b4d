using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    /// <summary>
    /// Tenant restrictions of a rent listing (premium). Binds the filter view model it inherits.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdditionalFilters : ContentView
    {
        public AdditionalFilters()
        {
            InitializeComponent();
        }
    }
}
