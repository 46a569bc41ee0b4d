/*
 * Keeps the app's persisted settings (search filters, district and size selections, street search
 * history, counters, review, trial and premium flags, ids and tokens) as static properties over
 * the Plugin.Settings key-value store. Each getter reads one key and falls back to a hardcoded
 * default when the key is absent. Most setters write the key and then copy the value into a
 * matching static member of App, so running code sees the change without rereading the store.
 * Checkbox groups store one boolean key per option, and their derived string and list properties
 * rebuild the selection from those keys on every read. Each flag setter in such a group pushes the
 * rebuilt list to App. Only two values live in memory: the parsed Minsk sub-district list, cached
 * on first read, and a client id generated once during type initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using Bravetec.Common.Core.Utils.Extensions;
using Plugin.DeviceInfo;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using WarsawDistrict = Bravetec.Common.Core.Entities.WarsawDistrict;

namespace ZenreMex.Utils
{
    /// <summary>
    /// Has no instance state; every member works against the shared store returned by AppSettings.
    /// Static field initializers run during type initialization, which the runtime performs no
    /// later than the first access to a static field, so GenerateAppId may run well before ClientId
    /// is ever read.
    /// </summary>
    public static class SettingsSaver
    {

        /// <summary>
        /// Pattern used by most properties below: the key is the property's own name via nameof, an
        /// absent key yields the literal default, and the setter writes the store before mirroring
        /// into App so App always holds what was just saved. Renaming such a property changes its
        /// key, and values saved under the previous name are then no longer read.
        /// </summary>
        public static bool MetroFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(MetroFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MetroFilterEnabled), value);
                App.MetroFilterEnabled = value;
            }
        }

        /// <summary>
        /// Stored and mirrored independently of MetroFilterEnabled; nothing in this class keeps the
        /// metro flags consistent with one another.
        /// </summary>
        public static bool MetroAnyFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(MetroAnyFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MetroAnyFilterEnabled), value);
                App.MetroAnyFilterEnabled = value;
            }
        }

        public static bool MetroLineFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(MetroLineFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MetroLineFilterEnabled), value);
                App.MetroLineFilterEnabled = value;
            }
        }

        public static bool MetroStationsFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(MetroStationsFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MetroStationsFilterEnabled), value);
                App.MetroStationsFilterEnabled = value;
            }
        }

        /// <summary>
        /// Builds a code string by appending the integer value of each checked Minsk district, in
        /// the fixed order below, with no separator between values. With nothing checked it returns
        /// an empty string. Every flag is read from the store on each call, so the result reflects
        /// saved state, not any cached copy.
        /// </summary>
        public static string MinskDistricts
        {
            get
            {
                var result = new StringBuilder();
                if (ZavodskoyIsChecked) result.Append((int) MinskDistrict.Zavodskoy);
                if (LeninskiyIsChecked) result.Append((int) MinskDistrict.Leninskiy);
                // The flag key is MoskovkiyIsChecked as spelled, while the enum member is
                // Moskovskiy; the key text must stay unchanged for stored selections to keep
                // loading.
                if (MoskovkiyIsChecked) result.Append((int) MinskDistrict.Moskovskiy);
                if (OktiabrskiyIsChecked) result.Append((int) MinskDistrict.Oktiabrskiy);
                if (PartizanskiyIsChecked) result.Append((int) MinskDistrict.Partizanskiy);
                if (PervomaiskiyIsChecked) result.Append((int) MinskDistrict.Pervomaiskiy);
                if (SovetskiyIsChecked) result.Append((int) MinskDistrict.Sovetskiy);
                if (FrunzenskiyIsChecked) result.Append((int) MinskDistrict.Frunzenskiy);
                if (CentralniyIsChecked) result.Append((int) MinskDistrict.Centralniy);
                return result.ToString();
            }
        }

        /// <summary>
        /// Same selection and order as MinskDistricts, but as enum values. A new list is built on
        /// each call, so changing the returned list does not change any stored flag; callers must
        /// set the individual IsChecked properties instead.
        /// </summary>
        public static List<MinskDistrict> MinskDistrictsList
        {
            get
            {
                var result = new List<MinskDistrict>();
                if (ZavodskoyIsChecked) result.Add(MinskDistrict.Zavodskoy);
                if (LeninskiyIsChecked) result.Add(MinskDistrict.Leninskiy);
                if (MoskovkiyIsChecked) result.Add(MinskDistrict.Moskovskiy);
                if (OktiabrskiyIsChecked) result.Add(MinskDistrict.Oktiabrskiy);
                if (PartizanskiyIsChecked) result.Add(MinskDistrict.Partizanskiy);
                if (PervomaiskiyIsChecked) result.Add(MinskDistrict.Pervomaiskiy);
                if (SovetskiyIsChecked) result.Add(MinskDistrict.Sovetskiy);
                if (FrunzenskiyIsChecked) result.Add(MinskDistrict.Frunzenskiy);
                if (CentralniyIsChecked) result.Add(MinskDistrict.Centralniy);
                return result;
            }
        }

        /// <summary>
        /// Cache behind MinskSubDistrictsList; null means the stored value has not yet been parsed
        /// in this process. After the first load the getter never rereads the store, and only the
        /// setter below changes the cache.
        /// </summary>
        private static List<MinskSubDistrict> _minskSubDistrictsList = null;

        public static List<MinskSubDistrict> MinskSubDistrictsList
        {
            get
            {
                // Later reads return this same list instance, so a caller that modifies it changes
                // the cache and App's copy, but not the store, until the setter runs.
                if (_minskSubDistrictsList != null)
                {
                    return _minskSubDistrictsList;
                }

                // The stored form is the comma-separated text written by the setter; the null
                // default means the key has never been written.
                var subDistricts = AppSettings.GetValueOrDefault("MinskSubDistrictsList", null);


                // The cache is assigned before parsing, so an absent or unparsable stored value
                // still yields a non-null, empty list and is not parsed again on later reads.
                _minskSubDistrictsList = new List<MinskSubDistrict>();
                
                if (subDistricts != null)
                {
                    // An empty stored string splits into a single empty piece, which fails to
                    // parse, so an empty saved list reads back as an empty list.
                    foreach (var subDistrict in subDistricts.Split(','))
                    {
                        // Enum.TryParse accepts member names and numeric strings; a piece that
                        // fails to parse is skipped without an exception, and numeric text parses
                        // even when no member has that value, so such entries are kept.
                        if (Enum.TryParse(subDistrict, out MinskSubDistrict parsedSubDistrict))
                        {
                            _minskSubDistrictsList.Add(parsedSubDistrict);
                        }
                    }
                }

                return _minskSubDistrictsList;
            }
            set
            {
                // The incoming sequence is copied before Clear. If the caller passes back the list
                // the getter returned, which is the cache itself, clearing first would empty the
                // source and save nothing. A null value makes ToList throw before the cache or the
                // store is touched.
                var newSubDistricts = value.ToList();
                // The setter may run before any read, while the cache is still null.
                if (_minskSubDistrictsList == null)
                {
                    _minskSubDistrictsList = new List<MinskSubDistrict>();
                }

                // Clear and AddRange reuse the same list object, so references handed out earlier
                // by the getter or held by App see the new contents.
                _minskSubDistrictsList.Clear();
                _minskSubDistrictsList.AddRange(newSubDistricts);
                // String.Join formats each enum value with ToString, so for two named members the
                // stored text is their two names separated by one comma. An empty list stores an
                // empty string, which the getter turns back into an empty list.
                AppSettings.AddOrUpdateValue("MinskSubDistrictsList", String.Join(",", _minskSubDistrictsList));
                // App receives the cache instance itself, not a copy, so App and this class share
                // one list from here on.
                App.MinskSubDistrictsList = _minskSubDistrictsList;
            }
        }

        /// <summary>
        /// The "is set" flag is stored apart from the nine district checkboxes; nothing here
        /// updates it when a checkbox changes, or the reverse.
        /// </summary>
        public static bool MinskDistrictsIsSet
        {
            get => AppSettings.GetValueOrDefault(nameof(MinskDistrictsIsSet), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinskDistrictsIsSet), value);
                App.MinskDistrictsIsSet = value;
            }
        }

        public static bool MinskSubDistrictsIsSet
        {
            get => AppSettings.GetValueOrDefault(nameof(MinskSubDistrictsIsSet), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinskSubDistrictsIsSet), value);
                App.MinskSubDistrictsIsSet = value;
            }
        }

        /// <summary>
        /// Each Minsk district setter writes its own key first and then rebuilds MinskDistrictsList
        /// from the store; reversing the two steps would push a list that still holds the old
        /// value. The rebuild reads all nine district flags, and App gets a fresh list object on
        /// each toggle.
        /// </summary>
        public static bool ZavodskoyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(ZavodskoyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ZavodskoyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool LeninskiyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(LeninskiyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(LeninskiyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool MoskovkiyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(MoskovkiyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MoskovkiyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool OktiabrskiyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(OktiabrskiyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(OktiabrskiyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool PartizanskiyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(PartizanskiyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(PartizanskiyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool PervomaiskiyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(PervomaiskiyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(PervomaiskiyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool SovetskiyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(SovetskiyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SovetskiyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool FrunzenskiyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(FrunzenskiyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(FrunzenskiyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        public static bool CentralniyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(CentralniyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CentralniyIsChecked), value);
                App.MinskDistrictsList = MinskDistrictsList;
            }
        }

        /// <summary>
        /// Kept as its own key, separate from the eighteen Warsaw district checkboxes, with no link
        /// between them in this class.
        /// </summary>
        public static bool WarsawDistrictsIsSet
        {
            get => AppSettings.GetValueOrDefault(nameof(WarsawDistrictsIsSet), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WarsawDistrictsIsSet), value);
                App.WarsawDistrictsIsSet = value;
            }
        }

        /// <summary>
        /// Joins the integer values of checked Warsaw districts in the fixed order below, each
        /// followed by "$" except Zoliborz, which is appended bare. With Bemowo and Zoliborz
        /// checked the result is Bemowo's value, "$", then Zoliborz's value; with only Bemowo
        /// checked it is Bemowo's value followed by "$". Nothing checked gives an empty string.
        /// </summary>
        public static string WarsawDistricts
        {
            get
            {
                var result = new StringBuilder();
                if (BemowoIsChecked) result.Append(((int)WarsawDistrict.Bemowo).ToString() + "$");
                if (BialolekaIsChecked) result.Append(((int)WarsawDistrict.Bialoleka).ToString() + "$");
                if (BielanyIsChecked) result.Append(((int)WarsawDistrict.Bielany).ToString() + "$");
                if (MokotowIsChecked) result.Append(((int)WarsawDistrict.Mokotow).ToString() + "$");
                if (OchotaIsChecked) result.Append(((int)WarsawDistrict.Ochota).ToString() + "$");
                if (PragaPoludnieIsChecked) result.Append(((int)WarsawDistrict.PragaPoludnie).ToString() + "$");
                if (PragaPolnocIsChecked) result.Append(((int)WarsawDistrict.PragaPolnoc).ToString() + "$");
                if (RembertowIsChecked) result.Append(((int)WarsawDistrict.Rembertow).ToString() + "$");
                if (SrodmiescieIsChecked) result.Append(((int)WarsawDistrict.Srodmiescie).ToString() + "$");
                if (TargowekIsChecked) result.Append(((int)WarsawDistrict.Targowek).ToString() + "$");
                if (UrsusIsChecked) result.Append(((int)WarsawDistrict.Ursus).ToString() + "$");
                if (UrsynowIsChecked) result.Append(((int)WarsawDistrict.Ursynow).ToString() + "$");
                if (WawerIsChecked) result.Append(((int)WarsawDistrict.Wawer).ToString() + "$");
                if (WesolaIsChecked) result.Append(((int)WarsawDistrict.Wesola).ToString() + "$");
                if (WilanowIsChecked) result.Append(((int)WarsawDistrict.Wilanow).ToString() + "$");
                if (WlochyIsChecked) result.Append(((int)WarsawDistrict.Wlochy).ToString() + "$");
                if (WolaIsChecked) result.Append(((int)WarsawDistrict.Wola).ToString() + "$");
                // Zoliborz comes last in the order, and it is the only entry appended without a
                // following "$".
                if (ZoliborzIsChecked) result.Append((int)WarsawDistrict.Zoliborz);
                return result.ToString();
            }
        }

        /// <summary>
        /// Enum form of the same selection and order as WarsawDistricts, rebuilt from the store on
        /// every read; editing the returned list does not persist anything.
        /// </summary>
        public static List<WarsawDistrict> WarsawDistrictsList
        {
            get
            {
                var result = new List<WarsawDistrict>();
                if (BemowoIsChecked) result.Add(WarsawDistrict.Bemowo);
                if (BialolekaIsChecked) result.Add(WarsawDistrict.Bialoleka);
                if (BielanyIsChecked) result.Add(WarsawDistrict.Bielany);
                if (MokotowIsChecked) result.Add(WarsawDistrict.Mokotow);
                if (OchotaIsChecked) result.Add(WarsawDistrict.Ochota);
                if (PragaPoludnieIsChecked) result.Add(WarsawDistrict.PragaPoludnie);
                if (PragaPolnocIsChecked) result.Add(WarsawDistrict.PragaPolnoc);
                if (RembertowIsChecked) result.Add(WarsawDistrict.Rembertow);
                if (SrodmiescieIsChecked) result.Add(WarsawDistrict.Srodmiescie);
                if (TargowekIsChecked) result.Add(WarsawDistrict.Targowek);
                if (UrsusIsChecked) result.Add(WarsawDistrict.Ursus);
                if (UrsynowIsChecked) result.Add(WarsawDistrict.Ursynow);
                if (WawerIsChecked) result.Add(WarsawDistrict.Wawer);
                if (WesolaIsChecked) result.Add(WarsawDistrict.Wesola);
                if (WilanowIsChecked) result.Add(WarsawDistrict.Wilanow);
                if (WlochyIsChecked) result.Add(WarsawDistrict.Wlochy);
                if (WolaIsChecked) result.Add(WarsawDistrict.Wola);
                if (ZoliborzIsChecked) result.Add(WarsawDistrict.Zoliborz);
                return result;
            }
        }

        /// <summary>
        /// Same write-then-rebuild order as the Minsk district flags. Each toggle reads all
        /// eighteen Warsaw flags and replaces App.WarsawDistrictsList with a new list.
        /// </summary>
        public static bool BemowoIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(BemowoIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(BemowoIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool BialolekaIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(BialolekaIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(BialolekaIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool BielanyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(BielanyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(BielanyIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool MokotowIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(MokotowIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MokotowIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool OchotaIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(OchotaIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(OchotaIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool PragaPoludnieIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(PragaPoludnieIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(PragaPoludnieIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool PragaPolnocIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(PragaPolnocIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(PragaPolnocIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool RembertowIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(RembertowIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(RembertowIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool SrodmiescieIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(SrodmiescieIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SrodmiescieIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool TargowekIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(TargowekIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(TargowekIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool UrsusIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(UrsusIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(UrsusIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool UrsynowIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(UrsynowIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(UrsynowIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool WawerIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(WawerIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WawerIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool WesolaIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(WesolaIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WesolaIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool WilanowIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(WilanowIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WilanowIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool WlochyIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(WlochyIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WlochyIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool WolaIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(WolaIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WolaIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        public static bool ZoliborzIsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(ZoliborzIsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ZoliborzIsChecked), value);
                App.WarsawDistrictsList = WarsawDistrictsList;
            }
        }

        /// <summary>
        /// Saves the whole history as one string joined with the character æ. The getter splits on
        /// æ and drops empty pieces, so ["a", "", "b"] reads back as ["a", "b"], and an entry that
        /// itself contains æ comes back as several entries.
        /// </summary>
        public static List<string> StreetSearches
        {
            get
            {
                List<string> result;

                // A null default marks a key that has never been written; an empty stored string
                // also yields an empty list, since empty pieces are filtered out.
                var str = AppSettings.GetValueOrDefault(nameof(StreetSearches), null);

                result = new List<string>();

                if (str != null)
                {
                    // Each read builds a new list, so adding to the returned list saves nothing
                    // until the list is assigned back through the setter.
                    result.AddRange(str.Split('æ').Where(x => x.IsNotNullOrEmpty()));
                }


                return result;
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(StreetSearches), string.Join("æ", value));
                // App receives the caller's list object, not a freshly parsed copy, so the caller
                // and App share it; empty entries dropped on reload are still present in App's
                // copy until the next restart.
                App.StreetSearches = value;
            }
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so callers can use the value without a
        /// null check.
        /// </summary>
        public static string StreetSearch
        {
            get => AppSettings.GetValueOrDefault(nameof(StreetSearch), string.Empty);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(StreetSearch), value);
                App.StreetSearch = value;
            }
        }

        public static bool StreetSearchAllKeysEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(StreetSearchAllKeysEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(StreetSearchAllKeysEnabled), value);
                App.StreetSearchAllKeysEnabled = value;
            }
        }

        /// <summary>
        /// Saved only to the store, with no App mirror; code that needs it must read this property.
        /// </summary>
        public static int StreetSearchIndex
        {
            get => AppSettings.GetValueOrDefault(nameof(StreetSearchIndex), 0);
            set => AppSettings.AddOrUpdateValue(nameof(StreetSearchIndex), value);
        }

        /// <summary>
        /// Same store-then-App order as the other filter flags.
        /// </summary>
        public static bool IsMapFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(IsMapFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsMapFilterEnabled), value);
                App.IsMapFilterEnabled = value;
            }
        }

        /// <summary>
        /// Resolved on each access instead of being cached in a field; CrossSettings.Current is the
        /// Plugin.Settings entry point for the platform's settings store.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Asks the device-info plugin for an app id. Any exception is passed to Log.E and replaced
        /// by a random GUID string, so the method does not throw and always returns a value. A GUID
        /// fallback differs on every run, so an id obtained that way stays stable only once
        /// ClientId has saved it.
        /// </summary>
        private static string GenerateAppId()
        {
            string result;

            try
            {
                result = CrossDeviceInfo.Current.GenerateAppId();
            }
            catch (Exception ex)
            {
                result = Guid.NewGuid().ToString();
                Log.E(ex: ex);
            }

            return result;
        }

        // Sizes

        public static bool Size0IsChecked
        {
            // Sizes 0 to 3 default to checked and sizes 4, 5 and 9 to unchecked, so a fresh
            // install has Size "0123" and SizeList [0, 1, 2, 3]. There are no flags for 6 to 8.
            get => AppSettings.GetValueOrDefault(nameof(Size0IsChecked), true);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Size0IsChecked), value);
                // The write comes before the rebuild so that SizeList, read back from the store,
                // already contains this change.
                App.SizeList = SizeList;
            }
        }

        public static bool Size1IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Size1IsChecked), true);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Size1IsChecked), value);
                App.SizeList = SizeList;
            }
        }

        public static bool Size2IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Size2IsChecked), true);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Size2IsChecked), value);
                App.SizeList = SizeList;
            }
        }

        public static bool Size3IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Size3IsChecked), true);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Size3IsChecked), value);
                App.SizeList = SizeList;
            }
        }

        public static bool Size4IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Size4IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Size4IsChecked), value);
                App.SizeList = SizeList;
            }
        }

        public static bool Size5IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Size5IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Size5IsChecked), value);
                App.SizeList = SizeList;
            }
        }

        public static bool Size9IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Size9IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Size9IsChecked), value);
                App.SizeList = SizeList;
            }
        }

        /// <summary>
        /// Concatenates the checked size digits in ascending order; each option is one character,
        /// so sizes 1 and 9 checked give "19", and nothing checked gives an empty string.
        /// </summary>
        public static string Size
        {
            get
            {
                var result = new StringBuilder();
                if (Size0IsChecked) result.Append("0");
                if (Size1IsChecked) result.Append("1");
                if (Size2IsChecked) result.Append("2");
                if (Size3IsChecked) result.Append("3");
                if (Size4IsChecked) result.Append("4");
                if (Size5IsChecked) result.Append("5");
                if (Size9IsChecked) result.Append("9");
                return result.ToString();
            }
        }

        /// <summary>
        /// Integer form of the same selection; built anew on each read from the seven flags.
        /// </summary>
        public static List<int> SizeList
        {
            get
            {
                var result = new List<int>();
                if (Size0IsChecked) result.Add(0);
                if (Size1IsChecked) result.Add(1);
                if (Size2IsChecked) result.Add(2);
                if (Size3IsChecked) result.Add(3);
                if (Size4IsChecked) result.Add(4);
                if (Size5IsChecked) result.Add(5);
                if (Size9IsChecked) result.Add(9);
                return result;
            }
        }

        // Capacity

        public static bool Capacity1IsChecked
        {
            // Only capacity 1 defaults to checked, so a fresh install reads Capacity "1" and
            // CapacityList [1].
            get => AppSettings.GetValueOrDefault(nameof(Capacity1IsChecked), true);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Capacity1IsChecked), value);
                App.CapacityList = CapacityList;
            }
        }

        public static bool Capacity2IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Capacity2IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Capacity2IsChecked), value);
                App.CapacityList = CapacityList;
            }
        }

        public static bool Capacity3IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Capacity3IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Capacity3IsChecked), value);
                App.CapacityList = CapacityList;
            }
        }

        public static bool Capacity4IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Capacity4IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Capacity4IsChecked), value);
                App.CapacityList = CapacityList;
            }
        }

        public static bool Capacity5IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(Capacity5IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Capacity5IsChecked), value);
                App.CapacityList = CapacityList;
            }
        }

        /// <summary>
        /// One digit per checked capacity option in ascending order, e.g. options 2 and 5 give
        /// "25"; nothing checked gives "".
        /// </summary>
        public static string Capacity
        {
            get
            {
                var result = new StringBuilder();
                if (Capacity1IsChecked) result.Append("1");
                if (Capacity2IsChecked) result.Append("2");
                if (Capacity3IsChecked) result.Append("3");
                if (Capacity4IsChecked) result.Append("4");
                if (Capacity5IsChecked) result.Append("5");
                return result.ToString();
            }
        }

        /// <summary>
        /// Integer form of the same five flags, rebuilt from the store on each read.
        /// </summary>
        public static List<int> CapacityList
        {
            get
            {
                var result = new List<int>();
                if (Capacity1IsChecked) result.Add(1);
                if (Capacity2IsChecked) result.Add(2);
                if (Capacity3IsChecked) result.Add(3);
                if (Capacity4IsChecked) result.Add(4);
                if (Capacity5IsChecked) result.Add(5);
                return result;
            }
        }

        // Sleep places

        public static bool SleepPlaces1IsChecked
        {
            // As with capacity, only option 1 defaults to checked: fresh installs read SleepPlaces
            // "1" and SleepPlacesList [1].
            get => AppSettings.GetValueOrDefault(nameof(SleepPlaces1IsChecked), true);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SleepPlaces1IsChecked), value);
                App.SleepPlacesList = SleepPlacesList;
            }
        }

        public static bool SleepPlaces2IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(SleepPlaces2IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SleepPlaces2IsChecked), value);
                App.SleepPlacesList = SleepPlacesList;
            }
        }

        public static bool SleepPlaces3IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(SleepPlaces3IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SleepPlaces3IsChecked), value);
                App.SleepPlacesList = SleepPlacesList;
            }
        }

        public static bool SleepPlaces4IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(SleepPlaces4IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SleepPlaces4IsChecked), value);
                App.SleepPlacesList = SleepPlacesList;
            }
        }

        public static bool SleepPlaces5IsChecked
        {
            get => AppSettings.GetValueOrDefault(nameof(SleepPlaces5IsChecked), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SleepPlaces5IsChecked), value);
                App.SleepPlacesList = SleepPlacesList;
            }
        }

        /// <summary>
        /// Same digit-string scheme as Capacity, e.g. options 1 and 3 give "13".
        /// </summary>
        public static string SleepPlaces
        {
            get
            {
                var result = new StringBuilder();
                if (SleepPlaces1IsChecked) result.Append("1");
                if (SleepPlaces2IsChecked) result.Append("2");
                if (SleepPlaces3IsChecked) result.Append("3");
                if (SleepPlaces4IsChecked) result.Append("4");
                if (SleepPlaces5IsChecked) result.Append("5");
                return result.ToString();
            }
        }

        /// <summary>
        /// List form of the same five flags, read from the store each time.
        /// </summary>
        public static List<int> SleepPlacesList
        {
            get
            {
                var result = new List<int>();
                if (SleepPlaces1IsChecked) result.Add(1);
                if (SleepPlaces2IsChecked) result.Add(2);
                if (SleepPlaces3IsChecked) result.Add(3);
                if (SleepPlaces4IsChecked) result.Add(4);
                if (SleepPlaces5IsChecked) result.Add(5);
                return result;
            }
        }

        /// <summary>
        /// The key is the property name plus "New", so code that reads this setting under the bare
        /// name finds nothing. Until a value is saved, the default follows DisplayLanguage on every
        /// read: 600 when Russian, 80 otherwise. After a save, the language no longer affects it.
        /// </summary>
        public static int MinPrice
        {
            get => AppSettings.GetValueOrDefault(nameof(MinPrice) + "New", DisplayLanguage == Language.Russian ? 600 : 80);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinPrice) + "New", value);
                App.MinPrice = value;
            }
        }

        public static int MaxPrice
        {
            // Same "New"-suffixed key and language-dependent default as MinPrice: 3500 when
            // Russian, 450 otherwise, so an unsaved Russian range is 600 to 3500.
            get => AppSettings.GetValueOrDefault(nameof(MaxPrice) + "New", DisplayLanguage == Language.Russian ? 3500 : 450);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MaxPrice) + "New", value);
                App.MaxPrice = value;
            }
        }

        /// <summary>
        /// Plain key with a fixed default of 15; together with MaxSquare an unsaved range reads 15
        /// to 200.
        /// </summary>
        public static int MinSquare
        {
            get => AppSettings.GetValueOrDefault(nameof(MinSquare), 15);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinSquare), value);
                App.MinSquare = value;
            }
        }

        public static int MaxSquare
        {
            get => AppSettings.GetValueOrDefault(nameof(MaxSquare), 200);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MaxSquare), value);
                App.MaxSquare = value;
            }
        }

        /// <summary>
        /// Key suffixed with "New"; the unsaved default is 2500 when the language is Russian and
        /// 500 otherwise, recomputed on each read.
        /// </summary>
        public static int MinMeterPrice
        {
            get => AppSettings.GetValueOrDefault(nameof(MinMeterPrice) + "New", DisplayLanguage == Language.Russian ? 2500 : 500);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinMeterPrice) + "New", value);
                App.MinMeterPrice = value;
            }
        }

        /// <summary>
        /// Unsaved default 10000 for Russian and 1500 otherwise; paired with MinMeterPrice, an
        /// unsaved Russian range is 2500 to 10000.
        /// </summary>
        public static int MaxMeterPrice
        {
            get => AppSettings.GetValueOrDefault(nameof(MaxMeterPrice) + "New", DisplayLanguage == Language.Russian ? 10000 : 1500);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MaxMeterPrice) + "New", value);
                App.MaxMeterPrice = value;
            }
        }

        public static bool IgnoreNoSquare
        {
            get => AppSettings.GetValueOrDefault(nameof(IgnoreNoSquare), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IgnoreNoSquare), value);
                App.IgnoreNoSquare = value;
            }
        }

        /// <summary>
        /// Fixed lower default of 1870, independent of language.
        /// </summary>
        public static int MinYearBuilt
        {
            get => AppSettings.GetValueOrDefault(nameof(MinYearBuilt), 1870);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinYearBuilt), value);
                App.MinYearBuilt = value;
            }
        }

        /// <summary>
        /// The default is the current calendar year, evaluated on every read while nothing is
        /// saved, so an unsaved maximum moves forward at the turn of the year; saving a value pins
        /// it.
        /// </summary>
        public static int MaxYearBuilt
        {
            get => AppSettings.GetValueOrDefault(nameof(MaxYearBuilt), DateTime.Now.Year);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MaxYearBuilt), value);
                App.MaxYearBuilt = value;
            }
        }

        public static bool IgnoreNoYearBuilt
        {
            get => AppSettings.GetValueOrDefault(nameof(IgnoreNoYearBuilt), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IgnoreNoYearBuilt), value);
                App.IgnoreNoYearBuilt = value;
            }
        }

        public static bool IgnoreFirstFloor
        {
            get => AppSettings.GetValueOrDefault(nameof(IgnoreFirstFloor), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IgnoreFirstFloor), value);
                App.IgnoreFirstFloor = value;
            }
        }

        public static bool IgnoreLastFloor
        {
            get => AppSettings.GetValueOrDefault(nameof(IgnoreLastFloor), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IgnoreLastFloor), value);
                App.IgnoreLastFloor = value;
            }
        }

        /// <summary>
        /// DateTime.MinValue stands for "never" here and in the other date settings below, so
        /// comparisons against it treat an absent key as the earliest possible time.
        /// </summary>
        public static DateTime LastUpdated
        {
            get => AppSettings.GetValueOrDefault(nameof(LastUpdated), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(LastUpdated), value);
        }

        public static DateTime LastReset
        {
            get => AppSettings.GetValueOrDefault(nameof(LastReset), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(LastReset), value);
        }

        public static DateTime LastActualized
        {
            get => AppSettings.GetValueOrDefault(nameof(LastActualized), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(LastActualized), value);
        }

        /// <summary>
        /// Saved and mirrored into App; the default 0 means no offset until one is stored.
        /// </summary>
        public static int SecondsOffset
        {
            get => AppSettings.GetValueOrDefault(nameof(SecondsOffset), 0);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SecondsOffset), value);
                App.SecondsOffset = value;
            }
        }

        /// <summary>
        /// Together with MaxSilentHours an unsaved window reads 0 to 8, and SilentHoursIsSet
        /// defaults to true, so the window is on from first launch.
        /// </summary>
        public static int MinSilentHours
        {
            get => AppSettings.GetValueOrDefault(nameof(MinSilentHours), 0);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinSilentHours), value);
                App.MinSilentHours = value;
            }
        }

        public static int MaxSilentHours
        {
            get => AppSettings.GetValueOrDefault(nameof(MaxSilentHours), 8);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MaxSilentHours), value);
                App.MaxSilentHours = value;
            }
        }

        /// <summary>
        /// Unlike most boolean settings here, this one defaults to true.
        /// </summary>
        public static bool SilentHoursIsSet
        {
            get => AppSettings.GetValueOrDefault(nameof(SilentHoursIsSet), true);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SilentHoursIsSet), value);
                App.SilentHoursIsSet = value;
            }
        }

        public static bool WithPhotoOnly
        {
            get => AppSettings.GetValueOrDefault(nameof(WithPhotoOnly), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WithPhotoOnly), value);
                App.WithPhotoOnly = value;
            }
        }

        public static bool ExternalMap
        {
            get => AppSettings.GetValueOrDefault(nameof(ExternalMap), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ExternalMap), value);
                App.ExternalMap = value;
            }
        }

        /// <summary>
        /// Each of these household and amenity flags uses the common pattern: default false, store
        /// first, then App.
        /// </summary>
        public static bool NoMale
        {
            get => AppSettings.GetValueOrDefault(nameof(NoMale), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoMale), value);
                App.NoMale = value;
            }
        }

        public static bool NoFemale
        {
            get => AppSettings.GetValueOrDefault(nameof(NoFemale), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoFemale), value);
                App.NoFemale = value;
            }
        }

        public static bool NoChildren
        {
            get => AppSettings.GetValueOrDefault(nameof(NoChildren), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoChildren), value);
                App.NoChildren = value;
            }
        }

        public static bool NoFamily
        {
            get => AppSettings.GetValueOrDefault(nameof(NoFamily), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoFamily), value);
                App.NoFamily = value;
            }
        }

        public static bool NoAnimals
        {
            get => AppSettings.GetValueOrDefault(nameof(NoAnimals), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoAnimals), value);
                App.NoAnimals = value;
            }
        }

        public static bool NoStudents
        {
            get => AppSettings.GetValueOrDefault(nameof(NoStudents), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoStudents), value);
                App.NoStudents = value;
            }
        }

        public static bool WiFi
        {
            get => AppSettings.GetValueOrDefault(nameof(WiFi), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WiFi), value);
                App.WiFi = value;
            }
        }

        public static bool CheckInAnyTime
        {
            get => AppSettings.GetValueOrDefault(nameof(CheckInAnyTime), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CheckInAnyTime), value);
                App.CheckInAnyTime = value;
            }
        }

        public static bool Foreign
        {
            get => AppSettings.GetValueOrDefault(nameof(Foreign), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Foreign), value);
                App.Foreign = value;
            }
        }

        public static bool Animals
        {
            get => AppSettings.GetValueOrDefault(nameof(Animals), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Animals), value);
                App.Animals = value;
            }
        }

        public static bool Children
        {
            get => AppSettings.GetValueOrDefault(nameof(Children), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Children), value);
                App.Children = value;
            }
        }

        public static bool Jakuzi
        {
            get => AppSettings.GetValueOrDefault(nameof(Jakuzi), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Jakuzi), value);
                App.Jakuzi = value;
            }
        }

        public static bool Balcony
        {
            get => AppSettings.GetValueOrDefault(nameof(Balcony), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Balcony), value);
                App.Balcony = value;
            }
        }

        public static bool FirePlace
        {
            get => AppSettings.GetValueOrDefault(nameof(FirePlace), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(FirePlace), value);
                App.FirePlace = value;
            }
        }

        public static bool Smoke
        {
            get => AppSettings.GetValueOrDefault(nameof(Smoke), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Smoke), value);
                App.Smoke = value;
            }
        }

        public static bool AccountingDocs
        {
            get => AppSettings.GetValueOrDefault(nameof(AccountingDocs), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(AccountingDocs), value);
                App.AccountingDocs = value;
            }
        }

        public static bool PreCleaning
        {
            get => AppSettings.GetValueOrDefault(nameof(PreCleaning), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(PreCleaning), value);
                App.PreCleaning = value;
            }
        }

        /// <summary>
        /// Stored as a plain integer with default 0; no range check is applied on write.
        /// </summary>
        public static int FilterRating
        {
            get => AppSettings.GetValueOrDefault(nameof(FilterRating), 0);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(FilterRating), value);
                App.FilterRating = value;
            }
        }

        /// <summary>
        /// Defaults to false until the user saves it; mirrored into App.
        /// </summary>
        public static bool Pushes
        {
            get => AppSettings.GetValueOrDefault(nameof(Pushes), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Pushes), value);
                App.Pushes = value;
            }
        }

        public static SortType SortType
        {
            // Stored as the enum's integer value with default 1. The cast does not check that the
            // integer names a member, so any stored integer becomes a SortType value, defined or
            // not.
            get => (SortType) AppSettings.GetValueOrDefault(nameof(SortType), 1);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SortType), (int) value);
                App.SortType = value;
            }
        }

        /// <summary>
        /// Computed once when the type initializes; each process run produces a new value, which
        /// only takes effect when the store has no ClientId yet.
        /// </summary>
        private static readonly string DefaultClientId = GenerateAppId();

        public static string ClientId
        {
            get
            {
                // An absent key and an empty stored string are both treated as unset, and this
                // run's DefaultClientId is saved so the id stays fixed across later runs. Setting
                // ClientId to an empty string therefore makes the next read save a newly generated
                // id.
                if (String.IsNullOrEmpty(AppSettings.GetValueOrDefault(nameof(ClientId), string.Empty)))
                {
                    AppSettings.AddOrUpdateValue(nameof(ClientId), DefaultClientId);
                }

                // Reads the value back from the store; the DefaultClientId default here is only
                // reached if the write above did not take.
                return AppSettings.GetValueOrDefault(nameof(ClientId), DefaultClientId);
            }
            set
            {
                // No App mirror; any value, including an empty one, is saved as given.
                AppSettings.AddOrUpdateValue(nameof(ClientId), value);
            }
        }

        /// <summary>
        /// Default 10 until saved; mirrored into App.
        /// </summary>
        public static int Delay
        {
            get => AppSettings.GetValueOrDefault(nameof(Delay), 10);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Delay), value);
                App.Delay = value;
            }
        }

        /// <summary>
        /// Store-only integer with default 0; no App mirror.
        /// </summary>
        public static int Version
        {
            get => AppSettings.GetValueOrDefault(nameof(Version), 0);
            set => AppSettings.AddOrUpdateValue(nameof(Version), value);
        }

        /// <summary>
        /// Both counters here are mirrored into App on write; increments must go through the setter
        /// to be saved.
        /// </summary>
        public static int SessionsCount
        {
            get => AppSettings.GetValueOrDefault(nameof(SessionsCount), 0);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SessionsCount), value);
                App.SessionsCount = value;
            }
        }

        public static int Rating
        {
            get => AppSettings.GetValueOrDefault(nameof(Rating), 0);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Rating), value);
                App.Rating = value;
            }
        }

        public static Language DisplayLanguage
        {
            // Stored as an integer and cast back with default 0; like SortType, the cast accepts
            // integers that name no Language member.
            get => (Language) AppSettings.GetValueOrDefault(nameof(DisplayLanguage), 0);
            set
            {
                // The language must be saved before the meter prices are read below, because their
                // unsaved defaults are chosen from DisplayLanguage; switching to Russian with
                // nothing saved makes them 2500 and 10000.
                AppSettings.AddOrUpdateValue(nameof(DisplayLanguage), (int) value);
                App.DisplayLanguage = value;
                // App read the price per m² once at start; unsaved, it follows the language.
                App.MinMeterPrice = MinMeterPrice;
                App.MaxMeterPrice = MaxMeterPrice;
            }
        }

        public static Country Country
        {
            // Integer-backed enum with default 0; the cast does not validate the stored number.
            get => (Country) AppSettings.GetValueOrDefault(nameof(Country), 0);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Country), (int) value);
                App.Country = value;
            }
        }

        public static Region Region
        {
            // Same integer storage and unvalidated cast as Country, with default 0.
            get => (Region) AppSettings.GetValueOrDefault(nameof(Region), 0);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Region), (int) value);
                App.Region = value;
            }
        }

        public static AdType AdType
        {
            // Integer-backed with default 1 rather than 0.
            get => (AdType) AppSettings.GetValueOrDefault(nameof(AdType), 1);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(AdType), (int) value);
                App.AdType = value;
            }
        }

        /// <summary>
        /// Defaults to true; store-only, with no App mirror.
        /// </summary>
        public static bool ShowVkPrompt
        {
            get => AppSettings.GetValueOrDefault(nameof(ShowVkPrompt), true);
            set => AppSettings.AddOrUpdateValue(nameof(ShowVkPrompt), value);
        }

        /// <summary>
        /// Store-only flag; because it is persisted, a value left true survives until something
        /// writes false.
        /// </summary>
        public static bool IsInBackground
        {
            get => AppSettings.GetValueOrDefault(nameof(IsInBackground), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsInBackground), value);
        }

        /// <summary>
        /// Defaults to true and is never changed by this class itself.
        /// </summary>
        public static bool IsDefault
        {
            get => AppSettings.GetValueOrDefault(nameof(IsDefault), true);
            set => AppSettings.AddOrUpdateValue(nameof(IsDefault), value);
        }

        /// <summary>
        /// Paired with CallCountChangedDate; both are plain stored values, and nothing here resets
        /// the count when the date changes.
        /// </summary>
        public static int CallCount
        {
            get => AppSettings.GetValueOrDefault(nameof(CallCount), 0);
            set => AppSettings.AddOrUpdateValue(nameof(CallCount), value);
        }

        public static DateTime CallCountChangedDate
        {
            get => AppSettings.GetValueOrDefault(nameof(CallCountChangedDate), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(CallCountChangedDate), value);
        }

        /// <summary>
        /// Store-only flag, separate from DeviceToken; writing a new token does not change it.
        /// </summary>
        public static bool TokenSent
        {
            get => AppSettings.GetValueOrDefault(nameof(TokenSent), false);
            set => AppSettings.AddOrUpdateValue(nameof(TokenSent), value);
        }

        public static string Email
        {
            // Defaults to null, unlike the string settings that default to empty, so callers must
            // handle null.
            get => AppSettings.GetValueOrDefault(nameof(Email), null);
            set => AppSettings.AddOrUpdateValue(nameof(Email), value);
        }

        public static string AppleId
        {
            // Also defaults to null when never saved.
            get => AppSettings.GetValueOrDefault(nameof(AppleId), null);
            set => AppSettings.AddOrUpdateValue(nameof(AppleId), value);
        }

        public static string Likes
        {
            // Kept as one opaque string with an empty default; this class neither parses nor
            // validates its format.
            get => AppSettings.GetValueOrDefault(nameof(Likes), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Likes), value);
        }

        public static bool DbWasDropped
        {
            get => AppSettings.GetValueOrDefault(nameof(DbWasDropped), false);
            set => AppSettings.AddOrUpdateValue(nameof(DbWasDropped), value);
        }

        /// <summary>
        /// Store-only integer with default 500.
        /// </summary>
        public static int MaxPins
        {
            get => AppSettings.GetValueOrDefault(nameof(MaxPins), 500);
            set => AppSettings.AddOrUpdateValue(nameof(MaxPins), value);
        }

        public static string NotifyFlatId
        {
            // Empty string when unset; store-only.
            get => AppSettings.GetValueOrDefault(nameof(NotifyFlatId), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(NotifyFlatId), value);
        }

        public static bool ReviewClicked
        {
            get => AppSettings.GetValueOrDefault(nameof(ReviewClicked), false);
            set => AppSettings.AddOrUpdateValue(nameof(ReviewClicked), value);
        }

        public static bool ReviewOnFavoritesShown
        {
            get => AppSettings.GetValueOrDefault(nameof(ReviewOnFavoritesShown), false);
            set => AppSettings.AddOrUpdateValue(nameof(ReviewOnFavoritesShown), value);
        }

        /// <summary>
        /// The key is the literal "LaterReview", not the property name, so the property can be
        /// renamed freely but the literal must stay as is for saved dates to load.
        /// </summary>
        public static DateTime LaterReviewOn
        {
            get => AppSettings.GetValueOrDefault("LaterReview", DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue("LaterReview", value);
        }

        /// <summary>
        /// Each of these feature switches is a store-only flag defaulting to false.
        /// </summary>
        public static bool Released
        {
            get => AppSettings.GetValueOrDefault(nameof(Released), false);
            set => AppSettings.AddOrUpdateValue(nameof(Released), value);
        }

        public static bool EnableTrial
        {
            get => AppSettings.GetValueOrDefault(nameof(EnableTrial), false);
            set => AppSettings.AddOrUpdateValue(nameof(EnableTrial), value);
        }

        public static bool EnableLastChanceTrial
        {
            get => AppSettings.GetValueOrDefault(nameof(EnableLastChanceTrial), false);
            set => AppSettings.AddOrUpdateValue(nameof(EnableLastChanceTrial), value);
        }

        public static bool EnableAds
        {
            get => AppSettings.GetValueOrDefault(nameof(EnableAds), false);
            set => AppSettings.AddOrUpdateValue(nameof(EnableAds), value);
        }

        /// <summary>
        /// One of the few switches in this group that is also mirrored into App.
        /// </summary>
        public static bool EnableLimits
        {
            get => AppSettings.GetValueOrDefault(nameof(EnableLimits), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(EnableLimits), value);
                App.EnableLimits = value;
            }
        }

        /// <summary>
        /// Defaults to true, unlike the other Enable switches.
        /// </summary>
        public static bool EnableAndroidAuth
        {
            get => AppSettings.GetValueOrDefault(nameof(EnableAndroidAuth), true);
            set => AppSettings.AddOrUpdateValue(nameof(EnableAndroidAuth), value);
        }

        /// <summary>
        /// Stored independently of IsPremiumUser; this class does not derive one from the other.
        /// </summary>
        public static DateTime SubscriptionExpireDate
        {
            get => AppSettings.GetValueOrDefault(nameof(SubscriptionExpireDate), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(SubscriptionExpireDate), value);
        }

        /// <summary>
        /// Mirrored into App on write, so App's flag reflects the last saved value.
        /// </summary>
        public static bool IsPremiumUser
        {
            get => AppSettings.GetValueOrDefault(nameof(IsPremiumUser), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsPremiumUser), value);
                App.IsPremiumUser = value;
            }
        }

        public static bool IsLastChanceTrialShowed
        {
            get => AppSettings.GetValueOrDefault(nameof(IsLastChanceTrialShowed), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsLastChanceTrialShowed), value);
        }

        public static bool IsPremiumBannerClosed
        {
            get => AppSettings.GetValueOrDefault(nameof(IsPremiumBannerClosed), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsPremiumBannerClosed), value);
        }

        /// <summary>
        /// Store-only counter; increments must be written back through the setter.
        /// </summary>
        public static int PremiumBannerClosedTimes
        {
            get => AppSettings.GetValueOrDefault(nameof(PremiumBannerClosedTimes), 0);
            set => AppSettings.AddOrUpdateValue(nameof(PremiumBannerClosedTimes), value);
        }

        /// <summary>
        /// Defaults to 999 rather than 0 when never saved.
        /// </summary>
        public static int SessionsCountWhenPremiumBannerClosed
        {
            get => AppSettings.GetValueOrDefault(nameof(SessionsCountWhenPremiumBannerClosed), 999);
            set => AppSettings.AddOrUpdateValue(nameof(SessionsCountWhenPremiumBannerClosed), value);
        }

        public static bool IsTrialUsed
        {
            get => AppSettings.GetValueOrDefault(nameof(IsTrialUsed), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsTrialUsed), value);
        }

        /// <summary>
        /// The three numbered shown flags and the two shown times form one set; the _7D3M
        /// properties below are a second set on separate keys, and writing one set leaves the other
        /// unchanged.
        /// </summary>
        public static bool IsTrialShowed
        {
            get => AppSettings.GetValueOrDefault(nameof(IsTrialShowed), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsTrialShowed), value);
        }

        public static bool IsTrialShowed2
        {
            get => AppSettings.GetValueOrDefault(nameof(IsTrialShowed2), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsTrialShowed2), value);
        }

        public static bool IsTrialShowed3
        {
            get => AppSettings.GetValueOrDefault(nameof(IsTrialShowed3), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsTrialShowed3), value);
        }

        public static DateTime TrialShowedTime1
        {
            get => AppSettings.GetValueOrDefault(nameof(TrialShowedTime1), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(TrialShowedTime1), value);
        }

        public static DateTime TrialShowedTime2
        {
            get => AppSettings.GetValueOrDefault(nameof(TrialShowedTime2), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(TrialShowedTime2), value);
        }

        /// <summary>
        /// Same layout as the unsuffixed set, stored under keys ending in _7D3M.
        /// </summary>
        public static bool IsTrialShowed_7D3M
        {
            get => AppSettings.GetValueOrDefault(nameof(IsTrialShowed_7D3M), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsTrialShowed_7D3M), value);
        }

        public static bool IsTrialShowed2_7D3M
        {
            get => AppSettings.GetValueOrDefault(nameof(IsTrialShowed2_7D3M), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsTrialShowed2_7D3M), value);
        }

        public static bool IsTrialShowed3_7D3M
        {
            get => AppSettings.GetValueOrDefault(nameof(IsTrialShowed3_7D3M), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsTrialShowed3_7D3M), value);
        }

        public static DateTime TrialShowedTime1_7D3M
        {
            get => AppSettings.GetValueOrDefault(nameof(TrialShowedTime1_7D3M), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(TrialShowedTime1_7D3M), value);
        }

        public static DateTime TrialShowedTime2_7D3M
        {
            get => AppSettings.GetValueOrDefault(nameof(TrialShowedTime2_7D3M), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(TrialShowedTime2_7D3M), value);
        }

        /// <summary>
        /// Empty string when no token has been saved; store-only.
        /// </summary>
        public static string DeviceToken
        {
            get => AppSettings.GetValueOrDefault(nameof(DeviceToken), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(DeviceToken), value);
        }

        /// <summary>
        /// The wall-material flags follow the common pattern of store write then App mirror, each
        /// on its own key.
        /// </summary>
        public static bool WallMaterialFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(WallMaterialFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WallMaterialFilterEnabled), value);
                App.WallMaterialFilterEnabled = value;
            }
        }

        public static bool WallMaterialAnyFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(WallMaterialAnyFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WallMaterialAnyFilterEnabled), value);
                App.WallMaterialAnyFilterEnabled = value;
            }
        }

        public static bool HideNoWallMaterial
        {
            get => AppSettings.GetValueOrDefault(nameof(HideNoWallMaterial), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(HideNoWallMaterial), value);
                App.HideNoWallMaterial = value;
            }
        }

        /// <summary>
        /// The building-type flags mirror the wall-material flags: three independent keys, each
        /// copied into App on write.
        /// </summary>
        public static bool BuildingTypeFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(BuildingTypeFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(BuildingTypeFilterEnabled), value);
                App.BuildingTypeFilterEnabled = value;
            }
        }

        public static bool BuildingTypeAnyFilterEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(BuildingTypeAnyFilterEnabled), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(BuildingTypeAnyFilterEnabled), value);
                App.BuildingTypeAnyFilterEnabled = value;
            }
        }

        public static bool HideNoBuildingType
        {
            get => AppSettings.GetValueOrDefault(nameof(HideNoBuildingType), false);
            set
            {
                AppSettings.AddOrUpdateValue(nameof(HideNoBuildingType), value);
                App.HideNoBuildingType = value;
            }
        }
        /// <summary>
        /// Empty string when unset; store-only like NotifyFlatId.
        /// </summary>
        public static string NotifySystemMessageId
        {
            get => AppSettings.GetValueOrDefault(nameof(NotifySystemMessageId), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(NotifySystemMessageId), value);
        }

        /// <summary>
        /// Store-only counter with default 0; not mirrored into App.
        /// </summary>
        public static int UnreadPushes
        {
            get => AppSettings.GetValueOrDefault(nameof(UnreadPushes), 0);
            set => AppSettings.AddOrUpdateValue(nameof(UnreadPushes), value);
        }
    }
}
