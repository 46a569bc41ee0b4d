/*
 * Kinds of statistics events numbered 0 to 5, with Default 0 for unset and each of the others
 * serialized by its EnumMember string.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities.Enums
{
    [DataContract]
    public enum StatsContext
    {
        [EnumMember(Value = "Default")]
        Default = 0,
        [EnumMember(Value = "Show")]
        Show = 1,
        [EnumMember(Value = "Phone")]
        Phone = 2,
        [EnumMember(Value = "Viber")]
        Viber = 3,
        [EnumMember(Value = "WhatsApp")]
        WhatsApp = 4,
        [EnumMember(Value = "Telegram")]
        Telegram = 5,
    }
}
