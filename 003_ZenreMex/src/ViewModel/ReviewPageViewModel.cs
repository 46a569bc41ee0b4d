/*
 * Backs a review prompt popup with three choices. No marks the review as handled and closes; Later
 * postpones the prompt by five days and closes; Review sends the typed text under a header of
 * device details and closes. Each choice records its outcome through SettingsSaver, and all
 * closing goes through HidePopup.
 */
using System;
using System.Windows.Input;
using ZenreMex.Entities.Base;
using ZenreMex.Interfaces;
using ZenreMex.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    public class ReviewPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Set while a review is being sent, so repeated taps do not send it twice.
        /// </summary>
        private bool _reviewSending;
        private string _reviewText;

        #region Properties
        public ICommand NoCommand { get; }

        public ICommand LaterCommand { get; }

        public ICommand ReviewCommand { get; }

        public string ReviewText
        {
            get => _reviewText;
            set => SetProperty(ref _reviewText, value);
        }

        #endregion

        #region Constructors
        public ReviewPageViewModel()
        {
            NoCommand = new Command(No);
            LaterCommand = new Command(Later);
            ReviewCommand = new Command(Review);
        }
        #endregion

        #region Methods

        private void No()
        {
            SettingsSaver.ReviewClicked = true;
            HidePopup();
        }

        /// <summary>
        /// ReviewClicked is set even when the text is empty, but then nothing is sent and the popup
        /// stays open.
        /// </summary>
        private async void Review()
        {
            if (_reviewSending)
            {
                return;
            }
            _reviewSending = true;
            SettingsSaver.ReviewClicked = true;

            if (!string.IsNullOrEmpty(_reviewText))
            {
                var message = GetHeader() + Environment.NewLine + Environment.NewLine + "Отзыв:" +
                              Environment.NewLine + _reviewText;
                // The whole message is escaped with Uri.EscapeDataString before sending, so a
                // space becomes %20 and each new line is percent-encoded too.
                await Utils.ReviewsSender.SendReview(new Review()
                {
                    ClientId = SettingsSaver.ClientId,
                    UserMessage = Uri.EscapeDataString(message)
                });
                HidePopup();
            }
            _reviewSending = false;
        }

        /// <summary>
        /// Values are read in order inside one try; if a read throws, the ones read before it keep
        /// their values and the rest stay null or zero, so a header is always returned.
        /// </summary>
        private string GetHeader()
        {
            string clientId = null;
            var version = 0;
            var sessionsCount = 0;
            string deviceModel = null;
            string osVersion = null;
            string runtimePlatform = null;
            try
            {
                version = SettingsSaver.Version;
                clientId = SettingsSaver.ClientId;
                deviceModel = DependencyService.Get<IAppVersionAndBuild>().DeviceModel();
                osVersion = DependencyService.Get<IAppVersionAndBuild>().GetOsVersion();
                runtimePlatform = Device.RuntimePlatform;
                sessionsCount = SettingsSaver.SessionsCount;
            }
            catch (Exception)
            {
            }
            return $"Runtime: #{runtimePlatform}. Os version: {osVersion}. ClientId: {clientId}. Model: {deviceModel}. SessionsCount: {sessionsCount}. #Version{version}";
        }

        private void Later()
        {
            // The postponement is stored in UTC, five days from now.
            SettingsSaver.LaterReviewOn = DateTime.UtcNow.AddDays(5);
            HidePopup();
        }

        public void HidePopup()
        {
            try
            {
                // The popup flag is cleared before the pop; PopAsync is not awaited, so the catch
                // sees only exceptions thrown before it returns its task.
                App.IsPopupPresenting = false;
                PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception e)
            {
                Console.Write($"EXCEPTION: {e}");
            }
        }
        #endregion
    }
}
