/*
 * Districts numbered 0 to 9, each with a Russian Description and an EnumMember string equal to its
 * member name.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Bravetec.Common.Core.Entities
{
    /// <summary>
    /// There is no Flags attribute, and the values are sequential rather than single bits, so
    /// districts cannot be ORed into one value. IFilterOption keeps them as
    /// List&lt;MinskDistrict&gt; instead, while metro stations use long masks.
    /// </summary>
    [DataContract]
    public enum MinskDistrict
    {
        [EnumMember (Value = "Default")]
        [Description ("Default")]
        Default = 0,

        [EnumMember (Value = "Zavodskoy")]
        [Description ("Заводской")]
        Zavodskoy = 1,

        [EnumMember (Value = "Leninskiy")]
        [Description ("Ленинский")]
        Leninskiy = 2,

        [EnumMember (Value = "Moskovskiy")]
        [Description ("Московский")]
        Moskovskiy = 3,
        
        [EnumMember (Value = "Oktiabrskiy")]
        [Description ("Октябрьский")]
        Oktiabrskiy = 4,

        [EnumMember (Value = "Partizanskiy")]
        [Description ("Партизанский")]
        Partizanskiy = 5,

        [EnumMember (Value = "Pervomaiskiy")]
        [Description ("Первомайский")]
        Pervomaiskiy = 6,

        [EnumMember (Value = "Sovetskiy")]
        [Description ("Советский")]
        Sovetskiy = 7,
        
        [EnumMember (Value = "Frunzenskiy")]
        [Description ("Фрунзенский")]
        Frunzenskiy = 8,
        
        [EnumMember (Value = "Centralniy")]
        [Description ("Центральный")]
        Centralniy = 9
    }
}
