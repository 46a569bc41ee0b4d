/*
 * Sets up the application's start page and tracks network connectivity so that a toast tells the
 * user when they go offline and come back online. lastInternetState remembers whether the offline
 * toast has been shown, so each change shows at most one message. OnStart subscribes to
 * connectivity changes. OnSleep and OnResume go through one lifecycle handler that raises the
 * static background or foreground event and, for a logged-in user, starts the work provider.
 */
using Bravetec.Common.Core;
using ZenreMex.Controls;
using ZenreMex.Utils;
using Rg.Plugins.Popup.Services;
using System;
using Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZenreMex
{
    public partial class App : Application
    {
        /// <summary>
        /// Each event starts with a no-op handler, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public static event EventHandler OnForeground = (sender, e) => { };
        public static event EventHandler OnBackground = (sender, e) => { };
        public static event EventHandler MainPageChanged = (sender, e) => { };
        public static Page MiddlePage { get; set; }

        AlertService alertService;

        public App()
        {
            InitializeComponent();

            SystemDependencies.Core.ApplicationVersion = CommonPlatformUtils.ApplicationVersion;

            if (CommonPlatformUtils.IsDebug && !CommonPlatformUtils.AppInstance.IsRunningInUITest)
            {
                MainPage = new WelcomePage();
            }
            else
            {
                MainPage = new WelcomePage();
            }

            DependencyService.Get<IAppSetup>().SetCustomFont();
        }

        /// <summary>
        /// Holds NO_INTERNET_CONNECTION after the offline toast has been shown, and is reset to
        /// empty once the online toast follows.
        /// </summary>
        string lastInternetState = string.Empty;
        protected override void OnStart()
        {
            alertService = new AlertService();

            // If an offline state is still recorded when OnStart runs, the online toast is shown.
            if (lastInternetState.Equals(APConstants.NO_INTERNET_CONNECTION))
            {
                ToastViewHolder.CurrentView.SetLabelMessage(APMessages.GetMessageText(CommonPlatformUtils.DtoLanguage, APConstants.BM_YOUR_ARE_ONLINE));
                ToastViewHolder.CurrentView.ShowView();
            }

            Connectivity.ConnectivityChanged += ConnectivityChanged;
        }

        void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            // The offline toast is shown only when no offline state is recorded yet, so repeated
            // disconnect events do not show it again.
            if (!e.IsConnected && lastInternetState.Equals(string.Empty))
            {

                ToastViewHolder.CurrentView.SetLabelMessage(APMessages.GetMessageText(CommonPlatformUtils.DtoLanguage, APConstants.BM_YOUR_ARE_OFFLINE));
                ToastViewHolder.CurrentView.ShowView();

                lastInternetState = APConstants.NO_INTERNET_CONNECTION;
            }
            else if (e.IsConnected && lastInternetState.Equals(APConstants.NO_INTERNET_CONNECTION))
            {
                ToastViewHolder.CurrentView.SetLabelMessage(APMessages.GetMessageText(CommonPlatformUtils.DtoLanguage, APConstants.BM_YOUR_ARE_ONLINE));
                ToastViewHolder.CurrentView.ShowView();
                lastInternetState = string.Empty;
            }

        }

        protected override void OnSleep()
        {
            HandleLifecycle(true);
        }

        protected override void OnResume()
        {
            HandleLifecycle(false);
        }

        void HandleLifecycle(bool boolSleep)
        {
            if (boolSleep)
                OnBackground(this, EventArgs.Empty);
            else
                OnForeground(this, EventArgs.Empty);


            // The work provider is started on both sleep and resume, after the event has been
            // raised.
            if (CommonPlatformUtils.AppInstance.IsUserLoggedIn)
            {
                WorkProvider.StartProvideWork();
            }
        }
    }
}
