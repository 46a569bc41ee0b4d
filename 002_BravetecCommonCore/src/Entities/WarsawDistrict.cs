/*
 * Warsaw districts numbered implicitly in declaration order, from Default 0 to Zoliborz 18. Each
 * has an ASCII EnumMember token used for serialization and a Description holding the Polish
 * spelling with diacritics.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    public enum WarsawDistrict
    {
        /// <summary>
        /// Default is 0, the value of an unset district.
        /// </summary>
        [EnumMember(Value = "Default")]
        [Description("Default")]
        Default,
        [EnumMember(Value = "Bemowo")]
        [Description("Bemowo")]
        Bemowo,
        [EnumMember(Value = "Bialoleka")]
        [Description("Białołęka")]
        Bialoleka,
        [EnumMember(Value = "Bielany")]
        [Description("Bielany")]
        Bielany,
        /// <summary>
        /// Mokotow is 4 only because of its place in the list. Inserting a member above it would
        /// shift this number and every later one, while the EnumMember strings would stay the same.
        /// </summary>
        [EnumMember(Value = "Mokotow")]
        [Description("Mokotów")]
        Mokotow,
        [EnumMember(Value = "Ochota")]
        [Description("Ochota")]
        Ochota,
        [EnumMember(Value = "PragaPoludnie")]
        [Description("Praga-Południe")]
        PragaPoludnie,
        [EnumMember(Value = "PragaPolnoc")]
        [Description("Praga-Północ")]
        PragaPolnoc,
        [EnumMember(Value = "Rembertow")]
        [Description("Rembertów")]
        Rembertow,
        [EnumMember(Value = "Srodmiescie")]
        [Description("Śródmieście")]
        Srodmiescie,
        [EnumMember(Value = "Targowek")]
        [Description("Targówek")]
        Targowek,
        [EnumMember(Value = "Ursus")]
        [Description("Ursus")]
        Ursus,
        [EnumMember(Value = "Ursynow")]
        [Description("Ursynów")]
        Ursynow,
        [EnumMember(Value = "Wawer")]
        [Description("Wawer")]
        Wawer,
        [EnumMember(Value = "Wesola")]
        [Description("Wesoła")]
        Wesola,
        [EnumMember(Value = "Wilanow")]
        [Description("Wilanów")]
        Wilanow,
        [EnumMember(Value = "Wlochy")]
        [Description("Włochy")]
        Wlochy,
        [EnumMember(Value = "Wola")]
        [Description("Wola")]
        Wola,
        /// <summary>
        /// Zoliborz, last at 18, shows the pattern: Żoliborz appears in the Description and plain
        /// ASCII in the token.
        /// </summary>
        [EnumMember(Value = "Zoliborz")]
        [Description("Żoliborz")]
        Zoliborz
    }
}
