/*
 * Holds the state behind a listing-filter settings screen, with price ranges, sizes, districts,
 * metro and amenity flags kept in fields whose defaults depend on the display language and the
 * region. Picking an entry in the region list goes through RegionIndex. That writes the country
 * and region to SettingsSaver, turns off the Minsk- and Warsaw-only filters, resets the filters
 * and sets ForceRefresh and RegionChanged. OnDisappearing later hands those two flags on to App,
 * then clears them. ChangeProgramatically lets code move the region index without any of those
 * side effects.
 */
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using MvvmHelpers;
using System;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows.Input;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities;
using Xamarin.Forms;
using Region=Bravetec.Common.Core.Entities.Region;

namespace ZenreMex.ViewModel
{
	/// <summary>
	/// BaseSettingsPageViewModel ViewModel class.
	/// </summary>
	public partial class BaseSettingsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// These steps are fixed constants, unlike the rent and sale ranges below, which change
        /// with the display language and region.
        /// </summary>
        private const int StepRentShort = 5;
        private const int StepSale = 500;

        /// <summary>
        /// Short-term bounds are the same in every language and region, ordered as MinShort 10
        /// &lt;= default 50 &lt;= default 120 &lt;= MaxShort 300.
        /// </summary>
        private const int MinShort = 10;
        private const int MinShortDefault = 50;
        private const int MaxShortDefault = 120;
        private const int MaxShort = 300;

       

        /// <summary>
        /// Rent bounds are picked once, by field initializers that run before the constructor, so a
        /// later language change does not alter an instance already built: Russian gives 450/600
        /// for the minimum and its default, any other language 40/90.
        /// </summary>
        private int _minRent = App.DisplayLanguage != Language.Russian ? 40 : 450;
        private int _minRentDefault = App.DisplayLanguage != Language.Russian ? 90 : 600;

        /// <summary>
        /// The default maximum depends on both language and region: Russian gives 3500 whatever the
        /// region; otherwise a Polish region gives 750 and any other region 450.
        /// </summary>
        private int _maxRentDefault = App.DisplayLanguage == Language.Russian
            ? 3500
            : (App.Region.IsPolish() ? 750 : 450);

        /// <summary>
        /// The hard rent ceiling depends only on language, 8800 for Russian and 2000 otherwise.
        /// </summary>
        private int _maxRent = App.DisplayLanguage != Language.Russian ? 2000 : 8800;


        /// <summary>
        /// Sale bounds follow the same language split as rent: 10000/20000 for the minimum and its
        /// default outside Russian, 45000/50000 in Russian.
        /// </summary>
        private int _minSale = App.DisplayLanguage != Language.Russian ? 10000 : 45000;
        private int _minSaleDefault = App.DisplayLanguage != Language.Russian ? 20000 : 50000;
       
        /// <summary>
        /// Russian gives 700000 in any region; otherwise a Polish region gives 150000 and any other
        /// 100000, the same pattern as the rent default above.
        /// </summary>
        private int _maxSaleDefault = App.DisplayLanguage == Language.Russian
            ? 700000
            : (App.Region.IsPolish() ? 150000 : 100000);

        private int _maxSale = App.DisplayLanguage != Language.Russian ? 300000 : 1250000;

       

        /// <summary>
        /// Per-meter prices have only defaults here, no separate hard limits: 300 to 4000 outside
        /// Russian, 2000 to 16000 in Russian.
        /// </summary>
        private int _maxMeterPriceDefault = App.DisplayLanguage != Language.Russian ? 4000 : 16000;
        private int _minMeterPriceDefault = App.DisplayLanguage != Language.Russian ? 300 : 2000;

        private bool _forceChangeBack;
        /// <summary>
        /// While true, the RegionIndex setter only stores the index, so code can sync the picker
        /// without rewriting SettingsSaver, touching the metro or district flags or resetting the
        /// filters.
        /// </summary>
        protected bool ChangeProgramatically;
        private bool _changingType;
        protected bool Inited;
        /// <summary>
        /// Set when a region is chosen, and consumed by OnDisappearing, which clears it and passes
        /// the request on to App.ForceRefresh.
        /// </summary>
        protected bool ForceRefresh;




