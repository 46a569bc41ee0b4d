/*
 * Defines three default item templates on the application object, for lists of systems, categories
 * and posts. Each property getter returns a new DataTemplate whose factory builds a fresh view for
 * every item. Controls bind to the item's BindingContext by string property names, so renaming an
 * item property leaves that binding empty without any error.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

using ZenreMex.Controls;

namespace ZenreMex {
    public partial class App : Application {
        /// <summary>DataTemplate по умолчанию для Системы (без размещения в Системах)</summary>
        public DataTemplate DefaultDataTemplateSystems => new DataTemplate(() => {
            // The AccentColor resource is looked up each time an item view is built, so the key
            // must be in the application resources by then.
            var check = new FlattyCheckBox { Color = (Color)Resources["AccentColor"] };
            check.SetBinding(FlattyCheckBox.TextProperty, "Name");
            // Binding IsVisible lets an item be hidden while it stays in the bound collection.
            check.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            check.SetBinding(FlattyCheckBox.IsCheckedProperty, "IsSelected");

            return new ContentView { BackgroundColor = Color.White, Content = check };
        });

        /// <summary>DataTemplate по умолчанию для Категорий</summary>
        public DataTemplate DefaultDataTemplateCategories => new DataTemplate(() => {
            var check = new FlattyCheckBox();
            check.SetBinding(FlattyCheckBox.TextProperty, "Name");
            check.SetBinding(FlattyCheckBox.IsCheckedProperty, "IsSelected");

            return new ContentView { BackgroundColor = Color.White, Content = check };
        });

        /// <summary>DataTemplate по умолчанию для Постов</summary>
        public DataTemplate DefaultDataTemplatePosts => new DataTemplate(() => {
            var card = new StackLayout { Spacing = 0, Margin = 2, Padding = new Thickness(5, 0) };
            // The background comes from each post's BackColor, so cards can differ in colour.
            card.SetBinding(VisualElement.BackgroundColorProperty, "BackColor");

            // The negative horizontal margins widen the shadow strip past the card's content area.
            var topShadow = new CachedImage {
                HeightRequest = 8,
                Margin = new Thickness(-2, 0),
                Aspect = Aspect.AspectFill,
                Source = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("shadow_top.png") as ImageSource
            };
            card.Children.Add(topShadow);

            var titleLabel = new Label { FontAttributes = FontAttributes.Bold, Margin = 5, TextColor = Color.Black, LineBreakMode = LineBreakMode.WordWrap, FontSize = 20 };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            // OnPlatform resolves to a string for the running platform; other platforms get its
            // default value.
            titleLabel.FontFamily = new OnPlatform<string> {
                Platforms = {
                    new On { Platform = new List<string> { Device.Android }, Value = "HelveticaBold" },
                    new On { Platform = new List<string> { Device.iOS }, Value = "Helvetica" }
                }
            };
            card.Children.Add(titleLabel);

            var textLabel = new LineSpacingLabel { FontSize = 18, LineSpacing = 1.15, Margin = new Thickness(5, 5, 5, 10), TextColor = Color.Black, LineBreakMode = LineBreakMode.WordWrap };
            textLabel.SetBinding(Label.TextProperty, "Text");
            card.Children.Add(textLabel);

            var dateLabel = new Label { TextColor = Color.Gray, Margin = 5, HorizontalOptions = LayoutOptions.EndAndExpand };
            // The date's font size comes from the item's FontSizeMedium rather than a fixed
            // number.
            dateLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");
            dateLabel.SetBinding(Label.TextProperty, "DatePostedRelative");
            card.Children.Add(dateLabel);

            var bottomShadow = new CachedImage {
                HeightRequest = 5,
                Margin = new Thickness(-3, -3, -3, 0),
                Aspect = Aspect.AspectFill,
                Source = new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("shadow_bottom.png") as ImageSource
            };
            card.Children.Add(bottomShadow);

            // The card is wrapped so its Margin of 2 shows as a gap around it inside the item.
            return new ContentView { Content = card };
        });
    }
}
