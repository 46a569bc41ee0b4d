/*
 * Lists the reasons a listing can be reported. Each reason has a Russian Description label, mostly
 * prefixed with an emoji, and an EnumMember string equal to its member name. Serializers that
 * honour EnumMember therefore write the name rather than the number.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    public enum AbuseType
    {
        [Description ("⛔️ Не выбрано")]
        [EnumMember (Value = "Default")]     
        Default = 0,
        
        [Description ("🐔 Агент!")]
        [EnumMember (Value = "Agency")]      
        Agency = 1,
        
        [Description ("❌ Не актуально")]
        [EnumMember (Value = "NonActual")]     
        NonActual = 2,

        [Description ("💸 Неверная цена")]
        [EnumMember (Value = "Price")]       
        Price = 3,

        [Description ("🏠 Неверный размер")]
        [EnumMember (Value = "Size")]
        Size = 4,

        [Description ("☎️ Неверный телефон")]
        [EnumMember (Value = "Phone")]
        Phone = 5,

        [Description ("🐰 Объявление 'сниму'")]
        [EnumMember (Value = "Rent")]
        Rent = 6,

        [Description ("🎠 Другое")]
        [EnumMember (Value = "Other")]
        Other = 7,

        /// <summary>
        /// Members 8 to 11 repeat the Description labels of Agency, NonActual, Rent and Other, so
        /// the label alone cannot tell them apart; only the numeric value or the EnumMember string
        /// can. Price, Size and Phone have no counterpart in this group.
        /// </summary>
        [Description ("🐔 Агент!")]
        [EnumMember (Value = "VkAgency")]      
        VkAgency = 8,
        
        [Description ("❌ Не актуально")]
        [EnumMember (Value = "VkNonActual")]     
        VkNonActual = 9,

        [Description ("🐰 Объявление 'сниму'")]
        [EnumMember (Value = "VkRent")]
        VkRent = 10,

        [Description ("🎠 Другое")]
        [EnumMember (Value = "VkOther")]
        VkOther = 11,

        /// <summary>
        /// Values 12 and 13 have plain labels with no emoji.
        /// </summary>
        [Description ("Агент (после звонка)")]      
        [EnumMember (Value = "AgencyCalled")]      
        AgencyCalled = 12,
        
        [Description ("Не актуально (после звонка)")]     
        [EnumMember (Value = "NonActualCalled")]     
        NonActualCalled = 13
    }
}
