/*
 * Maps metro-line flag enums to colours and icon file names, checks district, sub-district, metro,
 * wall-material and building-type values against filter state kept on App and saved through
 * LiteDbEngine, and builds display text from Description attributes. Each filter check returns
 * true when its filter is off, so callers can apply it unconditionally. SortEnum orders any enum's
 * values by an Order attribute. WarsawMetros, every MetroWarsaw value except Default, lets the
 * Warsaw colour, icon and filter code examine a combined value one flag at a time.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bravetec.Common.Core.Attributes;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using Xamarin.Forms;

namespace ZenreMex.Utils.Extensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// A deferred query, so each foreach over it runs the Where filter again.
        /// </summary>
        private static readonly IEnumerable<MetroWarsaw> WarsawMetros = Bravetec.Common.Core.Utils.Extensions.EnumExtensions.GetEnumValues<MetroWarsaw>().Where(x => x != MetroWarsaw.Default);

        public static Color GetColor(this Metro value)
        {
            if (value == Metro.Default) return Color.Black;

            // Mask.HasFlag(value) holds when every bit of value lies inside the mask, so one
            // station or any set of stations on one line matches; a value spanning two lines
            // matches none and gets black.
            if (Metro.RedLine.HasFlag(value)) return Color.FromHex("#da8080");
            if (Metro.BlueLine.HasFlag(value)) return Color.FromHex("#627eb9");
            if (Metro.GreenLine.HasFlag(value)) return Color.FromHex("#80da84");

            return Color.Black;
        }

        /// <summary>
        /// Blue is tested before red here. A value spanning both lines fits neither mask, so the
        /// loop takes the colour of its first flag, in WarsawMetros order, that belongs to a line.
        /// </summary>
        public static Color GetColor(this MetroWarsaw value)
        {
            if (value == MetroWarsaw.Default) return Color.Black;

            if (MetroWarsaw.BlueLine.HasFlag(value)) return Color.FromHex("#627eb9");
            if (MetroWarsaw.RedLine.HasFlag(value)) return Color.FromHex("#da8080");

            foreach (var warsawMetro in WarsawMetros)
            {
                if (!value.HasFlag(warsawMetro)) continue;

                if (MetroWarsaw.RedLine.HasFlag(warsawMetro)) return Color.FromHex("#da8080");
                if (MetroWarsaw.BlueLine.HasFlag(warsawMetro)) return Color.FromHex("#627eb9");
            }

            return Color.Black;
        }

        /// <summary>
        /// Same containment tests as GetColor but returns file names; Default and unmatched
        /// combinations share metro.png.
        /// </summary>
        public static string GetIcon(this Metro value)
        {
            if (value == Metro.Default)
                return "metro.png";

            if (Metro.RedLine.HasFlag(value))
                return "metro_red.png";

            if (Metro.BlueLine.HasFlag(value))
                return "metro_blue.png";

            if (Metro.GreenLine.HasFlag(value))
                return "metro_green.png";

            return "metro.png";
        }

        /// <summary>
        /// Red is tested before blue here, the reverse of the Warsaw GetColor, and a mixed value
        /// again falls back to its first flag that belongs to a line.
        /// </summary>
        public static string GetIcon(this MetroWarsaw value)
        {
            if (value == MetroWarsaw.Default)
                return "metro.png";

            if (MetroWarsaw.RedLine.HasFlag(value))
                return "metro_warsaw_red.png";

            if (MetroWarsaw.BlueLine.HasFlag(value))
                return "metro_warsaw_blue.png";

            foreach (var warsawMetro in WarsawMetros)
            {
                if (!value.HasFlag(warsawMetro)) continue;

                if (MetroWarsaw.RedLine.HasFlag(warsawMetro)) return "metro_warsaw_red.png";
                if (MetroWarsaw.BlueLine.HasFlag(warsawMetro)) return "metro_warsaw_blue.png";
            }

            return "metro.png";
        }

        /// <summary>
        /// An unset filter or an empty list lets every district through; otherwise only listed
        /// districts pass.
        /// </summary>
        public static bool IsDistrictInFilter(this MinskDistrict value)
        {
            if (!App.MinskDistrictsIsSet) return true;

            return App.MinskDistrictsList.Count == 0 || App.MinskDistrictsList.Contains(value);
        }

        public static bool IsDistrictInFilter(this WarsawDistrict value)
        {
            if (!App.WarsawDistrictsIsSet) return true;

            return App.WarsawDistrictsList.Count == 0 || App.WarsawDistrictsList.Contains(value);
        }

        /// <summary>
        /// Passes when the sub-district filter is unset or empty; otherwise a null list fails and
        /// one matching sub-district is enough.
        /// </summary>
        public static bool AreSubDistrictsInFilter(this List<MinskSubDistrict> value)
        {
            if (!App.MinskSubDistrictsIsSet || App.MinskSubDistrictsList.Count == 0) return true;

            return value != null
                   && value.Any(subDistrict => App.MinskSubDistrictsList.Contains(subDistrict));
        }

        public static bool IsMetroInFilter(this Metro value)
        {
            // Applies only when the metro filter is on and the region is Minsk; in any other case
            // every value passes.
            if (!(App.MetroFilterEnabled && App.Region == Bravetec.Common.Core.Entities.Region.Minsk)) return true;

            // "Any metro" mode accepts any value whose underlying number is non-zero.
            if (App.MetroAnyFilterEnabled) return (long)value != 0;

            if (value == Metro.Default) return false;

            // Each saved item is a mask, and the value passes if some mask holds all of its bits,
            // so a value with stations on two lines needs one saved mask covering both.
            return LiteDbEngine
                .GetSavedMetroFilterMinsk()
                .Any(item => item.EnumValue.HasFlag(value));
        }


        public static bool IsMetroWarsawInFilter(this MetroWarsaw value)
        {
            if (!(App.MetroFilterEnabled && App.Region == Bravetec.Common.Core.Entities.Region.Warsaw)) return true;

            if (App.MetroAnyFilterEnabled) return (long)value != 0;

            if (value == MetroWarsaw.Default) return false;

            // ToArray reads the saved filter once, because it is enumerated repeatedly below.
            var filter = LiteDbEngine
                .GetSavedMetroFilterWarsaw()
                .ToArray();

            var result = false;

            // Line mode accepts a value lying wholly inside a saved mask, or one whose single
            // station flags include one inside a saved mask.
            if (App.MetroLineFilterEnabled)
            {
                return filter.Any(lineFilter => lineFilter.EnumValue.HasFlag(value))
                       || WarsawMetros
                           .Where(metro => value.HasFlag(metro))
                           .Any(metro => filter.Any(line => line.EnumValue.HasFlag(metro)));
            }

            // Station mode passes when the value holds every bit of some saved item, and stops at
            // the first match; with no saved items the result stays false.
            foreach (var metroItem in filter)
            {
                if (result) break;

                result = value.HasFlag(metroItem.EnumValue);
            }

            return result;
        }

        public static bool IsWallMaterialInFilter(this WallMaterial value)
        {
            // Checks only when the filter is on and not in "any" mode; a Default value then passes
            // unless listings without a material are hidden.
            if (!(App.WallMaterialFilterEnabled && !App.WallMaterialAnyFilterEnabled)) return true;

            if (value == WallMaterial.Default)
            {
                return !App.HideNoWallMaterial;
            }

            return LiteDbEngine.GetSavedWallMaterialFilter(false).Any(item => item.EnumValue.HasFlag(value));
        }

        public static bool IsBuildingTypeInFilter(this Bravetec.Common.Core.Entities.Enums.BuildingType value)
        {
            // Follows the same rules as IsWallMaterialInFilter, for building types.
            if (!(App.BuildingTypeFilterEnabled && !App.BuildingTypeAnyFilterEnabled)) return true;

            if (value == Bravetec.Common.Core.Entities.Enums.BuildingType.Default)
            {
                return !App.HideNoBuildingType;
            }

            return LiteDbEngine.GetSavedBuildingTypeFilter(false).Any(item => item.EnumValue.HasFlag(value));
        }

        /// <summary>
        /// Works only for enums, since Enum.GetValues throws otherwise. GetValues and GetNames list
        /// members in the same order, so the Order keys line up with the values and Array.Sort
        /// reorders the values together with their keys. A member without an OrderAttribute makes
        /// the [0] index throw.
        /// </summary>
        public static T[] SortEnum<T>()
        {
            var myEnumType = typeof(T);
            var myEnums = Enum.GetValues(myEnumType).Cast<T>().ToArray();

            var order = Array.ConvertAll(Enum.GetNames(myEnumType), n =>
            {
                var orderAttribute = myEnumType.GetField(n).GetCustomAttributes(typeof(OrderAttribute), false)[0];
                return ((OrderAttribute)orderAttribute).Order;
            });

            Array.Sort(order, myEnums);

            return myEnums;
        }

        /// <summary>
        /// A single named member with a Description returns it at once. A combined flags value has
        /// no member named by its comma-joined ToString, so GetMember finds nothing; for
        /// MetroWarsaw the parts are then handled one by one, and any other type returns ToString.
        /// </summary>
        public static string GetShortDescription<T>(this T enumerationValue)
            where T : struct
        {
            var type = enumerationValue.GetType();
            var memInfo = type.GetMember(enumerationValue.ToString());

            if (memInfo.Length > 0)
            {
                var attributes = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                if (attributes.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;
                }
            }

            // warsaw
            if (typeof(MetroWarsaw) == type)
            {
                var str = enumerationValue.ToString();
                var enums = str.Split(',');
                var counter = 0;
                var result = new StringBuilder();
                var hit = false;
                // Without an active station filter, this gives the first described part plus " +"
                // if any part follows it, e.g. "A, B, C" gives A's description then " +". With the
                // filter it gives the first part whose description matches a saved item, always
                // followed by " +", or an empty string if none matches. A MetroWarsaw member
                // without a Description also gives an empty string.
                foreach (var s in enums)
                {
                    if (hit)
                    {
                        result.Append(" +");
                        break;
                    }

                    var memInf = type.GetMember(s.Trim());

                    if (memInf.Length > 0)
                    {
                        var attrs = memInf[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                        var name = attrs.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description : null;
                        if (attrs.Length > 0)
                        {
                            if (App.MetroFilterEnabled && !App.MetroAnyFilterEnabled)
                            {

                                // The saved filter is read again for every part checked.
                                foreach (var item in LiteDbEngine.GetSavedMetroFilterWarsaw().ToArray())
                                {
                                    var memInfos = type.GetMember(item.EnumValue.ToString());

                                    if (memInfos.Length > 0)
                                    {
                                        var attributes = memInfos[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                                        if (attributes.Length > 0
                                            && ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description.Equals(name))
                                        {
                                            hit = true;
                                            break;
                                        }
                                    }
                                }

                                counter++;
                                if (!hit) continue;
                                result.Append(name);
                                if (counter != enums.Length) continue;

                                result.Append(" +");
                                break;
                            }

                            hit = true;
                            result.Append(name);
                        }
                    }
                }

                return result.ToString();
            }


            return enumerationValue.ToString();
        }

        /// <summary>
        /// Joins the Descriptions of every comma-separated part of ToString with ", ", skipping
        /// parts that have none; counter counts the appended parts so separators fall only between
        /// them. A value with no described part, such as an unnamed number, gives an empty string.
        /// </summary>
        public static string GetFullDescription<T>(this T enumerationValue)
            where T : struct
        {
            
            var type = enumerationValue.GetType();
            var str = enumerationValue.ToString();
            var splittedString = str.Split(',');
            var counter = 0;
            var result = new StringBuilder();
            foreach (var s in splittedString)
            {
                var memInf = type.GetMember(s.Trim());

                if (memInf.Length > 0)
                {
                    var attrs = memInf[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                    if (attrs.Length > 0)
                    {
                        if (counter > 0)
                            result.Append(", ");
                        result.Append(((System.ComponentModel.DescriptionAttribute)attrs[0]).Description);
                        ++counter;
                    }
                }
            }

            return result.ToString();
        }
    }
}
