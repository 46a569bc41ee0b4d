// Stand-in for Xamarin.Forms.GoogleMaps (not served by the registry): positions, distances and
// map spans, with the spherical-earth arithmetic a map library does (mean earth radius 6371 km).
using System;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString()
        {
            return $"{Latitude}, {Longitude}";
        }
    }

    public struct Distance
    {
        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / 1000;

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers * 1000);
        }
    }

    public sealed class MapSpan
    {
        private const double EarthRadiusKm = 6371;

        // Length of one degree of latitude (or of longitude at the equator).
        private const double KmPerDegree = EarthRadiusKm * Math.PI / 180;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 0), 90);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 0), 180);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>
        /// Half the shorter side of the span, measured on the ground at the centre's latitude.
        /// </summary>
        public Distance Radius
        {
            get
            {
                var heightKm = LatitudeDegrees * KmPerDegree;
                var widthKm = LongitudeDegrees * KmPerDegree * Math.Cos(Center.Latitude * Math.PI / 180);
                return Distance.FromKilometers(Math.Min(heightKm, widthKm) / 2);
            }
        }

        /// <summary>
        /// A span that reaches radius from center in every direction; a degree of longitude
        /// shrinks with the cosine of the latitude.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Kilometers / KmPerDegree;
            var cos = Math.Cos(center.Latitude * Math.PI / 180);
            var longitudeDegrees = cos > 1e-9 ? latitudeDegrees / cos : 180;
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }

        /// <summary>
        /// The same centre seen zoomFactor times closer (a factor below 1 zooms out).
        /// </summary>
        public MapSpan WithZoom(double zoomFactor)
        {
            return new MapSpan(Center, LatitudeDegrees / zoomFactor, LongitudeDegrees / zoomFactor);
        }
    }
}
