/*
 * Gives a listing's place as address text, coordinates, district and metro values for two cities,
 * and minutes to metro. MinskSubDistricts has no initializer, so it is null until assigned; the
 * three-argument constructor sets only address and coordinates.
 */
using System.Collections.Generic;
using Bravetec.Common.Core.Entities;

namespace ZenreMex.Entities.Base
{
    public class Location : ILocation
    {
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public MinskDistrict MinskDistrict { get; set; }
        public WarsawDistrict WarsawDistrict { get; set; }
        public List<MinskSubDistrict> MinskSubDistricts { get; set; }
        public Metro Metro { get; set; }
        public MetroWarsaw MetroWarsaw { get; set; }
        public int MinutesToMetro { get; set; }

        public Location()
        {
        }

        public Location(string address, double latitude, double longitude)
        {
            Address = address;
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
