/*
 * Warsaw metro stations in a 64-bit flags enum, laid out more simply than Metro. The 38 stations
 * take bits 0 to 37 in declaration order, and each Order rank is the bit plus one: Mlociny is bit
 * 0 and rank 1, Bemowo is bit 37 and rank 38. BlueLine and RedLine are composite masks, and Any
 * sets every station bit.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Bravetec.Common.Core.Attributes;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    [Flags]
    public enum MetroWarsaw : Int64
    {
        /// <summary>
        /// Default is 0 with no bits set, the value of an unset field.
        /// </summary>
        [EnumMember (Value = "Default")]
        [Description ("Default")]
        [Order (0)]
        Default = 0,

        [EnumMember (Value = "Mlociny")]
        [Description ("Młociny")]
        [Order (1)]
        Mlociny = 1 << 0,
        
        [EnumMember (Value = "Wawrzyszew")]
        [Description ("Wawrzyszew")]
        [Order (2)]
        Wawrzyszew = 1 << 1,

        [EnumMember (Value = "StareBielany")]
        [Description ("Stare Bielany")]
        [Order (3)]
        StareBielany = 1 << 2,

        [EnumMember (Value = "Slodowiec")]
        [Description ("Słodowiec")]
        [Order (4)]
        Slodowiec = 1 << 3,

        [EnumMember (Value = "Marymont")]
        [Description ("Marymont")]
        [Order (5)]
        Marymont = 1 << 4,

        [EnumMember (Value = "PlacWilsona")]
        [Description ("Plac Wilsona")]
        [Order (6)]
        PlacWilsona = 1 << 5,

        [EnumMember (Value = "DworzecGdanski")]
        [Description ("Dworzec Gdański")]
        [Order (7)]        
        DworzecGdanski = 1 << 6,

        [EnumMember (Value = "RatuszArsenal")]
        [Description ("Ratusz Arsenał")]
        [Order (8)]        
        RatuszArsenal = 1 << 7,

        /// <summary>
        /// Swietokrzyska (bit 8) lies inside BlueLine's range of bits 0–20 and is also ORed into
        /// RedLine. It is the only station in both masks.
        /// </summary>
        [EnumMember (Value = "Swietokrzyska")]
        [Description ("Swietokrzyska")]
        [Order (9)]        
        Swietokrzyska = 1 << 8,

        [EnumMember (Value = "Centrum")]
        [Description ("Centrum")]
        [Order (10)]        
        Centrum = 1 << 9,

        [EnumMember (Value = "Politechnika")]
        [Description ("Politechnika")]
        [Order (11)]        
        Politechnika = 1 << 10,

        [EnumMember (Value = "PoleMokotowskie")]
        [Description ("Pole Mokotowskie")]
        [Order (12)]        
        PoleMokotowskie = 1 << 11,

        [EnumMember (Value = "Raclawicka")]
        [Description ("Racławicka")]
        [Order (13)]        
        Raclawicka = 1 << 12,
        
        [EnumMember (Value = "Wierzbno")]
        [Description ("Wierzbno")]
        [Order (14)]        
        Wierzbno = 1 << 13,

        [EnumMember (Value = "Wilanowska")]
        [Description ("Wilanowska")]
        [Order (15)]        
        Wilanowska = 1 << 14,

        [EnumMember (Value = "Sluzew")]
        [Description ("Służew")]
        [Order (16)]        
        Sluzew = 1 << 15,

        [EnumMember (Value = "Ursynow")]
        [Description ("Ursynów")]
        [Order (17)]        
        Ursynow = 1 << 16,

        [EnumMember (Value = "Stoklosy")]
        [Description ("Stokłosy")]
        [Order (18)]        
        Stoklosy = 1 << 17,

        [EnumMember (Value = "Imielin")]
        [Description ("Imielin")]
        [Order (19)]        
        Imielin = 1 << 18,

        [EnumMember (Value = "Natolin")]
        [Description ("Natolin")]
        [Order (20)]        
        Natolin = 1 << 19,

        [EnumMember (Value = "Kabaty")]
        [Description ("Kabaty")]
        [Order (21)]        
        Kabaty = 1 << 20,

        [EnumMember (Value = "Brodno")]
        [Description ("Bródno")]
        [Order (22)]        
        Brodno = 1 << 21,

        [EnumMember (Value = "Kondratowicza")]
        [Description ("Kondratowicza")]
        [Order (23)]        
        Kondratowicza = 1 << 22,

        [EnumMember (Value = "Zacisze")]
        [Description ("Zacisze")]
        [Order (24)]        
        Zacisze = 1 << 23,

        [EnumMember (Value = "Trocka")]
        [Description ("Trocka")]
        [Order (25)]        
        Trocka = 1 << 24,

        [EnumMember (Value = "TargowekMieszkaniowy")]
        [Description ("Targówek Mieszkaniowy")]
        [Order (26)]        
        TargowekMieszkaniowy = 1 << 25,

        [EnumMember (Value = "Szwedzka")]
        [Description ("Szwedzka")]
        [Order (27)]        
        Szwedzka = 1 << 26,

        [EnumMember (Value = "DworzecWilenski")]
        [Description ("Dworzec Wileński")]
        [Order (28)]        
        DworzecWilenski = 1 << 27,

        [EnumMember (Value = "StadionNarodowy")]
        [Description ("Stadion Narodowy")]
        [Order (29)]        
        StadionNarodowy = 1 << 28,

        [EnumMember (Value = "CentrumNaukiKopernik")]
        [Description ("Centrum Nauki Kopernik")]
        [Order (30)]        
        CentrumNaukiKopernik = 1 << 29,

        [EnumMember (Value = "NowySwiatUniwersytet")]
        [Description ("Nowy Świat Uniwersytet")]
        [Order (31)]        
        NowySwiatUniwersytet = 1 << 30,

        /// <summary>
        /// From this member on, bits use 1L, because an int 1 &lt;&lt; 31 is negative and would set
        /// every upper bit when widened. The EnumMember string "RondoONZ" differs in case from the
        /// identifier RondoOnz, so name-based and EnumMember-based text do not match exactly.
        /// </summary>
        [EnumMember (Value = "RondoONZ")]
        [Description ("Rondo ONZ")]
        [Order (32)]        
        RondoOnz = 1L << 31,

        [EnumMember (Value = "RondoDaszynskiego")]
        [Description ("Rondo Daszyńskiego")]
        [Order (33)]        
        RondoDaszynskiego = 1L << 32,

        [EnumMember (Value = "Plocka")]
        [Description ("Płocka")]
        [Order (34)]        
        Plocka = 1L << 33,

        [EnumMember (Value = "Mlynow")]
        [Description ("Mlynow")]
        [Order (35)]        
        Mlynow = 1L << 34,
        
        [EnumMember (Value = "KsieciaJanusza")]
        [Description ("Księcia Janusza")]
        [Order (36)]        
        KsieciaJanusza = 1L << 35,

        [EnumMember (Value = "Ulrychow")]
        [Description ("Ulrychów")]
        [Order (37)]        
        Ulrychow = 1L << 36,

        [EnumMember (Value = "Bemowo")]
        [Description ("Bemowo")]
        [Order (38)]        
        Bemowo = 1L << 37,

        /// <summary>
        /// ORs bits 21 to 37 (Brodno through Bemowo, 17 stations) plus bit 8 for Swietokrzyska, 18
        /// stations in all. Its Description is the same Russian label as Metro.RedLine. Composite
        /// ranks here are 40, 50 and 70, with no 60.
        /// </summary>
        [EnumMember (Value = "RedLine")]
        [Description ("Красная ветка")]
        [Order (40)]      
        RedLine = 1L << 37 | 1L << 36 | 1L << 35 | 1L << 34 | 1L << 33 | 1L << 32 | 1L << 31 | 1L << 30 | 1L << 29 |
                  1L << 28 | 1L << 27 | 1L << 26 | 1L << 25 | 1L << 24 | 1L << 23 | 1L << 22 | 1L << 21 | 1L << 8,
        
        /// <summary>
        /// BlueLine = 2^21 − 1 = 2097151, which sets bits 0 to 20: the 21 stations from Mlociny to
        /// Kabaty. Because it is written as a range, every bit below 21 belongs to it.
        /// </summary>
        [EnumMember (Value = "BlueLine")]
        [Description ("Синяя ветка")]
        [Order (50)]      
        BlueLine = (1L << 21) - 1,

        /// <summary>
        /// Any = 2^38 − 1 = 274877906943, bits 0–37. BlueLine | RedLine equals Any, since the two
        /// masks cover bits 0–20 and 21–37, with bit 8 in both.
        /// </summary>
        [EnumMember (Value = "Any")]
        [Description ("Любое")]
        [Order (70)]      
        Any = (1L << 38) - 1
    }
}
