/*
 * Project codes with fixed integers 0 to 16, each paired with an EnumMember string that the data
 * contract serializer writes instead of the number.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities.Enums
{
    [DataContract]
    public enum Project
    {
        /// <summary>
        /// Default is 0, which is also the value an unassigned Project field holds.
        /// </summary>
        [EnumMember(Value = "Default")]
        Default = 0,
        [EnumMember(Value = "Individual")]
        Individual = 1,
        [EnumMember(Value = "City")]
        City = 2,
        [EnumMember(Value = "Moscow")]
        Moscow = 3,
        [EnumMember(Value = "Cz")]
        Cz = 4,
        [EnumMember(Value = "Kavlashvili")]
        Kavlashvili = 5,
        [EnumMember(Value = "Lvov")]
        Lvov = 6,
        [EnumMember(Value = "Hrusch")]
        Hrusch = 7,
        [EnumMember(Value = "Tuhareli")]
        Tuhareli = 8,
        [EnumMember(Value = "Duplex")]
        Duplex = 9,
        [EnumMember(Value = "Triplex")]
        Triplex = 10,
        [EnumMember(Value = "NonStandard")]
        NonStandard = 11,
        [EnumMember(Value = "TbilisiDvor")]
        TbilisiDvor = 12,
        [EnumMember(Value = "ItalianDvor")]
        ItalianDvor = 13,
        [EnumMember(Value = "MetroStroy")]
        MetroStroy = 14,
        [EnumMember(Value = "Vedzisi")]
        Vedzisi = 15,
        /// <summary>
        /// Kiev is the highest value, 16. A new member needs an unused integer and its own
        /// EnumMember string so the existing numbers keep their meaning.
        /// </summary>
        [EnumMember(Value = "Kiev")]
        Kiev = 16,
    }
}
