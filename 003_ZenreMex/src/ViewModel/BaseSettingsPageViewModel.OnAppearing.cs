/*
 * Sets up the settings page each time it appears. It re-registers MessagingCenter handlers for
 * filter item, language, ad type, map filter, push, sub-district and premium messages. While
 * Inited is false it also restores the filter controls from App and SettingsSaver. The handlers
 * and the load share the ChangeProgramatically flag, which is raised while code writes properties
 * so that the filter-item handlers skip saving, and the Inited flag, which gates the load. The
 * price bounds (_minRent, _maxSale and the rest) are read by the load and rewritten by the
 * language handler, which then clamps the current prices into them.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Messages.Map.Filter;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using MvvmHelpers;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Region = Bravetec.Common.Core.Entities.Region;

namespace ZenreMex.ViewModel
{
    public partial class BaseSettingsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Called on each appearance with navigation parameters that are only passed to the base
        /// method. Subscriptions are renewed on every appearance that gets past the details check,
        /// but the restore of controls at the end runs only while Inited is false.
        /// </summary>
        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);
            // Coming back from a details page skips everything after the base call: no mode
            // notifications, no resubscription and no reload. The handlers registered on an
            // earlier appearance stay in place.
            if (App.ReturningFromDetails)
            {
                return;
            }

            // Raised before the subscriptions so the rent, sale and short-term bindings refresh
            // even when the full load below is skipped because Inited is already true.
            OnPropertyChanged(nameof(IsRentMode));
            OnPropertyChanged(nameof(IsSaleMode));
            OnPropertyChanged(nameof(IsShort));

            // Each subscription is removed and then added again for this instance. MessagingCenter
            // keeps one callback per Subscribe call, so without the Unsubscribe each further
            // appearance would add one more run of the handler per message.
            MessagingCenter.Unsubscribe<MetroFilterItemSelectedChangedMessage>(this, nameof(MetroFilterItemSelectedChangedMessage));
            // The lambda is async while Subscribe takes a plain callback, so the sender does not
            // wait for it. EndOperation runs only after the awaited save finishes, so the measured
            // time includes the save.
            MessagingCenter.Subscribe<MetroFilterItemSelectedChangedMessage>(this, nameof(MetroFilterItemSelectedChangedMessage), (async message =>
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();

                // BeginOperation and EndOperation bracket the handler, passing this type, the
                // message type and, at the end, the stopwatch's elapsed milliseconds.
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");

                // A save happens only for a user change (ChangeProgramatically false), only for
                // premium users, and only for the region whose item the message carries.
                // App.Region holds one value, so at most one of this block and the Warsaw block
                // runs per message.
                if (!ChangeProgramatically && IsPremium && App.Region == Region.Minsk)
                {
                    // IsLine chooses which filter is saved. Toggling a line entry saves the line
                    // filter, and toggling a station saves the station filter.
                    if (message.ItemMinsk.IsLine)
                    {
                        await SaveLinesFilter();
                    }
                    else
                    {
                        await SaveStationsFilter();
                    }
                }

                if (!ChangeProgramatically && IsPremium && App.Region == Region.Warsaw)
                {
                    // This is the same choice as for Minsk, but it reads the Warsaw item of the
                    // message. ItemMinsk is not looked at in this branch.
                    if (message.ItemWarsaw.IsLine)
                    {
                        await SaveLinesFilter();
                    }
                    else
                    {
                        await SaveStationsFilter();
                    }
                }

                stopWatch.Stop();
                App.EndOperation(GetType(), message.GetType(), stopWatch.ElapsedMilliseconds, "OnAppearing");
            }));

            MessagingCenter.Unsubscribe<WallMaterialItemSelectedChangedMessage>(this, nameof(WallMaterialItemSelectedChangedMessage));
            MessagingCenter.Subscribe<WallMaterialItemSelectedChangedMessage>(this,
                nameof(WallMaterialItemSelectedChangedMessage),
                message =>
                {
                    var stopWatch = new Stopwatch();
                    stopWatch.Start();

                    App.BeginOperation(GetType(), message.GetType(), "OnAppearing");

                    // Unlike the metro handler, this has no premium or region check. The flag
                    // passed is true only when the toggled entry is AnyMaterial, so
                    // SaveWallMaterialsFilter can tell the catch-all entry from a single material.
                    if (!ChangeProgramatically)
                    {
                        SaveWallMaterialsFilter(message.Item.EnumValue == WallMaterial.AnyMaterial);
                    }

                    stopWatch.Stop();
                    App.EndOperation(GetType(), message.GetType(), stopWatch.ElapsedMilliseconds, "OnAppearing");
                });

            MessagingCenter.Unsubscribe<BuildingTypeItemSelectedChangedMessage>(this, nameof(BuildingTypeItemSelectedChangedMessage));
            MessagingCenter.Subscribe<BuildingTypeItemSelectedChangedMessage>(this,
                nameof(BuildingTypeItemSelectedChangedMessage),
                message =>
                {
                    var stopWatch = new Stopwatch();
                    stopWatch.Start();
                    App.BeginOperation(GetType(), message.GetType(), "OnAppearing");

                    // This mirrors the wall material handler. The flag passed is true only when
                    // the toggled entry is AnyType.
                    if (!ChangeProgramatically)
                    {
                        SaveBuildingTypesFilter(message.Item.EnumValue == Bravetec.Common.Core.Entities.Enums.BuildingType.AnyType);
                    }

                    stopWatch.Stop();
                    App.EndOperation(GetType(), message.GetType(), stopWatch.ElapsedMilliseconds, "OnAppearing");
                });

            MessagingCenter.Unsubscribe<LanguageChangedMessage>(this, nameof(LanguageChangedMessage));
            MessagingCenter.Subscribe<LanguageChangedMessage>(this, nameof(LanguageChangedMessage), message =>
            {
                // Every price bound is picked by display language: Polish gets one set and every
                // other language gets the other. For example, switching to Polish makes _minRent
                // 450, _minRentDefault 600, _maxRentDefault 3500 and _maxRent 6700.
                _minRent = App.DisplayLanguage == Language.Polish ? 450 : 40;
                _minRentDefault = App.DisplayLanguage == Language.Polish ? 600 : 90;
                _maxRentDefault = App.DisplayLanguage == Language.Polish ? 3500 : 450;
                _maxRent = App.DisplayLanguage == Language.Polish ? 6700 : 1500;

                // The current prices are pulled inside the new bounds only for the active ad type.
                // With Polish and Rent, a MaxPrice of 8000 is above 6700 and becomes 6700 minus
                // MinShort, and a MinPrice of 300 is below 450 and becomes 450 plus MinShort.
                if (App.AdType == AdType.Rent && MaxPrice > _maxRent)
                {
                    MaxPrice = _maxRent - MinShort;
                }

                if (App.AdType == AdType.Rent && MinPrice < _minRent)
                {
                    MinPrice = _minRent + MinShort;
                }

                _minSale = App.DisplayLanguage == Language.Polish ? 45000 : 10000;
                _minSaleDefault = App.DisplayLanguage == Language.Polish ? 50000 : 20000;
                _maxSaleDefault = App.DisplayLanguage == Language.Polish ? 700000 : 100000;
                _maxSale = App.DisplayLanguage == Language.Polish ? 1200000 : 200000;

                // Sale uses fixed offsets instead of MinShort. With Polish and Sale, a MaxPrice of
                // 1500000 becomes 1199000 and a MinPrice of 30000 becomes 45100. A Short ad type
                // is not clamped by either block.
                if (App.AdType == AdType.Sale && MaxPrice > _maxSale)
                {
                    MaxPrice = _maxSale - 1000;
                }

                if (App.AdType == AdType.Sale && MinPrice < _minSale)
                {
                    MinPrice = _minSale + 100;
                }

                _minMeterPriceDefault = App.DisplayLanguage == Language.Polish ? 2000 : MaxShort;
                _maxMeterPriceDefault = App.DisplayLanguage == Language.Polish ? 16000 : 4000;

                // The meter price clamps apply whatever the ad type. With Polish, a MinMeterPrice
                // of 1500 becomes 2100 and a MaxMeterPrice of 20000 becomes 15900. Values already
                // inside the bounds are left alone.
                if (MinMeterPrice < _minMeterPriceDefault)
                {
                    MinMeterPrice = _minMeterPriceDefault + 100;
                }

                if (MaxMeterPrice > _maxMeterPriceDefault)
                {
                    MaxMeterPrice = _maxMeterPriceDefault - 100;
                }

                // Only PricePrompt is notified explicitly here. The clamped prices are written
                // through their own properties above.
                OnPropertyChanged(nameof(PricePrompt));
            });

            MessagingCenter.Unsubscribe<CompletedMapFilterSetupMessage>(this, nameof(CompletedMapFilterSetupMessage));
            // Finishing the map filter setup turns the map filter on and switches off both the
            // metro filter and the Minsk district selection, so neither stays active alongside it.
            MessagingCenter.Subscribe<CompletedMapFilterSetupMessage>(this, nameof(CompletedMapFilterSetupMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                IsMapFilterEnabled = true;
                MetroFilterEnabled = false;
                MinskDistrictsIsSet = false;
            });

            MessagingCenter.Unsubscribe<CancelMapFilterSetupMessage>(this, nameof(CancelMapFilterSetupMessage));
            MessagingCenter.Subscribe<CancelMapFilterSetupMessage>(this, nameof(CancelMapFilterSetupMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                // Cancelling, and clearing below, only turn the map filter off. The metro and
                // district flags cleared on completion are not restored by either handler.
                IsMapFilterEnabled = false;
            });

            MessagingCenter.Unsubscribe<ClearMapFilterMessage>(this, nameof(ClearMapFilterMessage));
            MessagingCenter.Subscribe<ClearMapFilterMessage>(this, nameof(ClearMapFilterMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                IsMapFilterEnabled = false;
            });

            MessagingCenter.Unsubscribe<StartedMapFilterSetupMessage>(this, nameof(StartedMapFilterSetupMessage));
            MessagingCenter.Subscribe<StartedMapFilterSetupMessage>(this, nameof(StartedMapFilterSetupMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                // Starting the setup already marks the map filter as enabled, before any
                // completion or cancellation message arrives.
                IsMapFilterEnabled = true;
            });
            MessagingCenter.Unsubscribe<AdTypeChangedMessage>(this, nameof(AdTypeChangedMessage));
            MessagingCenter.Subscribe<AdTypeChangedMessage>(this, nameof(AdTypeChangedMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");

                // The mode flags are refreshed on every ad type change, for premium and free users
                // alike.
                OnPropertyChanged(nameof(IsRentMode));
                OnPropertyChanged(nameof(IsSaleMode));
                OnPropertyChanged(nameof(IsShort));

                // Free users lose their premium filters when the ad type changes. The resets run
                // between raising and clearing ChangeProgramatically, so the filter-item handlers
                // above skip saving while they run.
                if (!IsPremium)
                {
                    ChangeProgramatically = true;
                    UnsetFilters(FilterType.NoFilter);
                    MinskDistrictsIsSet = false;
                    MetroFilterEnabled = false;
                    MinskSubDistrictsIsSet = false;
                    ChangeProgramatically = false;
                }
            });
            MessagingCenter.Unsubscribe<ClearFlatsListMessage>(this, nameof(ClearFlatsListMessage));
            MessagingCenter.Subscribe<ClearFlatsListMessage>(this, nameof(ClearFlatsListMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                // Only the flag is reset here. The reload happens in this method on the next
                // appearance that gets past the ReturningFromDetails check.
                Inited = false;
            });
            MessagingCenter.Unsubscribe<PushesDeactivatedMessage>(this, nameof(PushesDeactivatedMessage));
            MessagingCenter.Subscribe<PushesDeactivatedMessage>(this, nameof(PushesDeactivatedMessage), message =>
            {
                // Pushes is written with ChangeProgramatically raised, so this change coming from
                // elsewhere is handled as a restored value and not as a user edit of the switch.
                ChangeProgramatically = true;
                Pushes = false;
                ChangeProgramatically = false;
            });
            MessagingCenter.Unsubscribe<SubscriptionEnablePushesMessage>(this, nameof(SubscriptionEnablePushesMessage));
            MessagingCenter.Subscribe<SubscriptionEnablePushesMessage>(this, nameof(SubscriptionEnablePushesMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                ChangeProgramatically = true;
                // The stored push setting is copied back under the flag. OnPropertiesChanged is
                // called once, after the flag is cleared.
                Pushes = App.Pushes;
                ChangeProgramatically = false;
                OnPropertiesChanged();
            });
            MessagingCenter.Unsubscribe<SubDistrictsChangedMessage>(this, nameof(SubDistrictsChangedMessage));
            MessagingCenter.Subscribe<SubDistrictsChangedMessage>(this, nameof(SubDistrictsChangedMessage), (message) =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                ChangeProgramatically = true;
                // An emptied sub-district list turns the sub-district filter flag off. A non-empty
                // list leaves the flag as it was.
                if (!App.MinskSubDistrictsList.Any())
                {
                    MinskSubDistrictsIsSet = false;
                }
                ChangeProgramatically = false;
                OnPropertiesChanged();
            });

            MessagingCenter.Unsubscribe<GoToPremiumMessage>(this, nameof(GoToPremiumMessage));
            MessagingCenter.Subscribe<GoToPremiumMessage>(this, nameof(GoToPremiumMessage), message =>
            {
                App.BeginOperation(GetType(), message.GetType(), "OnAppearing");
                // App.SkipPop works as a guard: while it is true, the message does nothing. This
                // handler sets it and does not clear it, so only the first message while it is
                // false opens the premium page.
                if (App.SkipPop)
                {
                    return;
                }

                App.SkipPop = true;
                // Opens the premium page for the additional-filters feature, then queues the metro
                // reset on the main thread under this type.
                GoToPremiumCommand.Execute(PremiumFeature.AdditionalFilters);
                App.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(StepSale);
                    // After the delay, the metro filter is switched off and its selections are
                    // reset under ChangeProgramatically, so the filter-item handlers skip saving
                    // any changes this triggers. OnPropertiesChanged runs before the flag is
                    // cleared.
                    ChangeProgramatically = true;
                    MetroFilterEnabled = false;
                    ResetMetroSelections();
                    OnPropertiesChanged();
                    ChangeProgramatically = false;
                }, GetType());
            });

            #region Методы, с помощью которых в элементы фильтров метро устанавливаются проставленные пользователем станции
            // Fills the Minsk and Warsaw station and line lists in the order that
            // EnumExtension.SortEnum yields. A value with a saved entry reuses that saved object
            // marked as selected, and any other value gets a new unselected item. The lists are
            // only appended to, so the load calls this only while _metroFilterItemsMinsk is empty.
            void SetMetroFilterValues()
            {
                var savedMetroFilterMinsk = LiteDbEngine.GetSavedMetroFilterMinsk().ToList();
                foreach (var metro in EnumExtension.SortEnum<Metro>())
                {
                    // Stations go to the station list and line entries go to the line list.
                    // Default and the "all subways" value (Any) belong to neither list.
                    if (metro != Metro.Default && metro != Metro.BlueLine && metro != Metro.RedLine
                        && metro != Metro.GreenLine && metro != Metro.Any)
                    {
                        // If the saved list holds the same value more than once, only the first
                        // match is used. An item taken from the saved list keeps its own IsLine
                        // value, since IsLine is set only on newly created items.
                        var item = savedMetroFilterMinsk.FirstOrDefault(x => x.EnumValue == metro);
                        if (item != null)
                        {
                            item.IsSelected = true;
                        }

                        MetroFilterItemsMinsk.Add(item ?? new MetroMinskFilterItem { EnumValue = metro });
                    }
                    else if (metro != Metro.Default && metro != Metro.Any)
                    {
                        var item = savedMetroFilterMinsk.FirstOrDefault(x => x.EnumValue == metro);
                        if (item != null)
                        {
                            item.IsSelected = true;
                        }

                        // Line entries created here are marked IsLine. The metro message handler
                        // reads that flag to choose between saving lines and saving stations.
                        MetroLineFilterItemsMinsk.Add(item ?? new MetroMinskFilterItem { EnumValue = metro, IsLine = true });
                    }
                }

                // The Warsaw lists are filled in the same call, so their filling also depends on
                // the Minsk list count checked by the load.
                var savedMetroFilterWarsaw = LiteDbEngine.GetSavedMetroFilterWarsaw().ToList();
                foreach (var metro in EnumExtension.SortEnum<MetroWarsaw>())
                {
                    // This follows the same split as for Minsk: stations in one list, M1 and M2 in
                    // the line list, and Default and "all subways" (Any) left out.
                    if (metro != MetroWarsaw.Default && metro != MetroWarsaw.RedLine && metro != MetroWarsaw.BlueLine
                        && metro != MetroWarsaw.Any)
                    {
                        var item = savedMetroFilterWarsaw.FirstOrDefault(x => x.EnumValue == metro);
                        if (item != null)
                        {
                            item.IsSelected = true;
                        }

                        MetroFilterItemsWarsaw.Add(item ?? new MetroWarsawFilterItem { EnumValue = metro });
                    }
                    else if (metro != MetroWarsaw.Default && metro != MetroWarsaw.Any)
                    {
                        var item = savedMetroFilterWarsaw.FirstOrDefault(x => x.EnumValue == metro);
                        if (item != null)
                        {
                            item.IsSelected = true;
                        }

                        MetroLineFilterItemsWarsaw.Add(item ?? new MetroWarsawFilterItem { EnumValue = metro, IsLine = true });
                    }
                }
            }
            #endregion

            #region Методы, с помощью которых в элементы фильтров стен устанавливаются проставленные пользователем материалы
            // Builds the wall material list from every WallMaterial value except Default, reusing
            // saved items as selected. AnyMaterial is one of the listed entries, which the wall
            // material handler checks for.
            void SetWallMaterialFilterValues()
            {
                var savedFilter = LiteDbEngine.GetSavedWallMaterialFilter().ToList();
                foreach (var material in EnumExtension.SortEnum<WallMaterial>())
                {
                    if (material != WallMaterial.Default)
                    {
                        var item = savedFilter.FirstOrDefault(x => x.EnumValue == material);
                        if (item != null)
                        {
                            item.IsSelected = true;
                        }

                        WallMaterialFilterItems.Add(item ?? new WallMaterialFilterItem { EnumValue = material });
                    }
                }
            }
            #endregion

            #region Методы, с помощью которых в элементы фильтров типов зданий устанавливаются проставленные пользователем типы зданий
            // Follows the same pattern for building types. Every value except Default is listed,
            // saved ones are reused and marked selected, and the others are new.
            void SetBuildingTypeFilterValues()
            {
                var savedFilter = LiteDbEngine.GetSavedBuildingTypeFilter().ToList();
                foreach (var buildingType in EnumExtension.SortEnum<Bravetec.Common.Core.Entities.Enums.BuildingType>())
                {
                    if (buildingType != Bravetec.Common.Core.Entities.Enums.BuildingType.Default)
                    {
                        var item = savedFilter.FirstOrDefault(x => x.EnumValue == buildingType);
                        if (item != null)
                        {
                            item.IsSelected = true;
                        }

                        BuildingTypeFilterItems.Add(item ?? new BuildingTypeFilterItem() { EnumValue = buildingType });
                    }
                }
            }
            #endregion

            // Sets the price slider range and step for the current ad type. The load passes the
            // same meter price range for all three ad types.
            void SetAdTypeValues(int min, int max, int step, int minMeterPrice, int maxMeterPrice)
            {
                MinPriceValue = min;
                MaxPriceValue = max;
                StepValue = step;

                MinMeterPriceValue = minMeterPrice;
                MaxMeterPriceValue = maxMeterPrice;
            }

            #region Инициализация страницы настроек
            // ChangeProgramatically stays true for the whole load, so each setter below sees a
            // restored value rather than a user edit. It is cleared just before
            // ValidateMetroFilterSelection.
            // Inited is reset by ClearFlatsListMessage, which forces a full reload on the next
            // appearance.
            if (!Inited)
            {
                // The progress indicator is shown at the start of the load. CurrentYear is taken
                // from the device clock on each full load.
                ProgressVisibility = true;
                ChangeProgramatically = true;
                CurrentYear = DateTime.Now.Year;

                // Regions is filled only while it is empty, so a reload keeps the existing
                // entries. The order depends on the display language, which decides the country
                // listed first. The region switch below finds entries by IndexOf on the localized
                // names rather than by fixed positions.
                if (Regions.Count == 0)
                {
                    switch (App.DisplayLanguage)
                    {
                        case Language.English:
                        case Language.Belarussian:
                        case Language.Ukrainian:
                        case Language.Belaruskaja:
                            Regions.Add("Minsk".ProvideValue());
                            Regions.Add("Brest".ProvideValue());
                            Regions.Add("Vitebsk".ProvideValue());
                            Regions.Add("Gomel".ProvideValue());
                            Regions.Add("Grodno".ProvideValue());
                            Regions.Add("Mogilev".ProvideValue());
                            Regions.Add("Warsaw".ProvideValue());
                            Regions.Add("Krakow".ProvideValue());
                            Regions.Add("Wroclaw".ProvideValue());
                            Regions.Add("Poznan".ProvideValue());
                            Regions.Add("Katowice".ProvideValue());
                            Regions.Add("Lublin".ProvideValue());
                            Regions.Add("Trojmiasto".ProvideValue());
                            Regions.Add("Lodz".ProvideValue());
                            Regions.Add("Szczecin".ProvideValue());
                            Regions.Add("Bydgoszcz".ProvideValue());
                            Regions.Add("Tbilisi".ProvideValue());
                            Regions.Add("Batumi".ProvideValue());
                            Regions.Add("Kutaisi".ProvideValue());
                            break;

                        case Language.Russian:
                            Regions.Add("Tbilisi".ProvideValue());
                            Regions.Add("Batumi".ProvideValue());
                            Regions.Add("Kutaisi".ProvideValue());

                            Regions.Add("Minsk".ProvideValue());
                            Regions.Add("Brest".ProvideValue());
                            Regions.Add("Vitebsk".ProvideValue());
                            Regions.Add("Gomel".ProvideValue());
                            Regions.Add("Grodno".ProvideValue());
                            Regions.Add("Mogilev".ProvideValue());

                            Regions.Add("Warsaw".ProvideValue());
                            Regions.Add("Krakow".ProvideValue());
                            Regions.Add("Wroclaw".ProvideValue());
                            Regions.Add("Poznan".ProvideValue());
                            Regions.Add("Katowice".ProvideValue());
                            Regions.Add("Lublin".ProvideValue());
                            Regions.Add("Trojmiasto".ProvideValue());
                            Regions.Add("Lodz".ProvideValue());
                            Regions.Add("Szczecin".ProvideValue());
                            Regions.Add("Bydgoszcz".ProvideValue());
                            break;

                        case Language.Polish:
                        case Language.Georgian:
                            Regions.Add("Warsaw".ProvideValue());
                            Regions.Add("Krakow".ProvideValue());
                            Regions.Add("Wroclaw".ProvideValue());
                            Regions.Add("Poznan".ProvideValue());
                            Regions.Add("Katowice".ProvideValue());
                            Regions.Add("Lublin".ProvideValue());
                            Regions.Add("Trojmiasto".ProvideValue());
                            Regions.Add("Lodz".ProvideValue());
                            Regions.Add("Szczecin".ProvideValue());
                            Regions.Add("Bydgoszcz".ProvideValue());

                            Regions.Add("Minsk".ProvideValue());
                            Regions.Add("Brest".ProvideValue());
                            Regions.Add("Vitebsk".ProvideValue());
                            Regions.Add("Gomel".ProvideValue());
                            Regions.Add("Grodno".ProvideValue());
                            Regions.Add("Mogilev".ProvideValue());

                            Regions.Add("Tbilisi".ProvideValue());
                            Regions.Add("Batumi".ProvideValue());
                            Regions.Add("Kutaisi".ProvideValue());
                            break;
                    }
                }

                // The slider range and step follow the ad type. Rent uses _minRent to _maxRent,
                // Sale uses _minSale to _maxSale with StepSale, and Short uses MinShort to
                // MaxShort with the rent step.
                switch (App.AdType)
                {
                    case AdType.Rent:
                        SetAdTypeValues(_minRent, _maxRent, StepRentShort, _minMeterPriceDefault, _maxMeterPriceDefault);
                        break;
                    case AdType.Sale:
                        SetAdTypeValues(_minSale, _maxSale, StepSale, _minMeterPriceDefault, _maxMeterPriceDefault);
                        break;
                    case AdType.Short:
                        SetAdTypeValues(MinShort, MaxShort, StepRentShort, _minMeterPriceDefault, _maxMeterPriceDefault);
                        // In short-term mode the Minsk entry is replaced by the short-term
                        // label. This requires Regions to hold the Minsk entry.
                        Regions[Regions.IndexOf("Minsk".ProvideValue())] = "MinskShort".ProvideValue();
                        break;
                }
                // Prices come from App once SettingsSaver records a previous session, and from
                // SettingsSaver itself on the first session. They are then clamped as in the
                // language handler; for example, a Rent MaxPrice above _maxRent becomes _maxRent
                // minus MinShort.
                MinPrice = SettingsSaver.SessionsCount > 0 ? App.MinPrice : SettingsSaver.MinPrice;
                MaxPrice = SettingsSaver.SessionsCount > 0 ? App.MaxPrice : SettingsSaver.MaxPrice;

                if (App.AdType == AdType.Rent && MaxPrice > _maxRent)
                {
                    MaxPrice = _maxRent - MinShort;
                }

                if (App.AdType == AdType.Rent && MinPrice < _minRent)
                {
                    MinPrice = _minRent + MinShort;
                }

                if (App.AdType == AdType.Sale && MaxPrice > _maxSale)
                {
                    MaxPrice = _maxSale - 1000;
                }

                if (App.AdType == AdType.Sale && MinPrice < _minSale)
                {
                    MinPrice = _minSale + 100;
                }

                // Min and max prices closer than 40 apart are treated as unusable, and the max is
                // reset. For example, 500 and 520 give a MaxPrice of 1000; a sale gets the top of
                // its range.
                if (Math.Abs(MinPrice - MaxPrice) < 40)
                {
                    MaxPrice = App.AdType == AdType.Sale ? _maxSale : 1000;
                }

                // On the first session, App is seeded with the raw SettingsSaver prices, not with
                // the clamped MinPrice and MaxPrice above.
                if (SettingsSaver.SessionsCount == 0)
                {
                    App.MinPrice = SettingsSaver.MinPrice;
                    App.MaxPrice = SettingsSaver.MaxPrice;
                }

                MinSquare = App.MinSquare;
                MaxSquare = App.MaxSquare;
                MinMeterPrice = App.MinMeterPrice;
                MaxMeterPrice = App.MaxMeterPrice;

                // This is the same meter price clamp as in the language handler, using the current
                // defaults. In a non-Polish language, a MaxMeterPrice of 5000 is above 4000 and
                // becomes 3900.
                if (MinMeterPrice < _minMeterPriceDefault)
                {
                    MinMeterPrice = _minMeterPriceDefault + 100;
                }

                if (MaxMeterPrice > _maxMeterPriceDefault)
                {
                    MaxMeterPrice = _maxMeterPriceDefault - 100;
                }

                // The room count, capacity and sleeping place checkboxes come from SettingsSaver,
                // while most of the filters that follow come from App.
                Size0IsChecked = SettingsSaver.Size0IsChecked;
                Size1IsChecked = SettingsSaver.Size1IsChecked;
                Size2IsChecked = SettingsSaver.Size2IsChecked;
                Size3IsChecked = SettingsSaver.Size3IsChecked;
                Size4IsChecked = SettingsSaver.Size4IsChecked;
                Size5IsChecked = SettingsSaver.Size5IsChecked;
                Size9IsChecked = SettingsSaver.Size9IsChecked;

                Capacity1IsChecked = SettingsSaver.Capacity1IsChecked;
                Capacity2IsChecked = SettingsSaver.Capacity2IsChecked;
                Capacity3IsChecked = SettingsSaver.Capacity3IsChecked;
                Capacity4IsChecked = SettingsSaver.Capacity4IsChecked;
                Capacity5IsChecked = SettingsSaver.Capacity5IsChecked;

                SleepPlaces1IsChecked = SettingsSaver.SleepPlaces1IsChecked;
                SleepPlaces2IsChecked = SettingsSaver.SleepPlaces2IsChecked;
                SleepPlaces3IsChecked = SettingsSaver.SleepPlaces3IsChecked;
                SleepPlaces4IsChecked = SettingsSaver.SleepPlaces4IsChecked;
                SleepPlaces5IsChecked = SettingsSaver.SleepPlaces5IsChecked;

                // These filters are restored from App for every ad type and for premium and free
                // users alike. ShowSort is hidden only on the first run.
                FilterRating = App.FilterRating;
                IgnoreNoSquare = App.IgnoreNoSquare;
                IgnoreFirstFloor = App.IgnoreFirstFloor;
                IgnoreLastFloor = App.IgnoreLastFloor;
                MinYearBuilt = App.MinYearBuilt;
                MaxYearBuilt = App.MaxYearBuilt;
                IgnoreNoYearBuilt = App.IgnoreNoYearBuilt;
                ShowSort = !IsFirstRun;
                // AdType values are shifted down by one to get the picker index, so the value 1
                // gives index 0. SortTypeIndex is "0" for Date and "1" for any other sort.
                AdTypeIndex = (int)App.AdType - 1;
                SortTypeIndex = App.SortType == SortType.Date ? "0" : "1";

                // Sort types after Date map to price picker indexes starting two below their
                // enum value. For example, value 3 gives "1", and anything else gives "0".
                PriceSortTypeIndex = App.SortType > SortType.Date ? ((int)App.SortType - 2).ToString() : "0";

                // Each case writes the region and its country back to SettingsSaver and points
                // RegionIndex at the localized name in Regions. App.Region itself is not written
                // in this switch.
                switch (App.Region)
                {
                    // With no region chosen yet, the default follows
                    // SettingsSaver.DisplayLanguage. Polish or Georgian gives Warsaw, Russian
                    // gives Tbilisi, and every other language gives Minsk.
                    case Region.Default:
                        if (SettingsSaver.DisplayLanguage == Language.Polish || SettingsSaver.DisplayLanguage == Language.Georgian)
                        {
                            SettingsSaver.Region = Region.Warsaw;
                            SettingsSaver.Country = Country.Poland;
                            RegionIndex = Regions.IndexOf("Warsaw".ProvideValue());
                        }
                        else if (SettingsSaver.DisplayLanguage == Language.Russian)
                        {
                            SettingsSaver.Region = Region.Tbilisi;
                            SettingsSaver.Country = Country.Georgia;
                            RegionIndex = Regions.IndexOf("Tbilisi".ProvideValue());
                        }
                        else
                        {
                            SettingsSaver.Region = Region.Minsk;
                            SettingsSaver.Country = Country.Belarus;
                            RegionIndex = Regions.IndexOf("Minsk".ProvideValue());
                        }
                        break;
                    case Region.Brest:
                        SettingsSaver.Region = Region.Brest;
                        SettingsSaver.Country = Country.Belarus;
                        RegionIndex = Regions.IndexOf("Brest".ProvideValue());
                        break;
                    case Region.Vitebsk:
                        SettingsSaver.Region = Region.Vitebsk;
                        SettingsSaver.Country = Country.Belarus;
                        RegionIndex = Regions.IndexOf("Vitebsk".ProvideValue());
                        break;
                    case Region.Gomel:
                        SettingsSaver.Region = Region.Gomel;
                        SettingsSaver.Country = Country.Belarus;
                        RegionIndex = Regions.IndexOf("Gomel".ProvideValue());
                        break;
                    case Region.Grodno:
                        SettingsSaver.Region = Region.Grodno;
                        SettingsSaver.Country = Country.Belarus;
                        RegionIndex = Regions.IndexOf("Grodno".ProvideValue());
                        break;
                    case Region.Minsk:
                        SettingsSaver.Region = Region.Minsk;
                        SettingsSaver.Country = Country.Belarus;
                        RegionIndex = Regions.IndexOf("Minsk".ProvideValue());
                        break;
                    case Region.Mogilev:
                        SettingsSaver.Region = Region.Mogilev;
                        SettingsSaver.Country = Country.Belarus;
                        RegionIndex = Regions.IndexOf("Mogilev".ProvideValue());
                        break;
                    case Region.Tbilisi:
                        SettingsSaver.Region = Region.Tbilisi;
                        SettingsSaver.Country = Country.Georgia;
                        RegionIndex = Regions.IndexOf("Tbilisi".ProvideValue());
                        break;
                    case Region.Batumi:
                        SettingsSaver.Region = Region.Batumi;
                        SettingsSaver.Country = Country.Georgia;
                        RegionIndex = Regions.IndexOf("Batumi".ProvideValue());
                        break;
                    case Region.Kutaisi:
                        SettingsSaver.Region = Region.Kutaisi;
                        SettingsSaver.Country = Country.Georgia;
                        RegionIndex = Regions.IndexOf("Kutaisi".ProvideValue());
                        break;
                    case Region.Warsaw:
                        SettingsSaver.Region = Region.Warsaw;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Warsaw".ProvideValue());
                        break;
                    case Region.Krakow:
                        SettingsSaver.Region = Region.Krakow;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Krakow".ProvideValue());
                        break;
                    case Region.Wroclaw:
                        SettingsSaver.Region = Region.Wroclaw;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Wroclaw".ProvideValue());
                        break;
                    case Region.Poznan:
                        SettingsSaver.Region = Region.Poznan;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Poznan".ProvideValue());
                        break;
                    case Region.Katowice:
                        SettingsSaver.Region = Region.Katowice;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Katowice".ProvideValue());
                        break;
                    case Region.Lublin:
                        SettingsSaver.Region = Region.Lublin;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Lublin".ProvideValue());
                        break;
                    case Region.Trojmiasto:
                        SettingsSaver.Region = Region.Trojmiasto;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Trojmiasto".ProvideValue());
                        break;
                    case Region.Lodz:
                        SettingsSaver.Region = Region.Lodz;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Lodz".ProvideValue());
                        break;
                    case Region.Szczecin:
                        SettingsSaver.Region = Region.Szczecin;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Szczecin".ProvideValue());
                        break;
                    case Region.Bydgoszcz:
                        SettingsSaver.Region = Region.Bydgoszcz;
                        SettingsSaver.Country = Country.Poland;
                        RegionIndex = Regions.IndexOf("Bydgoszcz".ProvideValue());
                        break;
                }

                // The RegionIndex change is raised once after the switch, whichever case set the
                // index.
                OnPropertyChanged(nameof(RegionIndex));
                
                // An active map filter skips restoring the district, metro, wall material and
                // building type flags, so their current values stay in place.
                IsMapFilterEnabled = App.IsMapFilterEnabled;
                if (!IsMapFilterEnabled)
                {
                    // District checkboxes are restored only for Minsk and Warsaw. In each case
                    // ValidateDistrictsSelection runs after all of that region's flags are set.
                    if (App.Region == Region.Minsk)
                    {
                        MinskDistrictsIsSet = App.MinskDistrictsIsSet;
                        MinskSubDistrictsIsSet = App.MinskSubDistrictsIsSet;
                        ZavodskoyIsChecked = SettingsSaver.ZavodskoyIsChecked;
                        LeninskiyIsChecked = SettingsSaver.LeninskiyIsChecked;
                        MoskovkiyIsChecked = SettingsSaver.MoskovkiyIsChecked;
                        OktiabrskiyIsChecked = SettingsSaver.OktiabrskiyIsChecked;
                        PartizanskiyIsChecked = SettingsSaver.PartizanskiyIsChecked;
                        PervomaiskiyIsChecked = SettingsSaver.PervomaiskiyIsChecked;
                        SovetskiyIsChecked = SettingsSaver.SovetskiyIsChecked;
                        FrunzenskiyIsChecked = SettingsSaver.FrunzenskiyIsChecked;
                        CentralniyIsChecked = SettingsSaver.CentralniyIsChecked;

                        ValidateDistrictsSelection();
                    }

                    if (App.Region == Region.Warsaw)
                    {
                        WarsawDistrictsIsSet = App.WarsawDistrictsIsSet;
                        BemowoIsChecked = SettingsSaver.BemowoIsChecked;
                        BialolekaIsChecked = SettingsSaver.BialolekaIsChecked;
                        BielanyIsChecked = SettingsSaver.BielanyIsChecked;
                        MokotowIsChecked = SettingsSaver.MokotowIsChecked;
                        OchotaIsChecked = SettingsSaver.OchotaIsChecked;
                        PragaPoludnieIsChecked = SettingsSaver.PragaPoludnieIsChecked;
                        PragaPolnocIsChecked = SettingsSaver.PragaPolnocIsChecked;
                        RembertowIsChecked = SettingsSaver.RembertowIsChecked;
                        SrodmiescieIsChecked = SettingsSaver.SrodmiescieIsChecked;
                        TargowekIsChecked = SettingsSaver.TargowekIsChecked;
                        UrsusIsChecked = SettingsSaver.UrsusIsChecked;
                        UrsynowIsChecked = SettingsSaver.UrsynowIsChecked;
                        WawerIsChecked = SettingsSaver.WawerIsChecked;
                        WesolaIsChecked = SettingsSaver.WesolaIsChecked;
                        WilanowIsChecked = SettingsSaver.WilanowIsChecked;
                        WlochyIsChecked = SettingsSaver.WlochyIsChecked;
                        WolaIsChecked = SettingsSaver.WolaIsChecked;
                        ZoliborzIsChecked = SettingsSaver.ZoliborzIsChecked;

                        ValidateDistrictsSelection();
                    }
                    // SetMetroFilterType runs after every metro flag is assigned, so it sees the
                    // complete restored set.
                    MetroFilterEnabled = App.MetroFilterEnabled;
                    MetroAnyFilterEnabled = App.MetroAnyFilterEnabled;
                    MetroLineFilterEnabled = App.MetroLineFilterEnabled;
                    MetroStationsFilterEnabled = App.MetroStationsFilterEnabled;
                    WallMaterialFilterEnabled = App.WallMaterialFilterEnabled;
                    HideNoWallMaterial = App.HideNoWallMaterial;
                    BuildingTypeFilterEnabled = App.BuildingTypeFilterEnabled;
                    HideNoBuildingType = App.HideNoBuildingType;
                    SetMetroFilterType();
                }
                

                // Item lists are built only while they are empty, so selections held in existing
                // items survive a reload triggered by ClearFlatsListMessage.
                if (_metroFilterItemsMinsk.Count == 0)
                {
                    SetMetroFilterValues();
                }

                if (_wallMaterialFilterItems.Count == 0)
                {
                    SetWallMaterialFilterValues();
                }

                if (_buildingTypeFilterItems.Count == 0)
                {
                    SetBuildingTypeFilterValues();
                }

                // Tenant restrictions are restored only for premium users. For other users these
                // properties keep whatever values they already had.
                if (IsPremium)
                {
                    NoMale = App.NoMale;
                    NoFemale = App.NoFemale;
                    NoAnimals = App.NoAnimals;
                    NoChildren = App.NoChildren;
                    NoFamily = App.NoFamily;
                    NoStudents = App.NoStudents;
                }

                // Amenity filters are restored from App for every user, with no premium check.
                WiFi = App.WiFi;
                CheckInAnyTime = App.CheckInAnyTime;
                Foreign = App.Foreign;
                Animals = App.Animals;
                Children = App.Children;
                Jakuzi = App.Jakuzi;
                Balcony = App.Balcony;
                FirePlace = App.FirePlace;
                Smoke = App.Smoke;
                AccountingDocs = App.AccountingDocs;
                PreCleaning = App.PreCleaning;

                // Pushes and silent hours are restored only for premium users. The silent hours
                // are stored as hour counts and turned into TimeSpan values, so 22 becomes
                // 22:00:00.
                if (IsPremium)
                {
                    Pushes = App.Pushes;
                    SilentHoursIsSet = App.SilentHoursIsSet;
                    MinSilentHours = TimeSpan.FromHours(App.MinSilentHours);
                    MaxSilentHours = TimeSpan.FromHours(App.MaxSilentHours);
                }
                // Because the flag is cleared first, any property changes made by
                // ValidateMetroFilterSelection are handled as user edits. Inited is set last, so
                // the load runs again only after something resets it.
                ChangeProgramatically = false;
                ValidateMetroFilterSelection();
                Inited = true;
            }

            #endregion
        }
    }
}
