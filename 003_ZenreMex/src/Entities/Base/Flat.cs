/*
 * Describes one listing kept in the local entity store: site id and source, prices in two
 * currencies, status flags, dates and nested location, options, capacity and conditions objects.
 * Its Id is derived from Source and SiteId, and hashing rests on that Id while equality also
 * compares size, USD price and Zashkvar.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using System;

namespace ZenreMex.Entities.Base
{
    public class Flat : SqliteEntity, IFlat
    {
        public int SiteId { get; set; }
        public int Size { get; set; }
        public string Photo { get; set; }
        public float PriceByn { get; set; }
        public float PriceUsd { get; set; }
        public float Czynsz { get; set; }
        public float CzynszUsd { get; set; }
        public float MeterPrice { get; set; }
        public float MeterPricePln { get; set; }
        public FlatSource Source { get; set; }
        public AdType AdType { get; set; }
        public Region Region { get; set; }
        public bool IsPhoneNew { get; set; }
        public int Zashkvar { get; set; }
        public bool Zashkvared { get; set; }
        public DateTime DateParsed { get; set; }
        public DateTime PlacedTime { get; set; }
        /// <summary>
        /// Has no setter and is built on each read, so a SiteId of 1234 yields the Source enum's
        /// name followed by _1234.
        /// </summary>
        public string Id { get => $"{Source}_{SiteId}"; }
        public string Url { get; set; }
        public int Rank { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// The nested objects start non-null, so their fields can be set without first creating
        /// them.
        /// </summary>
        public Location Location { get; set; } = new Location();
        public FlatOptions Options { get; set; } = new FlatOptions();
        public Capacity Capacity { get; set; } = new Capacity();
        public Conditions Conditions { get; set; } = new Conditions();

        /// <summary>
        /// Two flats are equal only when Id, Size, PriceUsd and Zashkvar all match, so the same
        /// listing with a changed USD price compares unequal to its older copy.
        /// </summary>
        public override bool Equals(object obj)
        {
            Flat other = obj as Flat;
            if (other == null)
                return false;

            if (Id.Equals(other.Id))
            {
                if (Size.Equals(other.Size))
                {
                    // float.Equals compares exactly, so 10.0f and 10.000001f differ, while NaN
                    // counts as equal to NaN.
                    if (PriceUsd.Equals(other.PriceUsd))
                    {
                        if (Zashkvar.Equals(other.Zashkvar))
                            return true;

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Uses only Id, which stays consistent with Equals because equal flats always share an Id;
        /// copies differing only in price share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
