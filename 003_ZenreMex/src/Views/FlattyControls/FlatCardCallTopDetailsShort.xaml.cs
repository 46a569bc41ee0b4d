/*
 * Header view for a card: after the XAML loads it sizes the address grid's columns by screen
 * width, opens a subdistrict filter popup on tap, and forwards like taps as a message.
 */
using System;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Messages;
using ZenreMex.Messages.Ads;
using ZenreMex.Views.MainViews;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
	[XamlFilePath("Views\\FlattyControls\\Details\\FlatCardCallTopDetailsShort.xaml")]
	public partial class FlatCardCallTopDetailsShort : ContentView
	{
		public FlatCardCallTopDetailsShort()
		{
			InitializeComponent ();
			// Runs after InitializeComponent, which creates TopAddressGrid. A width of 360 gives
			// the second column the remaining space, while 300 caps it at 40.
			TopAddressGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition {Width = GridLength.Auto},
				App.ScreenWidth >= 320 ? new ColumnDefinition {Width = GridLength.Star} : new ColumnDefinition{Width = 40}
			};
		}
		private void SubDistrictTapped(object sender, EventArgs e)
		{
			App.IsPopupPresenting = true;
			// The push is not awaited, so the log and message steps below run straight away.
			PopupNavigation.Instance.PushAsync(new MinskSubDistrictsFilterPage()).Forget();
			App.LogEvent("card_subdistrict_click");
			App.Trigger = "card_subdistrict_click";
			// Premium users skip the banner message.
			if (!App.IsPremiumUser)
				App.SendMessage(new ShowBannerMessage(false));
		}
		private void Like_OnTapped(object sender, EventArgs e)
		{
			App.SendMessage(new LikeTappedMessage());
		}
	}
}
