/*
 * Shape of an archived listing; PriceUsd is an int here, but a float in IFlat.
 */
namespace Bravetec.Common.Core.Entities
{
    public interface IArchiveFlat : IFlatBase
    {
        string Id { get; set; }
        string Address { get; set; }
        int PriceUsd { get; set; }
    }
}
