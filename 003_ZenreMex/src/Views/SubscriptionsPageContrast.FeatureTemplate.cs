/*
 * Builds a data template for feature items, where each item becomes a stacked image and a bold,
 * white, centered caption. The template binds to the item's Image and Text properties. The
 * caption's font and margins depend on the runtime platform.
 */
using ZenreMex.Controls;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using PanCardView.EventArgs;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionsPageContrast : PopupPage
    {
        #region Template
        private DataTemplate CreateFeatureTemplate()
        {
            // The factory runs once for each realized item, so every item gets its own fresh
            // controls bound to its own BindingContext.
            return new DataTemplate(() =>
            {
                var image = new Image { HeightRequest = 100d };
                image.SetBinding(Image.SourceProperty, "Image");

                var label = new LineSpacingLabel();
                label.SetBinding(Label.TextProperty, "Text");
                // Values set directly on the label below take precedence over any matching setters
                // in this style.
                label.SetDynamicResource(VisualElement.StyleProperty, "LineSpacingLabelStyle");
                label.FontSize = Device.GetNamedSize(NamedSize.Medium, label);
                label.TextColor = Color.White;
                label.VerticalOptions = LayoutOptions.CenterAndExpand;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.FontAttributes = FontAttributes.Bold;
                label.HorizontalTextAlignment = TextAlignment.Center;

                // Android gets wider side margins and a larger bottom margin (40/70) than iOS
                // (25/60); other platforms clear both font and margin.
                if (Device.RuntimePlatform == Device.Android)
                {
                    label.FontFamily = "HelveticaBold";
                    label.Margin = new Thickness(40, 10, 40, 70);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    label.FontFamily = "Helvetica";
                    label.Margin = new Thickness(25, 10, 25, 60);
                }
                else
                {
                    label.FontFamily = null;
                    label.Margin = default(Thickness);
                }

                var stack = new StackLayout { Margin = new Thickness(0d) };
                stack.Children.Add(image);
                stack.Children.Add(label);

                return new ContentView { Content = stack };
            });
        }
        #endregion
    }
}
