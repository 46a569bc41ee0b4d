using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.BravetecControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AreaSettingsViewWarsaw : ContentView
    {
        /// <summary>
        /// No BindingContext set here; bindings resolve against the inherited context.
        /// </summary>
        public AreaSettingsViewWarsaw()
        {
            // Must run first; builds the XAML tree and its bindings.
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
