using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    /// <summary>
    /// Push notifications and their silent hours (premium). Binds the filter view model it inherits.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushesView : ContentView
    {
        public PushesView()
        {
            InitializeComponent();
        }
    }
}
