using System;
using System.Linq;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Clustering;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Map.Filter;
using ZenreMex.Messages.Map.Pins;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using ZenreMex.Views.MainViews;
using Polygon = Xamarin.Forms.GoogleMaps.Polygon;
using Region = Bravetec.Common.Core.Entities.Region;

namespace ZenreMex.Views
{
    /// <summary>
    /// The members that MapPage.xaml wires and MapPage.Appearing calls: pins, the flat card, zoom, the
    /// spinners, the move to the app's city and drawing the area filter. The area is drawn on
    /// mapFilter (shown instead of the main map while setting up): every tap adds a corner, Undo
    /// drops the last one, Save stores three or more corners as SqlItePosition rows and turns the
    /// map filter on; the pins and the feed are then reloaded through the data source, whose
    /// MustBeShown keeps only the listings inside the area.
    /// </summary>
    public partial class MapPage
    {
        private const double RegionRadiusKm = 10;
        private const double MinZoomRadiusMeters = 100;

        private void AddMapStyle()
        {
            // Both maps share one look: the page's own +/- buttons instead of the built-in ones,
            // and clusters coloured from buckets.
            foreach (var clusteredMap in new[] { map, mapFilter })
            {
                clusteredMap.UiSettings.ZoomControlsEnabled = false;
                clusteredMap.ClusterOptions.SetBuckets(buckets);
                clusteredMap.ClusterOptions.Algorithm = ClusterAlgorithm.GridBased;
            }
        }

        /// <summary>
        /// Centres the map on the app region's city. Unless forced, the camera is left where it is
        /// when it was already placed for this region, so a delayed call does not undo the user's
        /// panning; a region change always moves it.
        /// </summary>
        private void MoveToAppRegion(bool force = false)
        {
            var region = App.Region;
            if (!force && region == _region && map.VisibleRegion != null)
            {
                return;
            }

            App.BeginInvokeOnMainThread(() =>
            {
                _region = region;
                var span = MapSpan.FromCenterAndRadius(GetRegionCentre(region), Distance.FromKilometers(RegionRadiusKm));
                map.MoveToRegion(span);
                if (_setupMapDisplaying)
                {
                    mapFilter.MoveToRegion(span);
                }
            }, GetType(), true);
        }

        private Position GetRegionCentre(Region region)
        {
            switch (region)
            {
                case Region.Brest: return _brestPosition;
                case Region.Vitebsk: return _vitebskPosition;
                case Region.Gomel: return _gomelPosition;
                case Region.Grodno: return _grodnoPosition;
                case Region.Mogilev: return _mogilevPosition;
                case Region.Tbilisi: return _tbilisiPosition;
                case Region.Batumi: return _batumiPosition;
                case Region.Kutaisi: return _kutaisiPosition;
                case Region.Warsaw: return _warsawPosition;
                case Region.Krakow: return _krakowPosition;
                case Region.Wroclaw: return _wroclawPosition;
                case Region.Poznan: return _poznanPosition;
                case Region.Katowice: return _katowicePosition;
                case Region.Lublin: return _lublinPosition;
                case Region.Trojmiasto: return _trojmiastoPosition;
                case Region.Lodz: return _lodzPosition;
                case Region.Szczecin: return _szczecinPosition;
                case Region.Bydgoszcz: return _bydgoszczPosition;
                default: return _minskPosition;
            }
        }

        /// <summary>
        /// One pin per flat: a tag already on the map, or one removed as archived, is skipped (a
        /// batch still on its way must not bring it back).
        /// </summary>
        private void AddPin(Pin pin)
        {
            if (pin?.Tag == null || _tags.Contains(pin.Tag) || _archivedPins.Contains(pin.Tag))
            {
                return;
            }

            _tags.Add(pin.Tag);
            _allPins.Add(pin);
            map.Pins.Add(pin);
        }

        private void ClearPins()
        {
            _isBusy = true;
            HideFlatCard();
            map.Pins.Clear();
            _allPins.Clear();
            _tags.Clear();
            _isBusy = false;
        }

