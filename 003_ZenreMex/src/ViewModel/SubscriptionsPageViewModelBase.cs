/*
 * Shared base for the subscription popups. It holds the price strings that subclasses fill, the
 * store product ids, and commands for buying, closing, opening a help page and restoring. Buying
 * first tries a silent restore over every known product and only then purchases
 * Plans[SelectedPlan]. Before that purchase it logs an analytics event named after the plan and
 * after whether this is the banner variant. A successful purchase or restore sets
 * App.JustBoughtPremium and sends SubscriptionStatusChangedMessage(true).
 */
#region Using Directives
using ZenreMex.Helpers;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Utils.Extensions;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
#endregion

namespace ZenreMex.ViewModel
{
    public class SubscriptionsPageViewModelBase : BaseViewModel
    {
        #region Props
        /// <summary>
        /// A subclass sets this after its first load in OnAppearing, so later appearances skip
        /// reloading.
        /// </summary>
        protected bool _isInited = false;
        /// <summary>
        /// True only when the runtime type is exactly SubscriptionsBannerViewModel. It picks the
        /// analytics event names and is passed to the purchase helper.
        /// </summary>
        protected bool _isBanner;
        protected bool _isTrial;
        protected bool _isThreeMonthTrial;

        protected readonly PurchaseHelper _purchaseHelper;

        /// <summary>
        /// Public field that indexes Plans. It defaults to 0, which is the only valid index in the
        /// one-plan trial subclasses.
        /// </summary>
        public int SelectedPlan;

        public bool IsTrial
        {
            get => _isTrial;
            set => SetProperty(ref _isTrial, value);
        }

        public bool IsThreeMonthTrial
        {
            get => _isThreeMonthTrial;
            set => SetProperty(ref _isThreeMonthTrial, value);
        }

        /// <summary>
        /// Plain auto-properties with no change notice. Subclasses set them and then call
        /// OnPropertiesChanged.
        /// </summary>
        public string WeekPrice { get; set; }
        public string MonthPrice { get; set; }
        public string ThreeMonthPrice { get; set; }

        public string WeekPriceByn { get; set; }
        public string MonthPriceByn { get; set; }
        public string ThreeMonthPriceByn { get; set; }

        public string WeekPriceWeekly { get; set; }
        public string MonthPriceWeekly { get; set; }
        public string ThreeMonthPriceWeekly { get; set; }

        public string MonthPriceDiscount { get; set; }
        public string ThreeMonthPriceDiscount { get; set; }

        /// <summary>
        /// Trial subclasses override this with a single trial id. AllPlans keeps the full list, so
        /// restoring checks every product whatever the screen offers.
        /// </summary>
        public virtual string[] Plans { get; protected set; } = new string[] { "flatty_week", "flatty_month", "flatty_3month", "flatty_week_trial", "flatty_3month_trial" };
        string[] AllPlans { get; } = new string[] { "flatty_week", "flatty_month", "flatty_3month", "flatty_week_trial", "flatty_3month_trial" };

        public ICommand BuyCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand GoogleHelpCommand { get; }
        public ICommand RestoreCommand { get; }
        #endregion

        #region Constructor
        public SubscriptionsPageViewModelBase(PurchaseHelper purchaseHelper)
        {
            _isBanner = GetType() == typeof(SubscriptionsBannerViewModel);
            _purchaseHelper = purchaseHelper;

            BuyCommand = new Command(Buy);
            CloseCommand = new Command(Close);
            GoogleHelpCommand = new Command(GoogleHelp);
            RestoreCommand = new Command(Restore);
        }
        #endregion

        /// <summary>
        /// Async void command handler. If AutoRestore finds an existing purchase, no new purchase
        /// is started.
        /// </summary>
        private async void Buy()
        {
            if (!await AutoRestore())
                await BuyProduct(Plans[SelectedPlan]);
        }

