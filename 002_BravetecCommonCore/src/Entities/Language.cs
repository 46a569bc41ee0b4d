/*
 * Interface languages, each serialized under its own member name.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    public enum Language
    {
        [EnumMember(Value = "English")]
        English = 0,

        [EnumMember(Value = "Polish")]
        Polish = 1,

        [EnumMember(Value = "Ukrainian")]
        Ukrainian = 2,

        [EnumMember(Value = "Russian")]
        Russian = 3,

        /// <summary>
        /// Belarussian (4) and Belaruskaja (5) are distinct values with distinct EnumMember
        /// strings, so one never parses as the other.
        /// </summary>
        [EnumMember(Value = "Belarussian")]
        Belarussian = 4,

        [EnumMember(Value = "Belaruskaja")]
        Belaruskaja = 5,

        [EnumMember(Value = "Georgian")]
        Georgian = 6
    }
}
