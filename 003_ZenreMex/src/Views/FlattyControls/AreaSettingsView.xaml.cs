using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    /// <summary>
    /// The Minsk area filter: metro (any station, lines or stations) or districts. Binds the filter view model it inherits.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AreaSettingsView : ContentView
    {
        public AreaSettingsView()
        {
            InitializeComponent();
        }
    }
}
