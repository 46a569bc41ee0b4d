/*
 * Backs a map screen that shows either a single pinned address or the app's region map. The
 * constructor taking a view model titles the page with its address, drops one pin at its position
 * and zooms to an 800 m radius. The parameterless constructor builds its own view model, hooks the
 * flat image's load events, moves to the app region after a five-second delay, and listens for
 * region changes, which reset the pin collections. Fields hold pin and tag state, count-keyed
 * colours and fixed city coordinates.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Bravetec.Common.Core;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Controls;
using ZenreMex.Entities;
using ZenreMex.Messages.Map;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using ZenreMex.Views.FlattyControls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Map = Xamarin.Forms.GoogleMaps.Map;
using Pin = Xamarin.Forms.GoogleMaps.Pin;
using Position = Xamarin.Forms.GoogleMaps.Position;
using Region = Bravetec.Common.Core.Entities.Region;

#endregion

namespace ZenreMex.Views
{
    public partial class MapPage : BaseContentPage
    {
        #region -- Private properties --

        /// <summary>
        /// The as cast yields null when MViewModel is not a MapPageViewModel, so callers must
        /// tolerate a null result.
        /// </summary>
        private MapPageViewModel ViewModelCasted => MViewModel as MapPageViewModel;

        private bool
            _isCancelFilterFromMessage,
            _isBusy;

        private bool skipSubscribe;

        private Region _region;

        private bool _isFreshPinSelected;

        private readonly List<Pin> _allPins = new List<Pin>();
        private HashSet<object> _archivedPins = new HashSet<object>();

        private readonly HashSet<object>
            _tags = new HashSet<object>();

        private readonly Dictionary<string, int>
            _basisPoints = new Dictionary<string, int>();

        private bool _isInited;

        private bool _setupSubDistrictsButtonClicked;

        private string _flatIdInFrame;

        private bool _topSpinnerIsVisible;

        private bool _skippedBannerWasHiddenDuringSetup;

        private bool _setupMapDisplaying;

        private readonly List<SqlItePosition> _selectedPoints = new List<SqlItePosition>();

        /// <summary>
        /// Keys ascend from 25 to 3000, and every key from 300 upward maps to the same colour.
        /// </summary>
        private readonly Dictionary<int, Color> buckets = new Dictionary<int, Color>
        {
            {25, Color.FromHex("#587dcc")},
            {50, Color.FromHex("#2B4483")},
            {100, Color.FromHex("#1D326E")},
            {150, Color.FromHex("#122258")},
            {300, Color.FromHex("#0B1749")},
            {500, Color.FromHex("#0B1749")},
            {1000, Color.FromHex("#0B1749")},
            {2000, Color.FromHex("#0B1749")},
            {3000, Color.FromHex("#0B1749")},
        };

        /// <summary>
        /// Each Position is latitude then longitude, in degrees.
        /// </summary>
        private readonly Position _minskPosition = new Position(53.89, 27.56);
        private readonly Position _brestPosition = new Position(52.09, 23.72);
        private readonly Position _vitebskPosition = new Position(55.19, 30.2);
        private readonly Position _gomelPosition = new Position(52.43, 31);
        private readonly Position _grodnoPosition = new Position(53.68, 23.83);
        private readonly Position _mogilevPosition = new Position(53.9, 30.33);
        private readonly Position _tbilisiPosition = new Position(41.69, 44.8);
        private readonly Position _batumiPosition = new Position(41.65, 41.63);
        private readonly Position _kutaisiPosition = new Position(42.27, 42.7);
        private readonly Position _warsawPosition = new Position(52.23, 21);
        private readonly Position _krakowPosition = new Position(50.06, 19.93);
        private readonly Position _wroclawPosition = new Position(51.11, 17.03);
        private readonly Position _poznanPosition = new Position(52.4, 16.93);
        private readonly Position _katowicePosition = new Position(50.23, 19.02);
        private readonly Position _lublinPosition = new Position(51.24, 22.56);
        private readonly Position _trojmiastoPosition = new Position(54.43, 18.57);
        private readonly Position _lodzPosition = new Position(51.76, 19.45);
        private readonly Position _szczecinPosition = new Position(53.42, 14.56);
        private readonly Position _bydgoszczPosition = new Position(53.12, 17.99);

        #endregion

        #region -- Public constructors --

        public MapPage(MapPageViewModel viewModel) : base()
        {
            InitializeComponent();

            // The filter map starts hidden, so only the main map is visible when the page opens.
            mapFilter.IsVisible = false;

            // Once the image's size settles, its height is clamped to App.FlatCardHeight so a tall
            // photo cannot push the card past its fixed height.
            FlatImage.SizeChanged += (sender, e) =>
            {
                // -- NOTE -- IF IMAGE IS TALLER AFTER LOADING, THEN TO NOT BREAK A MARGINS IT WE WILL LIMIT IT AGAIN
                if (FlatImage.Height > App.FlatCardHeight)
                    FlatImage.HeightRequest = App.FlatCardHeight;
            };

            MViewModel = viewModel;

            BindingContext = viewModel;

            // Both maps lose their built-in zoom buttons through one chained assignment.
            map.UiSettings.ZoomControlsEnabled = mapFilter.UiSettings.ZoomControlsEnabled = false;

            AddMapStyle();

            // Without a position the page keeps its default title and shows no pin or camera move.
            if (viewModel.Position != null)
            {
                Title = viewModel.Address;

                var pin = new Pin
                {
                    Type = PinType.Place,
                    Label = "",
                    Position = viewModel.Position.Value
                };

                map.Pins.Add(pin);

                // The camera centres on the address with an 800 m radius around the single pin.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(viewModel.Position.Value, Distance.FromMeters(800)));
            }
        }

        public MapPage() : base()
        {
            InitializeComponent();

            var viewModel = new MapPageViewModel(null);

            MViewModel = viewModel;

            BindingContext = viewModel;

            AddMapStyle();

            // Removing each handler before adding it keeps at most one copy of FlatImage_Success
            // and FlatImage_Error attached.
            FlatImage.Success -= FlatImage_Success;
            FlatImage.Success += FlatImage_Success;

            FlatImage.Error -= FlatImage_Error;
            FlatImage.Error += FlatImage_Error;

            // The fallback image comes from TranslateExtension.GetErrorPhotoName.
            ErrorImage.Source = TranslateExtension.GetErrorPhotoName();

            // The delayed move runs on a pool thread and is not awaited, so the constructor
            // returns at once and the camera shifts about five seconds later.
            Task.Run(async () =>
            {
                await Task.Delay(5000);

                MoveToAppRegion();
            }).Forget();

            // Unsubscribing first keeps this page registered at most once for the
            // RegionChangedMessage key.
            MessagingCenter.Unsubscribe<RegionChangedMessage>(this, nameof(RegionChangedMessage));
            MessagingCenter.Subscribe<RegionChangedMessage>(this, nameof(RegionChangedMessage), message =>
            {
                try
                {
                    App.BeginOperation(GetType(), message.GetType(), ".ctor", 149);

                    // The initialised flag is cleared together with all pin and tag state, so the
                    // page treats the new region as not yet set up.
                    _isInited = false;

                    MoveToAppRegion();

                    // Pins on the map and the page's own pin list and tag set are emptied
                    // together, so no marker from the previous region stays behind.
                    map.Pins.Clear();

                    _allPins.Clear();

                    _tags.Clear();
                }
                catch (Exception)
                {
                    // ignored
                }
            });
        }

        #endregion
    }
}
