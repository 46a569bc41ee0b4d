/*
 * Wall material flags with one bit per material, so a filter can combine several; each Description
 * carries Russian display text.
 */
using Bravetec.Common.Core.Attributes;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    [Flags]
    public enum WallMaterial
    {
        [EnumMember(Value = "Default")]
        [Description("Default")]
        [Order(0)]
        Default = 0x00, // 0

        /// <summary>
        /// AnyMaterial is all six bits, which is 63, while Block | Brick gives 5.
        /// HasFlag(AnyMaterial) holds only when every material bit is set.
        /// </summary>
        [EnumMember(Value = "AnyMaterial")]
        [Description("Любой")]
        [Order(1)]
        AnyMaterial = 0x01 | 0x02 | 0x04 | 0x08 | 0x10 | 0x20, // 63

        [EnumMember(Value = "Block")]
        [Description("Блочный")]
        [Order(2)]
        Block = 0x01,

        [EnumMember(Value = "Panel")]
        [Description("Панельный")]
        [Order(3)]
        Panel = 0x02,

        [EnumMember(Value = "Brick")]
        [Description("Кирпичный")]
        [Order(4)]
        Brick = 0x04,

        [EnumMember(Value = "Monolit")]
        [Description("Монолит")]
        [Order(5)]
        Monolit = 0x08,

        [EnumMember(Value = "FrameBlock")]
        [Description("Каркасно-блочный")]
        [Order(6)]
        FrameBlock = 0x10,

        /// <summary>
        /// Wood is the highest bit, 0x20, so a new material would need 0x40 and an updated
        /// AnyMaterial to stay covered.
        /// </summary>
        [EnumMember(Value = "Wood")]
        [Description("Дерево")]
        [Order(7)]
        Wood = 0x20
    }
}
