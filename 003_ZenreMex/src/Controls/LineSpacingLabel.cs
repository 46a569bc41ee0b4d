using Xamarin.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A label with line spacing, as a multiple of the font's line height.
    /// </summary>
    public class LineSpacingLabel : Label
    {
        public static readonly BindableProperty LineSpacingProperty = BindableProperty.Create(
            nameof(LineSpacing), typeof(double), typeof(LineSpacingLabel), 1d,
            propertyChanged: (bindable, oldValue, newValue) => ((Label)bindable).LineHeight = (double)newValue);

        public double LineSpacing
        {
            get => (double)GetValue(LineSpacingProperty);
            set => SetValue(LineSpacingProperty, value);
        }
    }
}
