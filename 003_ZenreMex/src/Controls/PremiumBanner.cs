/*
 * Builds a one-row banner from localized text and a close cross. Tapping the text logs the click,
 * stores it as App.Trigger and opens the premium page for additional filters. Tapping the cross
 * records in SettingsSaver that the banner is closed, how often it was closed and at which session
 * count, then sends HidePremiumBannerMessage.
 */
using Xamarin.Forms;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Controls
{
    /// <summary>
    /// The feed's "try Premium" line: tapping it opens the premium offer, the cross closes it for
    /// good (HidePremiumBannerMessage).
    /// </summary>
    public class PremiumBanner : ContentView
    {
        public PremiumBanner()
        {
            // Three localized parts; the first is followed by a period, and the text is cut at the
            // tail if it is too long.
            var text = new Label
            {
                Text = $"{"PremiumBannerHeader1".ProvideValue()}. {"PremiumBannerHeader2".ProvideValue()} {"PremiumBannerHeader3".ProvideValue()}",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            var textTap = new TapGestureRecognizer();
            textTap.Tapped += (sender, e) =>
            {
                App.LogEvent("lenta_banner_click");
                App.Trigger = "lenta_banner_click";
                App.CallPremiumPage(PremiumFeature.AdditionalFilters);
            };
            text.GestureRecognizers.Add(textTap);

            var cross = new Label { Text = "✕", TextColor = Color.Gray, VerticalOptions = LayoutOptions.Center };
            var crossTap = new TapGestureRecognizer();
            crossTap.Tapped += (sender, e) =>
            {
                SettingsSaver.IsPremiumBannerClosed = true;
                SettingsSaver.PremiumBannerClosedTimes++;
                // Snapshot of the current session count at the moment of closing; the counter
                // above grows by one on each close.
                SettingsSaver.SessionsCountWhenPremiumBannerClosed = SettingsSaver.SessionsCount;
                // The sender passed is this view's runtime type.
                App.SendMessage(new HidePremiumBannerMessage(), GetType());
            };
            cross.GestureRecognizers.Add(crossTap);

            Padding = new Thickness(15, 0);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { text, cross } };
        }
    }
}