        private void ProcessSpinner(bool show)
        {
            Spinner.IsVisible = Spinner.IsRunning = show;
            // The zoom buttons appear once the first load has ended.
            if (!show)
            {
                zoom.IsVisible = true;
            }
        }

        private void ProcessTopSpinner(bool show)
        {
            _topSpinnerIsVisible = show;
            Spinner2.IsVisible = Spinner2.IsRunning = show;
        }

        /// <summary>
        /// The tab's map stays hidden until the camera has been placed on the city.
        /// </summary>
        private void Map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            if (!_setupMapDisplaying && !map.IsVisible)
            {
                map.IsVisible = true;
            }
        }

        private void MapOnMapClicked(object sender, MapClickedEventArgs e)
        {
            if (_setupMapDisplaying)
            {
                _selectedPoints.Add(new SqlItePosition(e.Point, _selectedPoints.Count));
                DrawSetupArea();
            }
            else
            {
                HideFlatCard();
            }
        }

        /// <summary>
        /// A listing's pin shows its card (the camera stays put); a pin without a listing (the
        /// single-address map) keeps the map's default behaviour.
        /// </summary>
        private void Map_PinClicked(object sender, PinClickedEventArgs e)
        {
            var flat = e.Pin?.Tag == null ? null : App.AppDataSource.GetFlat(e.Pin.Tag.ToString());
            if (flat == null)
            {
                HideFlatCard();
                return;
            }

            e.Handled = true;
            ShowFlatCard(flat);
        }

        /// <summary>
        /// A listing that a free user may not open yet (found less than 3 hours ago) gets the
        /// blurred card with the countdown to its unlock; FlatImage shows once it ends.
        /// </summary>
        private void ShowFlatCard(FlatMobile flat)
        {
            _flatIdInFrame = flat.Id;
            _isFreshPinSelected = !flat.DateInFilter;
            var photo = flat.Photo.IsNotNullOrEmpty() ? flat.Photo : TranslateExtension.GetNoPhotoName();

            FlatCardView.Setup(flat.PriceUsdFormattedWithCzynsz, flat.PriceBynFormattedWithCzynsz, flat.SizeFormatted,
                flat.Location.Address, flat.Source == FlatSource.Olx, flat.DateParsed.ToRelativeTimeString() ?? string.Empty,
                flat.MetroVisible, flat.Location.Metro, flat.Location.MetroWarsaw, flat.MetroText, App.FontSizeMedium,
                flat.Location.MinutesToMetro, flat.Options.TotalSquare, flat.Options.FloorNumber, flat.Options.FloorTotal,
                flat.FloorVisibleForShort, flat.Conditions.CheckInAnyTime, flat.Conditions.CheckInTimeHour, flat.Options.Wifi,
                flat.Options.Jakuzi, flat.Options.FirePlace, flat.Conditions.Animals, flat.Conditions.Children,
                flat.Conditions.Foreign, flat.Conditions.Smoke);

            FlatImage.IsVisible = false;
            ErrorImage.IsVisible = false;
            LoadingImage.IsVisible = true;
            FlatImage.Source = photo;

            if (BlurredFlatImageFrame.IsRunning)
            {
                BlurredFlatImageFrame.Stop();
            }

            BlurredFlatImageFrame.IsVisible = _isFreshPinSelected;
            if (_isFreshPinSelected)
            {
                BlurredFlatImageFrame.Setup(flat.DateParsed.AddHours(3), photo);
            }

            FlatCard.IsVisible = true;
            App.ShowsFlatCard = true;
        }

        private void HideFlatCard()
        {
            if (BlurredFlatImageFrame.IsRunning)
            {
                BlurredFlatImageFrame.Stop();
            }

            BlurredFlatImageFrame.IsVisible = false;
            FlatCard.IsVisible = false;
            _flatIdInFrame = null;
            _isFreshPinSelected = false;
            App.ShowsFlatCard = false;
        }

