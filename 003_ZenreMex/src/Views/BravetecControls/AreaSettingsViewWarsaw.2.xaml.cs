using Xamarin.Forms;

namespace ZenreMex.Views.BravetecControls
{
    public partial class AreaSettingsViewWarsaw : ContentView
    {
        /// <summary>
        /// No BindingContext set here; bindings resolve against the inherited context.
        /// </summary>
        public AreaSettingsViewWarsaw()
        {
            // Must run first; builds the XAML tree and its bindings.
            InitializeComponent();
        }
    }
}
