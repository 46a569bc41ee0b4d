/*
 * Builds and fills a reusable list cell that shows one FlatMobile listing, or a full-size ad image
 * in its place. InitializeCell creates every view once and lays them out in a five-row Grid.
 * SetupCell runs on each bind and only changes text, sources, margins and visibility, choosing
 * among three layouts: ad, short-term (listing AdType.Short) and default. The FFImageLoading
 * Success and Error events switch among the loading, error and photo frames. A PropertyChanged
 * subscription on the bound listing keeps the liked, viewed, note and Mined views current without
 * a rebind. Since a cell is reused for other listings, each branch must undo the visibility the
 * other branches set.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Binwell.Controls.FastGrid;
using FFImageLoading.Forms;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Controls;
using ZenreMex.Entities;
using ZenreMex.Utils.Extensions;
using ZenreMex.Web;
using Xamarin.Forms;
using Region = Bravetec.Common.Core.Entities.Region;

namespace ZenreMex.FastGrid
{
    /// <summary>
    /// A FastGridCell whose view tree is built in InitializeCell and refilled in SetupCell each
    /// time the grid binds a listing to it; ContextPropertyChanged and the two image handlers then
    /// update that same tree in place.
    /// </summary>
    public class FlatCell : FastGridCell
    {
        /// <summary>
        /// SetupCell compares each listing's PhotoAws against this value; on a match the cell loads
        /// the no-photo image instead, with a grey background and a dimmer viewed badge.
        /// </summary>
        const string emptyPhoto = "http://i.piccy.info/i9/2e65dd1d52b4a45f2cbfc8cd7e9d9265/1569073766/225629/1338523/empty.png";

        #region Fields

        Image _metroIconImage;
        Label _metro;
        Label _district;
        Label _mined;
        Image _capacityImage;
        Label _capacity;
        Image _sleepPlacesImage;
        Label _capacityDot;
        Label _sleepPlaces;
        Layout _metroMinedStackLayout;
        CachedImage _isLikedImage;
        CachedImage _flatPhotoImage;
        CachedImage _flatLoadingImage;
        CachedImage _flatErrorImage;
        Frame _photoFrame;
        Frame _errorPhotoFrame;
        Frame _loadingPhotoFrame;
        Frame _isViewedFrame;
        Label _isViewed;
        Label _priceUsd;
        Label _price;
        Label _dot;
        Label _size;
        Label _source;
        Layout _priceSizeStackLayout;
        Image _districtIconImage;
        LineSpacingLabel _address;
        Layout _addressStackLayout;
        Image _zashkvarImage;
        Label _zashkvar;
        Image _floorImage;
        Label _floor;
        Image _checkInImage;
        Label _checkIn;
        Label _wifiLabel;
        Image _jakuziImage;
        Image _fireplaceImage;
        Image _animalsImage;
        Image _childrenImage;
        Image _foreignersImage;
        Image _smokeImage;
        Image _meterPriceImage;
        Image _squareImage;
        Label _meterPrice;
        Label _square;
        Label _note;
        RoundedContentView _subDistrictRoundedFrame;
        Label _subDistrict;
        Layout _lastLineStackLayout;
        Frame _adFrame;
        Label _adLabel;
        CachedImage _adImage;
        Grid _grid;
        /// <summary>
        /// Set once in the constructor and read wherever the viewed badge is shown, so a cell of
        /// that subclass can never display the badge.
        /// </summary>
        bool _isFavorite;

        #endregion

        public FlatCell()
        {
            // When true, the "viewed" badge is never shown.
            _isFavorite = GetType() == typeof(FavoriteFlatCell);
        }

        /// <summary>
        /// Builds the whole view tree for this cell instance; SetupCell never adds or removes
        /// children, so every view any layout needs is created here, and most optional ones start
        /// hidden.
        /// </summary>
        protected override void InitializeCell()
        {
            _metroIconImage = new Image {HeightRequest = 22, MinimumHeightRequest = 22};
            _metro = new Label
            {
                Padding = App.IsAndroid ? new Thickness(0) : new Thickness(0, 3, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = App.FontSizeExtraBig
            };
            // Starts hidden; SetupCell shows it only when the listing hides its metro and sets
            // DistrictVisible, so it and the metro never appear together.
            _district = new Label
            {
                Padding = App.IsAndroid ? new Thickness(0) : new Thickness(0, 3, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                FontSize = App.FontSizeExtraBig,
                IsVisible = false
            };
            _mined = new Label
            {
                Margin = App.IsAndroid ? new Thickness(0) : new Thickness(0, 3, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Gray,
                FontSize = App.FontSizeExtraBig
            };
            // This icon and the capacity, dot and sleeping-places views start hidden and are shown
            // only for short-term listings; EndAndExpand on this first icon pushes the whole group
            // to the right end of row 0.
            _capacityImage = new Image
            {
                HeightRequest = 13,
                Margin = new Thickness(0, -3, 0, 0),
                MinimumHeightRequest = 13,
                Source = "capacity.png",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false
            };
            // SetupCell uses this label's visibility as the marker of which layout the cell is in:
            // visible means the short-term views are showing, hidden means the default views are.
            _capacity = new Label
            {
                Margin = App.IsAndroid ? new Thickness(0) : new Thickness(0, 3, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Gray,
                FontSize = App.FontSizeExtraBig,
                IsVisible = false
            };
            // Separator drawn between the people count and the sleeping-places icon; it follows
            // the same visibility as _capacity.
            _capacityDot = new Label
            {
                Margin = new Thickness(5, 0),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.Gray,
                IsVisible = false,
                Text = "·",
                FontSize = App.FontSizeExtraBig
            };
            _sleepPlacesImage = new Image
            {
                HeightRequest = 18,
                Margin = new Thickness(0, -5, 2, 0),
                MinimumHeightRequest = 20,
                Source = "sleepPlaces.png",
                IsVisible = false
            };
            _sleepPlaces = new Label
            {
                Margin = App.IsAndroid ? new Thickness(0, 0, 5, 0) : new Thickness(0, 3, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Gray,
                FontSize = App.FontSizeExtraBig,
                IsVisible = false
            };
            // Row 0 of the grid; children appear left to right in this order, and the whole row is
            // hidden while the cell shows an ad.
            _metroMinedStackLayout = new StackLayout
            {
                Spacing = 6,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = 
                {
                    _metroIconImage,
                    _metro,
                    _district,
                    _mined,
                    _capacityImage,
                    _capacity,
                    _capacityDot,
                    _sleepPlacesImage,
                    _sleepPlaces
                }
            };
            // Main listing photo; DownsampleHeight 880 limits the decoded size, and the retry and
            // three-day cache settings are handed to the library as they stand.
            _flatPhotoImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleHeight = 880,
                CacheDuration = TimeSpan.FromDays(3),
                RetryCount = 5,
                RetryDelay = 3000
            };
            // Removing each handler before adding it means the handler is attached once even if
            // this method runs again on the same instance, so Success and Error don't fire twice.
            _flatPhotoImage.Success -= FlatPhotoImage_Success;
            _flatPhotoImage.Success += FlatPhotoImage_Success;
            _flatPhotoImage.Error -= FlatPhotoImage_Error;
            _flatPhotoImage.Error += FlatPhotoImage_Error;
            // Hidden until FlatPhotoImage_Success runs; it shares row 1 with the loading and error
            // frames, and only the handlers and the ad branches change which of the three is
            // visible.
            _photoFrame = new Frame
            {
                CornerRadius = 11,
                Margin = new Thickness(0, 10),
                HasShadow = false,
                BorderColor = Color.Transparent,
                IsVisible = false,
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                Content = _flatPhotoImage
            };
            // The only frame of the three visible at start, so a fresh cell shows the loading
            // image until the first Success or Error; its height is App.FlatCellHeight minus 185.
            _flatLoadingImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = App.FlatCellHeight - 185,
                DownsampleToViewSize = true,
                CacheDuration = TimeSpan.FromDays(3),
                Source = "loading.png"
            };
            _loadingPhotoFrame = new Frame
            {
                CornerRadius = 11,
                Margin = new Thickness(0, 10),
                HasShadow = false,
                BorderColor = Color.Transparent,
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                Content = _flatLoadingImage
            };
            // Image shown when the photo fails to load; its file name comes from
            // TranslateExtension.GetErrorPhotoName.
            _flatErrorImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                CacheDuration = TimeSpan.FromDays(3),
                Source = TranslateExtension.GetErrorPhotoName()
            };
            _errorPhotoFrame = new Frame
            {
                CornerRadius = 11,
                Margin = new Thickness(0, 10),
                HasShadow = false,
                BorderColor = Color.Transparent,
                Padding = new Thickness(0),
                IsVisible = false,
                IsClippedToBounds = true,
                Content = _flatErrorImage
            };
            // Liked badge drawn over the top-right corner of the photo; its visibility follows the
            // listing's IsLiked in SetupCell and in ContextPropertyChanged.
            _isLikedImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 40,
                Margin = new Thickness(0, 20, 15, 0),
                MinimumHeightRequest = 35,
                CacheDuration = TimeSpan.FromDays(3),
                Source = "house_liked.png"
            };
            // Text comes from the resource key "AdWatched" through ProvideValue; the label sits
            // inside _isViewedFrame, which is what controls whether the badge shows.
            _isViewed = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "AdWatched".ProvideValue(),
                LineBreakMode = LineBreakMode.NoWrap,
                Margin = App.IsAndroid ? new Thickness(0) : new Thickness(0, 1, 0, 0),
                FontFamily = "Helvetica",
                Padding = new Thickness(10, 7),
                TextColor = Color.White,
                FontSize = App.FontSizeMedium
            };
            // Viewed badge over the top-left of the photo; starts hidden, is shown through
            // SetupNoteAndViewed or the delayed Viewed handler, and its opacity drops to 0.2 when
            // there is no photo or the photo fails.
            _isViewedFrame = new Frame
            {
                CornerRadius = App.IsAndroid ? 10 : 11,
                Margin = new Thickness(11, 21, 0, 0),
                HasShadow = false,
                BackgroundColor = Color.FromHex("#1C1C1C"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.Transparent,
                IsVisible = false,
                Padding = new Thickness(0),
                Content = _isViewed
            };
            // Main price; Android gets the bold font family with no attribute, while iOS gets the
            // plain family with the Bold attribute.
            _priceUsd = new Label
            {
                FontSize = App.FontSizeExtraBig,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = App.IsAndroid ? "HelveticaBold" : "Helvetica",
                FontAttributes = App.IsAndroid ? FontAttributes.None : FontAttributes.Bold
            };
            // Second price in the default layout; in the short-term layout SetupCell reuses it for
            // the "/Day" suffix with a negative left margin.
            _price = new Label
            {
                FontSize = App.FontSizeExtraBig,
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.Black
            };
            _dot = new Label
            {
                FontSize = App.FontSizeExtraBig,
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.Black,
                Text = "·"
            };
            _size = new Label
            {
                FontSize = App.FontSizeExtraBig ,
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.Black
            };
            // Source text, pushed to the right end of row 2 by EndAndExpand; SetupCell clears it
            // for protected or very expensive listings.
            _source = new Label
            {
                FontSize = App.FontSizeExtraBig,
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Opacity = 0.7,
                TextColor = Color.Gray
            };
            // Row 2 of the grid; top margin is 2 on small screens and 8 otherwise.
            _priceSizeStackLayout = new StackLayout
            {
                Spacing = 6,
                Margin = App.IsSmallScreen ? new Thickness(0, 2, 0, 0) : new Thickness(0, 8, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = 
                {
                    _priceUsd,
                    _price,
                    _dot,
                    _size,
                    _source
                }
            };
            // One base size for every icon in rows 3 and 4: 20 when App.ScreenWidth is over 480,
            // else 15; for example a width of 360 gives 15, so the pin is 16 and the amenity icons
            // are 20.
            int iconSize = App.ScreenWidth > 480 ? 20 : 15;
            _districtIconImage = new Image
            {
                HeightRequest = iconSize + 1,
                Margin = new Thickness(-2, 0, 0, 0),
                WidthRequest = iconSize + 1,
                Source = "pin.png"
            };
            // Up to two word-wrapped lines; SetupCell also cuts the text itself at 65 characters.
            _address = new LineSpacingLabel
            {
                FontSize = App.FontSizeExtraBig,
                TextColor = Color.Gray,
                LineSpacing = 1.1,
                Padding = App.IsAndroid ? new Thickness(0) : new Thickness(0, 2, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // Row 3; the margin set here is replaced on every bind according to address length.
            _addressStackLayout = new StackLayout
            {
                Spacing = 6,
                Margin = new Thickness(0, 15, 0, 10),
                Orientation = StackOrientation.Horizontal,
                Children = 
                {
                    _districtIconImage,
                    _address
                }
            };
            _zashkvarImage = new Image { HeightRequest = iconSize, WidthRequest = iconSize, Source = "agentPic.png" };
            _zashkvar = new Label
            {
                FontSize = App.FontSizeExtraBig,
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                MinimumWidthRequest = 35,
                Margin = App.IsAndroid ? new Thickness(-5, 0, 10, 0) : new Thickness(-5, 5, 10, 0)
            };
            _floorImage = new Image
            {
                Margin = App.IsAndroid ? new Thickness(0) : new Thickness(-1, 0, 0, 0),
                HeightRequest = iconSize,
                WidthRequest = iconSize,
                Source = "floor.png"
            };
            _floor = new Label
            {
                FontSize = App.FontSizeExtraBig,
                Margin = App.IsAndroid ? new Thickness(2, 0, 5, 0) : new Thickness(2, 5, 5, 0),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MinimumWidthRequest = 40
            };
            // Check-in icon and time start hidden and appear only in the short-term layout, next
            // to the floor.
            _checkInImage = new Image
            {
                HeightRequest = iconSize,
                WidthRequest = iconSize,
                IsVisible = false,
                Source = "checkinanytime.png"
            };
            _checkIn = new Label
            {
                FontSize = App.FontSizeExtraBig,
                Margin = App.IsAndroid ? new Thickness(2, 0, 5, 0) : new Thickness(2, 5, 5, 0),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MinimumWidthRequest = 40,
                IsVisible = false
            };
            // Plain text badge rather than an icon; shown only for short-term listings whose
            // Options.Wifi is true.
            _wifiLabel = new Label
            {
                FontSize = App.FontSizeExtraBig,
                TextColor = Color.FromHex("#A0ADC6"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                MinimumWidthRequest = 40,
                Margin = App.IsAndroid ? new Thickness(0, 0, 5, 0) : new Thickness(0, 5, 0, 0),
                Text = "Wi-Fi",
                IsVisible = false
            };
            // The amenity icons start hidden and are shown one by one only in the short-term
            // branch, each from its own Options or Conditions flag.
            _animalsImage = new Image
            {
                HeightRequest = iconSize + 5,
                WidthRequest = iconSize + 5,
                Margin = new Thickness(0, -2, 5, 0),
                Source = "animals.png",
                IsVisible = false
            };
            _childrenImage = new Image
            {
                HeightRequest = iconSize + 5,
                WidthRequest = iconSize + 5,
                Margin = new Thickness(0, -2, 5, 0),
                Source = "children.png",
                IsVisible = false
            };
            _foreignersImage = new Image
            {
                HeightRequest = iconSize + 4,
                WidthRequest = iconSize + 4,
                Margin = new Thickness(0, -2, 5, 0),
                Source = "foreigners.png",
                IsVisible = false
            };
            // No Source here: SetupCell picks the smoking or no-smoking image only when the
            // listing has a smoking value at all.
            _smokeImage = new Image
            {
                HeightRequest = iconSize + 5,
                WidthRequest = iconSize + 5,
                Margin = new Thickness(0, -2, 5, 0),
                IsVisible = false
            };
            _jakuziImage = new Image
            {
                HeightRequest = iconSize + 5,
                WidthRequest = iconSize + 5,
                Source = "jakuzi.png",
                Margin = new Thickness(0, -2, 5, 0),
                IsVisible = false
            };
            _fireplaceImage = new Image
            {
                HeightRequest = iconSize + 4,
                WidthRequest = iconSize + 4,
                Source = "fireplace.png",
                Margin = new Thickness(0, -2, 5, 0),
                IsVisible = false
            };
            _meterPriceImage = new Image
            {
                HeightRequest = iconSize,
                WidthRequest = iconSize,
                Source = "price.png"
            };
            _squareImage = new Image
            {
                HeightRequest = iconSize + 5,
                WidthRequest = iconSize + 5,
                Source = "square.png"
            };
            _meterPrice = new Label
            {
                FontSize = App.FontSizeExtraBig,
                Margin = App.IsAndroid ? new Thickness(2, 0, 10, 0) : new Thickness(2, 2, 10, 0),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MinimumWidthRequest = 50
            };
            _square = new Label
            {
                FontSize = App.FontSizeExtraBig,
                Margin = App.IsAndroid ? new Thickness(2, 0, 10, 0) : new Thickness(2, 4, 10, 0),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MinimumWidthRequest = 50
            };
            // Hidden by default; SetupNoteAndViewed shows it for default-layout listings that have
            // a user note, right-aligned by EndAndExpand.
            _note = new Label
            {
                FontSize = App.FontSizeExtraBig,
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false
            };
            _subDistrict = new Label
            {
                FontSize = App.FontSizeExtraBig,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Gray,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                IsVisible = false,
                Padding = App.IsAndroid ? new Thickness(0) : new Thickness(0, 3, 0, 0)
            };
            // Rounded pill around the sub-district name, placed at the end of row 4 and shown only
            // in the default layout when SubDistrictVisible is set.
            _subDistrictRoundedFrame = new RoundedContentView
            {
                IsVisible = false,
                MinimumHeightRequest = 25,
                BackgroundColor = Color.White,
                Padding = new Thickness(15, 5),
                BorderColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Start,
                BorderSize = App.IsAndroid ? 2 : .5f,
                Circle = true,
                Margin = App.IsAndroid ? new Thickness(0) : new Thickness(0, -2, 0, 0),
                Content = _subDistrict
            };
            // Row 4; the margin reads the app-wide App.AdType, not the listing's own AdType: Short
            // gives 5 on top, otherwise a small negative top margin (-1 Android, -2 iOS) pulls the
            // row up.
            _lastLineStackLayout = new StackLayout
            {
                Spacing = 6,
                Margin = 
                    App.AdType == AdType.Short ? 
                    new Thickness(0, 5, 0, 0) : 
                    App.IsAndroid ? 
                        new Thickness(0, -1, 0, 0) : 
                        new Thickness(0, -2, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = 
                {
                    _zashkvarImage,
                    _zashkvar,
                    _floorImage,
                    _floor,
                    _checkInImage,
                    _checkIn,
                    _wifiLabel,
                    _animalsImage,
                    _childrenImage,
                    _foreignersImage,
                    _smokeImage,
                    _jakuziImage,
                    _fireplaceImage,
                    _squareImage,
                    _square,
                    _meterPriceImage,
                    _meterPrice,
                    _note,
                    _subDistrictRoundedFrame
                }
            };
            // Fixed height of the photo row, by platform and idiom; for example FlatCellHeight 400
            // gives 235 on an Android phone, 255 on an iOS phone and 200 on an iOS tablet.
            var gridHeight = App.IsAndroid
                ? Device.Idiom == TargetIdiom.Tablet ? App.FlatCellHeight - 195 : App.FlatCellHeight - 165
                : Device.Idiom == TargetIdiom.Tablet ? App.FlatCellHeight - 200 : App.FlatCellHeight - 145;
            // A small FlatCellHeight can give zero or less, such as 140 minus 145 equals -5 on an
            // iOS phone; 165 is used instead so the row still has height.
            if (gridHeight <= 0)
            {
                gridHeight = 165;
            }
            // "Advertisement" caption that sits over the ad image in row 0; like the ad frame, it
            // is shown only by the ad branch of SetupCell.
            _adLabel = new Label
            {
                Margin = App.IsAndroid ? new Thickness(3, 3, 0, -3) : new Thickness(3, -1, 0, 3),
                FontSize = App.FontSizeExtraBig - 2,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.DarkGray,
                IsVisible = false,
                Opacity = 0.8,
                Text = "Advertisement".ProvideValue()
            };
            // Ad creative: more retries at a shorter delay than the photo, a 30-day cache, and no
            // fade animation.
            _adImage = new CachedImage
            {
                RetryCount = 10,
                FadeAnimationEnabled = false,
                RetryDelay = 250,
                CacheDuration = TimeSpan.FromDays(30),
                Aspect = Aspect.AspectFill
            };
            _adFrame = new Frame
            {
                CornerRadius = 11,
                Margin = new Thickness(0, 10, 0, 10),
                HasShadow = false,
                BorderColor = Color.Transparent,
                IsVisible = false,
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                Content = _adImage,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Rows 0, 2, 3 and 4 share the leftover height equally (star); row 1 for the photo
            // gets the fixed gridHeight.
            _grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(gridHeight)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                },
                RowSpacing = 0,
                BackgroundColor = Color.White,
                Padding = new Thickness(11, 14, 11, 5),
                HorizontalOptions = LayoutOptions.Fill
            };
            // Views placed later in the same cell are drawn on top, so within row 1 the photo
            // covers the error image, the error image covers the loading image, and the liked and
            // viewed badges sit on top of the photo.
            _grid.Children.Add(_metroMinedStackLayout, 0, 0);
            _grid.Children.Add(_loadingPhotoFrame, 0, 1);
            _grid.Children.Add(_errorPhotoFrame, 0, 1);
            _grid.Children.Add(_photoFrame, 0, 1);
            _grid.Children.Add(_isLikedImage, 0, 1);
            _grid.Children.Add(_isViewedFrame, 0, 1);
            _grid.Children.Add(_priceSizeStackLayout, 0, 2);
            _grid.Children.Add(_addressStackLayout, 0, 3);
            _grid.Children.Add(_lastLineStackLayout, 0, 4);
            // Added last and given a span of all five rows, the ad frame covers the whole listing
            // layout, and the label added after it stays readable on top.
            _grid.Children.Add(_adFrame, 0, 0);
            _grid.Children.Add(_adLabel, 0, 0);
            Grid.SetRowSpan(_adFrame, 5);
            View = _grid;
        }

        /// <summary>
        /// Runs when the photo can't load: shows the error frame in place of the photo and loading
        /// frames and dims the viewed badge to 0.2; the work goes through
        /// App.BeginInvokeOnMainThread because it changes views.
        /// </summary>
        void FlatPhotoImage_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            App.BeginInvokeOnMainThread(() =>
            {
                _photoFrame.IsVisible = false;
                _loadingPhotoFrame.IsVisible = false;
                _errorPhotoFrame.IsVisible = true;
                _isViewedFrame.Opacity = .2;
            }, GetType(), false);
        }

        /// <summary>
        /// Shows the loaded photo over the loading and error frames; a result of NotFound is
        /// ignored, so whichever frame was showing stays as it is.
        /// </summary>
        void FlatPhotoImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            if (e.LoadingResult == FFImageLoading.Work.LoadingResult.NotFound)
            {
                return;
            }
            App.BeginInvokeOnMainThread(() =>
            {
                _photoFrame.IsVisible = true;
                _loadingPhotoFrame.IsVisible = false;
                _errorPhotoFrame.IsVisible = false;
            }, GetType(), false);
        }

        /// <summary>
        /// Refills the cell for the listing in BindingContext, both on first use and when it is
        /// recycled; a non-FlatMobile context returns at once and leaves the previous content on
        /// screen.
        /// </summary>
        protected override void SetupCell(bool isRecycled)
        {
            var bindingContext = BindingContext as FlatMobile;
            if (bindingContext == null)
            {
                return;
            }
            // Premium users skip all ad handling, so for them the ad views never show and the
            // shown-id call isn't made.
            if (!App.IsPremiumUser)
            {
                // Ad item: shows the ad frame, label and image, hides the content rows and the
                // liked badge, and returns early, so no photo is loaded and no PropertyChanged
                // handler is attached for it.
                if (bindingContext.Ad != null)
                {
                    _adImage.Source = bindingContext.Ad.CreativeUrl;
                    _adFrame.IsVisible = true;
                    _adImage.IsVisible = true;
                    _adLabel.IsVisible = true;
                    _metroMinedStackLayout.IsVisible = false;
                    _isViewed.IsVisible = false;
                    _loadingPhotoFrame.IsVisible = false;
                    _photoFrame.IsVisible = false;
                    _isLikedImage.IsVisible = false;
                    _priceSizeStackLayout.IsVisible = false;
                    _addressStackLayout.IsVisible = false;
                    _lastLineStackLayout.IsVisible = false;
                    return;
                }
                // Called for every listing (not ad) bound while the user isn't premium, including
                // each rebind of the same listing.
                App.TryInsertShownId(bindingContext.Id);
                // Restores the listing layout only when this recycled cell last showed an ad, and
                // clears the ad source; for the loading and photo frames this sets both visible,
                // and the next photo Success or Error then picks one.
                if (_adFrame.IsVisible)
                {
                    _adFrame.IsVisible = false;
                    _adImage.IsVisible = false;
                    _adLabel.IsVisible = false;
                    _adImage.Source = null;
                    _metroMinedStackLayout.IsVisible = true;
                    _isViewed.IsVisible = true;
                    _loadingPhotoFrame.IsVisible = true;
                    _photoFrame.IsVisible = true;
                    _isLikedImage.IsVisible = true;
                    _priceSizeStackLayout.IsVisible = true;
                    _addressStackLayout.IsVisible = true;
                    _lastLineStackLayout.IsVisible = true;
                }
            }
            // With the metro shown, the row displays a metro line from the Minsk or Warsaw data;
            // the district label is used only when the metro is hidden.
            _metroIconImage.IsVisible = bindingContext.MetroVisible;
            _metro.IsVisible = bindingContext.MetroVisible;
            if (bindingContext.MetroVisible)
            {
                _district.IsVisible = false;
                if (bindingContext.Region == Region.Minsk)
                {
                    _metro.Text = bindingContext.MetroText;
                    _metroIconImage.Source = bindingContext.Location.Metro.GetIcon();
                    _metro.TextColor = bindingContext.Location.Metro.GetColor();
                }
                if (bindingContext.Region == Region.Warsaw)
                {
                    _metro.Text = bindingContext.Location.MetroWarsaw.GetShortDescription();
                    _metroIconImage.Source = bindingContext.Location.MetroWarsaw.GetIcon();
                    _metro.TextColor = bindingContext.Location.MetroWarsaw.GetColor();
                }
                // The row margin differs by case: (0,0,5,5) with a metro, (0,5,0,8) with a
                // district.
                _metroMinedStackLayout.Margin = Margin = new Thickness(0, 0, 5, 5);
            }
            else
            {
                _district.IsVisible = bindingContext.DistrictVisible;
                _district.Text = bindingContext.DistrictText;
                _metroMinedStackLayout.Margin = new Thickness(0, 5, 0, 8);
            }

            // A stats call is started and not awaited each time a listing from this source is
            // bound, so scrolling it out and back in sends it again.
            if (bindingContext.Source == FlatSource.Olx)
            {
                new DataProvider().SendFlatStat(bindingContext.Id, StatsContext.Show).Forget();
            }

            // Short-term branch, chosen by the listing's AdType: shows capacity, check-in and
            // amenity icons and hides the Mined and _zashkvar views.
            if (bindingContext.AdType == AdType.Short)
            {
                // The group switch runs only on a change of layout; for example a cell that last
                // showed a default listing has _capacity hidden, so the short-term views are
                // switched on, while a cell reused from another short-term listing skips this
                // block.
                if (!_capacity.IsVisible)
                {
                    _capacity.IsVisible =
                        _capacityImage.IsVisible =
                            _capacityDot.IsVisible =
                                _sleepPlaces.IsVisible =
                                    _sleepPlacesImage.IsVisible =
                                        _checkInImage.IsVisible =
                                            _checkIn.IsVisible = true;
                    _mined.IsVisible = false;
                    _zashkvarImage.IsVisible =
                        _zashkvar.IsVisible = 
                            false;
                    _subDistrictRoundedFrame.IsVisible = false;
                }
                _capacity.Text = bindingContext.Capacity.People.ToString();
                _sleepPlaces.Text = bindingContext.Capacity.SleepingPlaces.ToString();
                _priceUsd.Text = bindingContext.PriceUsdFormattedWithCzynsz;
                _price.Margin = new Thickness(-5, 0, 0, 0);
                _price.Padding = App.IsAndroid ? new Thickness(0) : new Thickness(0, 1, 0, 0);
                _price.Text = "/" + "Day".ProvideValue();
                _price.IsVisible = true;
                // Floor as number over total, such as FloorNumber 3 and FloorTotal 9 giving "3/9";
                // shown only when FloorVisibleForShort is set.
                _floor.Text = $"{bindingContext.Options.FloorNumber}/{bindingContext.Options.FloorTotal}";
                _floor.IsVisible = _floorImage.IsVisible = bindingContext.FloorVisibleForShort;
                // "24/7" when check-in is allowed at any time, otherwise hour and minute padded to
                // two digits, such as 9 and 5 giving "09:05".
                _checkIn.Text =
                    bindingContext.Conditions.CheckInAnyTime
                        ? "24/7"
                        : $"{bindingContext.Conditions.CheckInTimeHour:00}:{bindingContext.Conditions.CheckInTimeMinute:00}";
                _wifiLabel.IsVisible = bindingContext.Options.Wifi;
                _jakuziImage.IsVisible = bindingContext.Options.Jakuzi;
                _fireplaceImage.IsVisible = bindingContext.Options.FirePlace;
                _animalsImage.IsVisible = bindingContext.Conditions.Animals;
                _childrenImage.IsVisible = bindingContext.Conditions.Children;
                _foreignersImage.IsVisible = bindingContext.Conditions.Foreign;
                // SmokeFilled tells whether the listing has a smoking value at all; only then is
                // the icon shown, with Smoke choosing which image.
                if (bindingContext.Conditions.SmokeFilled)
                {
                    _smokeImage.IsVisible = true;
                    _smokeImage.Source = bindingContext.Conditions.Smoke ? "smoke.png" : "nosmoke.png";
                }
                else
                {
                    _smokeImage.IsVisible = false;
                }
            }
            else
            {
                // Default branch: if the cell last showed a short-term listing, every short-term
                // view is hidden and the Mined and _zashkvar views come back.
                if (_capacity.IsVisible)
                {
                    _capacity.IsVisible =
                        _capacityImage.IsVisible =
                            _capacityDot.IsVisible =
                                _sleepPlaces.IsVisible =
                                    _sleepPlacesImage.IsVisible =
                                        _wifiLabel.IsVisible =
                                            _jakuziImage.IsVisible =
                                                _fireplaceImage.IsVisible =
                                                    _animalsImage.IsVisible =
                                                        _foreignersImage.IsVisible =
                                                            _childrenImage.IsVisible =
                                                                _checkInImage.IsVisible =
                                                                    _checkIn.IsVisible =
                                                                        _smokeImage.IsVisible =
                                                                            false;
                    _mined.IsVisible = true;
                    _zashkvarImage.IsVisible =
                        _zashkvar.IsVisible = true;
                }
                _mined.Text = bindingContext.Mined;
                // Mined is aligned to the right end of row 0 when App.Region is Minsk or Warsaw,
                // otherwise to the left.
                _mined.HorizontalOptions = App.Region == Region.Minsk || App.Region == Region.Warsaw
                    ? LayoutOptions.EndAndExpand
                    : LayoutOptions.StartAndExpand;
                // The two price fields trade places on App.IsPoland: there the first label shows
                // the Byn-named value and the second the Usd-named one, elsewhere the other way
                // round; the second label hides when its text is empty.
                _priceUsd.Text = App.IsPoland ? bindingContext.PriceBynFormattedWithCzynsz : bindingContext.PriceUsdFormattedWithCzynsz;
                _price.Margin = new Thickness(0);
                _price.Text = App.IsPoland ? bindingContext.PriceUsdFormattedWithCzynsz : bindingContext.PriceBynFormattedWithCzynsz;
                _price.IsVisible = _price.Text.IsNotNullOrEmpty();
                if (bindingContext.SubDistrictVisible)
                {
                    _subDistrictRoundedFrame.IsVisible = true;
                    _subDistrict.IsVisible = true;
                    _subDistrict.Text = bindingContext.SubDistrictText;
                }
                else
                {
                    _subDistrictRoundedFrame.IsVisible = false;
                }
                _zashkvar.Text = bindingContext.ZashkvarValueSuperShort;
                // Spaces are removed from the formatted floor, for example "3 / 9" becomes "3/9";
                // a null FloorFormatted leaves the label text null.
                _floor.Text = bindingContext.Options.FloorFormatted?.Replace(" ", string.Empty);
                // When the app-wide ad type is Short on a small screen, the floor is hidden even
                // for listings whose FloorVisible is set.
                var compactAdMode = App.IsSmallScreen && App.AdType == AdType.Short;
                _floor.IsVisible = _floorImage.IsVisible = !compactAdMode && bindingContext.FloorVisible;
            }
            // The frames' visibility isn't reset here; apart from the ad branches only the Success
            // and Error handlers change it, so a recycled cell keeps showing whichever frame the
            // last load left visible until the new load finishes.
            _flatPhotoImage.Source = null;
            // A listing whose PhotoAws equals emptyPhoto gets the no-photo image, a grey #f0f0f0
            // background and a viewed badge at 0.2 opacity; a real photo gets white and 0.8.
            var imageExists = bindingContext.PhotoAws != emptyPhoto;
            _flatPhotoImage.Source = imageExists ? bindingContext.PhotoAws : TranslateExtension.GetNoPhotoName();
            _flatPhotoImage.BackgroundColor = imageExists ? Color.White : Color.FromHex("#f0f0f0");
            _isViewedFrame.Opacity = imageExists ? 0.8 : 0.2;
            _meterPrice.Text = bindingContext.MeterPriceFormatted;
            // The price-per-meter icon and text appear only when the formatted text is non-empty.
            _meterPrice.IsVisible = _meterPriceImage.IsVisible = _meterPrice.Text.IsNotNullOrEmpty();
            _square.Text = bindingContext.TotalSquareWithMeters;
            _square.IsVisible = _squareImage.IsVisible = bindingContext.IsTotalSquareVisible;
            _size.Text = bindingContext.SizeFormatted;
            // Source is blanked for protected listings and for PriceByn over 999999; for example
            // 1000000 hides it, while 999999 still shows it.
            _source.Text = bindingContext.NeedToProtect || bindingContext.PriceByn > 999999
                ? null
                : bindingContext.SourceFormatted;
            // Addresses of 65 characters or more are cut to their first 65 and given "...", so a
            // 65-character address also gets the suffix and comes out at 68 characters.
            _address.Text = bindingContext.Location.Address.Length < 65
                ? bindingContext.Location.Address
                : bindingContext.Location.Address.Substring(0, 65) + "...";
            // Longer addresses (over 40 characters) get a 10 top margin instead of 12, with 10
            // below in both cases; for example a 41-character address gets 10 above and below.
            _addressStackLayout.Margin = bindingContext.Location.Address.Length > 40
                ? new Thickness(0, 10)
                : new Thickness(0, 12, 0, 10);
            _isLikedImage.IsVisible = bindingContext.IsLiked;
            SetupNoteAndViewed(bindingContext);
            // Removing before adding means a listing bound again to this cell gets one handler,
            // not two; a handler attached to an earlier listing of a recycled cell is not removed
            // here.
            bindingContext.PropertyChanged -= ContextPropertyChanged;
            bindingContext.PropertyChanged += ContextPropertyChanged;
        }

        /// <summary>
        /// Applies live changes of the bound listing; it reads the cell's current BindingContext
        /// rather than sender, so all updates act on whichever listing the cell shows now.
        /// </summary>
        void ContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var bindingContext = BindingContext as FlatMobile;
            if (bindingContext == null)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case "Viewed":
                    // The badge appears 800 ms after the listing is marked viewed. Viewed is read
                    // again after the delay from the listing the cell shows then, so a listing
                    // unmarked or recycled away in the meantime shows no stale badge.
                    if (bindingContext.Viewed && !_isViewedFrame.IsVisible)
                    {
                        // The delay runs on a task that is started and not awaited, so the handler
                        // returns at once; the frame's visibility is set on the main thread when
                        // the delay ends.
                        Task.Factory.StartNew(async () =>
                        {
                            await Task.Delay(TimeSpan.FromMilliseconds(800));
                            App.BeginInvokeOnMainThread(() =>
                            {
                                _isViewedFrame.IsVisible = (BindingContext as FlatMobile)?.Viewed == true && !_isFavorite;
                            }, GetType(), false);
                        });
                    }
                    break;
                case "IsLiked":
                    // The liked badge follows IsLiked at once, with the change made on the main
                    // thread.
                    App.BeginInvokeOnMainThread(() =>
                    {
                        _isLikedImage.IsVisible = bindingContext.IsLiked;
                    }, GetType(), false);
                    break;
                case "Mined":
                    // The text is written only when it differs from the listing's current Mined
                    // value.
                    if (_mined.Text != bindingContext.Mined)
                    {
                        _mined.Text = bindingContext.Mined;
                    }
                    break;
                case "UserNote":
                    // A note change re-runs the shared helper, which also recomputes the viewed
                    // badge straight away, without the delay the Viewed case uses.
                    SetupNoteAndViewed(bindingContext);
                    break;
            }
        }

        /// <summary>
        /// Shared by SetupCell and the UserNote change: sets the note label and the viewed badge
        /// from the listing.
        /// </summary>
        void SetupNoteAndViewed(FlatMobile bindingContext)
        {
            // Notes are shown only in the default layout; for short-term listings the label stays
            // hidden even when a note exists.
            if (bindingContext.UserNote.IsNotNullOrEmpty() && bindingContext.AdType != AdType.Short)
            {
                _note.IsVisible = true;
                // Long notes keep their first 25 characters; for example a 30-character note shows
                // its first 25 after the pencil prefix, with no ellipsis.
                var noteText = 
                    bindingContext.UserNote.Length > 25 
                        ? bindingContext.UserNote.Substring(0, 25)
                        : bindingContext.UserNote;
                _note.Text = bindingContext.UserNote.IsNotNullOrEmpty() 
                    ? "✏️ " + noteText
                    : null;
            }
            else
            {
                _note.IsVisible = false;
            }
            // Unlike the Viewed case in ContextPropertyChanged, this sets the badge at once and
            // can also hide it; a favorite cell never shows it.
            _isViewedFrame.IsVisible = bindingContext.Viewed && !_isFavorite;
        }

    }
}
