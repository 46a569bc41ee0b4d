/*
 * Colours a Button from its ButtonStyle string. The constructor applies the default style once,
 * and every later change of ButtonStyle reapplies it through the property-changed callback.
 */
using Xamarin.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// The "Sign in with Apple" button: a Button whose ButtonStyle (Black, White or WhiteOutline)
    /// sets its colours.
    /// </summary>
    public class AppleSignInButton : Button
    {
        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(
            nameof(ButtonStyle), typeof(string), typeof(AppleSignInButton), "Black",
            propertyChanged: (bindable, oldValue, newValue) => ((AppleSignInButton)bindable).ApplyStyle());

        public AppleSignInButton()
        {
            ApplyStyle();
        }

        public string ButtonStyle
        {
            get => (string)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        private void ApplyStyle()
        {
            // Only "Black" gives a black background. Any other value, null included, gives black
            // text on white.
            var black = ButtonStyle == "Black";
            BackgroundColor = black ? Color.Black : Color.White;
            TextColor = black ? Color.White : Color.Black;
            // The border matches the background unless the style is "WhiteOutline". For example,
            // "White" gives white background, black text and an invisible white border.
            BorderColor = ButtonStyle == "WhiteOutline" ? Color.Black : BackgroundColor;
        }
    }
}
