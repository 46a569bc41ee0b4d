/*
 * Full listing contract on top of IFlatBase, with USD, BYN and per-meter prices as floats.
 */
namespace Bravetec.Common.Core.Entities
{
    public interface IFlat : IFlatBase
    {
        /// <summary>
        /// Id is get-only here but settable in IArchiveFlat.
        /// </summary>
        string Id { get; }
        string Url { get; set; }
        string Photo { get; set; }

        float PriceUsd { get; set; }
        float PriceByn { get; set; }

        float MeterPrice { get; set; }
        
        int Zashkvar { get; set; }
        
        AdType AdType { get; set; }
        Region Region { get; set; }
        
        bool IsPhoneNew { get; set; }      
    }
}
