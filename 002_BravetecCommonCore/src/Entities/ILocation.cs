/*
 * An address with its latitude and longitude as doubles.
 */
namespace Bravetec.Common.Core.Entities
{
    public interface ILocation
    {
        string Address { get; set; }
        double Latitude { get; set; }
        double Longitude { get; set; }
    }
}
