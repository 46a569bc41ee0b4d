/*
 * String helpers that mask long digit runs, keep only digits, and test values against the photo
 * and street filters held in App. They also capitalize names, translate call-time phrases, convert
 * small dollar prices into a local currency, shorten Russian address wording, and compute savings
 * or per-period amounts from price text. Several results depend on static App settings
 * (WithPhotoOnly, StreetSearch, DisplayLanguage, Country) as well as on the input. Translated
 * words come from TranslateExtension.ProvideValue, which returns the key itself when no entry
 * exists.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities;
using ZenreMex.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ZenreMex.Utils.Extensions
{
    public static class StringExtensions
    {
        public static string CleanFromDigits(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // Quotes are decoded before matching; whatever "&quot;" remains afterwards is turned
            // into an apostrophe.
            value = value.Replace("&quot;", "\"");
            // Each run of nine or more characters from the class (digits, whitespace, plus sign
            // and bracket punctuation) becomes one emoji. A match starts at the first such
            // character, so "tel 80291234567" becomes "tel🤐" with the space absorbed.
            var regex = new Regex(@"[\+1\d\s-\(\)]{9,}|[\+1\d\s-\(\)]{12,}");
            return regex.Replace(value, "🤐").Replace("&quot;", "'");
        }

        public static string CleanFromText(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // Strips every non-digit, so "a1-b2" gives "12". Text with no digits gives an empty
            // string, not null.
            var regex = new Regex(@"[^\d]");
            return regex.Replace(value, string.Empty);
        }

        public static bool IsInFilter(this string value)
        {
            // With the photo-only filter off, every value passes. With it on, only one fixed image
            // address is rejected.
            if (!App.WithPhotoOnly)
            {
                return true;
            }
            return value != "http://i.piccy.info/i9/2e65dd1d52b4a45f2cbfc8cd7e9d9265/1569073766/225629/1338523/empty.png";
        }

        public static bool IsAddressInFilter(this string value)
        {
            // An empty street search lets every address through. Otherwise the match is an
            // ordinal, case-sensitive substring test: against App.StreetSearch alone, or against
            // any entry of App.StreetSearches when all keys are enabled.
            if (App.StreetSearch.IsNullOrEmpty())
            {
                return true;
            }
            if (!App.StreetSearchAllKeysEnabled)
            {
                return value.Contains(App.StreetSearch);
            }
            return App.StreetSearches.Any(streetSearch => value.Contains(streetSearch));
        }

        public static string FirstCharToUpper(this string value)
        {
            if (string.IsNullOrEmpty(value)) return TranslateExtension.ProvideValue("NoName");
            var result = new StringBuilder();
            // Trims, then splits on single spaces, so repeated inner spaces give empty items that
            // the length check skips. A whitespace-only input trims to "" and returns "" rather
            // than the NoName text.
            value = value.Trim();
            var items = value.Split(' ');
            if( items.Length == 0 ) return TranslateExtension.ProvideValue("NoName");
            foreach (var name in items)
            {
                if( name.Length > 0 )
                {
                    // Upper-cases the first letter of each word with the current culture and keeps
                    // the rest. Every word gets a trailing space, so "  ivan  petrov" becomes
                    // "Ivan Petrov ".
                    result.Append($"{name.First().ToString().ToUpper() + name.Substring(1)} ");
                }
            }
            return result.ToString();
        }

        public static string ReplaceWithTranslate( this string source ,string[] sourceKeys, string[] replaceWithKeys )
        {
            if(source.IsNullOrEmpty())
            {
                return source;
            }

            var result = new StringBuilder( source );
            // Keys are paired by index, so replaceWithKeys needs at least sourceKeys.Length
            // entries. Pairs run in order, so a later pair also acts on text produced by an
            // earlier one.
            for( var i = 0; i < sourceKeys.Length; i++ )
            {
                result.Replace( TranslateExtension.ProvideValue(sourceKeys[i]), TranslateExtension.ProvideValue(replaceWithKeys[i]) );
            }
            return result.ToString();
        }

        public static string TranslateCallTime( this string source )
        {
            // Russian display returns the source unchanged, since the phrases below are matched in
            // Russian.
            if (source.IsNullOrEmpty() || App.DisplayLanguage == Language.Russian)
            {
                return source;
            }
            var result = new StringBuilder( source );
            
            // The whole phrase goes first, because replacing "Звоните" first would split it and it
            // would no longer match.
            result.Replace("Звоните в любое время", TranslateExtension.ProvideValue("CallTimeAny"));
            result.Replace("Звоните", TranslateExtension.ProvideValue("CallTimeStart"));
            result.Replace("часов", TranslateExtension.ProvideValue("CallTime3"));
            result.Replace("часа", TranslateExtension.ProvideValue("CallTime3"));
            // The single letter "с" is replaced everywhere it still occurs. It must come after
            // "часов", which contains that letter.
            result.Replace("с", TranslateExtension.ProvideValue("CallTime1"));
            result.Replace("до", TranslateExtension.ProvideValue("CallTime2"));
            return result.ToString();
        }

        public static string InsertWhiteSpaces(this string value)
        {
            var result = new StringBuilder();

            // Each character is followed by a space, so "abc" becomes "a b c " with a trailing
            // space.
            foreach (var x in value)
            {
                result.Append(x + " ");
            }

            return result.ToString();
        }

        public static string FormatBynPrice(this string value, double dollarRate)
        {
            if (value.IsNullOrEmpty())
            {
                return null;
            }

            // Any of these markers found as a substring anywhere in the value means the price is
            // not converted.
            if (value.Contains("UAH")
                || value.Contains("₽")
                || value.Contains("RUB")
                || value.Contains("KZT")
                || value.Contains("₫")
                || value.Contains("₺")
                || value.Contains("₦")
                || value.Contains("LKR")
                || value.Contains("SEK")
                || value.Contains("kr")
                || value.Contains("EGP")
                || value.Contains("₹")
                || value.Contains("¥")
                || value.Contains("TRY")
                || value.Contains("NOK")
                || value.Contains("CZK")
                || value.Contains("₸")
            )
            {
                return null;
            }

            // Keeps digits, dots and commas, then turns commas into dots, so "12,5 $" becomes
            // "12.5" for the invariant-culture parse.
            var cleanedValue = Regex.Replace(value, "[^0-9.,]", string.Empty).Replace(',', '.');

            if (float.TryParse(cleanedValue.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out var floatValue))
            {
                // Converts only for a rate strictly between 2 and 10 and an amount strictly
                // between 1 and 30. For example, "$12" at rate 3.2 gives 38.4, shown as "~38 BYN"
                // in Belarus. Math.Round rounds halves to even.
                if (dollarRate > 2 && dollarRate < 10 && floatValue > 1 && floatValue < 30)
                {
                    var rateValue = floatValue * dollarRate;
                    string currency = null;

                    // A country outside these three cases leaves currency null, which interpolates
                    // as empty and gives "~38 ".
                    switch (App.Country)
                    {
                        case Bravetec.Common.Core.Entities.Enums.Country.Belarus:
                            currency = "BYN";
                            break;
                        case Bravetec.Common.Core.Entities.Enums.Country.Georgia:
                          currency = "GEL";
                        break;
                        case Bravetec.Common.Core.Entities.Enums.Country.Poland:
                            currency = "zł";
                            break;
                    }

                    return $"~{Math.Round(rateValue, 0)} {currency}";
                }

                // A value outside those ranges is sent to TgHelper.PostToChat before null is
                // returned. Text that fails to parse returns null without that call.
                new TgHelper().PostToChat( $"DollarRate - {dollarRate} , Value - {value} , Cleaned - {cleanedValue} , FloatValue - {floatValue} " );

                return null;
            }

            return null;
        }

        public static string CleanAddress(this string value, bool replaceWithComma = false, bool insertCommaBeforeHouse = false, bool insertSpaceBeforeHouse = false)
        {
            // Replacements run in order. "улица" and " проспект " are shortened before the short
            // forms are removed or turned into commas, and "., д." is handled before " д." so the
            // comma form wins.
            value = value.Replace("улица", "ул.");
            value = value.Replace("г. ", string.Empty);
            value = value.Replace("., д.", ", ");
            value = value.Replace("корп.", "к. ");
            value = value.Replace(" ул,", ",");
            value = value.Replace(" просп,", " пр-т,");
            value = value.Replace(" просп.,", " пр-т,");
            value = value.Replace(" просп. ", " пр-т ");
            value = value.Replace(" проспект ", " пр-т ");
            value = value.Replace(" д.", string.Empty);
            value = value.Replace("Беларусь, ", string.Empty);
            value = value.Replace("ул.", replaceWithComma ? ", " : string.Empty);
            value = value.Replace("пер.", replaceWithComma ? ", " : string.Empty);
            value = value.Replace("пр-т.", replaceWithComma ? ", " : string.Empty);
            value = value.Replace("просп.", replaceWithComma ? ", " : string.Empty);
            // Runs of spaces are shortened longest first, with each Replace making a single pass.
            value = value.Replace("    ", " ");
            value = value.Replace("   ", " ");
            value = value.Replace("  ", " ");

            // Ensures a space after the last comma. With no comma, LastIndexOf gives -1, so the
            // first character is checked and a leading space may be added; the final Trim removes
            // it.
            var lastComma = value.LastIndexOf(',');
            if (value.Length > lastComma + 1)
            {
                if (value[lastComma + 1] != ' ')
                {
                    value = value.Insert(lastComma + 1, " ");
                }
            }

            // Only one trailing comma is dropped.
            if (value.EndsWith(","))
            {
                value = value.Remove(value.Length - 1, 1);
            }

            if (insertCommaBeforeHouse)
            {
                // Requires a comma after the first character, then puts a comma before the last
                // space. "Минск, Ленина 5" becomes "Минск, Ленина, 5", unless a comma already
                // precedes that space.
                if (value.LastIndexOf(",", StringComparison.InvariantCulture) > 0)
                {
                    // With no space at all there is no last word to separate.
                    if(value.LastIndexOf(' ') > 0 && value[value.LastIndexOf(' ') - 1] != ',')
                    {
                        value = value.Insert(value.LastIndexOf(' '), ",");
                    }
                }
            }

            if (insertSpaceBeforeHouse)
            {
                // Adds a space after the last comma when one is not already there.
                var commaBeforeHouse = value.LastIndexOf(",", StringComparison.InvariantCulture);
                if (commaBeforeHouse > 0)
                {
                    if (value.Length - commaBeforeHouse > 0)
                    {
                        if (value[commaBeforeHouse + 1] != ' ')
                        {
                            value = value.Insert(commaBeforeHouse + 1, " ");
                        }
                    }
                }
            }

            return value.Trim();
        }

        public static string FirstCharToUpperFast(this string input)
        {
            // Only the very first character is upper-cased, with the current culture, and later
            // words are left as they are. Null and empty input throw instead of getting a
            // fallback.
            switch (input)
            {
                case null: throw new ArgumentNullException(nameof(input));
                case "": throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
                default: return input[0].ToString().ToUpper() + input.Substring(1);
            }
        }

        public static string CalculateSavings(this string value, string basisValue, int periods)
        {
            // Commas are dropped here, not turned into dots, so "1,299" reads as 1299.
            if (double.TryParse(value.RemoveAllExceptDigitsAndDot(), NumberStyles.Any, CultureInfo.InvariantCulture, out var currentValue)
                && double.TryParse(basisValue.RemoveAllExceptDigitsAndDot(), NumberStyles.Any, CultureInfo.InvariantCulture, out var basisValueD))
            {
                // Compares the value with paying basisValue for each period. Value "45", basis "5"
                // and 12 periods give a basis of 60 and 100 - 75 = "25". A value above the basis
                // gives a negative figure.
                var basis = basisValueD * periods;
                return Math.Round(100 - ((currentValue / basis) * 100), 0).ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }

        public static string CalculateWeekly(this string value, int periods)
        {
            // Commas become dots first, so "12,5" over 4 periods gives 3.125. Rounding half to
            // even makes that "3.12".
            value = value.Replace(',', '.');

            if (double.TryParse(value.RemoveAllExceptDigitsAndDot(), NumberStyles.Any, CultureInfo.InvariantCulture, out var currentValue))
            {
                return Math.Round(currentValue / periods, 2).ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }

        public static string RemoveAllExceptDigitsAndDot(this string price)
        {
            // Keeps digits and dots only, so "$1,299.00" gives "1299.00".
            return Regex.Replace(price, @"[^0-9.]", string.Empty);
        }

        public static string RemoveAllDigitsAndDot(this string price)
        {
            // Removes digits and dots, so "12.5 BYN" gives " BYN".
            return Regex.Replace(price, @"[0-9.]", string.Empty);
        }
    }
}
