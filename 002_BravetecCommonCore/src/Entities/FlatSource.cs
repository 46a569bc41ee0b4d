/*
 * Identifies the site a listing came from, with gaps between value groups: 1–9, then 10–12, then
 * 20–24, then 30. From 10 up, the EnumMember strings are domain names ending in .ge or .pl, so the
 * serialized text differs from the identifier; for example, Place is written as "place.ge".
 */
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    public enum FlatSource
    {      
        [EnumMember (Value = "Default")]     
        Default = 0,
       
        [EnumMember (Value = "Onliner")]      
        Onliner = 1,
       
        [EnumMember (Value = "Neagent")]      
        Neagent = 2,
       
        [EnumMember (Value = "Kufar")]      
        Kufar = 3,
       
        [EnumMember (Value = "Hataby")]      
        Hataby = 4,
       
        [EnumMember (Value = "KvartirantBy")]      
        KvartirantBy = 5,
       
        [EnumMember (Value = "Irr")]      
        Irr = 6,
       
        [EnumMember (Value = "Realt")]      
        Realt = 7,
       
        [EnumMember (Value = "Domovita")]      
        Domovita = 8,
       
        [EnumMember (Value = "GoHome")]      
        GoHome = 9,
       
        /// <summary>
        /// Renaming one of these members leaves EnumMember-based serialization unchanged. Editing
        /// its Value string changes the text that is written and the text that is read back.
        /// </summary>
        [EnumMember (Value = "place.ge")]
        Place = 10,

        [EnumMember (Value = "myhome.ge")]
        MyHome = 11,
        
        [EnumMember (Value = "ss.ge")]
        Ss = 12,
        
        [EnumMember (Value = "otodom.pl")]      
        Otodom = 20,
       
        [EnumMember (Value = "olx.pl")]      
        Olx = 21,
       
        [EnumMember (Value = "gethome.pl")]      
        GetHome = 22,
       
        [EnumMember (Value = "morizon.pl")]      
        Morizon = 23,

        [EnumMember (Value = "gratka.pl")]      
        Gratka = 24,

        /// <summary>
        /// Bravetec = 30 sits apart from the numbered site groups above.
        /// </summary>
        [EnumMember (Value = "bravetec")]      
        Bravetec = 30      
    }
}
