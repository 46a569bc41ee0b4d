/*
 * Handles language-change and region-change messages for the settings page: a language change
 * takes focus off the language picker, and a region change shows or hides the area settings view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenreMex.ViewModel;
using BravetecResxLoc;
using ZenreMex.Messages;
using System.Net.Http;
using BravetecCommon.Extentions;
using ZenreMex.Views.BravetecControls;
using ZenreMex.Resources;
using BravetecCommon.Helpers;
using ZenreMex.Models;
using ZenreMex.Messages.InputData;
using System.Net.Http.Headers;
using ZenreMex.Messages.Map;
using System.Timers;

namespace ZenreMex.Views
{
    public partial class SettingsPage : BaseContentPage
    {
        private void OnLanguageChanged(LanguageChangedMessage message)
        {App.BeginOperation(GetType(),message.GetType(),".ctor",32);
            LanguagePicker.Unfocus();
        }

        private void OnRegionChanged(RegionChangedMessage message)
        {App.BeginOperation(GetType(),message.GetType(),".ctor",25);
            // Runs on every region change, so the area view hides again whenever vm.IsMinsk
            // becomes false.
            AreaSettingsView.IsVisible = vm.IsMinsk;
        }
    }
}
