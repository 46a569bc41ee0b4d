/*
 * Single-plan popup for the week trial. Plans holds only that trial id, so Buy purchases it at
 * index 0, and the constructor sets IsTrial. On its first appearance while the user is not
 * premium, it formats WeekPriceTrial from the store price. If no prices come back, it closes the
 * popup and shows a billing toast, swallowing any error.
 */
using ZenreMex.Helpers;
using ZenreMex.Utils.Extensions;
using Rg.Plugins.Popup.Services;

namespace ZenreMex.ViewModel
{
    public class TrialSubscriptionsPageViewModel : SubscriptionsPageViewModelBase
    {
        public string WeekPriceTrial { get; set; }

        public override string[] Plans { get; protected set; } = new string[] { "flatty_week_trial" };

        public TrialSubscriptionsPageViewModel(PurchaseHelper purchaseHelper) : base(purchaseHelper)
        {
            IsTrial = true;
        }

        internal override async void OnAppearing(object lNavigationInParams)
        {
            ProgressVisibility = true;

            if (!IsPremium && !_isInited)
            {
                var getPrice = await _purchaseHelper.GetPrices(Plans);

                if (getPrice != null)
                {
                    // Only WeekPrice of the result is used, inserted into the SubTrialFormat
                    // string.
                    WeekPriceTrial = string.Format(TranslateExtension.ProvideValue("SubTrialFormat"), getPrice.WeekPrice);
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
