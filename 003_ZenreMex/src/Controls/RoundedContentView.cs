/*
 * Holds the outline settings of a ContentView: corner radius, border size and colour, fill colour
 * and shadow as bindable properties, and Circle and LeftCircled as plain properties. Nothing here
 * draws; the values are only stored for whatever renders the view.
 */
using Xamarin.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A content view with a rounded, bordered outline that the platform draws.
    /// </summary>
    public class RoundedContentView : ContentView
    {
        /// <summary>
        /// The default of 0 means square corners.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(RoundedContentView), 0f);

        /// <summary>
        /// The default of 0 means a border of no width.
        /// </summary>
        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(float), typeof(RoundedContentView), 0f);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedContentView), Color.Default);

        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(RoundedContentView), Color.Default);

        /// <summary>
        /// Off by default.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(RoundedContentView), false);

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

        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        /// <summary>
        /// A plain property, not bindable: it cannot be the target of a binding and raises no
        /// change notification when set.
        /// </summary>
        public bool Circle { get; set; }

        /// <summary>
        /// Plain like Circle, so the value must be set before the view is rendered.
        /// </summary>
        public bool LeftCircled { get; set; }
    }
}
