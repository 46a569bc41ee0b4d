/*
 * Building status values 0 to 3, with Default 0 as the unset state and EnumMember names used for
 * serialization.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities.Enums
{
    [DataContract]
    public enum Status
    {
        [EnumMember(Value = "Default")]
        Default = 0,
        [EnumMember(Value = "Building")]
        Building = 1,
        [EnumMember(Value = "New")]
        New = 2,
        [EnumMember(Value = "Old")]
        Old = 3,
    }
}
