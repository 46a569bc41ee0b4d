/*
 * Shows system messages. On an appearance with an empty list it loads the messages from the data
 * source on the main thread and subscribes to ApiUpdatesMessage. Each update adds, at the top,
 * only the messages whose Id is not yet in the list, with their post time converted to local time.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Interfaces;
using ZenreMex.Messages;
using MvvmHelpers;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    public class NewsPageViewModel : BaseViewModel
    {
        #region Fields


        private ObservableRangeCollection<SystemMessage> _systemMessages = new ObservableRangeCollection<SystemMessage>();

        #endregion

        #region Properties
        public ObservableRangeCollection<SystemMessage> SystemMessages
        {
            get => _systemMessages;
            set => SetProperty(ref _systemMessages, value);
        }
        #endregion

        #region Constructors
        public NewsPageViewModel()
        {
            // The spinner shows from construction until the first load finishes on the main
            // thread.
            ProgressVisibility = true;
        }
        #endregion

        #region Methods
        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);
            App.CurrentPageType = PageType.SettingsPage;

            // Loading and subscribing happen only while the list is empty; if the load returns
            // nothing, the next appearance loads again.
            if (SystemMessages.Count == 0)
            {
                ProgressVisibility = true;
                App.BeginInvokeOnMainThread(async () =>
                {
                    DependencyService.Get<INotificator>().CancelNotify("");
                    // Awaited on the main thread, so the list and the spinner change there.
                    SystemMessages.AddRange(await App.AppDataSource.GetSystemMessagesAsync(), NotifyCollectionChangedAction.Add);
                    ProgressVisibility = false;
                }, GetType());

                // Unsubscribing first keeps this instance registered once, so each update message
                // is processed once.
                MessagingCenter.Unsubscribe<ApiUpdatesMessage>(this, nameof(ApiUpdatesMessage));
                MessagingCenter.Subscribe<ApiUpdatesMessage>(this, nameof(ApiUpdatesMessage), ProcessApiUpdate);

            }
        }

        /// <summary>
        /// The stopwatch runs from here until the main-thread work ends, so the time passed to
        /// EndOperation includes the wait for the main thread.
        /// </summary>
        private void ProcessApiUpdate(ApiUpdatesMessage message)
        {
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            App.BeginOperation(GetType(), message.GetType(), nameof(ProcessApiUpdate));
            App.BeginInvokeOnMainThread(() =>
            {
                if (message.SystemMessages != null && message.SystemMessages.Any())
                {
                    // Messages whose Id is already listed are skipped; each new one goes to index
                    // 0, so a batch A, B ends up as B, A above the older messages.
                    foreach (var systemMessage in message.SystemMessages.Where(systemMessage => SystemMessages.All(x => x.Id != systemMessage.Id)))
                    {
                        // Only messages arriving through updates are converted here; the initial
                        // load adds messages as returned.
                        systemMessage.DatePosted = systemMessage.DatePosted.ToLocalTime();
                        SystemMessages.Insert(0, systemMessage);
                    }
                }
                sw.Stop();
                App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds, nameof(ProcessApiUpdate));
            }, GetType());
        }
        #endregion
    }
}
