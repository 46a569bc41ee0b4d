using System;
using Xamarin.Forms;

namespace ZenreMex.Controls.Toggle
{
    /// <summary>
    /// A view that reports the touches the platform gives it (down, move, up) with their
    /// coordinates: relative to the view or on the screen (EventsCoords; None reports nothing), in
    /// raw, scaled (Dp) or pixel units (EventsUnit).
    /// </summary>
    public class TouchAwareView : View
    {
        public enum ReportedEventsCoords
        {
            None,
            Relative,
            Screen
        }

        public enum ReportedEventsUnit
        {
            Raw,
            Dp,
            Px
        }

        public static readonly BindableProperty EventsCoordsProperty =
            BindableProperty.Create(nameof(EventsCoords), typeof(ReportedEventsCoords), typeof(TouchAwareView), ReportedEventsCoords.None);

        public static readonly BindableProperty EventsUnitProperty =
            BindableProperty.Create(nameof(EventsUnit), typeof(ReportedEventsUnit), typeof(TouchAwareView), ReportedEventsUnit.Raw);

        public ReportedEventsCoords EventsCoords
        {
            get => (ReportedEventsCoords)GetValue(EventsCoordsProperty);
            set => SetValue(EventsCoordsProperty, value);
        }

        public ReportedEventsUnit EventsUnit
        {
            get => (ReportedEventsUnit)GetValue(EventsUnitProperty);
            set => SetValue(EventsUnitProperty, value);
        }

        public event EventHandler<TouchEventArgs> TouchDown;
        public event EventHandler<TouchEventArgs> TouchMove;
        public event EventHandler<TouchEventArgs> TouchUp;

        /// <summary>Called by the platform; true when something listens for the touch.</summary>
        public bool SendTouchDown(double x, double y) => Raise(TouchDown, x, y);

        public bool SendTouchMove(double x, double y) => Raise(TouchMove, x, y);

        public bool SendTouchUp(double x, double y) => Raise(TouchUp, x, y);

        private bool Raise(EventHandler<TouchEventArgs> handler, double x, double y)
        {
            if (handler == null)
            {
                return false;
            }

            handler(this, new TouchEventArgs(x, y));
            return true;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(double x, double y)
            {
                X = x;
                Y = y;
            }

            public double X { get; }
            public double Y { get; }
        }
    }
}
