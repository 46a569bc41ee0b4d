/*
 * Records one in-app purchase: token, order and product ids, the billing plugin's purchase state,
 * a raw data string and an iOS-restore flag.
 */
using Plugin.InAppBilling;

namespace ZenreMex.Entities
{
    public class Purchase
    {
        public string PurchaseToken { get; set; }
        public string OrderId { get; set; }
        public string ProductId { get; set; }
        public PurchaseState PurchaseState { get; set; }
        public string Data { get; set; }
        public bool IsFromIosRestore { get; set; }
    }
}
