/*
 * Holds the filter properties of the settings view model. Most setters go through SaveSetting,
 * which sets ForceRefresh and writes SettingsSaver only for a user change. Code that loads or
 * corrects values sets ChangeProgramatically around its assignments so they are not stored.
 * District setters also raise App.DistrictsChanged, and turning a whole district filter on clears
 * the other area filters. The wall-material and building-type lists are reconciled with their "no
 * matter" row and then mirrored into the database. The ad-type picker moves the price slider to
 * that type's range. ChangeProgramatically is shared by every block here: each block that sets it
 * true must set it back, or later user edits stop being stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using Bravetec.Common.Core.Utils.Extensions;
using MvvmHelpers;
using Xamarin.Forms;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Services;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views;

namespace ZenreMex.ViewModel
{
    /// <summary>
    /// The filter properties over the fields BaseSettingsPageViewModel.cs declares. Each setting follows one
    /// pattern: the field always takes the value, and only a user change (ChangeProgramatically
    /// false) forces a refresh and stores the value in SettingsSaver, which mirrors it into App.
    /// </summary>
    public partial class BaseSettingsPageViewModel
    {
        /// <summary>
        /// Created on first use by StreetSearchCommand.
        /// </summary>
        private ICommand _streetSearchCommand;

        /// <summary>
        /// The setter pattern of BaseSettingsPageViewModel.AmenitiesAndMetro.cs. Returns true when a user change was stored.
        /// </summary>
        private bool SaveSetting<T>(ref T field, T value, Action<T> save, [CallerMemberName] string propertyName = "")
        {
            // SetProperty returns false when the value equals the current one, so re-setting the
            // same value neither refreshes nor stores. Under ChangeProgramatically the field and
            // its binding still change.
            if (!SetProperty(ref field, value, propertyName) || ChangeProgramatically)
            {
                return false;
            }

            ForceRefresh = true;
            save(value);
            return true;
        }

        /// <summary>
        /// A district change made by the user is announced (DistrictsChangedMessage) when the
        /// filter popup is saved.
        /// </summary>
        private bool SaveDistrict(ref bool field, bool value, Action<bool> save, [CallerMemberName] string propertyName = "")
        {
            if (!SaveSetting(ref field, value, save, propertyName))
            {
                return false;
            }

            // Raised only after a stored user change, so ticks made while loading do not mark the
            // districts as changed.
            App.DistrictsChanged = true;
            return true;
        }

        /// <summary>
        /// A district filter replaces metro, the Minsk sub-districts and the map area, as turning
        /// metro on replaces the districts.
        /// </summary>
        private void UnsetAreaFiltersForDistricts()
        {
            UnsetFilters(FilterType.NoFilter);
            // Under the flag, MinskSubDistrictsIsSet and IsMapFilterEnabled change their fields
            // and bindings without writing SettingsSaver.
            ChangeProgramatically = true;
            MetroFilterEnabled = false;
            MinskSubDistrictsIsSet = false;
            IsMapFilterEnabled = false;
            // Reset so that the user's next change is stored again.
            ChangeProgramatically = false;
        }

        /// <summary>
        /// ValidateSize ORs all seven room-count boxes, so a box added here must be added there
        /// too.
        /// </summary>
        public bool Size0IsChecked { get => _size0IsChecked; set => SaveSetting(ref _size0IsChecked, value, v => SettingsSaver.Size0IsChecked = v); }
        public bool Size1IsChecked { get => _size1IsChecked; set => SaveSetting(ref _size1IsChecked, value, v => SettingsSaver.Size1IsChecked = v); }
        public bool Size2IsChecked { get => _size2IsChecked; set => SaveSetting(ref _size2IsChecked, value, v => SettingsSaver.Size2IsChecked = v); }
        public bool Size3IsChecked { get => _size3IsChecked; set => SaveSetting(ref _size3IsChecked, value, v => SettingsSaver.Size3IsChecked = v); }
        public bool Size4IsChecked { get => _size4IsChecked; set => SaveSetting(ref _size4IsChecked, value, v => SettingsSaver.Size4IsChecked = v); }
        public bool Size5IsChecked { get => _size5IsChecked; set => SaveSetting(ref _size5IsChecked, value, v => SettingsSaver.Size5IsChecked = v); }
        public bool Size9IsChecked { get => _size9IsChecked; set => SaveSetting(ref _size9IsChecked, value, v => SettingsSaver.Size9IsChecked = v); }

        /// <summary>
        /// False when no room count is ticked; Save then falls back to one room.
        /// </summary>
        public bool ValidateSize() => Size0IsChecked || Size1IsChecked || Size2IsChecked || Size3IsChecked
                                      || Size4IsChecked || Size5IsChecked || Size9IsChecked;

        /// <summary>
        /// The capacity boxes are stored like the room counts, but nothing here checks that one
        /// stays ticked.
        /// </summary>
        public bool Capacity1IsChecked { get => _capacity1IsChecked; set => SaveSetting(ref _capacity1IsChecked, value, v => SettingsSaver.Capacity1IsChecked = v); }
        public bool Capacity2IsChecked { get => _capacity2IsChecked; set => SaveSetting(ref _capacity2IsChecked, value, v => SettingsSaver.Capacity2IsChecked = v); }
        public bool Capacity3IsChecked { get => _capacity3IsChecked; set => SaveSetting(ref _capacity3IsChecked, value, v => SettingsSaver.Capacity3IsChecked = v); }
        public bool Capacity4IsChecked { get => _capacity4IsChecked; set => SaveSetting(ref _capacity4IsChecked, value, v => SettingsSaver.Capacity4IsChecked = v); }
        public bool Capacity5IsChecked { get => _capacity5IsChecked; set => SaveSetting(ref _capacity5IsChecked, value, v => SettingsSaver.Capacity5IsChecked = v); }

        /// <summary>
        /// Same rule as SleepPlaces2..5IsChecked in BaseSettingsPageViewModel.AmenitiesAndMetro.cs.
        /// </summary>
        public bool SleepPlaces1IsChecked
        {
            get => _sleepingPlaces1IsChecked;
            set
            {
                // Only a user change gets in, and by then the field is already false.
                if (SetProperty(ref _sleepingPlaces1IsChecked, value) && !ChangeProgramatically)
                {
                    // Example: the user unticks the only ticked sleep-place box.
                    // ValidateSleepPlaces is false, so the box is set back to true under the flag,
                    // and that nested call only updates the field and binding. A toast is shown
                    // and nothing is stored.
                    if (!value && !ValidateSleepPlaces())
                    {
                        ChangeProgramatically = true;
                        SleepPlaces1IsChecked = true;
                        App.ShowToast("NoSleepingPlacesSelected");
                        ChangeProgramatically = false;
                        return;
                    }

                    ForceRefresh = true;
                    SettingsSaver.SleepPlaces1IsChecked = value;
                }
            }
        }

        public bool IgnoreNoSquare { get => _ignoreNoSquare; set => SaveSetting(ref _ignoreNoSquare, value, v => SettingsSaver.IgnoreNoSquare = v); }
        public bool IgnoreFirstFloor { get => _ignoreFirstFloor; set => SaveSetting(ref _ignoreFirstFloor, value, v => SettingsSaver.IgnoreFirstFloor = v); }
        public bool IgnoreLastFloor { get => _ignoreLastFloor; set => SaveSetting(ref _ignoreLastFloor, value, v => SettingsSaver.IgnoreLastFloor = v); }
        public bool IgnoreNoYearBuilt { get => _ignoreNoYearBuilt; set => SaveSetting(ref _ignoreNoYearBuilt, value, v => SettingsSaver.IgnoreNoYearBuilt = v); }

        /// <summary>
        /// A user change also registers the device token again, carrying the new state.
        /// </summary>
        public bool Pushes
        {
            get => _pushes;
            set
            {
                // SaveSetting returns true only for a stored user change, so loading the value
                // never re-sends the token.
                if (SaveSetting(ref _pushes, value, v => SettingsSaver.Pushes = v))
                {
                    App.SendMessage(new SendDeviceTokenMessage(value), GetType());
                }
            }
        }

        public bool SilentHoursIsSet { get => _silentHoursIsSet; set => SaveSetting(ref _silentHoursIsSet, value, v => SettingsSaver.SilentHoursIsSet = v); }

        /// <summary>
        /// Stored as whole hours; the minutes of the picked time are dropped.
        /// </summary>
        public TimeSpan MinSilentHours { get => _minSilentHours; set => SaveSetting(ref _minSilentHours, value, v => SettingsSaver.MinSilentHours = v.Hours); }
        /// <summary>
        /// As with the minimum, the field keeps the full picked time while SettingsSaver gets only
        /// its Hours part: 07:45 is stored as 7.
        /// </summary>
        public TimeSpan MaxSilentHours { get => _maxSilentHours; set => SaveSetting(ref _maxSilentHours, value, v => SettingsSaver.MaxSilentHours = v.Hours); }

        public bool IsMapFilterEnabled { get => _isMapFilterEnabled; set => SaveSetting(ref _isMapFilterEnabled, value, v => SettingsSaver.IsMapFilterEnabled = v); }

        public bool MinskDistrictsIsSet
        {
            get => _minskDistrictsIsSet;
            set
            {
                // Only switching the Minsk district filter on clears the other area filters.
                // Switching it off leaves them as they are.
                if (SaveDistrict(ref _minskDistrictsIsSet, value, v => SettingsSaver.MinskDistrictsIsSet = v) && value)
                {
                    UnsetAreaFiltersForDistricts();
                }
            }
        }

        /// <summary>
        /// Each of the nine Minsk boxes is a SaveDistrict, so ticking one raises
        /// App.DistrictsChanged. Unlike MinskDistrictsIsSet, it does not clear the other area
        /// filters.
        /// </summary>
        public bool ZavodskoyIsChecked { get => _zavodskoyIsChecked; set => SaveDistrict(ref _zavodskoyIsChecked, value, v => SettingsSaver.ZavodskoyIsChecked = v); }
        public bool LeninskiyIsChecked { get => _leninskiyIsChecked; set => SaveDistrict(ref _leninskiyIsChecked, value, v => SettingsSaver.LeninskiyIsChecked = v); }
        public bool MoskovkiyIsChecked { get => _moskovkiyIsChecked; set => SaveDistrict(ref _moskovkiyIsChecked, value, v => SettingsSaver.MoskovkiyIsChecked = v); }
        public bool OktiabrskiyIsChecked { get => _oktiabrskiyIsChecked; set => SaveDistrict(ref _oktiabrskiyIsChecked, value, v => SettingsSaver.OktiabrskiyIsChecked = v); }
        public bool PartizanskiyIsChecked { get => _partizanskiyIsChecked; set => SaveDistrict(ref _partizanskiyIsChecked, value, v => SettingsSaver.PartizanskiyIsChecked = v); }
        public bool PervomaiskiyIsChecked { get => _pervomaiskiyIsChecked; set => SaveDistrict(ref _pervomaiskiyIsChecked, value, v => SettingsSaver.PervomaiskiyIsChecked = v); }
        public bool SovetskiyIsChecked { get => _sovetskiyIsChecked; set => SaveDistrict(ref _sovetskiyIsChecked, value, v => SettingsSaver.SovetskiyIsChecked = v); }
        public bool FrunzenskiyIsChecked { get => _frunzenskiyIsChecked; set => SaveDistrict(ref _frunzenskiyIsChecked, value, v => SettingsSaver.FrunzenskiyIsChecked = v); }
        public bool CentralniyIsChecked { get => _centralniyIsChecked; set => SaveDistrict(ref _centralniyIsChecked, value, v => SettingsSaver.CentralniyIsChecked = v); }

        /// <summary>
        /// A plain SaveSetting, so a sub-district change does not raise App.DistrictsChanged.
        /// </summary>
        public bool MinskSubDistrictsIsSet { get => _minskSubDistrictsIsSet; set => SaveSetting(ref _minskSubDistrictsIsSet, value, v => SettingsSaver.MinskSubDistrictsIsSet = v); }

        public bool WarsawDistrictsIsSet
        {
            get => _warsawDistrictsIsSet;
            set
            {
                // The same rule as MinskDistrictsIsSet, applied to the Warsaw filter.
                if (SaveDistrict(ref _warsawDistrictsIsSet, value, v => SettingsSaver.WarsawDistrictsIsSet = v) && value)
                {
                    UnsetAreaFiltersForDistricts();
                }
            }
        }

        /// <summary>
        /// The eighteen Warsaw boxes follow the same SaveDistrict rule as the Minsk ones.
        /// </summary>
        public bool BemowoIsChecked { get => _bemowoIsChecked; set => SaveDistrict(ref _bemowoIsChecked, value, v => SettingsSaver.BemowoIsChecked = v); }
        public bool BialolekaIsChecked { get => _bialolekaIsChecked; set => SaveDistrict(ref _bialolekaIsChecked, value, v => SettingsSaver.BialolekaIsChecked = v); }
        public bool BielanyIsChecked { get => _bielanyIsChecked; set => SaveDistrict(ref _bielanyIsChecked, value, v => SettingsSaver.BielanyIsChecked = v); }
        public bool MokotowIsChecked { get => _mokotowIsChecked; set => SaveDistrict(ref _mokotowIsChecked, value, v => SettingsSaver.MokotowIsChecked = v); }
        public bool OchotaIsChecked { get => _ochotaIsChecked; set => SaveDistrict(ref _ochotaIsChecked, value, v => SettingsSaver.OchotaIsChecked = v); }
        public bool PragaPoludnieIsChecked { get => _pragaPoludnieIsChecked; set => SaveDistrict(ref _pragaPoludnieIsChecked, value, v => SettingsSaver.PragaPoludnieIsChecked = v); }
        public bool PragaPolnocIsChecked { get => _pragaPolnocIsChecked; set => SaveDistrict(ref _pragaPolnocIsChecked, value, v => SettingsSaver.PragaPolnocIsChecked = v); }
        public bool RembertowIsChecked { get => _rembertowIsChecked; set => SaveDistrict(ref _rembertowIsChecked, value, v => SettingsSaver.RembertowIsChecked = v); }
        public bool SrodmiescieIsChecked { get => _srodmiescieIsChecked; set => SaveDistrict(ref _srodmiescieIsChecked, value, v => SettingsSaver.SrodmiescieIsChecked = v); }
        public bool TargowekIsChecked { get => _targowekIsChecked; set => SaveDistrict(ref _targowekIsChecked, value, v => SettingsSaver.TargowekIsChecked = v); }
        public bool UrsusIsChecked { get => _ursusIsChecked; set => SaveDistrict(ref _ursusIsChecked, value, v => SettingsSaver.UrsusIsChecked = v); }
        public bool UrsynowIsChecked { get => _ursynowIsChecked; set => SaveDistrict(ref _ursynowIsChecked, value, v => SettingsSaver.UrsynowIsChecked = v); }
        public bool WawerIsChecked { get => _wawerIsChecked; set => SaveDistrict(ref _wawerIsChecked, value, v => SettingsSaver.WawerIsChecked = v); }
        public bool WesolaIsChecked { get => _wesolaIsChecked; set => SaveDistrict(ref _wesolaIsChecked, value, v => SettingsSaver.WesolaIsChecked = v); }
        public bool WilanowIsChecked { get => _wilanowIsChecked; set => SaveDistrict(ref _wilanowIsChecked, value, v => SettingsSaver.WilanowIsChecked = v); }
        public bool WlochyIsChecked { get => _wlochyIsChecked; set => SaveDistrict(ref _wlochyIsChecked, value, v => SettingsSaver.WlochyIsChecked = v); }
        public bool WolaIsChecked { get => _wolaIsChecked; set => SaveDistrict(ref _wolaIsChecked, value, v => SettingsSaver.WolaIsChecked = v); }
        public bool ZoliborzIsChecked { get => _zoliborzIsChecked; set => SaveDistrict(ref _zoliborzIsChecked, value, v => SettingsSaver.ZoliborzIsChecked = v); }

        /// <summary>
        /// A district filter with no district ticked cannot apply, so it is switched off and
        /// stored off (the flag is set while loading, so the setters do not store).
        /// </summary>
        private void ValidateDistrictsSelection()
        {
            // Example: the Minsk filter is on while all nine boxes are off, so the filter is
            // turned off.
            if (MinskDistrictsIsSet && !(ZavodskoyIsChecked || LeninskiyIsChecked || MoskovkiyIsChecked
                                        || OktiabrskiyIsChecked || PartizanskiyIsChecked || PervomaiskiyIsChecked
                                        || SovetskiyIsChecked || FrunzenskiyIsChecked || CentralniyIsChecked))
            {
                // The direct SettingsSaver write stores the off value whether or not the setter
                // did.
                MinskDistrictsIsSet = false;
                SettingsSaver.MinskDistrictsIsSet = false;
            }

            if (WarsawDistrictsIsSet && !(BemowoIsChecked || BialolekaIsChecked || BielanyIsChecked || MokotowIsChecked
                                         || OchotaIsChecked || PragaPoludnieIsChecked || PragaPolnocIsChecked
                                         || RembertowIsChecked || SrodmiescieIsChecked || TargowekIsChecked
                                         || UrsusIsChecked || UrsynowIsChecked || WawerIsChecked || WesolaIsChecked
                                         || WilanowIsChecked || WlochyIsChecked || WolaIsChecked || ZoliborzIsChecked))
            {
                WarsawDistrictsIsSet = false;
                SettingsSaver.WarsawDistrictsIsSet = false;
            }
        }

        /// <summary>
        /// Each tenant restriction is a separate stored flag with no rule linking them.
        /// </summary>
        public bool NoMale { get => _noMale; set => SaveSetting(ref _noMale, value, v => SettingsSaver.NoMale = v); }
        public bool NoFemale { get => _noFemale; set => SaveSetting(ref _noFemale, value, v => SettingsSaver.NoFemale = v); }
        public bool NoAnimals { get => _noAnimals; set => SaveSetting(ref _noAnimals, value, v => SettingsSaver.NoAnimals = v); }
        public bool NoChildren { get => _noChildren; set => SaveSetting(ref _noChildren, value, v => SettingsSaver.NoChildren = v); }
        public bool NoFamily { get => _noFamily; set => SaveSetting(ref _noFamily, value, v => SettingsSaver.NoFamily = v); }
        public bool NoStudents { get => _noStudents; set => SaveSetting(ref _noStudents, value, v => SettingsSaver.NoStudents = v); }

        /// <summary>
        /// The sort choice is offered once the first run is over.
        /// </summary>
        public bool ShowSort { get => _showSort; set => SetProperty(ref _showSort, value); }

        /// <summary>
        /// True until the first-run filter popup has been saved.
        /// </summary>
        public bool IsFirstRun => SettingsSaver.IsDefault;

        /// <summary>
        /// "0" sorts by date, "1" by price in the direction PriceSortTypeIndex gives.
        /// </summary>
        public string SortTypeIndex
        {
            get => _sortTypeIndex;
            set
            {
                // The save action is empty because the index itself is not stored. SaveSortType
                // turns both indexes into one SettingsSaver.SortType, and SaveSetting still raises
                // ForceRefresh.
                if (SaveSetting(ref _sortTypeIndex, value, v => { }))
                {
                    SaveSortType();
                }
            }
        }

        /// <summary>
        /// "0" cheaper first (SortType.PriceAscending), "1" dearer first (PriceDescending).
        /// </summary>
        public string PriceSortTypeIndex
        {
            get => _priceSortTypeIndex;
            set
            {
                // Example: the user picks "1" (dearer first) while SortTypeIndex is "0". SortType
                // stays Date, and when the sort later becomes "1", PriceDescending is stored.
                if (SaveSetting(ref _priceSortTypeIndex, value, v => { }))
                {
                    SaveSortType();
                }
            }
        }

        private void SaveSortType()
        {
            // Any other value, such as null before loading, stores nothing.
            if (SortTypeIndex == "0")
            {
                SettingsSaver.SortType = SortType.Date;
            }
            else if (SortTypeIndex == "1")
            {
                SettingsSaver.SortType = PriceSortTypeIndex == "1" ? SortType.PriceDescending : SortType.PriceAscending;
            }
        }

        public bool HideNoWallMaterial { get => _hideNoWallMaterial; set => SaveSetting(ref _hideNoWallMaterial, value, v => SettingsSaver.HideNoWallMaterial = v); }
        public bool WallMaterialFilterEnabled { get => _wallMaterialFilterEnabled; set => SaveSetting(ref _wallMaterialFilterEnabled, value, v => SettingsSaver.WallMaterialFilterEnabled = v); }
        public bool HideNoBuildingType { get => _hideNoBuildingType; set => SaveSetting(ref _hideNoBuildingType, value, v => SettingsSaver.HideNoBuildingType = v); }
        public bool BuildingTypeFilterEnabled { get => _buildingTypeFilterEnabled; set => SaveSetting(ref _buildingTypeFilterEnabled, value, v => SettingsSaver.BuildingTypeFilterEnabled = v); }

        public ObservableRangeCollection<WallMaterialFilterItem> WallMaterialFilterItems
        {
            get => _wallMaterialFilterItems;
            set => SetProperty(ref _wallMaterialFilterItems, value);
        }

        public ObservableRangeCollection<BuildingTypeFilterItem> BuildingTypeFilterItems
        {
            get => _buildingTypeFilterItems;
            set => SetProperty(ref _buildingTypeFilterItems, value);
        }

        /// <summary>
        /// Called when the user ticks or unticks a material.
        /// </summary>
        private void SaveWallMaterialsFilter(bool noMatterToggled)
        {
            // The return value, whether "no matter" ended up ticked, is stored as
            // WallMaterialAnyFilterEnabled.
            SettingsSaver.WallMaterialAnyFilterEnabled =
                SaveFilterItems(WallMaterialFilterItems, WallMaterial.AnyMaterial, noMatterToggled, LiteDbEngine.GetSavedWallMaterialFilter(true));
            LiteDbEngine.SavedWallMaterialFilterIsInited = false;
        }

        private void SaveBuildingTypesFilter(bool noMatterToggled)
        {
            // The same steps as for wall materials, with BuildingType.AnyType as the "no matter"
            // row.
            SettingsSaver.BuildingTypeAnyFilterEnabled =
                SaveFilterItems(BuildingTypeFilterItems, BuildingType.AnyType, noMatterToggled, LiteDbEngine.GetSavedBuildingTypeFilter(true));
            LiteDbEngine.SavedBuildingTypeFilterIsInited = false;
        }

        /// <summary>
        /// The "no matter" item and the single items exclude each other: ticking "no matter" unticks
        /// the others, ticking another unticks "no matter". Then the ticked items are stored (each
        /// once) and the unticked ones removed. Returns whether "no matter" is ticked.
        /// </summary>
        private bool SaveFilterItems<TItem, TEnum>(IList<TItem> items, TEnum any, bool noMatterToggled, IEnumerable<TItem> saved)
            where TItem : FilterItem<TEnum>
        {
            // The default comparer lets the generic method compare enum values without boxing
            // casts.
            var comparer = EqualityComparer<TEnum>.Default;
            // With no "no matter" row, anyItem is null: nothing is unticked and the method returns
            // false.
            var anyItem = items.FirstOrDefault(x => comparer.Equals(x.EnumValue, any));
            var anySelected = anyItem?.IsSelected == true;

            // The flag keeps the untick messages from saving again.
            ChangeProgramatically = true;
            // Example: "no matter" was just ticked (noMatterToggled true) while brick and panel
            // are ticked, so both are unticked here. Only IsSelected varies inside the filter; the
            // other two conditions are fixed for the call.
            foreach (var item in items.Where(x => x.IsSelected && x != anyItem && anySelected && noMatterToggled))
            {
                item.IsSelected = false;
            }

            // Example: "no matter" is ticked and the user now ticks brick (noMatterToggled false).
            // "no matter" is unticked and brick stays.
            if (anySelected && !noMatterToggled && items.Any(x => x.IsSelected && x != anyItem))
            {
                anyItem.IsSelected = false;
            }

            ChangeProgramatically = false;

            // The saved rows are read once, before any write, so an item already in the table is
            // not added a second time.
            var savedList = saved.ToList();
            foreach (var item in items)
            {
                if (!item.IsSelected)
                {
                    // Every unticked item, "no matter" included, is removed. Each database task is
                    // passed to Forget rather than awaited, so this loop does not wait for the
                    // writes.
                    App.DbInstance.Remove(item).Forget();
                }
                else if (savedList.All(x => !comparer.Equals(x.EnumValue, item.EnumValue)))
                {
                    // Added only when no saved row has the same enum value.
                    App.DbInstance.SaveNewInTable(item).Forget();
                }
            }

            // Set on every call, even when no box changed.
            ForceRefresh = true;
            return anyItem?.IsSelected == true;
        }

        /// <summary>
        /// Sets the metro mode ("0" any, "1" lines, "2" stations) from the three flags, without
        /// the side effects of a user pick.
        /// </summary>
        private void SetMetroFilterType()
        {
            // The caller's flag is kept and restored, so a caller already under the flag stays
            // under it. Lines win over stations when both flags are on.
            var changeProgramatically = ChangeProgramatically;
            ChangeProgramatically = true;
            MetroSelectedFilterType = MetroLineFilterEnabled ? "1" : MetroStationsFilterEnabled ? "2" : "0";
            ChangeProgramatically = changeProgramatically;
        }

        /// <summary>
        /// Under ChangeProgramatically, as in AdTypeIndex, these change only the field, so that
        /// code stores the prices itself.
        /// </summary>
        public int MinPrice { get => _minPrice; set => SaveSetting(ref _minPrice, value, v => SettingsSaver.MinPrice = v); }
        public int MaxPrice { get => _maxPrice; set => SaveSetting(ref _maxPrice, value, v => SettingsSaver.MaxPrice = v); }

        /// <summary>
        /// The bounds and step of the price slider, set for the ad type.
        /// </summary>
        public int MinPriceValue { get => _minPriceValue; set => SetProperty(ref _minPriceValue, value); }
        /// <summary>
        /// The slider bounds and step are never stored and ignore ChangeProgramatically.
        /// </summary>
        public int MaxPriceValue { get => _maxPriceValue; set => SetProperty(ref _maxPriceValue, value); }
        public int StepValue { get => _stepValue; set => SetProperty(ref _stepValue, value); }
        public int MinMeterPriceValue { get => _minMeterPriceValue; set => SetProperty(ref _minMeterPriceValue, value); }
        public int MaxMeterPriceValue { get => _maxMeterPriceValue; set => SetProperty(ref _maxMeterPriceValue, value); }

        /// <summary>
        /// The per-square-metre price range follows the same SaveSetting rule as the total price.
        /// </summary>
        public int MinMeterPrice { get => _minMeterPrice; set => SaveSetting(ref _minMeterPrice, value, v => SettingsSaver.MinMeterPrice = v); }
        public int MaxMeterPrice { get => _maxMeterPrice; set => SaveSetting(ref _maxMeterPrice, value, v => SettingsSaver.MaxMeterPrice = v); }
        public int FilterRating { get => _filterRating; set => SaveSetting(ref _filterRating, value, v => SettingsSaver.FilterRating = v); }
        public int MinSquare { get => _minSquare; set => SaveSetting(ref _minSquare, value, v => SettingsSaver.MinSquare = v); }
        public int MaxSquare { get => _maxSquare; set => SaveSetting(ref _maxSquare, value, v => SettingsSaver.MaxSquare = v); }
        public int MinYearBuilt { get => _minYearBuilt; set => SaveSetting(ref _minYearBuilt, value, v => SettingsSaver.MinYearBuilt = v); }
        public int MaxYearBuilt { get => _maxYearBuilt; set => SaveSetting(ref _maxYearBuilt, value, v => SettingsSaver.MaxYearBuilt = v); }

        /// <summary>
        /// The top of the year-built slider.
        /// </summary>
        public int CurrentYear { get => _currentYear; set => SetProperty(ref _currentYear, value); }

        /// <summary>
        /// The price heading with its currency: the larger Russian bounds are in the city's own
        /// currency, the others in dollars.
        /// </summary>
        public string PricePrompt
        {
            get
            {
                // Example: with Russian as the display language in Poland the heading ends in ",
                // zł", in Georgia ", GEL", elsewhere ", BYN". Any other display language gives ",
                // $".
                var currency = App.DisplayLanguage != Language.Russian ? "$"
                    : App.IsPoland ? "zł"
                    : App.Country == Country.Georgia ? "GEL" : "BYN";
                return $"{"Price".ProvideValue()}, {currency}";
            }
        }

        /// <summary>
        /// 0 rent, 1 sale, 2 short stay (the AdType value minus one). A user pick stores the ad
        /// type, moves the price slider to that type's bounds and default prices, and sends
        /// AdTypeChangedMessage.
        /// </summary>
        public int AdTypeIndex
        {
            get => _adTypeIndex;
            set
            {
                // An out-of-range index still lands in the field but stores nothing. A change made
                // under the flag, as while loading, also stops here.
                if (!SetProperty(ref _adTypeIndex, value) || ChangeProgramatically || value < 0 || value > 2)
                {
                    return;
                }

                // Example: index 1 stores AdType value 2. App.AdType is switched on next and
                // already holds the new type, because SettingsSaver mirrors into App.
                SettingsSaver.AdType = (AdType)(value + 1);
                ForceRefresh = true;

                // The prices are stored below, since the flag keeps their setters from storing.
                ChangeProgramatically = true;
                switch (App.AdType)
                {
                    case AdType.Rent:
                        SetPriceRange(_minRent, _maxRent, StepRentShort, _minRentDefault, _maxRentDefault);
                        break;
                    case AdType.Sale:
                        SetPriceRange(_minSale, _maxSale, StepSale, _minSaleDefault, _maxSaleDefault);
                        break;
                    // Short stay takes its bounds from constants but shares the rent step.
                    default:
                        SetPriceRange(MinShort, MaxShort, StepRentShort, MinShortDefault, MaxShortDefault);
                        break;
                }

                ChangeProgramatically = false;
                // Stored here because the price setters skipped storing under the flag.
                SettingsSaver.MinPrice = MinPrice;
                SettingsSaver.MaxPrice = MaxPrice;

                // These properties are computed, so their bindings must be told that the ad type
                // changed.
                OnPropertyChanged(nameof(IsRentMode));
                OnPropertyChanged(nameof(IsSaleMode));
                OnPropertyChanged(nameof(IsShort));
                OnPropertyChanged(nameof(PricePrompt));
                // Sent last, so subscribers read the new type and the new stored prices.
                App.SendMessage(new AdTypeChangedMessage(), GetType());
            }
        }

        /// <summary>
        /// The bounds and values are set in the order that keeps minimum below maximum and lower
        /// below upper at every step, so a slider bound to them never clamps a value it is given.
        /// </summary>
        private void SetPriceRange(int min, int max, int step, int lower, int upper)
        {
            StepValue = step;
            // Example: bounds 20..1000 switching to 5000..500000. Since 5000 > 1000, the maximum
            // goes up first, then the minimum; the other order would briefly put min above max.
            // Going back, 20 is not above 500000, so the minimum is lowered first.
            if (min > MaxPriceValue)
            {
                MaxPriceValue = max;
                MinPriceValue = min;
            }
            else
            {
                MinPriceValue = min;
                MaxPriceValue = max;
            }

            // The same ordering for the chosen prices, comparing the new lower value with the
            // current MaxPrice.
            if (lower > MaxPrice)
            {
                MaxPrice = upper;
                MinPrice = lower;
            }
            else
            {
                MinPrice = lower;
                MaxPrice = upper;
            }
        }

        /// <summary>
        /// Opens the street filter page; the street filter is a premium feature, so other users
        /// get the premium offer, as the page's own save button does.
        /// </summary>
        public ICommand StreetSearchCommand =>
            _streetSearchCommand ?? (_streetSearchCommand = new Command(() =>
            {
                if (IsPremium)
                {
                    // The navigation task is passed to Forget, so the command returns without
                    // waiting for the page.
                    Navigate(new StreetSearchPage()).Forget();
                }
                else
                {
                    App.CallPremiumPage(PremiumFeature.AdditionalFilters);
                }
            }));
    }
}
