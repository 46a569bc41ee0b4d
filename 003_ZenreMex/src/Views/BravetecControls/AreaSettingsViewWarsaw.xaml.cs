using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.BravetecControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AreaSettingsViewWarsaw : ContentView
    {
        public AreaSettingsViewWarsaw()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
