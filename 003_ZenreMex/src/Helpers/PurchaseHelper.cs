using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using ZenreMex.Entities;
using ZenreMex.Utils;

namespace ZenreMex.Helpers
{
    /// <summary>
    /// The premium popups' way to the store (Plugin.InAppBilling): subscription prices, purchase
    /// and restore. Only a purchase or restore that the store confirms makes the user premium
    /// (SettingsSaver.IsPremiumUser); every failure answers null or false and changes nothing, so
    /// the view models show their own messages.
    /// </summary>
    public class PurchaseHelper
    {
        private static InAppBillingImplementation Billing => CrossInAppBilling.Current;

        /// <summary>
        /// The store's localized prices by plan length ("3month", "month", else week). The first
        /// id asked for a length gives its price, so a plan's own price comes before its trial's.
        /// Null when the store can't be reached or a length asked for has no price.
        /// </summary>
        public async Task<GetProductPricesResponse> GetPrices(string[] productIds)
        {
            try
            {
                if (!await Billing.ConnectAsync())
                    return null;
                var products = (await Billing.GetProductInfoAsync(ItemType.Subscription, productIds)).ToList();
                var prices = new string[3];
                foreach (var id in productIds)
                    prices[Length(id)] = prices[Length(id)] ?? products.FirstOrDefault(p => p.ProductId == id)?.LocalizedPrice;
                if (productIds.Any(id => string.IsNullOrEmpty(prices[Length(id)])))
                    return null;
                return new GetProductPricesResponse { WeekPrice = prices[0], MonthPrice = prices[1], ThreeMonthPrice = prices[2] };
            }
            catch (Exception e)
            {
                Log.E(this, "Prices not available", e);
                return null;
            }
            finally
            {
                await Billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Buys the subscription; true only when the store reports it purchased. isBanner tells
        /// which popup confirmed the payment, for the analytics event.
        /// </summary>
        public async Task<bool> BuyProduct(string productId, bool isBanner)
        {
            try
            {
                if (!await Billing.ConnectAsync())
                    return false;
                var purchase = await Billing.PurchaseAsync(productId, ItemType.Subscription);
                if (purchase?.State != PurchaseState.Purchased)
                    return false;
                App.LogEvent(isBanner ? Events.PremiumBannerConfirmPayment
                    : productId == "flatty_week_trial" ? Events.TrialBannerConfirmPayment
                    : productId == "flatty_3month_trial" ? Events.TrialBannerConfirmPayment_week
                    : Events.SubscriptionsPageConfirmPayment);
                SettingsSaver.IsPremiumUser = true;
                return true;
            }
            catch (Exception e)
            {
                Log.E(this, $"Purchase of {productId} failed", e);
                return false;
            }
            finally
            {
                await Billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// True, and premium, when the store holds a purchased subscription among productIds.
        /// </summary>
        public async Task<bool> TryRestoreProduct(string[] productIds)
        {
            try
            {
                if (!await Billing.ConnectAsync())
                    return false;
                var purchases = await Billing.GetPurchasesAsync(ItemType.Subscription);
                if (!purchases.Any(p => p.State == PurchaseState.Purchased && productIds.Contains(p.ProductId)))
                    return false;
                SettingsSaver.IsPremiumUser = true;
                return true;
            }
            catch (Exception e)
            {
                Log.E(this, "Restore failed", e);
                return false;
            }
            finally
            {
                await Billing.DisconnectAsync();
            }
        }

        private static int Length(string productId)
        {
            return productId.Contains("3month") ? 2 : productId.Contains("month") ? 1 : 0;
        }
    }
}
