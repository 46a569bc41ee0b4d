/*
 * Normalizes raw listing text into typed values: it strips markup from descriptions, parses prices
 * and coordinates, reformats phone numbers into fixed grouped layouts for three country codes,
 * maps station, district and wall-material names or numeric codes onto the Metro, MinskDistrict
 * and WallMaterial enums, reshapes address strings and turns string ids into integers. Every
 * method is a stateless static helper, and the only shared state is two constant URL templates.
 * Some helpers build on others: Clean runs its replacement table through PregReplace,
 * GetDistrictFromAddress ends in ConvertToDistrict, FormatHatabyAddress relies on
 * NormalizeWhiteSpace, and the phone-list methods call the single-phone formatters once per
 * comma-separated piece.
 */
using Bravetec.Common.Core.Entities;

// ReSharper disable CheckNamespace
namespace Bravetec.Common.Core.Utils.Extensions
// ReSharper restore CheckNamespace
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class StringExtensions
    {
        /// <summary>
        /// Template filled by FormatKufarPhoto: {0} receives the first two characters of the image
        /// id and {1} the whole id.
        /// </summary>
        private const string KufarUrlFormat = "https://content.kufar.by/gallery/{0}/{1}.jpg";

        /// <summary>
        /// Alternative template chosen by FormatKufarPhoto when isYamsStorage is true; it takes the
        /// same two arguments.
        /// </summary>
        private const string KufarUrlYamsFormat =
            "https://yams.kufar.by/api/v1/kufar-ads/images/{0}/{1}.jpg?rule=gallery";

        /// <summary>
        /// Flattens HTML-ish description text into a single trimmed line: markup and entities are
        /// replaced first, then whitespace runs are collapsed.
        /// </summary>
        public static string Clean(this string input)
        {
            // Patterns run one after another as regular expressions, each on the previous output,
            // so brackets must be escaped; the two arrays are paired by position and must stay the
            // same length or PregReplace throws.
            input = PregReplace(input,
                new[]
                    {
                        "\n", "\t", "\r", "<br />", "<p>", "</p>", "<b>", "</b>", "</ul>", "<li>", "</li>", "&quot;",
                        "&nbsp;", @"\[", @"\]", "<еm>", "</еm>", "<br/>", "<strong>", "</strong>", "<ul>"
                    },
                new[]
                    {
                        " ", string.Empty, string.Empty, " ", " ", " ", " ", " ", " ", " ", " ", "\"", " ", string.Empty,
                        string.Empty, string.Empty, string.Empty, Environment.NewLine, string.Empty, string.Empty,
                        string.Empty
                    }, RegexOptions.None);

            // Collapses every run of whitespace, including the spaces produced by the tag
            // replacements above, into a single space.
            input = Regex.Replace(input, @"\s+", " ");

            input = input.Trim();

            return input;
        }

        /// <summary>
        /// Negated ordinal string.Contains, used throughout this class for readability.
        /// </summary>
        public static bool NotContains(this string input, string checkValue)
        {
            return !input.Contains(checkValue);
        }

        /// <summary>
        /// Sequence overload using LINQ Contains with the default equality comparer; FormatPhone
        /// uses it to check operator codes.
        /// </summary>
        public static bool NotContains<T>(this IEnumerable<T> input, T checkValue)
        {
            return !input.Contains(checkValue);
        }

        /// <summary>
        /// Returns a whole-number price, or 0 when nothing parses. Parsing uses the current
        /// culture, so a second attempt swaps dot for comma to cover cultures where comma is the
        /// decimal separator.
        /// </summary>
        public static float ConvertPrice(this string price)
        {
            float convertPrice = 0;

            // Keeps only digits, dots and commas, so "1 234.56 руб" becomes "1234.56".
            price = Regex.Replace(price, @"[^0-9.,]", "");

            // TryParse leaves floatPrice at 0 on failure, which the check below treats the same as
            // a parsed zero.
            float.TryParse(price, out var floatPrice);

            // A non-zero result is rounded to 0 decimals with banker's rounding, so 1234.56
            // becomes 1235 and 2.5 becomes 2.
            if (Math.Abs(floatPrice) > 1e-10)
            {
                convertPrice = (float)Math.Round(floatPrice, 0);
            }
            else
            {
                // Retry for comma-decimal cultures: "1234.56" becomes "1234,56" and parses as
                // 1234.56 there.
                price = price.Replace('.', ',');

                float.TryParse(price, out floatPrice);

                if (Math.Abs(floatPrice) > 1e-10)
                {
                    convertPrice = (float)Math.Round(floatPrice, 0);
                }
            }

            return convertPrice;
        }

        /// <summary>
        /// Reads only the first character as the room count, so "3-комн." gives 3, "10" gives 1 and
        /// a leading non-digit gives 0; an empty string throws from Substring.
        /// </summary>
        public static int ConvertToRoomSize(this string input)
        {
            int.TryParse(input.Substring(0, 1), out var result);
            return result;
        }

        /// <summary>
        /// Same single-digit read, but only after everything except digits, dots and commas is
        /// stripped, so "Комнат: 2" gives 2; input with no digit, dot or comma throws from
        /// Substring.
        /// </summary>
        public static int ConvertToRoomSizeWithReplace(this string input)
        {
            var replacedInput = Regex.Replace(input, @"[^0-9.,]", "");
            int.TryParse(replacedInput.Substring(0, 1), out var result);
            return result;
        }

        /// <summary>
        /// Returns a number in the form "+375 29 123-45-67", or null when the digits are too short,
        /// lack a "375" or "80" prefix, or carry an operator code outside the list below.
        /// </summary>
        public static string FormatPhone(this string phonesStr)
        {
            // All formatting works on digits only, so brackets, spaces and the plus sign are
            // discarded first.
            string lastNumbers = Regex.Replace(phonesStr, @"[^0-9]", string.Empty);
            string[] mobileCodeTwoNumbers = { "17", "25", "29", "33", "44" };

            string contract = string.Empty;
            // With more than five digits the two-digit operator code is checked: for "80291234567"
            // it sits at index 2, for "375291234567" at index 3, and both give "29".
            if (lastNumbers.Length > 5)
            {
                // Any number that does not start with "80" is assumed to carry the three-digit
                // "375" prefix here; other prefixes are rejected later.
                var operatorNumberIndex = lastNumbers.StartsWith("80") ? 2 : 3;
                contract = lastNumbers.Substring(operatorNumberIndex, 2);
                if (mobileCodeTwoNumbers.NotContains(contract))
                {
                    return null;
                }
            }

            // Minimum lengths: an "80" number needs at least 11 digits and a "375" number at least
            // 12, so "8029123456" (10 digits) returns null.
            if (string.IsNullOrEmpty(lastNumbers) || (lastNumbers.StartsWith("80") && lastNumbers.Length <= 10) || (lastNumbers.StartsWith("375") && lastNumbers.Length <= 11) || (contract == "17" && lastNumbers.Length < 11))
            {
                return null;
            }

            // The country or trunk prefix is removed so both forms reduce to the same national
            // digits before "+375" is put back.
            if (lastNumbers.StartsWith("375"))
            {
                lastNumbers = lastNumbers.Remove(0, 3);
            }
            else if (lastNumbers.StartsWith("80"))
            {
                lastNumbers = lastNumbers.Remove(0, 2);
            }
            else return null;

            lastNumbers = lastNumbers.Insert(0, "+375");
            // Each Insert position counts the characters already added: "+375291234567" becomes
            // "+375 291234567", then "+375 29 1234567", "+375 29 123-4567" and "+375 29
            // 123-45-67".
            return lastNumbers.Insert(4, " ").Insert(7, " ").Insert(11, "-").Insert(14, "-");
        }

        /// <summary>
        /// Formats a number with the 995 country code as "+995 555-123-456", or returns null for
        /// raw input under 7 characters. The length tests run on the raw text, before non-digits
        /// are stripped, so separators count toward them.
        /// </summary>
        public static string FormatPhoneGe(this string phonesStr)
        {
            // Inputs shorter than 7 characters are rejected before any other work.
            if (phonesStr.Length < 7)
            {
                return null;
            }

            // Raw input of 9 characters or fewer is treated as a national number and receives the
            // "995" prefix, so "555123456" becomes "995555123456".
            if (phonesStr.Length <= 9)
            {
                phonesStr = phonesStr.Insert(0, "995");
            }

            string lastNumbers = Regex.Replace(phonesStr, @"[^0-9]", string.Empty);

            // Only exactly 12 digits get the leading "+"; with any other count no "+" is added and
            // the groups below start one character earlier.
            if (lastNumbers.Length == 12)
            {
                lastNumbers = lastNumbers.Insert(0, "+");
            }

            // Trace for "+995555123456": a space at 4 gives "+995 555123456", a dash at 8 gives
            // "+995 555-123456", a dash at 12 gives "+995 555-123-456".
            return lastNumbers.Insert(4, " ").Insert(8, "-").Insert(12, "-");
        }

        /// <summary>
        /// Formats a number with the 48 country code as "+48 600-123-456", or returns null for raw
        /// input under 7 characters.
        /// </summary>
        public static string FormatPhonePl(this string phonesStr)
        {
            if (phonesStr.Length < 7)
            {
                return null;
            }

            var formattedPhone = Regex.Replace(phonesStr, @"[^0-9]", string.Empty);

            // A 9-digit national number gets the "48" country code; other lengths are used as they
            // are.
            if (formattedPhone.Length == 9)
            {
                formattedPhone = formattedPhone.Insert(0, "48");
            }

            // Trace for "600123456": "48600123456" becomes "+48600123456", then "+48 600123456",
            // "+48 600-123456" and "+48 600-123-456".
            return formattedPhone.Insert(0, "+").Insert(3, " ").Insert(7, "-").Insert(11, "-");
        }

        /// <summary>
        /// Parses with the current culture and treats the value as hundredths, so "12345" becomes
        /// 123.45 and rounds to 123; unparsable text or zero yields 0.
        /// </summary>
        public static float ConvertKufarPrice(this string price)
        {
            float convertPrice = 0;

            float.TryParse(price, out var floatPrice);

            if (Math.Abs(floatPrice) > 1e-10)
            {
                // The division happens before rounding, so "12350" gives 123.5, which banker's
                // rounding turns into 124.
                convertPrice = (float)Math.Round(floatPrice / 100, 0);
            }

            return convertPrice;
        }

        /// <summary>
        /// Splits a comma-separated list and formats each piece with FormatKufarPhone. Null or
        /// empty input yields an empty list rather than null.
        /// </summary>
        public static List<string> FormatKufarPhones(this string phonesStr)
        {
            List<string> phones = new List<string>();

            if (string.IsNullOrEmpty(phonesStr))
            {
                return phones;
            }

            // Pieces are not trimmed, so any space after a comma stays at the front of that piece
            // and shifts the inserted separators.
            if (phonesStr.Contains(","))
            {
                string[] splittedPhones = phonesStr.Split(',');
                phones.AddRange(splittedPhones.Select(FormatKufarPhone));
            }
            else
            {
                phones.Add(FormatKufarPhone(phonesStr));
            }

            return phones;
        }

        /// <summary>
        /// Returns null for any value containing "noimage.png"; otherwise it builds the image URL
        /// from the chosen template. Values shorter than two characters throw from Substring.
        /// </summary>
        public static string FormatKufarPhoto(this string value, bool isYamsStorage)
        {
            return value.Contains("noimage.png")
                       ? null
                       : string.Format(isYamsStorage ? KufarUrlYamsFormat : KufarUrlFormat, value.Substring(0, 2), value);
        }

        /// <summary>
        /// Maps a station name or numeric code to Metro after lowercasing (current culture) and
        /// trimming. Matching is exact, so alternative spellings such as "ё" and "е", or names with
        /// a year suffix, each need their own case. The code "1" and the "no metro nearby"
        /// phrasings map to Metro.Default, and several stations have a name case but no numeric
        /// code.
        /// </summary>
        public static Metro ConvertToMetro(this string value)
        {
            switch (value.ToLower().Trim())
            {
                case "1":
                case "рядом нет метро":
                case "слуцкий гостинец (2023)":
                case "нет метро рядом":
                    return Metro.Default;
                case "аэродромная":
                case "аэродромная (2023)":
                    return Metro.Aerodromanya;
                case "2":
                case "автозаводская":
                    return Metro.Avtozavodskaya;
                case "3":
                case "академия наук":
                    return Metro.Akademia;
                case "4":
                case "борисовский тракт":
                    return Metro.BorisovskiyTrakt;
                case "5":
                case "восток":
                    return Metro.Vostok;
                case "6":
                case "грушевка":
                    return Metro.Grushevka;
                case "7":
                case "институт культуры":
                    return Metro.InstitutKultury;
                case "8":
                case "каменная горка":
                    return Metro.KamennayaGorka;
                case "ковальская слобода":
                    return Metro.KovalskayaSloboda;
                case "9":
                case "кунцевщина":
                    return Metro.Kuncevschina;
                case "10":
                case "малиновка":
                    return Metro.Malinovka;
                case "11":
                case "михалово":
                    return Metro.Mihalovo;
                case "12":
                case "могилевская":
                    return Metro.Mogilyovskaya;
                case "13":
                case "молодёжная":
                case "молодежная":
                    return Metro.Molodezhnaya;
                case "14":
                case "московская":
                    return Metro.Moskovskaya;
                case "15":
                case "немига":
                    return Metro.Nemiga;
                case "Неморшанский сад":
                case "неморшанский cад":
                case "неморшанский сад (2023)":
                case "неморшанский сад":
                    return Metro.NemorshanskiySad;
                case "16":
                case "купаловская":
                case "октябрьская":
                case "октябрьская (купаловская)":
                case "купаловская (октябрьская)":
                    return Metro.OktyabrskayaKupalovskaya;
                case "17":
                case "парк челюскинцев":
                    return Metro.ParkChelyuskincev;
                case "18":
                case "партизанская":
                    return Metro.Partizanskaya;
                case "19":
                case "первомайская":
                    return Metro.Pervomayskaya;
                case "20":
                case "петровщина":
                    return Metro.Petrovschina;
                case "площадь богушевича":
                case "площадь франтишка богушевича":
                    return Metro.PlBogushevicha;
                case "21":
                case "независимости пл.":
                case "ленина пл.":
                case "площадь ленина":
                case "вокзальная":
                    return Metro.PlLenina;
                case "22":
                case "победы пл.":
                case "площадь победы":
                    return Metro.PlPobedy;
                case "23":
                case "якуба коласа пл.":
                case "площадь якуба коласа":
                    return Metro.PlKolasa;
                case "24":
                case "пролетарская":
                    return Metro.Proletarskaya;
                case "25":
                case "пушкинская":
                    return Metro.Pushkinskaya;
                case "слуцкий гостинец":
                    return Metro.SluckiyGoscinec;
                case "26":
                case "спортивная":
                    return Metro.Sportivnaya;
                case "27":
                case "тракторный завод":
                    return Metro.TraktorniyZavod;
                case "28":
                case "уручье":
                    return Metro.Uruchje;
                case "29":
                case "фрунзенская":
                    return Metro.Frunzenskaya;
                case "юбилейная":
                case "юбилейная площадь":
                    return Metro.Jubilejnaya;
                default:
                    // Unknown text throws NotSupportedException carrying the lowercased value, so
                    // any new source value needs a case before it can be processed.
                    throw new NotSupportedException(value.ToLower() + " metro is not supported");
            }
        }

        /// <summary>
        /// Unknown names fall back to Default, so this throws only on null.
        /// </summary>
        public static MinskDistrict ConvertToDistrict(this string value)
        {
            // Numeric codes 22 to 30 and Belarusian Latin transliterations are accepted alongside
            // the Russian names.
            switch (value.ToLower().TrimStart().TrimEnd())
            {
                case "zavodski":
                case "заводской":
                case "26":
                    return MinskDistrict.Zavodskoy;
                case "lieninski":
                case "ленинский":
                case "27":
                    return MinskDistrict.Leninskiy;
                case "maskoŭski":
                case "moskovskiy":
                case "московский":
                case "29":
                    return MinskDistrict.Moskovskiy;
                case "октябрьский":
                case "kastryčnicki":
                case "сокол":
                case "28":
                    return MinskDistrict.Oktiabrskiy;
                case "партизанский":
                case "partyzanski":
                case "25":
                    return MinskDistrict.Partizanskiy;
                case "первомайский":
                case "pieršamajski":
                case "24":
                    return MinskDistrict.Pervomaiskiy;
                case "saviecki":
                case "советский":
                case "23":
                    return MinskDistrict.Sovetskiy;
                case "фрунзенский":
                case "frunzienski":
                case "30":
                    return MinskDistrict.Frunzenskiy;
                case "centraĺny":
                case "central'nyj":
                case "центральный":
                case "22":
                    return MinskDistrict.Centralniy;
                // These explicit non-city or suburb names return the same value as the default
                // branch; they list inputs known to occur.
                case "другие города":
                case "фаниполь":
                case "минский":
                case "минский район":
                    return MinskDistrict.Default;
                default:
                    return MinskDistrict.Default;
            }
        }

        /// <summary>
        /// Maps a wall-material name or numeric code to WallMaterial after lowercasing and
        /// trimming. Only "1", "2", "4" and "10" are numeric codes, so brick and wooden walls are
        /// matched by name alone.
        /// </summary>
        public static WallMaterial ConvertToWallMaterial(this string value)
        {
            switch (value.ToLower().TrimStart().TrimEnd())
            {
                case "4":
                case "блок-комнаты":
                case "силикатные блоки":
                case "силикатно-блочный":
                case "блочный":
                    return WallMaterial.Block;
                case "1":
                case "панельный":
                    return WallMaterial.Panel;
                case "кирпичный":
                    return WallMaterial.Brick;
                case "2":
                case "монолитный":
                case "мк":
                case "монолитно-блочный":
                case "монолитно-каркасный":
                    return WallMaterial.Monolit;
                case "10":
                case "каркасно-блочный":
                case "каркасный":
                    return WallMaterial.FrameBlock;
                case "бревенчатый":
                    return WallMaterial.Wood;
                // Unlike ConvertToDistrict, unknown values throw NotSupportedException here
                // instead of falling back to a default.
                default:
                    throw new NotSupportedException(value.ToLower() + " WallMaterial is not supported");
            }
        }

        /// <summary>
        /// Removes the word "район" together with the word before it. "Минск, Фрунзенский район,
        /// ул. Ленина 5" becomes "Минск, ул. Ленина 5 ", with a trailing space because every kept
        /// word is appended with a space after it.
        /// </summary>
        public static string RemoveDistrictFromAddress(this string value)
        {
            if (value.NotContains("район")) return value;

            var resultString = new StringBuilder();
            List<string> addressParts = value.Split(' ').ToList();
            // Words are split on single spaces only, so the marker must appear exactly as "район"
            // or "район,"; a token like "районе" is not found.
            int index = addressParts.IndexOf("район");

            if (index == -1)
            {
                index = addressParts.IndexOf("район,");
            }

            // When neither form is found the index is -1, both exclusions (-2 and -1) match no
            // position, and the input is returned rejoined word by word with a trailing space.
            for (int i = 0; i < addressParts.Count; i++)
            {
                if (i != index - 1 && i != index)
                {
                    resultString.Append(addressParts[i] + " ");
                }
            }

            return resultString.ToString();
        }

        /// <summary>
        /// Rewrites an address into short street abbreviations without country, city prefix or
        /// house marker. For "г. Минск, улица Ленина, д. 5" the steps yield "Минск, Ленина, 5".
        /// Null is returned unchanged, and the order of replacements matters because later patterns
        /// see earlier output.
        /// </summary>
        public static string CleanAddress(this string value, bool replaceWithComma = false, bool insertCommaBeforeHouse = false, bool replaceUl = false)
        {
            if (value == null)
            {
                return value;
            }

            // "улица" becomes "ул." first, so the later " ул." replacement also handles the
            // spelled-out form.
            value = value.Replace("улица", "ул.");
            value = value.Replace("г. ", string.Empty);
            value = value.Replace("., д.", ", ");
            value = value.Replace("корп.", "к. ");
            value = value.Replace(" ул,", ",");
            if (replaceUl)
            {
                value = value.Replace(" ул", "");
            }
            value = value.Replace(" просп,", " пр-т,");
            // The comma and dotted forms of " просп" are rewritten to " пр-т" on the lines around
            // this one; this regex turns a bare " просп" that is followed by neither a word
            // character nor a dot into " пр".
            value = Regex.Replace(value, @" просп(?![\w.])", " пр");
            value = value.Replace(" просп.,", " пр-т,");
            value = value.Replace(" просп. ", " пр-т ");
            value = value.Replace(" проспект ", " пр-т ");
            value = value.Replace(" д.", string.Empty);
            value = value.Replace("Беларусь, ", string.Empty);
            // replaceWithComma turns " ул." into a separator ("Минск ул. Ленина" becomes "Минск,
            // Ленина"); otherwise the abbreviation is just dropped.
            value = value.Replace(" ул.", replaceWithComma ? ", " : string.Empty);
            // Ensures a space after the last comma. With no comma the index is -1, so a space is
            // inserted at position 0 and the final Trim removes it again.
            var indexOfComma = value.LastIndexOf(',');
            if (value.Length > indexOfComma + 1 && value[indexOfComma + 1] != ' ')
            {
                value = value.Insert(indexOfComma + 1, " ");
            }

            // Only one trailing comma is removed; a comma followed by a space at the end is left
            // for Trim to expose.
            if (value.EndsWith(","))
            {
                value = value.Remove(value.Length - 1, 1);
            }

            // Puts a comma before the last word, normally the house number: "Минск, Ленина 5"
            // becomes "Минск, Ленина, 5". Skipped when there is no comma past position 0, no space,
            // or one already precedes that word.
            if (insertCommaBeforeHouse)
            {
                var index = value.LastIndexOf(",", StringComparison.InvariantCulture);
                if (index > 0 && value.LastIndexOf(' ') > 0 && value[value.LastIndexOf(' ') - 1] != ',')
                {
                    value = value.Insert(value.LastIndexOf(' '), ",");
                }
            }

            return value.Trim();
        }

        /// <summary>
        /// Finds the word before "район" or "район," and converts it with ConvertToDistrict.
        /// "Минск, Фрунзенский район, ул. Ленина" gives MinskDistrict.Frunzenskiy.
        /// </summary>
        public static MinskDistrict GetDistrictFromAddress(this string value)
        {
            // Without the marker there is nothing to look up, so the default district is returned
            // at once.
            if (value.NotContains("район")) return MinskDistrict.Default;
            
            var resultString = new StringBuilder();
            var addressParts = value.Split(' ').ToList();
            var index = addressParts.IndexOf("район");

            if (index == -1)
            {
                index = addressParts.IndexOf("район,");
            }

            // The loop only picks the element at index - 1. When the marker is missing or is the
            // first word, that index is negative, nothing is appended, and the empty string maps
            // to MinskDistrict.Default.
            for (var i = 0; i < addressParts.Count; i++)
            {
                if (i == index - 1)
                {
                    resultString.Append(addressParts[i] ?? "");
                    break;
                }
            }

            // ConvertToDistrict lowercases and trims, so capitalized words such as "Фрунзенский"
            // still match.
            return resultString.ToString().ConvertToDistrict();
        }

        /// <summary>
        /// Gives protocol-relative links ("//host/img.jpg") an explicit "http:" scheme; other
        /// values pass through unchanged.
        /// </summary>
        public static string FormatPhotoUrl(this string value)
        {
            return value.StartsWith("//") ? value.Insert(0, "http:") : value;
        }

        /// <summary>
        /// Formats each comma-separated piece with FormatNeagentPhone. Pieces that fail validation
        /// become null entries, so the list can contain nulls; null input throws on Contains.
        /// </summary>
        public static List<string> FormatNeagentPhones(this string phonesStr)
        {
            List<string> phones = new List<string>();

            if (phonesStr.Contains(","))
            {
                string[] splittedPhones = phonesStr.Split(',');
                phones.AddRange(splittedPhones.Select(FormatNeagentPhone));
            }
            else
            {
                phones.Add(FormatNeagentPhone(phonesStr));
            }

            return phones;
        }

        /// <summary>
        /// Drops the final character, such as a trailing slash, and returns the text after the last
        /// remaining "/": ".../flat/12345/" gives "12345". Without a slash the whole string minus
        /// its last character is returned; empty input throws.
        /// </summary>
        public static string FormatHatabyId(this string value)
        {
            string cleanValue = value.Substring(0, value.Length - 1);
            int startIndex = cleanValue.LastIndexOf("/", StringComparison.InvariantCulture) + 1;
            return cleanValue.Substring(startIndex, cleanValue.Length - startIndex);
        }

        /// <summary>
        /// Extracts the street part of a listing title for a supported region. For rooms it takes
        /// the text between "по" and the region's locative phrase; for flats it takes everything
        /// after the first line break. Regions outside the six city cases throw
        /// NotSupportedException.
        /// </summary>
        public static string FormatHatabyAddress(this string value, bool isRoom, Region region)
        {
            string regionFormat;
            string regionCenter;

            switch (region)
            {
                case Region.Minsk:
                    regionFormat = "в Минске";
                    regionCenter = "Минск";
                    break;
                case Region.Brest:
                    regionFormat = "в Бресте";
                    regionCenter = "Брест";
                    break;
                case Region.Vitebsk:
                    regionFormat = "в Витебске";
                    regionCenter = "Витебск";
                    break;
                case Region.Grodno:
                    regionFormat = "в Гродно";
                    regionCenter = "Гродно";
                    break;
                case Region.Gomel:
                    regionFormat = "в Гомеле";
                    regionCenter = "Гомель";
                    break;
                case Region.Mogilev:
                    regionFormat = "в Могилеве";
                    regionCenter = "Могилёв";
                    break;
                default:
                    throw new NotSupportedException($"{region} is not supported yet");
            }

            if (isRoom)
            {
                // A '$' anywhere after the first character makes the method return only the region
                // center's name.
                if (value.IndexOf('$') > 0)
                {
                    return regionCenter;
                }

                // "Комната по ул. Ленина, 5 в Минске" gives "ул. Ленина, 5": the start is just
                // past "по", the end is the locative phrase, and the slice is trimmed,
                // whitespace-normalized and stripped of spaces before commas.
                var startIndex = value.IndexOf("по", StringComparison.InvariantCulture) + 2;
                var endIndex = value.IndexOf(regionFormat, StringComparison.InvariantCulture);
                return Regex.Replace(NormalizeWhiteSpace(value.Substring(startIndex, endIndex - startIndex).Trim()), " *,", ",");
            }

            // The "+ 2" skips the newline and one more character. With no newline IndexOf returns
            // -1, so the slice starts at index 1 and the first character is dropped.
            var startIndexFlat = value.IndexOf("\n", StringComparison.InvariantCulture) + 2;

            var resultValue = value.Substring(startIndexFlat, value.Length - startIndexFlat).Trim();

            // A leading "на " is removed so the result begins with the street itself.
            if (resultValue.StartsWith("на "))
            {
                resultValue = resultValue.Remove(0, 3);
            }

            // Collapses whitespace runs and removes any spaces before commas, turning "Ленина ,
            // 5" into "Ленина, 5".
            return Regex.Replace(NormalizeWhiteSpace(resultValue), " *,", ",");
        }

        /// <summary>
        /// Collapses each whitespace run into a single space and drops leading whitespace, but
        /// keeps one trailing space: "  a \t\n b " becomes "a b ". Null or empty input gives an
        /// empty string.
        /// </summary>
        private static string NormalizeWhiteSpace(this string input)
        {
            if (String.IsNullOrEmpty(input))
                return String.Empty;

            int current = 0;
            var output = new char[input.Length];
            var skipped = false;

            // The output buffer is sized to the input, which is enough because each input
            // character produces at most one output character.
            foreach (var c in input)
            {
                if (Char.IsWhiteSpace(c))
                {
                    if (!skipped)
                    {
                        // The current > 0 test keeps leading whitespace out of the result; later
                        // runs write one space and set skipped so the rest of the run is ignored.
                        if (current > 0)
                            output[current++] = ' ';

                        skipped = true;
                    }
                }
                else
                {
                    skipped = false;
                    output[current++] = c;
                }
            }

            // Only the filled part of the buffer becomes the result string.
            return new string(output, 0, current);
        }

        /// <summary>
        /// The RemoveAll helpers each strip characters with one regex character class; none of them
        /// handles a minus sign, so signs are removed along with other non-kept characters.
        /// </summary>
        public static string RemoveAllExceptDigits(this string price)
        {
            return Regex.Replace(price, @"[^0-9]", string.Empty);
        }

        public static string RemoveAllDigits(this string price)
        {
            return Regex.Replace(price, @"[0-9]", string.Empty);
        }

        public static string RemoveAllExceptDigitsAndDot(this string price)
        {
            return Regex.Replace(price, @"[^0-9.]", string.Empty);
        }

        public static string RemoveAllExceptDigitsAndComma(this string price)
        {
            return Regex.Replace(price, @"[^0-9,]", string.Empty);
        }

        public static string RemoveAllExceptDigitsAndPlus(this string price)
        {
            return Regex.Replace(price, @"[^0-9+]", string.Empty);
        }

        /// <summary>
        /// Applies pattern[i] -&gt; replacements[i] as regular expressions, in array order and one
        /// after another, so each replacement can affect what later patterns match.
        /// </summary>
        private static string PregReplace(string input, IReadOnlyList<string> pattern, IReadOnlyList<string> replacements, RegexOptions options = RegexOptions.None)
        {
            // Unequal array lengths would pair patterns with the wrong replacements, so they are
            // rejected before any replacement runs.
            if (replacements.Count != pattern.Count)
            {
                throw new ArgumentException("Replacement and Pattern Arrays must be balanced");
            }

            for (var i = 0; i < pattern.Count; i++)
            {
                input = Regex.Replace(input, pattern[i], replacements[i], options);
            }

            return input;
        }

        /// <summary>
        /// Drops the last four characters, such as a currency suffix, and parses the rest with the
        /// current culture: "1500 руб" gives 1500. A failed parse returns 0; input shorter than
        /// four characters throws.
        /// </summary>
        public static float ConvertIrrPrice(this string price)
        {
            string convertedPrice = price.Substring(0, price.Length - 4);
            float.TryParse(convertedPrice, out var floatPrice);

            return floatPrice;
        }

        public static string RemoveSymbol(this string value, char symbol)
        {
            return value.Replace(symbol.ToString(), string.Empty);
        }

        public static string RemoveText(this string value, string text)
        {
            return value.Replace(text, string.Empty);
        }

        /// <summary>
        /// Parses a latitude or longitude with either decimal separator and rounds it to 5
        /// decimals, so "53,90234567" gives 53.90235. Any sign is stripped with the other non-digit
        /// characters, so the result is never negative.
        /// </summary>
        public static double FormatCoordinate(this string value)
        {
            // The comma is turned into a dot before filtering, otherwise the filter would drop it
            // and merge the integer and fractional digits.
            value = value.Replace(",", ".").RemoveAllExceptDigitsAndDot();

            // One trailing dot is removed so "53." parses as 53.
            if (value.EndsWith("."))
            {
                value = value.Remove(value.Length - 1, 1);
            }

            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var coordinate))
            {
                return Math.Round(coordinate, 5);
            }

            // Reached only when TryParse failed, for example on empty text or "1.2.3";
            // double.Parse then throws FormatException with the same input.
            return Math.Round(double.Parse(value, CultureInfo.InvariantCulture), 5);
        }

        /// <summary>
        /// Turns relative post dates into absolute ones using the local clock: "вчера в 14:30"
        /// becomes yesterday's date in yyyy-MM-dd form followed by " 14:30". The "поднято" marker
        /// is removed first.
        /// </summary>
        public static string FormatNeagentDate(this string value)
        {
            if (value.Contains("поднято"))
            {
                value = value.RemoveText("поднято ").Trim();
            }

            if (value.Contains("вчера"))
            {
                // Only the phrase "вчера в" is replaced; a bare "вчера" passes the Contains test
                // but is left unchanged.
                value = value.Replace("вчера в", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            }

            if (value.Contains("сегодня"))
            {
                value = value.Replace("сегодня в", DateTime.Today.ToString("yyyy-MM-dd"));
            }

            return value;
        }

        /// <summary>
        /// Uppercases the first character with invariant rules and keeps the rest as is; an empty
        /// string throws IndexOutOfRangeException.
        /// </summary>
        public static string FirstSymbolToUpperCase(this string value)
        {
            return char.ToUpper(value[0], CultureInfo.InvariantCulture) + value.Substring(1);
        }

        /// <summary>
        /// Returns the text before the first occurrence of val, or the whole string when val is
        /// absent: "Ленина 5, Минск" with ',' gives "Ленина 5".
        /// </summary>
        public static string ExtractFromStartByCharIndex(this string value, char val)
        {
            return value.IndexOf(val) < 0 ? value : value.Substring(0, value.IndexOf(val));
        }

        /// <summary>
        /// Returns the text after the last occurrence of val; when val is absent LastIndexOf gives
        /// -1, the start becomes 0 and the whole string is returned.
        /// </summary>
        public static string ExtractFromEndByCharIndex(this string value, char val)
        {
            int startIndex = value.LastIndexOf(val) + 1;
            int length = value.Length - startIndex;

            return value.Substring(startIndex, length);
        }

        /// <summary>
        /// Returns the text between the first start and the first end character, so "Цена (100)
        /// руб" with '(' and ')' gives "100". If end comes before start, the length is negative and
        /// Substring throws.
        /// </summary>
        public static string Extract(this string value, char start, char end)
        {
            int startIndex = value.IndexOf(start) + 1;
            int endIndex = value.IndexOf(end);

            int length = endIndex - startIndex;

            return value.Substring(startIndex, length);
        }

        /// <summary>
        /// Like Extract, but ends at the last end character, so nested or repeated closers stay
        /// inside the result.
        /// </summary>
        public static string ExtractByLastIndex(this string value, char start, char end)
        {
            int startIndex = value.IndexOf(start) + 1;
            int endIndex = value.LastIndexOf(end);

            int length = endIndex - startIndex;

            return value.Substring(startIndex, length);
        }

        /// <summary>
        /// Extension methods are static calls, so both of these helpers also work on a null
        /// receiver and report it as empty.
        /// </summary>
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Trims trailing backslashes and keeps everything up to and including the last backslash:
        /// "C:\a\b\" gives "C:\a\". A path without a backslash gives an empty string.
        /// </summary>
        public static string GetRootPath(this string value)
        {
            string folderPath = value.TrimEnd('\\');
            folderPath = folderPath.Substring(0, folderPath.LastIndexOf('\\') + 1);
            return folderPath;
        }

        /// <summary>
        /// Companion to GetRootPath that keeps the last segment instead: "C:\a\b\" gives "b", and a
        /// path without a backslash is returned whole.
        /// </summary>
        public static string GetFolderName(this string value)
        {
            string folderPath = value.TrimEnd('\\');
            folderPath = folderPath.Remove(0, folderPath.LastIndexOf('\\') + 1);
            return folderPath;
        }

        /// <summary>
        /// Rearranges an address so the city comes first and optionally puts a comma before the
        /// house number. Any exception along the way, such as a missing comma in the city search,
        /// returns the input unchanged.
        /// </summary>
        public static string FormatAddress(this string value, bool insertCommaBeforeHouse = false)
        {
            try
            {
                if (value == "-")
                {
                    return value;
                }

                string cleanValue = value;

                bool isSpbAddress = false;

                // This index comes from the untouched input and is reused by the later branches
                // even after cleanValue changes.
                var lastCommaIndex = cleanValue.LastIndexOf(",", StringComparison.InvariantCulture);

                // With a comma after position 0 and no "область", the last comma segment is moved
                // to the front: "ул. Ленина 5, Минск" becomes "Минск, ул. Ленина 5", and the flag
                // set here makes the house-number step below simply cut after the last digit.
                if (lastCommaIndex > 0 && cleanValue.NotContains("область"))
                {
                    string region = cleanValue.ExtractFromEndByCharIndex(',').Trim();
                    cleanValue = cleanValue.Substring(0, lastCommaIndex);
                    cleanValue = cleanValue.Insert(0, region + ", ");
                    isSpbAddress = true;
                }

                // An input without commas gets a comma before its first and its last space: "Минск
                // Ленина 5" becomes "Минск, Ленина 5" and then "Минск, Ленина, 5".
                if (lastCommaIndex < 0 && cleanValue.IndexOf(' ') > 0)
                {
                    cleanValue = cleanValue.Insert(cleanValue.IndexOf(' '), ",");
                    cleanValue = cleanValue.Insert(cleanValue.LastIndexOf(' '), ",");
                }

                // Both operands are always evaluated here; a comma goes before the last space,
                // turning "Минск, ул. Ленина 5" into "Минск, ул. Ленина, 5".
                if (lastCommaIndex > 0 & insertCommaBeforeHouse)
                {
                    cleanValue = cleanValue.Insert(cleanValue.LastIndexOf(' '), ",");
                }

                // The house number is taken as the last digit in the text; the branch below runs
                // only when at least three characters follow it.
                int lastNumberIndex = cleanValue.LastIndexOfAny("0123456789".ToCharArray());

                if (lastNumberIndex > 0 && cleanValue.Length - lastNumberIndex > 3)
                {
                    if (isSpbAddress)
                    {
                        cleanValue = cleanValue.Substring(0, lastNumberIndex + 1);
                    }
                    else
                    {
                        // For "Ленина 5, минск, Минская область" the part after the digit and the
                        // next character is " минск, Минская область"; a leading comma is dropped
                        // if the digit was followed directly by a space and a comma.
                        var rightPart = cleanValue.Substring(lastNumberIndex + 2);
                        if (rightPart.StartsWith(","))
                        {
                            rightPart = rightPart.Remove(0, 1);
                        }

                        // The city is the text up to the next comma, trimmed and capitalized,
                        // giving "Минск, Ленина 5". Without a further comma IndexOf returns -1,
                        // Substring throws, and the catch returns the input.
                        string city = rightPart.Substring(0, rightPart.IndexOf(',')).Trim();
                        string leftPart = cleanValue.Substring(0, lastNumberIndex + 1);
                        cleanValue = city.FirstSymbolToUpperCase() + ", " + leftPart;
                    }
                }

                // Final cleanup removes street abbreviations next to commas and merges doubled
                // commas left by the inserts above.
                return cleanValue.Trim().Replace(" ул.,", ",").Replace(" ул,", ",").Replace(" ул.", string.Empty).Replace(",,", ",");
            }
            catch (Exception)
            {
                // Failures in the reshaping are swallowed and the original text is returned, so
                // callers never see an exception from this method.
                return value;
            }
        }

        /// <summary>
        /// Replaces Latin letters that look like Cyrillic ones with their Cyrillic counterparts
        /// across the whole string, so text typed in mixed scripts matches Cyrillic keys. Uppercase
        /// 'Y' is not replaced, and genuine Latin words come out partly converted.
        /// </summary>
        public static string FormatToCyrillic(this string value)
        {
            value = value.Replace('A', 'А').Replace('a', 'а').Replace('B', 'В').Replace('C', 'С').Replace('c', 'с')
                .Replace('E', 'Е').Replace('e', 'е').Replace('H', 'Н').Replace('K', 'К').Replace('M', 'М')
                .Replace('O', 'О').Replace('o', 'о').Replace('P', 'Р').Replace('p', 'р').Replace('T', 'Т')
                .Replace('X', 'Х').Replace('x', 'х').Replace('y', 'у');
            return value;
        }

        /// <summary>
        /// Chooses a region from markers in the id; the checks are ordinal and case-sensitive and
        /// run in order, so an id that contains markers of both groups gets Tbilisi. Ids without
        /// any marker default to Minsk.
        /// </summary>
        public static Region GetRegionFromId(this string id)
        {
            if (id.Contains("Ss") || id.Contains("Place") || id.Contains("MyHome"))
            {
                return Region.Tbilisi;
            }

            if (id.Contains("Otodom") || id.Contains("Olx") || id.Contains("GetHome") || id.Contains("Morizon") || id.Contains("Gratka"))
            {
                return Region.Warsaw;
            }

            return Region.Minsk;
        }

        /// <summary>
        /// Decodes text made of hexadecimal character references for Cyrillic letters mixed with
        /// plain punctuation. Split consumes every ';', so none reach the output, and references
        /// not in the table are copied through without their semicolon.
        /// </summary>
        public static string FormatUnicode(this string value)
        {
            // Characters copied through when they lead a piece; digits are not among them.
            List<char> availableChars = new List<char>
                                            {
                                                ',', '.', '/', ' ', ':', '-', '(', ')', 'I',
                                                'V', 'm'
                                            };

            // Keys omit the trailing ';' because Split removes it, and lookups are case-sensitive,
            // so lowercase hex digits such as "&#x41a" do not match. The table and list are
            // rebuilt on every call.
            Dictionary<string, char> unicodeTranslationHash = new Dictionary<string, char>
                                         {
                                             { "&#x410", 'А' },
                                             { "&#x411", 'Б' },
                                             { "&#x412", 'В' },
                                             { "&#x413", 'Г' },
                                             { "&#x414", 'Д' },
                                             { "&#x415", 'Е' },
                                             { "&#x401", 'Ё' },
                                             { "&#x416", 'Ж' },
                                             { "&#x417", 'З' },
                                             { "&#x418", 'И' },
                                             { "&#x419", 'Й' },
                                             { "&#x41A", 'К' },
                                             { "&#x41B", 'Л' },
                                             { "&#x41C", 'М' },
                                             { "&#x41D", 'Н' },
                                             { "&#x41E", 'О' },
                                             { "&#x41F", 'П' },
                                             { "&#x420", 'Р' },
                                             { "&#x421", 'С' },
                                             { "&#x422", 'Т' },
                                             { "&#x423", 'У' },
                                             { "&#x424", 'Ф' },
                                             { "&#x425", 'Х' },
                                             { "&#x426", 'Ц' },
                                             { "&#x427", 'Ч' },
                                             { "&#x428", 'Ш' },
                                             { "&#x429", 'Щ' },
                                             { "&#x42A", 'Ъ' },
                                             { "&#x42B", 'Ы' },
                                             { "&#x42C", 'Ь' },
                                             { "&#x42D", 'Э' },
                                             { "&#x42E", 'Ю' },
                                             { "&#x42F", 'Я' },
                                             { "&#x430", 'а' },
                                             { "&#x431", 'б' },
                                             { "&#x432", 'в' },
                                             { "&#x433", 'г' },
                                             { "&#x434", 'д' },
                                             { "&#x435", 'е' },
                                             { "&#x451", 'ё' },
                                             { "&#x436", 'ж' },
                                             { "&#x437", 'з' },
                                             { "&#x438", 'и' },
                                             { "&#x439", 'й' },
                                             { "&#x43A", 'к' },
                                             { "&#x43B", 'л' },
                                             { "&#x43C", 'м' },
                                             { "&#x43D", 'н' },
                                             { "&#x43E", 'о' },
                                             { "&#x43F", 'п' },
                                             { "&#x440", 'р' },
                                             { "&#x441", 'с' },
                                             { "&#x442", 'т' },
                                             { "&#x443", 'у' },
                                             { "&#x444", 'ф' },
                                             { "&#x445", 'х' },
                                             { "&#x446", 'ц' },
                                             { "&#x447", 'ч' },
                                             { "&#x448", 'ш' },
                                             { "&#x449", 'щ' },
                                             { "&#x44A", 'ъ' },
                                             { "&#x44B", 'ы' },
                                             { "&#x44C", 'ь' },
                                             { "&#x44D", 'э' },
                                             { "&#x44E", 'ю' },
                                             { "&#x44F", 'я' }
                                         };

            StringBuilder result = new StringBuilder();
            // Each piece is either a bare reference or some leading text followed by one
            // reference.
            foreach (var str in value.Split(';'))
            {
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }

                // Exact match, for example "&#x410" becomes 'А'.
                if (unicodeTranslationHash.TryGetValue(str, out var unicodeSymbol))
                {
                    result.Append(unicodeSymbol);
                    continue;
                }

                string tmp = str;

                int validCharsCount = 0;
                // Copies the leading run of allowed characters: for ", &#x410" it appends ", " and
                // counts 2.
                foreach (var validChar in str)
                {
                    if (availableChars.Contains(validChar))
                    {
                        result.Append(validChar);
                        validCharsCount++;
                    }
                    else
                    {
                        break;
                    }
                }

                // With no allowed leading characters, text before the first '&' is copied as is:
                // "12&#x430" appends "12" and leaves "&#x430". An '&' at position 0 is not treated
                // this way.
                if (validCharsCount == 0)
                {
                    var andIndex = tmp.IndexOf("&");
                    if (andIndex > 0)
                    {
                        result.Append(tmp.Substring(0, andIndex));
                        validCharsCount = andIndex;
                    }
                }

                // The already copied prefix is removed so only the remaining reference is looked
                // up.
                tmp = tmp.Remove(0, validCharsCount);

                // A remainder not found in the table is appended raw, so a plain piece such as "5"
                // is copied unchanged.
                if (unicodeTranslationHash.TryGetValue(tmp, out var unicodeTmpSymbol))
                {
                    result.Append(unicodeTmpSymbol);
                }
                else
                {
                    result.Append(tmp);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Expects a string of digits with the country code but no plus sign: "375291234567"
        /// becomes "+375 29 123-45-67" through the same insert offsets as FormatPhone. No
        /// validation is done.
        /// </summary>
        internal static string FormatKufarPhone(string phone)
        {
            return phone.Insert(0, "+").Insert(4, " ").Insert(7, " ").Insert(11, "-").Insert(14, "-");
        }

        /// <summary>
        /// Builds a numeric id by dropping the first three characters and replacing each remaining
        /// character with a two-digit code (digits 10-19, a-z 20-45, A-Z 46-71, anything else 99),
        /// then parsing the joined digits. "abcXy9" keeps "Xy9" and gives 694419.
        /// </summary>
        public static int ConvertToOtodomId(this string value)
        {
            // Input shorter than three characters throws here.
            string cleanValue = value.Remove(0, 3);

            StringBuilder result = new StringBuilder();

            foreach (var ch in cleanValue)
            {
                // Every code starts with a non-zero digit, so no leading zeros are lost when the
                // result is parsed.
                switch (ch)
                {
                    case '0':
                        result.Append("10");
                        break;
                    case '1':
                        result.Append("11");
                        break;
                    case '2':
                        result.Append("12");
                        break;
                    case '3':
                        result.Append("13");
                        break;
                    case '4':
                        result.Append("14");
                        break;
                    case '5':
                        result.Append("15");
                        break;
                    case '6':
                        result.Append("16");
                        break;
                    case '7':
                        result.Append("17");
                        break;
                    case '8':
                        result.Append("18");
                        break;
                    case '9':
                        result.Append("19");
                        break;
                    case 'a':
                        result.Append("20");
                        break;
                    case 'b':
                        result.Append("21");
                        break;
                    case 'c':
                        result.Append("22");
                        break;
                    case 'd':
                        result.Append("23");
                        break;
                    case 'e':
                        result.Append("24");
                        break;
                    case 'f':
                        result.Append("25");
                        break;
                    case 'g':
                        result.Append("26");
                        break;
                    case 'h':
                        result.Append("27");
                        break;
                    case 'i':
                        result.Append("28");
                        break;
                    case 'j':
                        result.Append("29");
                        break;
                    case 'k':
                        result.Append("30");
                        break;
                    case 'l':
                        result.Append("31");
                        break;
                    case 'm':
                        result.Append("32");
                        break;
                    case 'n':
                        result.Append("33");
                        break;
                    case 'o':
                        result.Append("34");
                        break;
                    case 'p':
                        result.Append("35");
                        break;
                    case 'q':
                        result.Append("36");
                        break;
                    case 'r':
                        result.Append("37");
                        break;
                    case 's':
                        result.Append("38");
                        break;
                    case 't':
                        result.Append("39");
                        break;
                    case 'u':
                        result.Append("40");
                        break;
                    case 'v':
                        result.Append("41");
                        break;
                    case 'w':
                        result.Append("42");
                        break;
                    case 'x':
                        result.Append("43");
                        break;
                    case 'y':
                        result.Append("44");
                        break;
                    case 'z':
                        result.Append("45");
                        break;
                    case 'A':
                        result.Append("46");
                        break;
                    case 'B':
                        result.Append("47");
                        break;
                    case 'C':
                        result.Append("48");
                        break;
                    case 'D':
                        result.Append("49");
                        break;
                    case 'E':
                        result.Append("50");
                        break;
                    case 'F':
                        result.Append("51");
                        break;
                    case 'G':
                        result.Append("52");
                        break;
                    case 'H':
                        result.Append("53");
                        break;
                    case 'I':
                        result.Append("54");
                        break;
                    case 'J':
                        result.Append("55");
                        break;
                    case 'K':
                        result.Append("56");
                        break;
                    case 'L':
                        result.Append("57");
                        break;
                    case 'M':
                        result.Append("58");
                        break;
                    case 'N':
                        result.Append("59");
                        break;
                    case 'O':
                        result.Append("60");
                        break;
                    case 'P':
                        result.Append("61");
                        break;
                    case 'Q':
                        result.Append("62");
                        break;
                    case 'R':
                        result.Append("63");
                        break;
                    case 'S':
                        result.Append("64");
                        break;
                    case 'T':
                        result.Append("65");
                        break;
                    case 'U':
                        result.Append("66");
                        break;
                    case 'V':
                        result.Append("67");
                        break;
                    case 'W':
                        result.Append("68");
                        break;
                    case 'X':
                        result.Append("69");
                        break;
                    case 'Y':
                        result.Append("70");
                        break;
                    case 'Z':
                        result.Append("71");
                        break;
                    default:
                        result.Append("99");
                        break;
                }
            }

            // Each character adds two digits, so only up to five characters fit in an Int32, and
            // then only if the value stays at or below 2147483647; longer input throws
            // OverflowException and an empty remainder throws FormatException.
            return Convert.ToInt32(result.ToString());
        }

        /// <summary>
        /// Reads the first 19 characters as an unsigned integer and halves it until it fits in an
        /// Int32. Input shorter than 19 characters or containing non-digits throws, and different
        /// ids can reduce to the same value.
        /// </summary>
        public static int ConvertToGumtreeId(this string value)
        {
            var number = Convert.ToUInt64(value.Substring(0, 19));

            // Integer halving truncates; 1234567890123456789 needs 30 halvings and ends near 1.15
            // billion.
            while (number > int.MaxValue)
            {
                number /= 2;
            }

            return (int)number;
        }

        /// <summary>
        /// True when either substring occurs, using ordinal case-sensitive matching.
        /// </summary>
        public static bool ContainsOr(this string value, string param1, string param2)
        {
            return value.Contains(param1) || value.Contains(param2);
        }

        /// <summary>
        /// Normalizes a number to "+375 29 123-45-67" form and returns null when there are no
        /// digits or fewer than 11 digits after prefixing.
        /// </summary>
        internal static string FormatNeagentPhone(string phone)
        {
            // Only digits are kept, so the "+" test below always finds none and adds one.
            phone = Regex.Replace(phone, @"[^0-9]", "");

            if (phone.Length == 0)
            {
                return null;
            }

            // The trunk prefix "80" is replaced by the country code: "80291234567" becomes
            // "375291234567".
            if (phone.StartsWith("80"))
            {
                phone = phone.Remove(0, 2);
                phone = phone.Insert(0, "375");
            }

            // A bare national number starting with an operator code gets the country code:
            // "291234567" becomes "375291234567". Numbers rewritten above already start with "375"
            // and are not prefixed again.
            if (phone.StartsWith("29") || phone.StartsWith("17") || phone.StartsWith("44") || phone.StartsWith("25") || phone.StartsWith("33"))
            {
                phone = phone.Insert(0, "375");
            }

            if (!phone.StartsWith("+"))
            {
                phone = phone.Insert(0, "+");
            }

            // After the "+" a valid number has 13 characters; anything under 12 is rejected as too
            // short.
            if (phone.Length < 12)
            {
                return null;
            }

            // Same grouping offsets as FormatPhone: "+375291234567" becomes "+375 29 123-45-67".
            return phone.Insert(4, " ").Insert(7, " ").Insert(11, "-").Insert(14, "-");
        }
    }
}
