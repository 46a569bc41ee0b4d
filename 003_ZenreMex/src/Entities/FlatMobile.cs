using System;
using System.Linq;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using LiteDB;
using ZenreMex.Entities.Base;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Entities
{
    /// <summary>
    /// A flat as the app keeps it: the server's listing plus what the user did with it (liked,
    /// viewed, hidden, note), whether the current filter lets it through, and the texts the list
    /// cell and flat card show. Get-only members are computed on each read and not stored.
    /// </summary>
    public class FlatMobile : Flat
    {
        private bool _isLiked;
        private bool _viewed;
        private bool _hidden;
        private string _mined;
        private string _userNote;

        public bool IsLiked
        {
            get => _isLiked;
            set => SetProperty(ref _isLiked, value);
        }

        public bool Viewed
        {
            get => _viewed;
            set => SetProperty(ref _viewed, value);
        }

        public bool Hidden
        {
            get => _hidden;
            set => SetProperty(ref _hidden, value);
        }

        /// <summary>
        /// The user watched an ad to open this flat.
        /// </summary>
        public bool IsAdViewed { get; set; }

        public string UserNote
        {
            get => _userNote;
            set => SetProperty(ref _userNote, value);
        }

        /// <summary>
        /// How long ago the flat was found ("5 min ago"), set when it is loaded or refreshed.
        /// </summary>
        [BsonIgnore]
        public string Mined
        {
            get => _mined;
            set => SetProperty(ref _mined, value);
        }

        /// <summary>
        /// Set on the ad rows that a list puts between flats.
        /// </summary>
        [BsonIgnore]
        public Ad Ad { get; set; }

        /// <summary>
        /// Not hidden, of the chosen ad type and region, and let through by every filter the user
        /// set (sizes or guests, price, area, floors, price per m² and year built, districts,
        /// metro, walls, building type, conditions, options, map area, photo, street).
        /// </summary>
        public bool MustBeShown =>
            !Hidden
            && AdType == App.AdType
            && Region == App.Region
            && (App.IsShort || Size.IsSizeInFilter())
            && AreRangesInFilter
            && Capacity.People.IsCapacityInFilter()
            && Capacity.SleepingPlaces.IsSleepPlacesInFilter()
            && (Region != Region.Minsk || Location.MinskDistrict.IsDistrictInFilter()
                && Location.MinskSubDistricts.AreSubDistrictsInFilter())
            && (Region != Region.Warsaw || Location.WarsawDistrict.IsDistrictInFilter())
            && Location.Metro.IsMetroInFilter()
            && Location.MetroWarsaw.IsMetroWarsawInFilter()
            && Options.WallMaterial.IsWallMaterialInFilter()
            && Options.BuildingTypeNew.IsBuildingTypeInFilter()
            && Conditions.AreConditionsInFilter()
            && Options.AreOptionsInFilter()
            && Location.IsLocationInFilter()
            && Photo.IsInFilter()
            && (Location.Address ?? string.Empty).IsAddressInFilter();

        /// <summary>
        /// The ranges as the filter page shows them: the price (and price per m²) in the currency
        /// its heading names, the city's own in Russian, else dollars; the area and floors but for
        /// short stays; price per m² and year built for sales. A listing without a value passes
        /// unless its "ignore" flag says otherwise.
        /// </summary>
        private bool AreRangesInFilter
        {
            get
            {
                var local = App.DisplayLanguage == Language.Russian;
                var price = local ? PriceByn + Czynsz : PriceUsd + CzynszUsd;
                var meterPrice = local && PriceUsd > 0 ? MeterPrice * PriceByn / PriceUsd : MeterPrice;
                var square = Options.TotalSquare;
                var year = Options.YearBuiltInt;
                return (price <= 0 || price >= App.MinPrice && price <= App.MaxPrice)
                    && (App.IsShort
                        || (square > 0 ? square >= App.MinSquare && square <= App.MaxSquare : !App.IgnoreNoSquare)
                        && !(App.IgnoreFirstFloor && Options.FloorNumber == 1)
                        && !(App.IgnoreLastFloor && Options.FloorNumber > 0 && Options.FloorNumber == Options.FloorTotal))
                    && (AdType != AdType.Sale
                        || (meterPrice <= 0 || meterPrice >= App.MinMeterPrice && meterPrice <= App.MaxMeterPrice)
                        && (year > 0 ? year >= App.MinYearBuilt && year <= App.MaxYearBuilt : !App.IgnoreNoYearBuilt));
            }
        }

        /// <summary>
        /// Free users with limits on see a flat only 3 hours after it was found (the same rule
        /// MapPageViewModel applies to new pins).
        /// </summary>
        public bool DateInFilter =>
            App.IsPremiumUser || !App.EnableLimits
            || DateParsed.AddSeconds(App.SecondsOffset) <= DateTime.Now.AddHours(-3);

        /// <summary>
        /// Passes the filter but is still held back from a free user.
        /// </summary>
        public bool IsFreshButSkipped => MustBeShown && !DateInFilter;

        /// <summary>
        /// The list takes every flat; the map only those with coordinates.
        /// </summary>
        public bool HasCoordinates(bool forMap) => !forMap || Location.Latitude != 0 && Location.Longitude != 0;

        public string MetroText =>
            Region == Region.Minsk && Location.Metro != Metro.Default ? Location.Metro.GetShortDescription()
            : Region == Region.Warsaw && Location.MetroWarsaw != MetroWarsaw.Default ? Location.MetroWarsaw.GetShortDescription()
            : null;

        public bool MetroVisible => MetroText != null;

        public bool MinutesToMetroVisible => MetroVisible && Location.MinutesToMetro > 0;

        public string DistrictText =>
            Region == Region.Minsk && Location.MinskDistrict != MinskDistrict.Default ? Location.MinskDistrict.ToString().ProvideValue()
            : Region == Region.Warsaw && Location.WarsawDistrict != WarsawDistrict.Default ? Location.WarsawDistrict.ToString().ProvideValue()
            : null;

        public bool DistrictVisible => DistrictText != null;

        public string SubDistrictText
        {
            get
            {
                var subDistrict = Location.MinskSubDistricts?.FirstOrDefault(x => x != MinskSubDistrict.Default) ?? MinskSubDistrict.Default;
                return Region == Region.Minsk && subDistrict != MinskSubDistrict.Default ? subDistrict.ToString().ProvideValue() : null;
            }
        }

        public bool SubDistrictVisible => SubDistrictText != null;

        /// <summary>
        /// "$450"; rent in Poland includes the czynsz (building charges). Null without a price.
        /// </summary>
        public string PriceUsdFormattedWithCzynsz => PriceUsd > 0 ? "$" + (PriceUsd + CzynszUsd).FormatPrice() : null;

        /// <summary>
        /// The price in the region's currency: "1 450 BYN", "3 200 zł", "900 GEL".
        /// </summary>
        public string PriceBynFormattedWithCzynsz =>
            PriceByn > 0
                ? $"{(PriceByn + Czynsz).FormatPrice()} {(Region.IsPolish() ? "zł" : Region >= Region.Tbilisi && Region <= Region.Kutaisi ? "GEL" : "BYN")}"
                : null;

        public string PriceBynForShort => PriceBynFormattedWithCzynsz;

        public string MeterPriceFormatted =>
            Region.IsPolish()
                ? MeterPricePln > 0 ? $"{MeterPricePln.FormatPrice()} zł/{"SquareMeter".ProvideValue()}" : null
                : MeterPrice > 0 ? $"${MeterPrice.FormatPrice()}/{"SquareMeter".ProvideValue()}" : null;

        public bool IsTotalSquareVisible => Options.TotalSquare > 0;

        public string TotalSquareWithMeters => IsTotalSquareVisible ? $"{Options.TotalSquare} {"SquareMeter".ProvideValue()}" : null;

        public string SizeFormatted =>
            Size <= 0 ? "Room".ProvideValue()
            : Size <= 4 ? $"Flat{Size}".ProvideValue()
            : Size.ToString();

        public bool FloorVisible => Options.FloorFormatted.IsNotNullOrEmpty();

        public bool FloorVisibleForShort => Options.FloorNumber > 0 && Options.FloorTotal > 0;

        /// <summary>
        /// The agent score out of 5.
        /// </summary>
        public string ZashkvarValueSuperShort => $"{Zashkvar}/5";

        public string PhotoAws => Photo;

        /// <summary>
        /// A free user who has not opened the flat with an ad does not see where it comes from.
        /// </summary>
        public bool NeedToProtect => !App.IsPremiumUser && SettingsSaver.EnableAds && !IsAdViewed;

        public string SourceFormatted => new ArchiveFlat { Source = Source }.SourceFormatted;
    }
}
