/*
 * Flag values for building types: each concrete type owns one bit, so several types can be
 * combined into one value, and Default (0) means none.
 */
using Bravetec.Common.Core.Attributes;
using System;
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities.Enums
{
    [DataContract]
    [Flags]
    public enum BuildingType
    {
        [EnumMember(Value = "Default")]
        [Order(0)]
        Default = 0x00, // 0

        /// <summary>
        /// AnyType is all seven single bits, which is 127, while Blok | Kamienica gives 3.
        /// HasFlag(AnyType) is true only when every one of those bits is set.
        /// </summary>
        [EnumMember(Value = "AnyType")]
        [Order(1)]
        AnyType = 0x01 | 0x02 | 0x04 | 0x08 | 0x10 | 0x20 | 0x40, // 127

        [EnumMember(Value = "Blok")]
        [Order(2)]
        Blok = 0x01,

        [EnumMember(Value = "Kamienica")]
        [Order(3)]
        Kamienica = 0x02,

        [EnumMember(Value = "Apartamentowiec")]
        [Order(4)]
        Apartamentowiec = 0x04,

        [EnumMember(Value = "Szeregowiec")]
        [Order(5)]
        Szeregowiec = 0x08,

        [EnumMember(Value = "DomWolnostojacy")]
        [Order(6)]
        DomWolnostojacy = 0x10,

        [EnumMember(Value = "Pozostale")]
        [Order(7)]
        Pozostale = 0x20,

        [EnumMember(Value = "Loft")]
        [Order(8)]
        Loft = 0x40
    }
}
