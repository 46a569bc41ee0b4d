/*
 * Regions with explicit integers in three blocks, Belarusian, Georgian and Polish cities, numbered
 * 1 to 6, 11 to 13 and 21 to 30, plus Default 0.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    public enum Region
    {
        [EnumMember(Value = "Default")]
        Default = 0,
        [EnumMember(Value = "Brest")]
        Brest = 1,
        [EnumMember(Value = "Vitebsk")]
        Vitebsk = 2,
        [EnumMember(Value = "Gomel")]
        Gomel = 3,
        [EnumMember(Value = "Grodno")]
        Grodno = 4,
        [EnumMember(Value = "Minsk")]
        Minsk = 5,
        [EnumMember(Value = "Mogilev")]
        Mogilev = 6,
        /// <summary>
        /// Tbilisi starts the second block at 11, so 7 to 10 name no member, and casting one of
        /// them to Region yields an unnamed value.
        /// </summary>
        [EnumMember(Value = "Tbilisi")]
        Tbilisi = 11,
        [EnumMember(Value = "Batumi")]
        Batumi = 12,
        [EnumMember(Value = "Kutaisi")]
        Kutaisi = 13,
        /// <summary>
        /// Warsaw starts the third block at 21, which leaves 14 to 20 unused.
        /// </summary>
        [EnumMember(Value = "Warsaw")]
        Warsaw = 21,
        [EnumMember(Value = "Krakow")]
        Krakow = 22,
        [EnumMember(Value = "Wroclaw")]
        Wroclaw = 23,
        [EnumMember(Value = "Poznan")]
        Poznan = 24,
        [EnumMember(Value = "Katowice")]
        Katowice = 25,
        [EnumMember(Value = "Lublin")]
        Lublin = 26,
        [EnumMember(Value = "Trojmiasto")]
        Trojmiasto = 27,
        [EnumMember(Value = "Lodz")]
        Lodz = 28,
        [EnumMember(Value = "Szczecin")]
        Szczecin = 29,
        [EnumMember(Value = "Bydgoszcz")]
        Bydgoszcz = 30,
    }
}
