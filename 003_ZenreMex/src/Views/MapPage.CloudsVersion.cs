/*
 * Code-behind for a map screen, bound to the shared MapViewModel held in Settings. The constructor
 * loads the map and sizes the info panel. Each appearance starts cloud loading, activates the map
 * and applies any sale passed back from search. Taps on the flat card open a detail page chosen by
 * the tapped object's type. The zoom and setup buttons drive the map control directly and report
 * problems with messages or alerts.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using Bravetec.Service;
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;
using ZenreMex.Utils.MapHelpers;
using ZenreMex.Utils;
using ZenreMex.ViewModels.MainPages;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Clustering;
using Pin = Xamarin.Forms.GoogleMaps.Pin;

namespace ZenreMex.Views
{
    public partial class MapPage : BaseContentPage
    {
        /// <summary>
        /// Holds the same object as BindingContext, typed for direct calls. It is null if the
        /// settings object is not a MapViewModel.
        /// </summary>
        private MapViewModel mvm;

        public MapPage()
        {
            InitializeComponent();
            BindingContext = Settings.MapViewModel;
            mvm = BindingContext as MapViewModel;
            map.Load(MapType.Street, 51.2, 3.2);
            // The info panel takes a quarter of the screen height, so a height of 800 gives 200.
            InfoStackLayout.HeightRequest = (Settings.ScreenHeight / 4);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            mvm.CloudLoading();
            // The returned task is discarded, so OnAppearing goes on without waiting for
            // activation to finish.
            _ = Map.ActivateMap();
            map.SetActiveSale(App.ExitSaleFromSearch);
            // The pending sale is cleared after use so a later appearance does not apply it again.
            App.ExitSaleFromSearch = null;
        }



        /// <summary>
        /// Close only hides the card. Information hides it and then navigates according to the
        /// object's runtime type.
        /// </summary>
        private async void map_FlatCardTapped(object sender, FlatCardEventArgs e)
        {
            if (e.State == FlatCardState.Close)
                FlatCard.IsVisible = false;
            if (e.State == FlatCardState.Information)
            {
                FlatCard.IsVisible = false;
                if (e.Object is Cloud cloud)
                {
                    // A cloud that has not yet loaded is clicked first. Status is checked again
                    // afterwards, so navigation happens in the same tap only if CloudClick reached
                    // Success before returning.
                    if (cloud?.Status != Status.Success)
                        cloud.CloudClick();
                    if (cloud?.Status == Status.Success)
                        await Navigation.PushAsync(new BatchInfoScrollPage(cloud.BatchInfoList));
                }

                if (e.Object is Sale sale)
                    await Navigation.PushAsync(new SaleInfoPage(sale));
                if (e.Object is Summary summary)
                    await Navigation.PushAsync(new SummaryInfoPage(summary));
                if (e.Object is Company company)
                    await Navigation.PushAsync(new CompanyInfoPage(company));
            }
        }

        void PlusButton_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // Any exception from zooming in is treated as the maximum zoom having been
                // reached.
                map.Zoom(+1);
            }
            catch
            {
                ResultMessage.ShowMessage(Translator.GetString("ZoomMaxTip"));
            }
        }

        void MinusButton_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // Any exception from zooming out is treated as the minimum zoom having been
                // reached.
                map.Zoom(-1);
            }
            catch
            {
                ResultMessage.ShowMessage(Translator.GetString("ZoomMinTip"));
            }
        }

        private void InitializeObjects(IReadOnlyList<IFlatPin> pins)
        {
            try
            {
                map.InitializeCloudsAndSales(pins);
            }
            catch (Exception)
            {
                // Every failure is reported as a connection problem. The alert is not awaited.
                DisplayAlert(Translator.GetString("ErrorConnection"), Translator.GetString("CheckConnection"),
                    Translator.GetString("Ok"));
            }

            // These lines run after both success and failure, so the spinner never stays visible.
            Spinner.HeightRequest = 0;
            Spinner.IsRunning = false;
            zoom.IsVisible = true;
        }

        private async void FlatCardTapped(object sender, EventArgs e)
        {
            // Only Sale, Summary and Company contexts navigate. Any other value, including a
            // cloud, does nothing here.
            var p = FlatCard.BindingContext;
            switch (p)
            {
                case Sale sale:
                    await Navigation.PushAsync(new SaleInfoPage(sale));
                    break;
                case Summary summary:
                    await Navigation.PushAsync(new SummaryInfoPage(summary));
                    break;
                case Company company:
                    await Navigation.PushAsync(new CompanyInfoPage(company));
                    break;
            }
        }

        private void RemovePin(object sender, EventArgs e)
        {
            // A false result from RemoveFilter is reported to the user as the location having been
            // reset.
            if (!map.RemoveFilter())
                ResultMessage.ShowMessage(Translator.GetString("LocationHasBeenReset"));
        }

        private async void SetupFilterButton_OnClicked(object sender, EventArgs e)
        {
            await ShowSetup();
            SaveTipLabel.IsVisible = true;
            TipLabel.IsVisible = true;
            if (await Application.Current.MainPage.DisplayAlert(Translator.GetString("MapSetupTutorial_Title"),
                Translator.GetString("EnableFilterTutorialSteps"), Translator.GetString("Proceed"),
                Translator.GetString("No")))
            {
                try
                {
                    map.EnableFilter();
                    // The popup receives the current map pins in setup mode and is kept in
                    // filterPrompt. Any exception here is swallowed silently.
                    filterPrompt = new FilterPrompt(map.Pins, FilterPromptState.SetupFilter, null);
                    await PopupNavigation.Instance.PushAsync(filterPrompt);
                }
                catch (Exception)
                {
                }
            }
        }

        private async void SetupSubDistrictsButton_OnClicked(object sender, EventArgs e)
        {
            await ShowSetup();
            SaveTipLabel.IsVisible = false;
            TipLabel.IsVisible = false;
            var isEnabled = map.MvmUIModel.SubDistrictsSetting;
            var text = isEnabled
                ? Translator.GetString("ResetSubDistricts_Title")
                : Translator.GetString("EnableSubDistricts_Title");
            // When the setting is enabled, the button text is the literal "Ok" rather than a
            // translated string.
            var positiveText = isEnabled ? "Ok" : Translator.GetString("Proceed");
            if (await Application.Current.MainPage.DisplayAlert(text,
                "", positiveText,
                Translator.GetString("No")))
            {
                // Confirming only hides the button. Declining closes the setup view.
                SetupSubDistrictsButton.IsVisible = false;
            }
            else
            {
                HideSetup();
            }
        }

        private void Setup_ExitClicked(object sender, EventArgs e)
        {
            HideSetup();
        }

        private void Setup_UndoClicked(object sender, EventArgs e)
        {
            // Undoes the most recent setup step on the map.
            map.RemoveLastStep();
        }
    }
}