        private Color _backgroundColor = Color.White;

        private bool _isFastFilter;

        /// <summary>
        /// Index into Regions; -1 stands for no selection and is handled separately by the
        /// RegionIndex setter.
        /// </summary>
        private int _regionIndex;
        private bool _size0IsChecked;
        private bool _size1IsChecked;
        private bool _size2IsChecked;
        private bool _size3IsChecked;
        private bool _size4IsChecked;
        private bool _size5IsChecked;

       

        private bool _size9IsChecked;



        private int _minPriceValue;
        private int _minPrice;
        private int _maxPriceValue;
        private int _maxPrice;
        private int _stepValue;
        private int _maxMeterPriceValue;
        private int _minMeterPriceValue;
        private int _filterRating;
        private int _adTypeIndex;

        private int _minMeterPrice;
        private int _maxMeterPrice;

        
        private int _minSquare;
        private int _maxSquare;
        private bool _ignoreNoSquare;
        private bool _ignoreFirstFloor;
        private bool _ignoreLastFloor;


        private int _minYearBuilt;
        private int _maxYearBuilt;
        private bool _ignoreNoYearBuilt;

        private int _currentYear;



        private bool _pushes;

        private bool _silentHoursIsSet;

        private TimeSpan _minSilentHours;
        private TimeSpan _maxSilentHours;


        private bool _isMapFilterEnabled;
        private bool _minskDistrictsIsSet;


        private bool _zavodskoyIsChecked;
        private bool _leninskiyIsChecked;
        private bool _moskovkiyIsChecked;
        private bool _oktiabrskiyIsChecked;
        private bool _partizanskiyIsChecked;
        private bool _pervomaiskiyIsChecked;
        private bool _sovetskiyIsChecked;
        private bool _frunzenskiyIsChecked;
        private bool _centralniyIsChecked;

     

        private bool _minskSubDistrictsIsSet;

        private bool _warsawDistrictsIsSet;


        private bool _bemowoIsChecked;
        private bool _bialolekaIsChecked;
        private bool _bielanyIsChecked;
        private bool _mokotowIsChecked;
        private bool _ochotaIsChecked;
        private bool _pragaPoludnieIsChecked;
        private bool _pragaPolnocIsChecked;
        private bool _rembertowIsChecked;
        private bool _srodmiescieIsChecked;
        private bool _targowekIsChecked;
        private bool _ursusIsChecked;
        private bool _ursynowIsChecked;
        private bool _wawerIsChecked;
        private bool _wesolaIsChecked;
        private bool _wilanowIsChecked;
        private bool _wlochyIsChecked;
        private bool _wolaIsChecked;
        private bool _zoliborzIsChecked;


        private bool _noMale;
        private bool _noFemale;
        private bool _noAnimals;
        private bool _noChildren;
        private bool _noFamily;
        private bool _noStudents;

        private bool _showSort;
        private string _sortTypeIndex;
        private string _priceSortTypeIndex;

        private bool _hideNoWallMaterial;
        private bool _wallMaterialFilterEnabled;

        /// <summary>
        /// The filter collections start out empty rather than null, so bindings can attach to them
        /// as soon as the view model exists.
        /// </summary>
        private ObservableRangeCollection<WallMaterialFilterItem> _wallMaterialFilterItems =
            new ObservableRangeCollection<WallMaterialFilterItem>();

        private bool _hideNoBuildingType;
        private bool _buildingTypeFilterEnabled;

        private ObservableRangeCollection<BuildingTypeFilterItem> _buildingTypeFilterItems =
            new ObservableRangeCollection<BuildingTypeFilterItem>();



        private bool _capacity1IsChecked;
        private bool _capacity2IsChecked;
        private bool _capacity3IsChecked;
        private bool _capacity4IsChecked;
        private bool _capacity5IsChecked;


        private bool _sleepingPlaces1IsChecked;
        private bool _sleepingPlaces2IsChecked;
        private bool _sleepingPlaces3IsChecked;
        private bool _sleepingPlaces4IsChecked;
        private bool _sleepingPlaces5IsChecked;
        private bool _wifi;
        private bool _checkInAnyTime;
        private bool _foreign;
        private bool _animals;
        private bool _children;
        private bool _jakuzi;
        private bool _balcony;
        private bool _firePlace;
        private bool _smoke;
        private bool _accountingDocs;
        private bool _preCleaning;


