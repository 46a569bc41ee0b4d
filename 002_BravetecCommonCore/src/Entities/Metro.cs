/*
 * Metro stations packed into a 64-bit flags enum, where each station owns one bit from 0 to 34.
 * Every member carries an EnumMember string, a Russian Description and an Order rank. RedLine,
 * BlueLine and GreenLine OR together their stations' bits, and Any sets all 35. Members are listed
 * by Russian name, not by bit, so read a station's bit from its initializer, not from its place in
 * the list.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Bravetec.Common.Core.Attributes;

namespace Bravetec.Common.Core.Entities
{
    [DataContract]
    [Flags]
    public enum Metro : Int64
    {       
        /// <summary>
        /// Default is 0 with no bits set, which is also the value of an empty mask or an unset
        /// field.
        /// </summary>
        [EnumMember (Value = "Default")]
        [Description ("Default")]
        [Order (0)]
        Default = 0,
        
        /// <summary>
        /// Order ranks the 35 stations 1 to 35 with no repeats, independent of their bits. Ranks
        /// 1–14 are RedLine stations, 15–28 BlueLine and 29–35 GreenLine; the station on bit 17,
        /// which both Red and Blue contain, takes rank 8. The composites rank 40, 50 and 60, and
        /// Any ranks 70.
        /// </summary>
        [EnumMember (Value = "Aerodromanya")]
        [Description ("Аэродромная")]
        [Order (33)]
        Aerodromanya = 1 << 0,

        [EnumMember (Value = "Avtozavodskaya")]
        [Description ("Автозаводская")]
        [Order (13)]        
        Avtozavodskaya = 1 << 1,

        [EnumMember (Value = "Akademia")]
        [Description ("Академия Наук")]
        [Order (23)]        
        Akademia = 1 << 2,
        
        [EnumMember (Value = "BorisovskiyTrakt")]
        [Description ("Борисовский Тракт")]
        [Order (27)]        
        BorisovskiyTrakt = 1 << 3,

        /// <summary>
        /// Listed here by name, but holds bit 34, the highest station bit. A station added at bit
        /// 35 would fall outside Any unless Any is widened.
        /// </summary>
        [EnumMember (Value = "Vokzalnaya")]
        [Description ("Вокзальная")]
        [Order (31)]        
        Vokzalnaya = 1L << 34,
        
        [EnumMember (Value = "Vostok")]
        [Description ("Восток")]
        [Order (26)]        
        Vostok = 1 << 4,
        
        [EnumMember (Value = "Grushevka")]
        [Description ("Грушевка")]
        [Order (18)]        
        Grushevka = 1 << 5,
        
        [EnumMember (Value = "InstitutKultury")]
        [Description ("Институт Культуры")]
        [Order (19)]        
        InstitutKultury = 1 << 6,
        
        [EnumMember (Value = "KamennayaGorka")]
        [Description ("Каменная Горка")]
        [Order (1)]        
        KamennayaGorka = 1 << 7,
        
        [EnumMember (Value = "KovalskayaSloboda")]
        [Description ("Ковальская Слобода")]
        [Order (32)]        
        KovalskayaSloboda = 1 << 8,
        
        [EnumMember (Value = "Kuncevschina")]
        [Description ("Кунцевщина")]
        [Order (2)]        
        Kuncevschina = 1 << 9,
        
        [EnumMember (Value = "Malinovka")]
        [Description ("Малиновка")]
        [Order (15)]        
        Malinovka = 1 << 10,

        [EnumMember (Value = "Mihalovo")]
        [Description ("Михалово")]
        [Order (17)]        
        Mihalovo = 1 << 11,

        [EnumMember (Value = "Mogilyovskaya")]
        [Description ("Могилёвская")]
        [Order (14)]        
        Mogilyovskaya = 1 << 12,

        [EnumMember (Value = "Molodezhnaya")]
        [Description ("Молодёжная")]
        [Order (5)]        
        Molodezhnaya = 1 << 13,
        
        [EnumMember (Value = "Moskovskaya")]
        [Description ("Московская")]
        [Order (25)]        
        Moskovskaya = 1 << 14,
        
        [EnumMember (Value = "Nemiga")]
        [Description ("Немига")]
        [Order (7)]        
        Nemiga = 1 << 15,
        
        [EnumMember (Value = "NemorshanskiySad")]
        [Description ("Неморшанский Сад")]
        [Order (34)]        
        NemorshanskiySad = 1 << 16,
        
        [EnumMember (Value = "OktyabrskayaKupalovskaya")]
        [Description ("Октябрьская Купаловская")]
        [Order (8)]        
        OktyabrskayaKupalovskaya = 1 << 17,
        
        [EnumMember (Value = "ParkChelyuskincev")]
        [Description ("Парк Челюскинцев")]
        [Order (24)]        
        ParkChelyuskincev = 1 << 18,

        [EnumMember (Value = "Partizanskaya")]
        [Description ("Партизанская")]
        [Order (12)]        
        Partizanskaya = 1 << 19,

        [EnumMember (Value = "Pervomayskaya")]
        [Description ("Первомайская")]
        [Order (9)]        
        Pervomayskaya = 1 << 20,

        [EnumMember (Value = "Petrovschina")]
        [Description ("Петровщина")]
        [Order (16)]        
        Petrovschina = 1 << 21,

        [EnumMember (Value = "PlBogushevicha")]
        [Description ("Площадь Богушевича")]
        [Order (30)]        
        PlBogushevicha = 1 << 22,

        [EnumMember (Value = "PlLenina")]
        [Description ("Площадь Ленина")]
        [Order (20)]        
        PlLenina = 1 << 23,
        
        [EnumMember (Value = "PlPobedy")]
        [Description ("Площадь Победы")]
        [Order (21)]        
        PlPobedy = 1 << 24,

        [EnumMember (Value = "PlKolasa")]
        [Description ("Площадь Якуба Коласа")]
        [Order (22)]        
        PlKolasa = 1 << 25,
        
        [EnumMember (Value = "Proletarskaya")]
        [Description ("Пролетарская")]
        [Order (10)]        
        Proletarskaya = 1 << 26,
        
        [EnumMember (Value = "Pushkinskaya")]
        [Description ("Пушкинская")]
        [Order (4)]        
        Pushkinskaya = 1 << 27,

        [EnumMember (Value = "SluckiyGoscinec")]
        [Description ("Слуцкий Гостинец")]
        [Order (35)]        
        SluckiyGoscinec = 1 << 28,

        [EnumMember (Value = "Sportivnaya")]
        [Description ("Спортивная")]
        [Order (3)]        
        Sportivnaya = 1 << 29,
        
        [EnumMember (Value = "TraktorniyZavod")]
        [Description ("Тракторный Завод")]
        [Order (11)]        
        TraktorniyZavod = 1 << 30,
        
        /// <summary>
        /// From bit 31 upward the shift uses 1L. An int 1 &lt;&lt; 31 is negative and would
        /// sign-extend to a long with bits 31–63 all set; shifts up to 30 stay positive ints and
        /// widen unchanged.
        /// </summary>
        [EnumMember (Value = "Uruchje")]
        [Description ("Уручье")]
        [Order (28)]        
        Uruchje = 1L << 31,

        [EnumMember (Value = "Frunzenskaya")]
        [Description ("Фрунзенская")]
        [Order (6)]        
        Frunzenskaya = 1L << 32,

        [EnumMember (Value = "Jubilejnaya")]
        [Description ("Юбилейная")]
        [Order (29)]        
        Jubilejnaya = 1L << 33,
        
        /// <summary>
        /// ORs 14 station bits: 1, 7, 9, 12, 13, 15, 17, 19, 20, 26, 27, 29, 30 and 32. Bit 17
        /// (OktyabrskayaKupalovskaya) is also in BlueLine, so clearing RedLine from a mask also
        /// removes a BlueLine station.
        /// </summary>
        [EnumMember (Value = "RedLine")]
        [Description ("Красная ветка")]
        [Order (40)]      
        RedLine = 1L << 32 | 1L << 30 | 1L << 29 | 1L << 27 | 1L << 26 | 1L << 20 | 1L << 19 | 1L << 17 | 1L << 15 |
                  1L << 13 | 1L << 12 | 1L << 9 | 1L << 7 | 1L << 1,

        /// <summary>
        /// ORs 15 station bits: 2–6, 10, 11, 14, 17, 18, 21, 23–25 and 31.
        /// </summary>
        [EnumMember (Value = "BlueLine")]
        [Description ("Синяя ветка")]
        [Order (50)]      
        BlueLine = 1L << 31 | 1L << 25 | 1L << 24 | 1L << 23 | 1L << 21 | 1L << 18 | 1L << 17 | 1L << 14 | 1L << 11 |
                   1L << 10 | 1L << 6 | 1L << 5 | 1L << 4 | 1L << 3 | 1L << 2,
        
        /// <summary>
        /// ORs 7 bits: 0, 8, 16, 22, 28, 33 and 34. Together the three lines cover bits 0–34
        /// exactly, so RedLine | BlueLine | GreenLine equals Any.
        /// </summary>
        [EnumMember (Value = "GreenLine")]
        [Description ("Зелёная ветка")]
        [Order (60)]      
        GreenLine = 1L << 34 | 1L << 33 | 1L << 28 | 1L << 22 | 1L << 16 | 1L << 8 | 1L << 0,

        /// <summary>
        /// Any = 2^35 − 1 = 34359738367, which sets the low 35 bits, one for each station.
        /// </summary>
        [EnumMember (Value = "Any")]
        [Description ("Любое")]
        [Order (70)]      
        Any = (1L << 35) - 1
    }
}
