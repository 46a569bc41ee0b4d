/*
 * Backs a settings screen shown in a popup, either in a welcome mode (ShowPrompts) or as a regular
 * settings view. The constructor sets up the mode between setting ChangeProgramatically to true
 * and back to false, and it calls base.OnAppearing itself. Save commits the choices, logs
 * analytics events and closes the popup. A background task then sends a district change notice and
 * finishes with base.OnDisappearing.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Utils;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    public class FirstRunPageViewModel : BaseSettingsPageViewModel
    {
        public FirstRunPageViewModel(bool showPrompts, bool showAdditionalFilters)
        {
            ChangeProgramatically = true;

            base.OnAppearing(null);

            SaveCommand = new Command(Save);

            ShowPrompts = showPrompts;

            ShowAdditionalFilters = showAdditionalFilters;

            // Welcome mode hides the additional filters whatever value was passed in. Otherwise
            // the current ad type is remembered so that Save can tell whether the user switched
            // it.
            if (ShowPrompts)
            {
                ShowAdditionalFilters = false;

                OnEvent("welcome_screen_showed");
            }
            else
            {
                InitialAdType = App.AdType;
            }

            if (App.ShowsFlatCard) App.SendMessage(new HideFlatCardMessage(), GetType());

            ChangeProgramatically = false;
        }

        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);

            if (ProgressVisibility) ProgressVisibility = false;
        }

        AdType InitialAdType { get; set; }

        public ICommand SaveCommand { get; }

        public bool ShowPrompts { get; set; }

        public bool ShowAdditionalFilters { get; set; }

        void Save()
        {
            // Example: with default settings, IsDefault is cleared and App.ForceRefresh is set; if
            // only App.ForceRefresh was already true, nothing changes here.
            if (App.ForceRefresh || SettingsSaver.IsDefault)
            {
                if (SettingsSaver.IsDefault)
                {
                    SettingsSaver.IsDefault = false;
                    App.ForceRefresh = true;
                    // This refresh covers the filters chosen here: closing asks no second one.
                    ForceRefresh = false;
                }
            }

            if (SettingsSaver.IsDefault) SettingsSaver.IsDefault = false;

            {
                // When ValidateSize fails, the first size option is switched on and a refresh is
                // requested.
                if (!ValidateSize())
                {
                    App.ForceRefresh = true;
                    SettingsSaver.Size1IsChecked = true;
                }
            }

            if (ShowPrompts)
            {
                OnEvent(App.AdType == AdType.Rent ? "lenta_showed_rent" :
                "lenta_showed_sell");

                App.SendMessage(new SetMainPageMessage(), GetType());

                // Example: with App.FilterRating at 2, the event logged is "lenta_showed_3".
                OnEvent(string.Format("lenta_showed_{0}", 5 - App.FilterRating));
            }
            else if (App.AdType != InitialAdType)
            {
                OnEvent(App.AdType == AdType.Rent ? "filter_rent_click" :
                    "filter_sale_click");
            }

            try
            {
                // The popup closes without animation and is not awaited; Forget lets it finish in
                // the background.
                PopupNavigation.Instance.PopAsync(false).Forget();
            }
            catch (Exception ex)
            {
                Console.Write($"EXCEPTION: {ex}");
            }

            // Runs on a background task after a 100 ms pause. DistrictsChanged is cleared before
            // sending, so each change produces one DistrictsChangedMessage.
            Task.Run(async () =>
            {
                await Task.Delay(100);

                if (App.DistrictsChanged)
                {
                    App.DistrictsChanged = false;

                    App.SendMessage(new DistrictsChangedMessage(), GetType());
                }
                base.OnDisappearing();
            });
        }
    }
}