        private bool _metroFilterEnabled;
        private bool _metroAnyFilterEnabled;
        private bool _metroLineFilterEnabled;
        private bool _metroStationsFilterEnabled;


        /// <summary>
        /// RegionIndex matches these entries against TranslateExtension.ProvideValue of each city
        /// key, so they must hold the same translated strings, or a selection will match no branch.
        /// </summary>
        public ObservableCollection<string> Regions { get; } = new ObservableCollection<string>();

        private ObservableRangeCollection<MetroMinskFilterItem> _metroFilterItemsMinsk =
            new ObservableRangeCollection<MetroMinskFilterItem>();

        private ObservableRangeCollection<MetroWarsawFilterItem> _metroFilterItemsWarsaw =
            new ObservableRangeCollection<MetroWarsawFilterItem>();

        private ObservableRangeCollection<MetroMinskFilterItem> _metroLineFilterItemsMinsk =
            new ObservableRangeCollection<MetroMinskFilterItem>();

        private ObservableRangeCollection<MetroWarsawFilterItem> _metroLineFilterItemsWarsaw =
            new ObservableRangeCollection<MetroWarsawFilterItem>();


        private string _metroSelectedFilterType;

        /// <summary>
        /// Becomes true once a real region is picked through the UI, until OnDisappearing announces it.
        /// </summary>
        public bool RegionChanged { get; private set; }

        /// <summary>
        /// Set once in the constructor, and true only when the runtime type is exactly
        /// FirstRunPageViewModel, since the check compares types rather than testing inheritance.
        /// </summary>
        public bool IsFastFilter
        {
            get { return _isFastFilter; }
            set { SetProperty(ref _isFastFilter, value); }
        }

        public ICommand RentClickedCommand { get; }
        public ICommand SaleClickedCommand { get; }
        public ICommand ShortClickedCommand { get; }

        /// <summary>
        /// Each ad-type command does nothing but set AdTypeIndex: 0 for rent, 1 for sale and 2 for
        /// short.
        /// </summary>
        private void RentClickedCommandImpl()
        {
            AdTypeIndex = 0;
        }

        private void SaleClickedCommandImpl()
        {
            AdTypeIndex = 1;
        }

