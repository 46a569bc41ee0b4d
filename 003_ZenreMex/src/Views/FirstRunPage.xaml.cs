/*
 * A popup page that shows first-run settings from a FirstRunPageViewModel and updates part of its
 * layout when messages arrive. The constructor binds the view model to the page and to
 * BasicSettingsView. It then subscribes to region-change messages, which recompute which area and
 * filter panels are shown, and to ShowOkMessage, which toggles the OK button. Tapping street
 * search closes the popup and then runs the view model's street search command.
 */
using  Rg.Plugins.Popup.Animations;
using  Rg.Plugins.Popup.Enums;
using  Rg.Plugins.Popup.Pages;
using  Rg.Plugins.Popup.Services;
using  System;
using  System.Net.Http.Headers;
using  Xamarin.Forms;
using  Xamarin.Forms.Xaml;
using  ZenreMex.Messages;
using  ZenreMex.Messages.Map;
using  ZenreMex.Utils.Extensions;
using  ZenreMex.ViewModel;
namespace ZenreMex.Views
{
public partial class FirstRunPage: PopupPage
{
	protected BaseViewModel MViewModel;
	FirstRunPageViewModel ViewModelCasted
	{
		get
		{
			return MViewModel as FirstRunPageViewModel;
		}
	}
	public FirstRunPage(FirstRunPageViewModel viewModel)
	{
		InitializeComponent();

		MViewModel = viewModel;
		BindingContext = viewModel;
		BasicSettingsView.BindingContext = viewModel;

		// Unsubscribing first keeps this page from holding two handlers for the same message.
		MessagingCenter.Unsubscribe<RegionChangedMessage>(this, nameof(RegionChangedMessage));
		MessagingCenter.Subscribe<RegionChangedMessage>(this, nameof(RegionChangedMessage), (RegionChangedMessage message) => 
		{
			App.BeginOperation(GetType(), message.GetType(), ".ctor", 21);
			// Each panel's visibility comes from the view model's current flags. For example, with
			// a Minsk region, additional filters on and the map filter off, only the Minsk area
			// panel shows.
			AreaSettingsView.IsVisible = viewModel.ShowAdditionalFilters && viewModel.IsMinsk && !viewModel.IsMapFilterEnabled;
			AreaWarsawSettingsView.IsVisible = viewModel.ShowAdditionalFilters && viewModel.IsWarsaw && !viewModel.IsMapFilterEnabled;
			AdditionalFilters.IsVisible = viewModel.IsRentMode && viewModel.IsMinsk && !viewModel.IsMapFilterEnabled;
		});

		MessagingCenter.Unsubscribe<ShowOkMessage>(this, nameof(ShowOkMessage));
		MessagingCenter.Subscribe<ShowOkMessage>(this, nameof(ShowOkMessage), (message) =>
		{
			App.BeginOperation(GetType(), message.GetType(), ".ctor", 31);
			OkButton.IsVisible = message.Show;
		});
	}

	async void StreetSearchTapped(object sender, EventArgs e)
	{
		try
		{
			App.IsPopupPresenting = false;
			await PopupNavigation.Instance.PopAsync(animate: true);
		}
		catch (Exception ex)
		{
			Console.Write($"EXCEPTION: {ex}");
		}

		// This runs whether or not the pop failed, because the exception is only logged.
		ViewModelCasted.StreetSearchCommand.Execute(null);
	}
}
}
