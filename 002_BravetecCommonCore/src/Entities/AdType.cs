/*
 * Kind of listing, serialized through EnumMember under its own member name; Default, at 0, is what
 * an unset field of this type holds.
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    public enum AdType
    {      
        [EnumMember (Value = "Default")]     
        Default = 0,
        
        [EnumMember (Value = "Rent")]      
        Rent = 1,
        
        [EnumMember (Value = "Sale")]     
        Sale = 2,

        [EnumMember (Value = "Short")]       
        Short = 3
    }
}
