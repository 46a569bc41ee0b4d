/*
 * Minsk sub-districts as an enum with implicit numbers running from Default 0 to Yugozapad 56.
 * Each member carries an EnumMember token of transliterated Latin text, which the data contract
 * serializer writes, and a Description holding the Russian name. The two strings are independent
 * of the identifier, so renaming a member leaves its serialized token unchanged. Reordering or
 * inserting members, however, changes the integers of every member after the change. Members after
 * Default broadly follow the alphabetical order of their Russian names rather than their Latin
 * identifiers.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Bravetec.Common.Core.Entities
{
    /// <summary>
    /// DataContract makes the serializer emit the EnumMember strings below, so stored or sent data
    /// depends on those exact tokens, including their case and underscores.
    /// </summary>
    [DataContract]
    public enum MinskSubDistrict
    {
        /// <summary>
        /// Default is 0, which is also what an unassigned MinskSubDistrict field holds.
        /// </summary>
        [EnumMember(Value = "Default")]
        [Description("Default")]
        Default,
        /// <summary>
        /// The first real sub-district has value 1. Its token joins three names with underscores,
        /// while the Description uses hyphens.
        /// </summary>
        [EnumMember(Value = "Akademia_Cheluskincev_Moskovskaya")]
        [Description("Академия-Челюскинцев-Московская")]
        Akademia_Cheluskincev_Moskovskaya,
        [EnumMember(Value = "Angarskaya")]
        [Description("Ангарская")]
        Angarskaya,
        [EnumMember(Value = "Baranovschina")]
        [Description("Барановщина")]
        Baranovschina,
        [EnumMember(Value = "Bolshaya_Slepianka")]
        [Description("Большая Слепянка")]
        Bolshaya_Slepianka,
        [EnumMember(Value = "Brilevichi")]
        [Description("Брилевичи")]
        Brilevichi,
        /// <summary>
        /// Vesninka (6) and Vesnianka (7) are separate members with close spellings, so check the
        /// Description before choosing one.
        /// </summary>
        [EnumMember(Value = "Vesninka")]
        [Description("Веснинка")]
        Vesninka,
        [EnumMember(Value = "Vesnianka")]
        [Description("Веснянка")]
        Vesnianka,
        [EnumMember(Value = "Vostok")]
        [Description("Восток")]
        Vostok,
        [EnumMember(Value = "Grushevka")]
        [Description("Грушевка")]
        Grushevka,
        [EnumMember(Value = "Dombrovka")]
        [Description("Домбровка")]
        Dombrovka,
        [EnumMember(Value = "Drazhnia")]
        [Description("Дражня")]
        Drazhnia,
        [EnumMember(Value = "Zapad")]
        [Description("Запад")]
        Zapad,
        [EnumMember(Value = "Zacen")]
        [Description("Зацень")]
        Zacen,
        [EnumMember(Value = "Zeleny_Lug")]
        [Description("Зеленый Луг")]
        Zeleny_Lug,
        [EnumMember(Value = "Zolotaya_Gorka")]
        [Description("Золотая Горка")]
        Zolotaya_Gorka,
        [EnumMember(Value = "Kamennaya_Gorka")]
        [Description("Каменная горка")]
        Kamennaya_Gorka,
        [EnumMember(Value = "Kaskad")]
        [Description("Каскад")]
        Kaskad,
        [EnumMember(Value = "Komarovka")]
        [Description("Комаровка")]
        Komarovka,
        [EnumMember(Value = "Krasnaya_Sloboda")]
        [Description("Красная слобода")]
        Krasnaya_Sloboda,
        [EnumMember(Value = "Krasny_Bor")]
        [Description("Красный бор")]
        Krasny_Bor,
        [EnumMember(Value = "Kuntsevschina")]
        [Description("Кунцевщина")]
        Kuntsevschina,
        [EnumMember(Value = "Kurasovschina")]
        [Description("Курасовщина")]
        Kurasovschina,
        [EnumMember(Value = "Lebiazhy")]
        [Description("Лебяжий")]
        Lebiazhy,
        [EnumMember(Value = "Loshitsa")]
        [Description("Лошица")]
        Loshitsa,
        [EnumMember(Value = "Malinovka")]
        [Description("Малиновка")]
        Malinovka,
        [EnumMember(Value = "Masukovschina")]
        [Description("Масюковщина")]
        Masukovschina,
        [EnumMember(Value = "Mayakovskogo")]
        [Description("Маяковского")]
        Mayakovskogo,
        [EnumMember(Value = "Mayak_Minska")]
        [Description("Маяк Минска")]
        Mayak_Minska,
        [EnumMember(Value = "Medvezhino")]
        [Description("Медвежино")]
        Medvezhino,
        [EnumMember(Value = "Minsk_Arena")]
        [Description("Минск Арена")]
        Minsk_Arena,
        [EnumMember(Value = "Minsk_Mir")]
        [Description("Минск Мир")]
        Minsk_Mir,
        [EnumMember(Value = "Mihalovo")]
        [Description("Михалово")]
        Mihalovo,
        [EnumMember(Value = "Novaya_Borovaya")]
        [Description("Новая Боровая")]
        Novaya_Borovaya,
        [EnumMember(Value = "Novinki")]
        [Description("Новинки")]
        Novinki,
        [EnumMember(Value = "Orlovskaya")]
        [Description("Орловская")]
        Orlovskaya,
        [EnumMember(Value = "Osmolovka")]
        [Description("Осмоловка")]
        Osmolovka,
        [EnumMember(Value = "Partizanskiy")]
        [Description("Партизанский")]
        Partizanskiy,
        [EnumMember(Value = "Petrovschina")]
        [Description("Петровщина")]
        Petrovschina,
        /// <summary>
        /// PrPushkina_Tivali is 39, and its token drops the punctuation and spacing found in its
        /// Description.
        /// </summary>
        [EnumMember(Value = "PrPushkina_Tivali")]
        [Description("Пр-т Пушкина - Тивали")]
        PrPushkina_Tivali,
        [EnumMember(Value = "Raduzhnyi")]
        [Description("Радужный")]
        Raduzhnyi,
        /// <summary>
        /// Rakovskoe_shosse is 41, and its token keeps a lowercase second part, unlike
        /// Severny_Poselok next to it. Anything comparing tokens as text sees that exact spelling.
        /// </summary>
        [EnumMember(Value = "Rakovskoe_shosse")]
        [Description("Раковское Шоссе")]
        Rakovskoe_shosse,
        [EnumMember(Value = "Severny_Poselok")]
        [Description("Северный поселок")]
        Severny_Poselok,
        [EnumMember(Value = "Selhozposelok")]
        [Description("Сельхозпоселок")]
        Selhozposelok,
        [EnumMember(Value = "Serebrianka")]
        [Description("Серебрянка")]
        Serebrianka,
        [EnumMember(Value = "Serova")]
        [Description("Серова")]
        Serova,
        [EnumMember(Value = "Slepianka")]
        [Description("Слепянка")]
        Slepianka,
        [EnumMember(Value = "Stepianka")]
        [Description("Степянка")]
        Stepianka,
        [EnumMember(Value = "Suharevo")]
        [Description("Сухарево")]
        Suharevo,
        /// <summary>
        /// The token capitalizes Poselok while the Description writes it in lowercase; only the
        /// token appears in serialized data.
        /// </summary>
        [EnumMember(Value = "Traktorozavodny_Poselok")]
        [Description("Тракторозаводный поселок")]
        Traktorozavodny_Poselok,
        [EnumMember(Value = "Tuchinka")]
        [Description("Тучинка")]
        Tuchinka,
        [EnumMember(Value = "Uruchie")]
        [Description("Уручье")]
        Uruchie,
        /// <summary>
        /// Centr (52) comes after Uruchie because the order follows the Cyrillic initials Ц and У,
        /// not the Latin C and U.
        /// </summary>
        [EnumMember(Value = "Centr")]
        [Description("Центр")]
        Centr,
        [EnumMember(Value = "Cna_Edkova")]
        [Description("Цна-Едкова")]
        Cna_Edkova,
        [EnumMember(Value = "Chizhovka")]
        [Description("Чижовка")]
        Chizhovka,
        [EnumMember(Value = "Chkalovskiy")]
        [Description("Чкаловский")]
        Chkalovskiy,
        /// <summary>
        /// Yugozapad is the last member, 56. Sub-districts appended after it leave all existing
        /// numbers unchanged.
        /// </summary>
        [EnumMember(Value = "Yugozapad")]
        [Description("Юго-Запад")]
        Yugozapad
    }
}
