/*
 * Renovation states with explicit integers 0 to 10, each serialized through its EnumMember string.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities.Enums
{
    [DataContract]
    public enum Renovation
    {
        /// <summary>
        /// Default is 0, the value an unassigned Renovation holds.
        /// </summary>
        [EnumMember(Value = "Default")]
        Default = 0,
        [EnumMember(Value = "NewRenovation")]
        NewRenovation = 1,
        [EnumMember(Value = "WhiteCarcassPartial")]
        WhiteCarcassPartial = 2,
        [EnumMember(Value = "WhiteCarcass")]
        WhiteCarcass = 3,
        [EnumMember(Value = "BlackCarcass")]
        BlackCarcass = 4,
        [EnumMember(Value = "OldRenovation")]
        OldRenovation = 5,
        [EnumMember(Value = "Euro")]
        Euro = 6,
        [EnumMember(Value = "Renovated")]
        Renovated = 7,
        [EnumMember(Value = "Unrenovated")]
        Unrenovated = 8,
        [EnumMember(Value = "GreenCarcass")]
        GreenCarcass = 9,
        /// <summary>
        /// InProgress closes the range at 10. These are not flags, so a Renovation value names
        /// exactly one state.
        /// </summary>
        [EnumMember(Value = "InProgress")]
        InProgress = 10,
    }
}