        /// <summary>
        /// PopAsync is not awaited, so the empty catch only sees exceptions thrown before the call
        /// returns its task.
        /// </summary>
        private void Close()
        {
            try
            {
                App.IsPopupPresenting = false;
                PopupNavigation.Instance.PopAsync();
            }
            catch { }
        }

        private async Task BuyProduct(string productId)
        {
            ProgressVisibility = true;

            // The three regular plan ids map to banner or premium event names. Any other id,
            // meaning the two trial ids, is told apart by IsThreeMonthTrial rather than by the id
            // itself.
            string actionGa;
            if (productId == "flatty_week")
                actionGa = _isBanner ? "popup2x_continue_clicked_week" : "popup_premium_continue_clicked_week";
            else if (productId == "flatty_month")
                actionGa = _isBanner ? "popup2x_continue_clicked_month" : "popup_premium_continue_clicked_month";
            else if (productId == "flatty_3month")
                actionGa = _isBanner ? "popup2x_continue_clicked_3month" : "popup_premium_continue_clicked_3month";
            else
                actionGa = IsThreeMonthTrial ? "popup_7day_continue_clicked" : "popup_3day_continue_clicked";
            OnEvent(actionGa);

            var purchased = await _purchaseHelper.BuyProduct(productId, _isBanner);

            // On failure, a toast is shown only when App.PurchaseErrorHandled is false. The flag
            // is then reset, so the next attempt starts clear.
            if (purchased)
            {
                App.JustBoughtPremium = true;
                App.SendMessage(new SubscriptionStatusChangedMessage(true), GetType());
            }
            else if (!App.PurchaseErrorHandled)
                App.ShowToast(TranslateExtension.ProvideValue("CantPurchase"));

            if (App.PurchaseErrorHandled)
                App.PurchaseErrorHandled = false;

            // Called whether or not the purchase succeeded.
            OnPropertiesChanged();
            ProgressVisibility = false;
        }

        /// <summary>
        /// Opens one of two Google Play help pages, chosen by IsPremium; the returned task is not
        /// awaited.
        /// </summary>
        private void GoogleHelp()
        {
            Launcher.OpenAsync(IsPremium
                ? "https://support.google.com/googleplay/answer/7018481?co=GENIE.Platform%3DAndroid&hl=ru"
                : "https://support.google.com/googleplay/answer/4646404?hl=ru");
        }

        private async void Restore()
        {
            ProgressVisibility = true;
            // Uses AllPlans rather than Plans, so a trial screen can still restore a regular
            // subscription.
            var state = await _purchaseHelper.TryRestoreProduct(AllPlans);
            if (state)
            {
                App.ShowToast(TranslateExtension.ProvideValue("SubscriptionRestored"));
                App.JustBoughtPremium = true;
                App.SendMessage(new SubscriptionStatusChangedMessage(true), GetType());
                OnPropertiesChanged();
                ProgressVisibility = false;
            }
            else
            {
                ProgressVisibility = false;
                App.ShowToast(TranslateExtension.ProvideValue("RestoreFailed"));
            }
        }

        /// <summary>
        /// Returns true when an existing purchase was restored; unlike Restore, it shows nothing on
        /// failure. A restored purchase sends the same status message as Restore.
        /// </summary>
        private async Task<bool> AutoRestore()
        {
            // Progress is shown here and cleared before returning; BuyProduct then sets it again
            // for the purchase itself.
            ProgressVisibility = true;
            var state = await _purchaseHelper.TryRestoreProduct(AllPlans);
            if (state)
            {
                App.JustBoughtPremium = true;
                App.SendMessage(new SubscriptionStatusChangedMessage(true), GetType());
                App.ShowToast(TranslateExtension.ProvideValue("SubscriptionRestored"));
                OnPropertiesChanged();
                ProgressVisibility = false;
                return true;
            }

            ProgressVisibility = false;
            return false;
        }
    }
}
