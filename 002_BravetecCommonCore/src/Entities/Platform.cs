/*
 * Client platform values numbered implicitly 0 to 2, each with an EnumMember token and an
 * identical Description text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    public enum Platform
    {
        [EnumMember(Value = "Default")]
        [Description("Default")]
        Default,
        [EnumMember(Value = "Android")]
        [Description("Android")]
        Android,
        [EnumMember(Value = "iOS")]
        [Description("iOS")]
        iOS,
    }
}
