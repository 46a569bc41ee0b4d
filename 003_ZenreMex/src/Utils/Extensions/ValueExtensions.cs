using System.Globalization;
using Bravetec.Common.Core.Entities;

namespace ZenreMex.Utils.Extensions
{
    public static class ValueExtensions
    {
        private static readonly NumberFormatInfo SpaceGroups = new NumberFormatInfo { NumberGroupSeparator = " " };

        /// <summary>
        /// The text of a translation key in the display language ("Day".ProvideValue()).
        /// </summary>
        public static string ProvideValue(this string key) => TranslateExtension.ProvideValue(key);

        /// <summary>
        /// A whole price with space-separated thousands: 1234.6 gives "1 235".
        /// </summary>
        public static string FormatPrice(this float value) => value.ToString("#,0", SpaceGroups);

        /// <summary>
        /// The Polish regions are numbered 21 to 30.
        /// </summary>
        public static bool IsPolish(this Region region) => region >= Region.Warsaw && region <= Region.Bydgoszcz;
    }
}
