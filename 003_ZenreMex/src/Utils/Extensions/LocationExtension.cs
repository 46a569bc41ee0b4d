/*
 * Checks whether a listing lies inside the polygon saved for the map filter, and lets every
 * listing through when that filter is off.
 */
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities.Base;

namespace ZenreMex.Utils.Extensions
{
    public static class LocationExtension
    {
        public static bool IsLocationInFilter(this Location location)
        {
            if (!App.IsMapFilterEnabled) return true;

            // A latitude of exactly 0 counts as having no coordinates and fails.
            return location.Latitude != 0
                   && ArrayExtensions.IsPointInPolygon(App.DbInstance.GetSavedPolygon(), location.Latitude, location.Longitude);
        }
    }
}