        private void FlatImage_Success(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            LoadingImage.IsVisible = false;
            ErrorImage.IsVisible = false;
            FlatImage.IsVisible = !BlurredFlatImageFrame.IsVisible;
        }

        private void FlatImage_Error(object sender, CachedImageEvents.ErrorEventArgs e)
        {
            LoadingImage.IsVisible = false;
            FlatImage.IsVisible = false;
            ErrorImage.IsVisible = true;
        }

        /// <summary>
        /// Opens the listing's details; the card of a listing still locked only unlocks through
        /// its blurred part.
        /// </summary>
        private async void FlatCardTapped(object sender, EventArgs e)
        {
            if (_flatIdInFrame == null || _isFreshPinSelected)
            {
                return;
            }

            App.LogEvent("map_card_click");
            await ViewModelCasted.Navigate(new FlatDetailPage(new FlatDetailViewModel(_flatIdInFrame)));
        }

        private void PlusButton_OnTapped(object sender, EventArgs e)
        {
            var target = _setupMapDisplaying ? mapFilter : map;
            if (target.VisibleRegion == null)
            {
                return;
            }

            if (target.VisibleRegion.Radius.Meters / 2 < MinZoomRadiusMeters)
            {
                App.ShowToast("ZoomMaxTip");
                return;
            }

            target.MoveToRegion(target.VisibleRegion.WithZoom(2));
        }

        private void MinusButton_OnTapped(object sender, EventArgs e)
        {
            var target = _setupMapDisplaying ? mapFilter : map;
            if (target.VisibleRegion == null)
            {
                return;
            }

            // A span cannot be wider than 90 degrees of latitude or 180 of longitude.
            if (target.VisibleRegion.LatitudeDegrees * 2 > 90 || target.VisibleRegion.LongitudeDegrees * 2 > 180)
            {
                App.ShowToast("ZoomMinTip");
                return;
            }

            target.MoveToRegion(target.VisibleRegion.WithZoom(0.5));
        }

        /// <summary>
        /// Starts drawing an area (a premium feature, like the saved areas the view model draws).
        /// </summary>
        private void SetupFilterButton_OnClicked(object sender, EventArgs e)
        {
            if (!App.IsPremiumUser && !App.IsShort)
            {
                App.Trigger = "map_filter_click";
                App.CallPremiumPage();
                return;
            }

            App.LogEvent("map_filter_click");
            HideFlatCard();
            ViewModelCasted.SetupFilterInProcess = true;
            ViewModelCasted.ShowSetupFilter = false;
            if (ViewModelCasted.ShowSkippedBanner)
            {
                _skippedBannerWasHiddenDuringSetup = true;
                ViewModelCasted.ShowSkippedBanner = false;
            }

            _setupMapDisplaying = true;
            _selectedPoints.Clear();
            mapFilter.MapClicked -= MapOnMapClicked;
            mapFilter.MapClicked += MapOnMapClicked;
            mapFilter.MapLongClicked -= MapOnMapClicked;
            mapFilter.MapLongClicked += MapOnMapClicked;
            if (map.VisibleRegion != null)
            {
                mapFilter.MoveToRegion(map.VisibleRegion);
            }

            mapFilter.IsVisible = true;
            map.IsVisible = false;
            InfoStackLayout.IsVisible = TipLabel.IsVisible = true;
            CancelFilterButton.IsVisible = true;
            DrawSetupArea();
            App.SendMessage(new StartedMapFilterSetupMessage(), GetType());
        }

        private void DrawSetupArea()
        {
            mapFilter.Polygons.Clear();
            if (_selectedPoints.Any())
            {
                var polygon = new Polygon
                {
                    StrokeColor = Color.Blue,
                    StrokeWidth = 1f,
                    FillColor = Color.FromRgba(255, 182, 0, 80),
                    ZIndex = 0
                };
                foreach (var point in _selectedPoints)
                {
                    polygon.Positions.Add(point.Position);
                }

                mapFilter.Polygons.Add(polygon);
            }

            UndoButton.IsVisible = _selectedPoints.Any();
            SaveTipLabel.IsVisible = SaveFilterButton.IsVisible = _selectedPoints.Count >= 3;
        }

