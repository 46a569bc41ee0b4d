/*
 * Passes Android touch events to a TouchAwareView element as down, move and up calls, with
 * coordinates in the frame and unit the element asks for. OnTouchEvent first checks that there is
 * an element and that its coordinate mode is not None; otherwise the event goes to the base
 * renderer. SendEvent chooses screen or view-relative coordinates and converts them through
 * ConvertUnit. mEventInProgress records whether the element accepted the last down, and it gates
 * the moves and the up that follow.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using ZenreMex.Droid.Implementation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.App;
using ZenreMex.Controls.Toggle;

[assembly: ExportRenderer(typeof(TouchAwareView), typeof(ZenreMex.Droid.Renderers.TouchAwareViewRenderer))]

namespace ZenreMex.Droid.Renderers
{
    public class TouchAwareViewRenderer : ViewRenderer<ZenreMex.Controls.Toggle.TouchAwareView, Android.Views.View>
    {
        /// <summary>
        /// Used only for the Dp conversion; each renderer holds its own instance.
        /// </summary>
        private readonly DimenUtil mDimenUtil = new DimenUtil();

        private bool mEventInProgress = false;

        private bool CanHandleEvents
        {
            get
            {
                return Element != null && Element.EventsCoords != TouchAwareView.ReportedEventsCoords.None;
            }
        }

        private TouchAwareView.ReportedEventsUnit EventUnit
        {
            get
            {
                var el = Element;

                if (el != null)
                    return el.EventsUnit;

                // Without an element, Raw is reported, which ConvertUnit treats like Px.
                return TouchAwareView.ReportedEventsUnit.Raw;
            }
        }

        private double ConvertUnit(double raw)
        {
            switch (EventUnit)
            {
                case TouchAwareView.ReportedEventsUnit.Dp:
                    {
                        // Dp requests convert raw pixel positions to scaled units; Px requests
                        // take them as they are.
                        return mDimenUtil.PxToScaled(raw);
                    }

                case TouchAwareView.ReportedEventsUnit.Px:
                    {
                        return raw;
                    }

                // Raw and any other unit pass through unchanged.
                default:
                    {
                        return raw;
                    }
            }
        }

        private bool SendEvent(SendEventDelegateHelper method, MotionEvent e, TouchAwareView.ReportedEventsCoords coords)
        {
            // Every mode other than Relative uses screen coordinates (RawX/RawY); Relative uses
            // coordinates local to this view.
            if (coords != TouchAwareView.ReportedEventsCoords.Relative)
                return method(ConvertUnit(e.RawX), ConvertUnit(e.RawY));
            else
                return method(ConvertUnit(e.GetX()), ConvertUnit(e.GetY()));
        }

        /// <summary>
        /// Matches the element's SendTouchDown, SendTouchMove and SendTouchUp; the returned bool
        /// says whether the element handled the event.
        /// </summary>
        private delegate bool SendEventDelegateHelper(double x, double y);

        /// <summary>
        /// A touch reaches the element as down, move and up (a cancel ends it as up); moves and the
        /// up count only after a down that the element took.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!CanHandleEvents)
                return base.OnTouchEvent(e);

            var coords = Element.EventsCoords;
            // ActionMasked removes the pointer index, so secondary-pointer downs and ups arrive as
            // PointerDown/PointerUp and fall through to the default case.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // Android stops delivering the rest of a gesture to a view that returns false
                    // for the down, so the element's answer here decides whether moves and the up
                    // arrive at all.
                    mEventInProgress = SendEvent(Element.SendTouchDown, e, coords);
                    return mEventInProgress;

                case MotionEventActions.Move:
                    return mEventInProgress && SendEvent(Element.SendTouchMove, e, coords);

                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    // An up or cancel without an accepted down is dropped without notifying the
                    // element.
                    if (!mEventInProgress)
                        return false;
                    // Cleared before the up is sent, so the next gesture starts from a clean
                    // state.
                    mEventInProgress = false;
                    return SendEvent(Element.SendTouchUp, e, coords);

                default:
                    return base.OnTouchEvent(e);
            }
        }
    }
}
