/*
 * Holds three prices as strings, one for each period: a week, a month and three months.
 */
namespace ZenreMex.Entities
{
    public class GetProductPricesResponse
    {
        public string WeekPrice { get; set; }

        public string MonthPrice { get; set; }

        public string ThreeMonthPrice { get; set; }
    }
}
