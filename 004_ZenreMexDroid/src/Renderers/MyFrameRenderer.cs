/*
 * Draws an outlined background for MyFrame before the base frame drawing. Three rounded rectangles
 * are stroked on the canvas clip bounds: an outer ring 4 wide with radius 10, then an inset border
 * in BorderColor, then the same inset rectangle in the background colour. The border stroke is
 * BorderWidth + 2 and the fill stroke BorderWidth, both centred on the same path, so a band 1 unit
 * wide of border colour stays visible on each side.
 */
using Android.Content;
using Android.Graphics;
using ZenreMex.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MyFrame), typeof(ZenreMex.Droid.Renderers.MyFrameRenderer))]

namespace ZenreMex.Droid.Renderers
{
    public class MyFrameRenderer : FrameRenderer
    {
        public MyFrameRenderer(Context context) : base(context)
        {

        }
        protected override void OnDraw(Canvas canvas)
        {
            MyFrame customFrame = Element as MyFrame;

            Paint strokePaint = new Paint();
            Paint fillPaint = new Paint();
            Paint secondStrokePaint = new Paint();

            strokePaint.AntiAlias = true;
            strokePaint.SetStyle(Paint.Style.Stroke);
            strokePaint.StrokeWidth = customFrame.BorderWidth + 2;
            strokePaint.Color = customFrame.BorderColor.ToAndroid();

            fillPaint.AntiAlias = true;
            fillPaint.SetStyle(Paint.Style.Stroke);
            fillPaint.StrokeWidth = customFrame.BorderWidth;
            fillPaint.Color = customFrame.BackgroundColor.ToAndroid();

            secondStrokePaint.SetStyle(Paint.Style.Stroke);
            secondStrokePaint.StrokeWidth = 4;
            secondStrokePaint.Color = customFrame.BackgroundColor.ToAndroid();

            // BackColor replaces the outer ring's colour only when it is not Transparent;
            // otherwise the ring uses BackgroundColor.
            if (customFrame.BackColor != Xamarin.Forms.Color.Transparent)
                secondStrokePaint.Color = customFrame.BackColor.ToAndroid();

            //Getting size of drawing area
            var rect = new Android.Graphics.Rect();
            canvas.GetClipBounds(rect);

            RectF rectF = new RectF(rect);

            //Count border in drawing area
            RectF borderRect = new RectF(rect);
            // Each side moves in by the truncated stroke width plus 3; e.g. BorderWidth 2 gives an
            // inset of 5, so the border rectangle is 10 narrower and 10 shorter than the clip
            // bounds.
            borderRect.Top += (int)fillPaint.StrokeWidth + 3;
            borderRect.Bottom -= (int)fillPaint.StrokeWidth + 3;
            borderRect.Left += (int)fillPaint.StrokeWidth + 3;
            borderRect.Right -= (int)fillPaint.StrokeWidth + 3;

            canvas.DrawRoundRect(rectF, 10, 10, secondStrokePaint);

            canvas.DrawRoundRect(borderRect, customFrame.CornerRadius, customFrame.CornerRadius, strokePaint);

            canvas.DrawRoundRect(borderRect, customFrame.CornerRadius, customFrame.CornerRadius, fillPaint);

            // Called last, so the frame's own content is drawn over these outlines.
            base.OnDraw(canvas);
        }
    }
}
