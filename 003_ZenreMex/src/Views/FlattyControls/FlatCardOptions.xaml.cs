/*
 * Code-behind for a Xamarin.Forms view whose content is defined entirely in its XAML.
 */
using ZenreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    public partial class FlatCardOptions : ContentView
    {
        public FlatCardOptions()
        {
            // Builds the XAML-declared controls, so they exist only after this call.
            InitializeComponent();                     
        }
    }
}
