/*
 * Handles taps on the card's top detail area: it opens a sub-district filter popup, shows an info
 * toast, and forwards like and share taps as app-wide messages, while the constructor sizes the
 * address grid's columns by screen width.
 */
using System;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Messages;
using ZenreMex.Messages.Ads;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views.MainViews;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace ZenreMex.Views.FlattyControls
{
	public partial class FlatCardCallTopDetails : ContentView
	{
		public FlatCardCallTopDetails()
		{
			InitializeComponent();
            
            // The first column fits its content; on screens narrower than 320 the second is fixed
            // at 40 instead of filling the rest.
            TopAddressGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = GridLength.Auto},
                new ColumnDefinition {Width = App.ScreenWidth >= 320 ? GridLength.Star : 40}
            };
        }

        private void SubDistrictTapped(object sender, EventArgs e)
        {
            // The shared popup flag is set before the push, which is started without being
            // awaited.
            App.IsPopupPresenting = true;

            PopupNavigation.Instance.PushAsync(new MinskSubDistrictsFilterPage()).Forget();

            App.LogEvent(@"card_subdistrict_click");
            App.Trigger = @"card_subdistrict_click";

            // Only non-premium users get a ShowBannerMessage, sent with false.
            if (!App.IsPremiumUser)
            {
                App.SendMessage(new ShowBannerMessage(false));
            }
        }

        private void ZashkvarInfoTapped(object sender, EventArgs e)
        {
	        // Uses the Kufar-specific description when App.IsKufarAdOpened is true, otherwise the
	        // general one.
	        App.ShowLongToast(App.IsKufarAdOpened ? TranslateExtension.ProvideValue(@"ZashkvarDescriptionKufar") : TranslateExtension.ProvideValue(@"ZashkvarDescription"));
        }

		private void Like_OnTapped(object sender, EventArgs e)
        {
            // No work happens here; subscribers to the message handle the like.
            App.SendMessage(new LikeTappedMessage());
        }

        private void Share_OnTapped(object sender, EventArgs e)
        {
            App.SendMessage(new ShareTappedMessage());
        }
    }
}
