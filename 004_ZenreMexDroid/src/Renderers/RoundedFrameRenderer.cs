/*
 * Renders RoundedFrame as a plain Android View whose background is a GradientDrawable built from
 * the element's border size, border colour, corner radius and background colour. The native view
 * is created once, when Control is still null, and the background is rebuilt on every element
 * change and whenever one of those four properties changes. All other property changes are passed
 * to the base renderer.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using ZenreMex.Controls.Toggle;
using ZenreMex.Droid.Implementation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(RoundedFrame), typeof(ZenreMex.Droid.Renderers.RoundedFrameRenderer))]

namespace ZenreMex.Droid.Renderers
{
    public class RoundedFrameRenderer : ViewRenderer<RoundedFrame, View>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<RoundedFrame> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var view = new View(Context);
                SetNativeControl(view);
            }

            // Runs even when the native view already exists, so a newly attached element gets its
            // own colours and shape.
            SetAttributes();
        }

        /// <summary>
        /// Border size and corner radius both go through scaled-to-pixel conversion; the border is
        /// then truncated to whole pixels.
        /// </summary>
        void SetAttributes()
        {
            // Does nothing while either the native view or the element is missing, e.g. after the
            // element is detached.
            if (Control != null && Element != null)
            {
                var gradientDrawable = new GradientDrawable();
                gradientDrawable.SetStroke((int)DimenUtil.ScaledToPx(Context, Element.BorderSize), Element.BorderColor.ToAndroid());
                gradientDrawable.SetCornerRadius(DimenUtil.ScaledToPx(Context, Element.CornerRadius));
                gradientDrawable.SetColor(Element.BackgroundColor.ToAndroid());
                // A new drawable is built and set on each call, replacing the previous background
                // entirely.
                Control.SetBackground(gradientDrawable);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Element.BackgroundColor):
                case nameof(Element.CornerRadius):
                case nameof(Element.BorderColor):
                case nameof(Element.BorderSize):
                    SetAttributes();
                    break;

                default:
                    base.OnElementPropertyChanged(sender, e);
                    break;
            }
        }
    }
}
