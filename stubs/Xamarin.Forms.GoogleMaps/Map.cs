// Stand-in for Xamarin.Forms.GoogleMaps (not served by the registry): a map view that keeps its
// pins and polygons in real collections, keeps the region it was moved to, and raises its events
// from the calls that cause them; SendPinClicked, SendMapClicked and SendMapLongClicked play a
// user's taps. Nothing is drawn.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType
    {
        Place
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string bundleName)
        {
            BundleName = bundleName;
        }

        /// <summary>
        /// The image file name the descriptor was made from.
        /// </summary>
        public string BundleName { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName)
        {
            return new BitmapDescriptor(bundleName);
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public string Label { get; set; }

        public Position Position { get; set; }

        public object Tag { get; set; }

        public BitmapDescriptor Icon { get; set; }

        public int ZIndex { get; set; }
    }

    public class Polygon
    {
        public ObservableCollection<Position> Positions { get; } = new ObservableCollection<Position>();

        public Color StrokeColor { get; set; }

        public float StrokeWidth { get; set; }

        public Color FillColor { get; set; }

        public int ZIndex { get; set; }
    }

    public sealed class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;
    }

    public sealed class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }

        /// <summary>
        /// Map zoom level: 0 shows 360 degrees of longitude, each level halves it.
        /// </summary>
        public double Zoom { get; }
    }

    public sealed class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }

        /// <summary>
        /// Set by a handler to stop the map centring on the pin.
        /// </summary>
        public bool Handled { get; set; }
    }

    public sealed class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
        public CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    public class Map : View
    {
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public ObservableCollection<Polygon> Polygons { get; } = new ObservableCollection<Polygon>();

        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>
        /// The region last moved to; null until the first MoveToRegion.
        /// </summary>
        public MapSpan VisibleRegion { get; private set; }

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public event EventHandler<MapClickedEventArgs> MapLongClicked;

        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        /// <summary>
        /// Moves the camera at once; the camera then rests, so CameraIdled follows.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            var zoom = Math.Log(360 / Math.Max(mapSpan.LongitudeDegrees, 1e-9), 2);
            CameraIdled?.Invoke(this, new CameraIdledEventArgs(new CameraPosition(mapSpan.Center, zoom)));
        }

        /// <summary>
        /// Plays a tap on a pin. Unless a handler sets Handled, the map centres on the pin.
        /// </summary>
        public void SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            if (!args.Handled && VisibleRegion != null)
            {
                MoveToRegion(new MapSpan(pin.Position, VisibleRegion.LatitudeDegrees, VisibleRegion.LongitudeDegrees));
            }
        }

        /// <summary>
        /// Plays a tap on the map (not on a pin) at the given point.
        /// </summary>
        public void SendMapClicked(Position point)
        {
            MapClicked?.Invoke(this, new MapClickedEventArgs(point));
        }

        /// <summary>
        /// Plays a long press on the map at the given point.
        /// </summary>
        public void SendMapLongClicked(Position point)
        {
            MapLongClicked?.Invoke(this, new MapClickedEventArgs(point));
        }
    }
}
