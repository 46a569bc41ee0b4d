using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    /// <summary>
    /// The agent-rating (zashkvar) filter and the sort order of the feed. Binds the filter view model it inherits.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZashkvarAndSortSettingsView : ContentView
    {
        public ZashkvarAndSortSettingsView()
        {
            InitializeComponent();
        }
    }
}
