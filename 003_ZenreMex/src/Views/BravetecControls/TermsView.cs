using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZenreMex.Entities;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Views.BravetecControls
{
    /// <summary>
    /// The terms-of-use and privacy-policy links under a premium popup's buy button; a tap logs
    /// the popup's event and opens the document, the same documents as the settings page links.
    /// </summary>
    public class TermsView : StackLayout
    {
        public TermsView()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            Spacing = 20;
            Children.Add(CreateLink("TermsOfUse", Events.SubscriptionsPageTermsOfUseClick, "https://legal-docs.example/terms_of_use"));
            Children.Add(CreateLink("PrivacyPolicy", Events.SubscriptionsPagePrivacyPolicyClick, "https://legal-docs.example/privacy_policy"));
        }

        private static Label CreateLink(string key, string eventName, string url)
        {
            var label = new Label
            {
                Text = key.ProvideValue(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Gray,
                TextDecorations = TextDecorations.Underline
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                App.LogEvent(eventName);
                Launcher.OpenAsync(new Uri(url));
            };
            label.GestureRecognizers.Add(tap);
            return label;
        }
    }
}
