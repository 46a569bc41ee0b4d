namespace Bravetec.Common.Core.Utils.Extensions
{
    /// <summary>
    /// Helpers for polygons kept as [n, 2] arrays of latitude and longitude rows, the form of
    /// IFilterOption.Area.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Whether the point lies inside the polygon whose corners are the rows in order (the last
        /// corner joins the first). Uses the even-odd rule; a polygon of fewer than three corners
        /// contains nothing.
        /// </summary>
        public static bool IsPointInPolygon(double[,] polygon, double lat, double lng)
        {
            var count = polygon?.GetLength(0) ?? 0;
            if (count < 3)
            {
                return false;
            }

            var inside = false;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                double latI = polygon[i, 0], lngI = polygon[i, 1], latJ = polygon[j, 0], lngJ = polygon[j, 1];
                if ((lngI > lng) != (lngJ > lng) && lat < (latJ - latI) * (lng - lngI) / (lngJ - lngI) + latI)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }
}
