/*
 * Sort orders numbered implicitly 0 to 3 with Default first; inserting a member would renumber
 * every member after it.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    public enum SortType
    {
        [EnumMember(Value = "Default")]
        Default,
        [EnumMember(Value = "Date")]
        Date,
        [EnumMember(Value = "PriceAscending")]
        PriceAscending,
        [EnumMember(Value = "PriceDescending")]
        PriceDescending
    }
}
