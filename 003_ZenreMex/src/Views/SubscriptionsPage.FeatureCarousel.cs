/*
 * Cycles a feature gallery automatically and builds the view shown for each feature in it. Rotate
 * loops without end, advancing the gallery's selected index once per `delay` and wrapping back to
 * the first item. When `_userInteracted` is set, it waits ten more seconds before advancing and
 * then clears the flag. CreateFeatureTemplate binds each item's Image, Header and Text to a
 * stacked image, title and text label.
 */
using ZenreMex.Controls;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views {
    public partial class SubscriptionsPage : PopupPage {
        /// <summary>
        /// Being async void, the caller cannot await it or catch its exceptions, and since the loop
        /// never exits, each call adds another rotation.
        /// </summary>
        async void Rotate() {
            // Together with the wait inside the loop, the first advance comes after two intervals;
            // with `delay` at 3000 that is about 6 seconds.
            await Task.Delay(delay);
            while (true) {
                await Task.Delay(delay);
                if (_userInteracted) {
                    await Task.Delay(10000);
                    _userInteracted = false;
                }

                // With four items, index 3 wraps to 0 rather than stepping past the end.
                if (FeaturesGallery.SelectedIndex == FeaturesGallery.ItemsCount - 1)
                    FeaturesGallery.SelectedIndex = 0;
                else
                    FeaturesGallery.SelectedIndex++;
            }
        }

        static DataTemplate CreateFeatureTemplate() {
            return new DataTemplate(() => {
                var layout = new StackLayout { Margin = new Thickness(0) };

                var image = new Image { HeightRequest = 100 };
                image.SetBinding(Image.SourceProperty, "Image");
                layout.Children.Add(image);

                var header = new Label {
                    Margin = new Thickness(0, 15, 0, 0),
                    TextColor = Color.Black,
                    FontSize = 20,
                    HorizontalOptions = LayoutOptions.Center
                };
                header.SetBinding(Label.TextProperty, "Header");
                layout.Children.Add(header);

                var text = new LineSpacingLabel();
                text.SetBinding(Label.TextProperty, "Text");
                text.SetDynamicResource(VisualElement.StyleProperty, "LineSpacingLabelStyle");
                text.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(LineSpacingLabel));
                text.HorizontalTextAlignment = TextAlignment.Center;
                // Platforms other than Android and iOS get a zero margin.
                switch (Device.RuntimePlatform) {
                    case Device.Android:
                        text.Margin = new Thickness(40, 10, 40, 60);
                        break;
                    case Device.iOS:
                        text.Margin = new Thickness(25, 10, 25, 60);
                        break;
                    default:
                        text.Margin = default(Thickness);
                        break;
                }
                layout.Children.Add(text);

                return new ContentView { Content = layout };
            });
        }
    }
}
