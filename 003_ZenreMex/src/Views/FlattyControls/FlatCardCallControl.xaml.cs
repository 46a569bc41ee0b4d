/*
 * Code-behind for a card view whose tap handlers log a premium click, show a toast, open an active
 * archived flat's URL, or toggle a related section. The toggle keeps its open state in one field,
 * so the label text and the layout's visibility change together.
 */
using System;
using ZenreMex.Entities;
using ZenreMex.Messages.CallControl;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ZenreMex.Utils.Extensions.TranslateExtension;

namespace ZenreMex.Views.FlattyControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlatCardCallControl
    {        
        bool _isRelatedOpen;
        public FlatCardCallControl()
        {
            InitializeComponent();
        }

        void GoToPremium_OnClicked(object sender, System.EventArgs e)
        {
            App.LogEvent("card_offads_click");
            App.Trigger = "card_offads_click";
        }
        void NewPhoneInfoTapped(object sender, System.EventArgs e)
        {
            App.ShowLongToast(ProvideValue("NewPhoneInfo"));
        }
        void OnItemClicked(object sender, object item)
        {
            // Items that are not an ArchiveFlat, or are no longer active, are ignored, so no link
            // opens for them.
            if (!(item is ArchiveFlat flat) || !flat.StillActive)
                return;
            
            App.BeginInvokeOnMainThread(() =>
            {
                Launcher.OpenAsync(new Uri(flat.Url));
            });
        }

        void RelatedTapped(object sender, EventArgs e)
        {
            if (!_isRelatedOpen)
            {
                RelatedLabel.Text = ProvideValue("HideAd");

                App.SendMessage(new RelatedTappedMessage());

                if (!RelatedLayout.IsVisible)
                    RelatedLayout.IsVisible = true;
            }
            else
            {
                // Closing restores the label to App.RelatedText rather than a translated string.
                RelatedLabel.Text = App.RelatedText;
                RelatedLayout.IsVisible = false;
            }
                
            // The flag flips after either branch, so taps alternate between opening, which sends
            // RelatedTappedMessage, and hiding.
            _isRelatedOpen = !_isRelatedOpen;
        }
    }
}
