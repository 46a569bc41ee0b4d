/*
 * Popup page whose continue button shows a spinner, waits briefly, closes every open popup
 * including itself, then opens the first-run page as a new popup without animation.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using ZenreMex.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisclaimerPage : PopupPage
    {
        public DisclaimerPage()
        {
            InitializeComponent();
        }

        private async void ContinueButton_OnClicked(object sender, EventArgs e)
        {
            Spinner.IsVisible = true;
            // Yielding for a quarter second gives the spinner a chance to appear first.
            await Task.Delay(250);

            try
            {
                // Any failure here is swallowed, so the first-run page still opens.
                await PopupNavigation.Instance.PopAllAsync();
            }
            catch
            {
                // ignored
            }

            PopupNavigation.Instance.PushAsync(new FirstRunPage(new FirstRunPageViewModel(true, false)), false);
        }
    }
}
