/*
 * Single-plan popup for the three-month trial. Plans holds only that trial id, so Buy purchases it
 * at index 0, and the constructor's IsThreeMonthTrial picks the trial's analytics event. On its
 * first appearance while the user is not premium, it fetches the price and formats
 * ThreeMonthPriceTrial. If the store returns nothing, it closes the popup and shows a billing
 * toast, swallowing any error.
 */
using ZenreMex.Helpers;
using ZenreMex.Utils.Extensions;
using Rg.Plugins.Popup.Services;

namespace ZenreMex.ViewModel
{
    public class ThreeMonthTrialSubscriptionsPageViewModel : SubscriptionsPageViewModelBase
    {
        public string ThreeMonthPriceTrial { get; set; }

        public override string[] Plans { get; protected set; } = new string[] { "flatty_3month_trial" };

        public ThreeMonthTrialSubscriptionsPageViewModel(PurchaseHelper purchaseHelper) : base(purchaseHelper)
        {
            IsThreeMonthTrial = true;
        }

        internal override async void OnAppearing(object lNavigationInParams)
        {
            ProgressVisibility = true;

            if (!IsPremium && !_isInited)
            {
                var getPrice = await _purchaseHelper.GetPrices(Plans);

                if (getPrice != null)
                {
                    // Only ThreeMonthPrice of the result is used, inserted into the
                    // SubTrialFormat_7D3M string.
                    ThreeMonthPriceTrial = string.Format(TranslateExtension.ProvideValue("SubTrialFormat_7D3M"), getPrice.ThreeMonthPrice);
                    OnPropertiesChanged();
                }
                else
                {
                    try
                    {
                        App.IsPopupPresenting = false;
                        await PopupNavigation.Instance.PopAsync();

                        App.ShowLongToast(TranslateExtension.ProvideValue("CantConnectToBilling"));
                    }
                    catch { }
                }

                // Set even after a billing failure, so no retry happens on this instance.
                _isInited = true;
            }

            ProgressVisibility = false;
        }
    }
}