        private void ShortClickedCommandImpl()
        {
            AdTypeIndex = 2;
        }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetProperty(ref _backgroundColor, value); }
        }

        public int RegionIndex
        {
            get { return _regionIndex; }
            set
            {
                // SetProperty returns false when the index is unchanged, so picking the same
                // region again does nothing. The whole block is also skipped while
                // ChangeProgramatically is set.
                if (SetProperty(ref _regionIndex, value) && !ChangeProgramatically)
                {
                    
                    // Regions[value] throws if the index is past the end of the list. For -1,
                    // regionString is null and matches no branch, so SettingsSaver keeps its
                    // previous country and region, yet the cleanup below still runs.
                    var regionString = value != -1 ? Regions[value] : null;

                    // Each branch compares the picked text with a translated city name and stores
                    // the matching country and region pair. A text that matches nothing leaves
                    // SettingsSaver unchanged.
                    if (regionString == TranslateExtension.ProvideValue("Minsk"))
                    {
                        SettingsSaver.Country = Country.Belarus;
                        SettingsSaver.Region = Region.Minsk;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Brest"))
                    {
                        SettingsSaver.Country = Country.Belarus;
                        SettingsSaver.Region = Region.Brest;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Vitebsk"))
                    {
                        SettingsSaver.Country = Country.Belarus;
                        SettingsSaver.Region = Region.Vitebsk;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Gomel"))
                    {
                        SettingsSaver.Country = Country.Belarus;
                        SettingsSaver.Region = Region.Gomel;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Grodno"))
                    {
                        SettingsSaver.Country = Country.Belarus;
                        SettingsSaver.Region = Region.Grodno;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Mogilev"))
                    {
                        SettingsSaver.Country = Country.Belarus;
                        SettingsSaver.Region = Region.Mogilev;
                    }





                    else if (regionString == TranslateExtension.ProvideValue("Tbilisi"))
                    {
                        SettingsSaver.Country = Country.Georgia;
                        SettingsSaver.Region = Region.Tbilisi;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Batumi"))
                    {
                        SettingsSaver.Country = Country.Georgia;
                        SettingsSaver.Region = Region.Batumi;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Kutaisi"))
                    {
                        SettingsSaver.Country = Country.Georgia;
                        SettingsSaver.Region = Region.Kutaisi;
                    }

                    else if (regionString == TranslateExtension.ProvideValue("Warsaw"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Warsaw;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Krakow"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Krakow;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Wroclaw"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Wroclaw;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Poznan"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Poznan;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Katowice"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Katowice;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Lublin"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Lublin;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Trojmiasto"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Trojmiasto;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Lodz"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Lodz;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Szczecin"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Szczecin;
                    }
                    else if (regionString == TranslateExtension.ProvideValue("Bydgoszcz"))
                    {
                        SettingsSaver.Country = Country.Poland;
                        SettingsSaver.Region = Region.Bydgoszcz;
                    }


                    // Both checks run for every region, so MetroFilterEnabled ends up false on any
                    // pick. Choosing Minsk fails this test but passes the Warsaw one, and choosing
                    // Warsaw is the reverse. District flags survive only for their own city: Minsk
                    // keeps MinskDistrictsIsSet and Warsaw keeps WarsawDistrictsIsSet.
                    if (SettingsSaver.Region != Region.Minsk)
                    {
                        MetroFilterEnabled = false;
                        MinskDistrictsIsSet = false;
                    }

                    if (SettingsSaver.Region != Region.Warsaw)
                    {
                        MetroFilterEnabled = false;
                        WarsawDistrictsIsSet = false;
                    }

                    // Size9 is kept only when App.Country is Poland. Elsewhere a checked Size9 is
                    // moved to Size1, so the size selection is not left pointing at an option the
                    // region lacks. This reads App.Country, not the SettingsSaver.Country written
                    // above.
                    if (App.Country != Country.Poland && Size9IsChecked)
                    {
                        Size1IsChecked = true;
                        Size9IsChecked = false;
                    }

                    // Set even when the index is -1, so clearing the picker still makes
                    // OnDisappearing ask App for a refresh.
                    ForceRefresh = true;

                    // Tells bindings to re-read IsMinsk, IsPoland and PricePrompt after the region
                    // change.
                    OnPropertyChanged(nameof(IsMinsk));
                    OnPropertyChanged(nameof(IsPoland));
                    OnPropertyChanged(nameof(PricePrompt));

                    // Only a real selection marks RegionChanged and resets the filters through
                    // UnsetFilters(FilterType.NoFilter). A cleared picker (-1) keeps the filters
                    // and leads to no region message.
                    if (value != -1)
                    {
                        RegionChanged = true;
                        UnsetFilters(FilterType.NoFilter);
                    }
                }
            }
        }


        public BaseSettingsPageViewModel()
        {
            // Uses an exact type comparison, so a subclass of FirstRunPageViewModel would get
            // false here.
            IsFastFilter = GetType() == typeof(FirstRunPageViewModel);

            RentClickedCommand = new Command(RentClickedCommandImpl);
            SaleClickedCommand = new Command(SaleClickedCommandImpl);
            ShortClickedCommand = new Command(ShortClickedCommandImpl);
            // The progress indicator starts out visible when the view model is built.
            ProgressVisibility = true;
        }

        /// <summary>
        /// Closing the filters after a change refreshes the feed and the map; a new city is also
        /// announced to the pages that follow it.
        /// </summary>
        internal override void OnDisappearing()
        {
            // The flag is cleared before it is handed to App, so closing the page again without
            // new changes does not request another refresh.
            if (ForceRefresh)
            {
                ForceRefresh = false;
                App.ForceRefresh = true;
            }

            // RegionChanged is reset before RegionChangedMessage is sent with this view model's
            // type, so each region change is announced on one closing only.
            if (RegionChanged)
            {
                RegionChanged = false;
                App.SendMessage(new Messages.Map.RegionChangedMessage(), GetType());
            }
        }
    }
}
