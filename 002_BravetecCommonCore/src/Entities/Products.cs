/*
 * Maps subscription product identifiers to display labels and prices. The label method calls the
 * price method with onBuy false, so labels always show the regular price, even for trial products.
 * Only the weekly products are priced by platform.
 */
namespace Bravetec.Common.Core.Entities
{
    public static class Products
    {
        public const string Week = "bravetec_week";
        public const string Month = "bravetec_month";
        public const string TrialWeek = "bravetec_week_trial";
        public const string ThreeMonth = "bravetec_3month";
        public const string Trial3Month = "bravetec_3month_trial";

        /// <summary>
        /// Unknown identifiers, null included, fall to default and yield an empty string. The price
        /// is formatted with the current culture, so Week on Android reads ($1.99) or ($1,99)
        /// depending on it.
        /// </summary>
        public static string GetProductWithPrice(this string value, Platform userPlatform)
        {
            var result = string.Empty;

            switch (value)
            {
                case TrialWeek:
                    result = $"Неделя (триал) (${GetProductPrice(value, userPlatform, false)})";
                    break;
                case Week:
                    result = $"Неделя (${GetProductPrice(value, userPlatform, false)})";
                    break;
                case Month:
                    result = $"Месяц (${GetProductPrice(value, userPlatform, false)})";
                    break;
                case ThreeMonth:
                    result = $"3 Месяца (${GetProductPrice(value, userPlatform, false)})";
                    break;
                case Trial3Month:
                    result = $"3 Месяца (триал) (${GetProductPrice(value, userPlatform, false)})";
                    break;
                default:
                    return result;
            }

            return result;
        }

        /// <summary>
        /// Setting onBuy to true zeroes only the two trial products. Unknown identifiers also
        /// return 0.0, so a zero price alone does not show that the product was a trial.
        /// </summary>
        public static double GetProductPrice(this string value, Platform userPlatform, bool onBuy = false)
        {
            switch (value)
            {
                case Week:
                    // Android pays 1.99 and every other platform 2.99. TrialWeek mirrors this when
                    // onBuy is false.
                    return userPlatform == Platform.Android ? 1.99 : 2.99;
                case TrialWeek:
                    return onBuy ? 0 : (userPlatform == Platform.Android ? 1.99 : 2.99);
                case Month:
                    return 4.99;
                case ThreeMonth:
                    return 9.99;
                case Trial3Month:
                    return onBuy  ? 0 : 9.99;
                default:
                    return 0.0;
            }
        }
    }
}
