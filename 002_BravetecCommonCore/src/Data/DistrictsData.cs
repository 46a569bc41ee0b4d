using System;
using System.Collections.Generic;
using Bravetec.Common.Core.Entities;

namespace Bravetec.Common.Core.Data
{
    /// <summary>
    /// Outlines of the city districts, in the form of SubDistrictsData: a double[n, 2] array whose
    /// rows are latitude, longitude in decimal degrees, the first vertex repeated as the last row to
    /// close the ring. No district borders are kept here: nothing in the code ties a
    /// MinskSubDistrict to its MinskDistrict, so an outline cannot be built from the sub-district
    /// ones. Each district is marked instead by a regular octagon of DistrictRadiusKm around its
    /// centre (e.g. Zavodskoy at 53.86, 27.66), which is what the map draws for a chosen district.
    /// </summary>
    public class DistrictsData
    {
        private const double DistrictRadiusKm = 1.5;
        private const int Corners = 8;

        // One degree of latitude on a sphere of radius 6371 km.
        private const double KmPerDegree = 6371 * Math.PI / 180;

        private static readonly Dictionary<MinskDistrict, double[]> MinskCentres = new Dictionary<MinskDistrict, double[]>
        {
            { MinskDistrict.Zavodskoy, new[] { 53.86, 27.66 } },
            { MinskDistrict.Leninskiy, new[] { 53.87, 27.58 } },
            { MinskDistrict.Moskovskiy, new[] { 53.87, 27.5 } },
            { MinskDistrict.Oktiabrskiy, new[] { 53.86, 27.55 } },
            { MinskDistrict.Partizanskiy, new[] { 53.895, 27.62 } },
            { MinskDistrict.Pervomaiskiy, new[] { 53.935, 27.66 } },
            { MinskDistrict.Sovetskiy, new[] { 53.935, 27.585 } },
            { MinskDistrict.Frunzenskiy, new[] { 53.905, 27.47 } },
            { MinskDistrict.Centralniy, new[] { 53.925, 27.53 } }
        };

        private static readonly Dictionary<WarsawDistrict, double[]> WarsawCentres = new Dictionary<WarsawDistrict, double[]>
        {
            { WarsawDistrict.Bemowo, new[] { 52.254, 20.91 } },
            { WarsawDistrict.Bialoleka, new[] { 52.32, 20.97 } },
            { WarsawDistrict.Bielany, new[] { 52.29, 20.94 } },
            { WarsawDistrict.Mokotow, new[] { 52.19, 21.03 } },
            { WarsawDistrict.Ochota, new[] { 52.21, 20.97 } },
            { WarsawDistrict.PragaPoludnie, new[] { 52.24, 21.08 } },
            { WarsawDistrict.PragaPolnoc, new[] { 52.26, 21.04 } },
            { WarsawDistrict.Rembertow, new[] { 52.26, 21.16 } },
            { WarsawDistrict.Srodmiescie, new[] { 52.23, 21.01 } },
            { WarsawDistrict.Targowek, new[] { 52.29, 21.05 } },
            { WarsawDistrict.Ursus, new[] { 52.19, 20.88 } },
            { WarsawDistrict.Ursynow, new[] { 52.14, 21.05 } },
            { WarsawDistrict.Wawer, new[] { 52.2, 21.17 } },
            { WarsawDistrict.Wesola, new[] { 52.24, 21.23 } },
            { WarsawDistrict.Wilanow, new[] { 52.16, 21.09 } },
            { WarsawDistrict.Wlochy, new[] { 52.19, 20.94 } },
            { WarsawDistrict.Wola, new[] { 52.235, 20.96 } },
            { WarsawDistrict.Zoliborz, new[] { 52.27, 20.98 } }
        };

        /// <summary>
        /// A new array on each call; Default (or any value without a centre) gets a 0×0 array,
        /// like SubDistrictsData.
        /// </summary>
        public static double[,] GetPolygonForDistrict(MinskDistrict district)
        {
            return MinskCentres.TryGetValue(district, out var centre) ? Octagon(centre[0], centre[1]) : new double[0, 0];
        }

        public static double[,] GetPolygonForDistrict(WarsawDistrict district)
        {
            return WarsawCentres.TryGetValue(district, out var centre) ? Octagon(centre[0], centre[1]) : new double[0, 0];
        }

        /// <summary>
        /// Corners at DistrictRadiusKm from the centre; a degree of longitude shrinks with the cosine
        /// of the latitude, so the longitude offsets are widened by 1 / cos(latitude).
        /// </summary>
        private static double[,] Octagon(double latitude, double longitude)
        {
            var result = new double[Corners + 1, 2];
            var latRadius = DistrictRadiusKm / KmPerDegree;
            var lngRadius = latRadius / Math.Cos(latitude * Math.PI / 180);
            for (var i = 0; i < Corners; i++)
            {
                var angle = 2 * Math.PI * i / Corners;
                result[i, 0] = latitude + latRadius * Math.Cos(angle);
                result[i, 1] = longitude + lngRadius * Math.Sin(angle);
            }

            result[Corners, 0] = result[0, 0];
            result[Corners, 1] = result[0, 1];
            return result;
        }
    }
}
