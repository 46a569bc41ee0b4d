/*
 * Loads subscription prices for the banner popup, once, and only for non-premium users. It fetches
 * the dollar course first, then asks PurchaseHelper for the Plans prices. On success it sets the
 * week and month prices; on null it closes the popup and shows a billing toast.
 */
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Resources;
using ZenreMex.Utils.Extensions;
using ZenreMex.Web;
using Rg.Plugins.Popup.Services;

namespace ZenreMex.ViewModel
{
    public class SubscriptionsBannerViewModel : SubscriptionsPageViewModelBase
    {
        public SubscriptionsBannerViewModel(PurchaseHelper purchaseHelper) : base(purchaseHelper) { }

        internal override async void OnAppearing(object lNavigationInParams)
        {
            ProgressVisibility = true;

            if (!IsPremium && !_isInited)
            {
                await new DataProvider().GetDollarCourse();
                
                var newPrices = await _purchaseHelper.GetPrices(Plans);

                if (newPrices != null)
                {
                    WeekPrice = newPrices.WeekPrice;
                    MonthPrice = newPrices.MonthPrice;

                    OnPropertiesChanged();
                }
                else
                {
                    // Closing the popup and showing the toast are wrapped so that any failure
                    // there is ignored. _isInited is still set, so no retry follows on later
                    // appearances.
                    try
                    {
                        App.IsPopupPresenting = false;
                        await PopupNavigation.Instance.PopAsync();
                        App.ShowLongToast(nameof(AppResources.CantConnectToBilling).ProvideValue());
                    }
                    catch { }
                }

                _isInited = true;
            }

            ProgressVisibility = false;
        }
    }
}
