using Xamarin.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A frame that the Android head outlines three times: an outer ring in BackColor (or the
    /// background colour while BackColor is transparent), then a BorderWidth-wide border in
    /// BorderColor with the frame's CornerRadius.
    /// </summary>
    public class MyFrame : Frame
    {
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(float), typeof(MyFrame), 0f);

        public static readonly BindableProperty BackColorProperty =
            BindableProperty.Create(nameof(BackColor), typeof(Color), typeof(MyFrame), Color.Transparent);

        public float BorderWidth
        {
            get => (float)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Color BackColor
        {
            get => (Color)GetValue(BackColorProperty);
            set => SetValue(BackColorProperty, value);
        }
    }
}
