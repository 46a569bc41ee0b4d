/*
 * Shows Text in a single centred label that is cut at the tail when too long. A tap anywhere on
 * the view logs the click, stores App.Trigger and opens the premium page for the trial feature.
 */
using Xamarin.Forms;
using ZenreMex.Entities;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A one-line banner telling a free user how many fresh listings the limits hold back
    /// (Text); tapping it opens the premium offer.
    /// </summary>
    public class SkippedBanner : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SkippedBanner), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SkippedBanner)bindable)._label.Text = (string)newValue);

        private readonly Label _label;

        public SkippedBanner()
        {
            _label = new Label
            {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Content = _label;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                App.LogEvent("skipped_banner_click");
                App.Trigger = "skipped_banner_click";
                App.CallPremiumPage(PremiumFeature.Trial);
            };
            // The recognizer sits on the banner itself, so taps on the label count too.
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
