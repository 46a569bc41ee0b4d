/*
 * One price point for display: the constructor sets only the numeric price, and symbol, colour,
 * formatted text and change label are assigned afterwards.
 */
using Xamarin.Forms;

namespace ZenreMex.Entities.Base
{
    public class PriceRecord
    {
        public PriceRecord(float price)
        {
            Price = price;
        }

        public string Symbol { get; set; }
        public Color Color { get; set; }

        public float Price { get; set; }

        public string PriceFormatted { get; set; }

        public string ChangedOn { get; set; }
    }
}
