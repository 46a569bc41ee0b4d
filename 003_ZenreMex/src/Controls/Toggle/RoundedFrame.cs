using Xamarin.Forms;

namespace ZenreMex.Controls.Toggle
{
    /// <summary>
    /// A view whose background the platform draws rounded (CornerRadius, in scaled units) with a
    /// BorderSize-wide border (in scaled units too) in BorderColor, filled with BackgroundColor.
    /// </summary>
    public class RoundedFrame : View
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(RoundedFrame), 0f);

        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(float), typeof(RoundedFrame), 0f);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedFrame), Color.Default);

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public float BorderSize
        {
            get => (float)GetValue(BorderSizeProperty);
            set => SetValue(BorderSizeProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
