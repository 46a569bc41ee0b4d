/*
 * Tests a listing's size, capacity and sleeping places against the values selected in App's lists,
 * where the top choice can stand for "that many or more".
 */
using System.Linq;

namespace ZenreMex.Utils.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// An empty SizeList rejects every size, whereas the capacity and sleeping-place checks
        /// pass when their list is empty or IsShort is off.
        /// </summary>
        public static bool IsSizeInFilter(this int value)
        {
            if (App.SizeList.Contains(5))
            {
                return App.SizeList.Contains(value) || value > 5;
            }

            return App.SizeList.Contains(value);
        }

        public static bool IsCapacityInFilter(this int value)
        {
            // Max is taken only when the list is non-empty, because Max throws on an empty list.
            // Selections 2 and 4 accept 2, 4 and above, but not 3.
            var max = App.CapacityList.Count == 0 ? 0 : App.CapacityList.Max();
            return !App.IsShort 
                   || App.CapacityList.Count == 0
                   || App.CapacityList.Contains(value)
                   || value >= max;
        }

        public static bool IsSleepPlacesInFilter(this int value)
        {
            if (App.SleepPlacesList.Contains(5))
            {
                return !App.IsShort 
                       || App.SleepPlacesList.Count == 0
                       || App.SleepPlacesList.Contains(value)
                       || value > 5;
            }

            return !App.IsShort 
                   || App.SleepPlacesList.Count == 0
                   || App.SleepPlacesList.Contains(value);
        }
    }
}