        private void Setup_UndoClicked(object sender, EventArgs e)
        {
            if (_selectedPoints.Any())
            {
                _selectedPoints.RemoveAt(_selectedPoints.Count - 1);
            }

            DrawSetupArea();
        }

        /// <summary>
        /// Leaves the drawing. A cancel sent by CancelMapFilterSetupMessage is not sent again.
        /// </summary>
        private void Setup_ExitClicked(object sender, EventArgs e)
        {
            var fromMessage = _isCancelFilterFromMessage;
            _isCancelFilterFromMessage = false;
            if (!_setupMapDisplaying)
            {
                return;
            }

            ExitSetup();
            if (!fromMessage)
            {
                App.SendMessage(new CancelMapFilterSetupMessage { IsManual = true }, GetType());
            }
        }

        private void ExitSetup()
        {
            _setupMapDisplaying = false;
            ViewModelCasted.SetupFilterInProcess = false;
            _selectedPoints.Clear();
            mapFilter.Polygons.Clear();
            mapFilter.IsVisible = false;
            map.IsVisible = true;
            if (mapFilter.VisibleRegion != null)
            {
                map.MoveToRegion(mapFilter.VisibleRegion);
            }

            InfoStackLayout.IsVisible = false;
            CancelFilterButton.IsVisible = UndoButton.IsVisible = SaveFilterButton.IsVisible = false;
            ViewModelCasted.ShowSetupFilter = true;
            if (_skippedBannerWasHiddenDuringSetup)
            {
                _skippedBannerWasHiddenDuringSetup = false;
                ViewModelCasted.ShowSkippedBanner = true;
            }
        }

        /// <summary>
        /// Stores the drawn corners (in drawing order) as the saved area and turns the map filter
        /// on; the view model draws the saved area again when it reloads.
        /// </summary>
        private async void Setup_SaveClicked(object sender, EventArgs e)
        {
            if (_selectedPoints.Count < 3)
            {
                return;
            }

            var points = _selectedPoints.ToList();
            ExitSetup();
            await App.DbInstance.RemoveMany(await LiteDbEngine.ReadTable<SqlItePosition>());
            foreach (var point in points)
            {
                await App.DbInstance.SaveNewInTable(point);
            }

            App.DbInstance.SavedPolygonIsInited = false;
            ViewModelCasted.IsFilterEnabled = true;
            App.SendMessage(new CompletedMapFilterSetupMessage(), GetType());
            map.Polygons.Clear();
            ReloadListings();
        }

        /// <summary>
        /// Turns the map filter off. A tap also deletes the saved area (ClearMapFilterMessage's
        /// subscribers do); when that message brought us here, it is not sent again.
        /// </summary>
        private void RemoveFilter_Clicked(object sender, EventArgs e)
        {
            ViewModelCasted.IsFilterEnabled = false;
            map.Polygons.Clear();
            if (sender != null)
            {
                App.SendMessage(new ClearMapFilterMessage(), GetType());
            }

            ReloadListings();
        }

        /// <summary>
        /// The listings in memory are asked for again, so the feed and the pins follow the filter.
        /// </summary>
        private void ReloadListings()
        {
            ViewModelCasted.IsFilterButtonEnabled = false;
            ViewModelCasted.JustSetMapFilter = true;
            App.SendMessage(new ClearPinsMessage { ReloadPage = true }, GetType());
            App.SendMessage(new ClearFlatsListMessage(true), GetType());
        }

        private void SetupSubDistrictsButton_OnClicked(object sender, EventArgs e)
        {
            _setupSubDistrictsButtonClicked = true;
            App.IsPopupPresenting = true;
            App.LogEvent("map_subdistrict_click");
            App.Trigger = "map_subdistrict_click";
            PopupNavigation.Instance.PushAsync(new MinskSubDistrictsFilterPage()).Forget();
        }
    }
}
