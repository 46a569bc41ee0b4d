/*
 * Builds a flat card's header in code: a white panel with a five-row grid holding a favourite
 * toggle, price and size, capacity, district, metro with walking time, and a tappable address.
 * Nearly every value is bound from the binding context. Static helpers supply per-platform values,
 * app resources, translated text and small-screen font triggers.
 */
using ZenreMex.Controls;
using ZenreMex.Controls.Effects;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    public partial class FlatCardCallTopDetailsShort : ContentView
    {
        /// <summary>
        /// Assigned only inside InitializeComponent, which also registers the grid in the name
        /// scope under the same name.
        /// </summary>
        private Grid TopAddressGrid;

        private void InitializeComponent()
        {
            var content = new StackLayout
            {
                Padding = new Thickness(25, 15, 17, 5),
                Spacing = 5,
                BackgroundColor = Color.White
            };
            Grid.SetRow(content, 1);
            content.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ProgressVisibility", converter: AppResource<IValueConverter>("inverter")));

            var topAddressGrid = new Grid
            {
                RowSpacing = 10,
                Margin = new Thickness(0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            topAddressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            topAddressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            topAddressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            topAddressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            topAddressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            topAddressGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            topAddressGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("TopAddressGrid", topAddressGrid);
            if (topAddressGrid.StyleId == null)
            {
                topAddressGrid.StyleId = "TopAddressGrid";
            }
            TopAddressGrid = topAddressGrid;

            // Favourite toggle
            var likeLayout = new StackLayout
            {
                Margin = new Thickness(0, -5, 0, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 25,
                MinimumWidthRequest = 25
            };
            Grid.SetRow(likeLayout, 0);
            Grid.SetColumn(likeLayout, 1);
            var likeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            likeTap.Tapped += Like_OnTapped;
            likeLayout.GestureRecognizers.Add(likeTap);

            var likeImage = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                MinimumWidthRequest = 25,
                WidthRequest = 25
            };
            likeImage.Triggers.Add(new DataTrigger(typeof(Image))
            {
                Binding = new Binding("FlatIncluded.IsLiked"),
                Value = "false",
                Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("favorite_disabled.png") } }
            });
            likeImage.Triggers.Add(new DataTrigger(typeof(Image))
            {
                Binding = new Binding("FlatIncluded.IsLiked"),
                Value = "true",
                Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("favorite_enabled.png") } }
            });
            likeLayout.Children.Add(likeImage);
            topAddressGrid.Children.Add(likeLayout);

            // Price and size
            var priceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 6
            };
            Grid.SetRow(priceLayout, 0);
            Grid.SetColumn(priceLayout, 0);
            priceLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsMinsk"),
                Value = "false",
                Setters = { new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, -5) } }
            });

            var priceUsdLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontFamily = PlatformValue("HelveticaBold", "Helvetica"),
                Margin = PlatformValue(new Thickness(0), new Thickness(0, -4, 0, 0))
            };
            priceUsdLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.PriceUsdFormattedWithCzynsz"));
            priceUsdLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeSupraBig"));
            priceUsdLabel.Triggers.Add(SmallScreenFontSizeTrigger("FontSizeExtraBig"));
            priceLayout.Children.Add(priceUsdLabel);

            var priceBynLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.Black,
                Padding = PlatformValue(new Thickness(0), new Thickness(0, 1, 0, 0)),
                Margin = PlatformValue(new Thickness(-6, 0, 0, 0), new Thickness(-6, -1, 0, 0))
            };
            priceBynLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.PriceBynForShort"));
            priceBynLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeSupraBig"));
            priceBynLabel.Triggers.Add(SmallScreenFontSizeTrigger("FontSizeExtraBig"));
            priceBynLabel.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("IsSmallScreen"), Value = "True" },
                    new BindingCondition { Binding = new Binding("IsAndroid"), Value = "False" }
                },
                Setters = { new Setter { Property = View.MarginProperty, Value = new Thickness(-6, 3, 0, 0) } }
            });
            priceLayout.Children.Add(priceBynLabel);

            var sizeSeparatorLabel = new Label
            {
                Text = "·",
                Margin = new Thickness(2, 0),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontFamily = PlatformValue("HelveticaBold", "Helvetica")
            };
            sizeSeparatorLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeSupraBig"));
            sizeSeparatorLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsSaleMode", converter: AppResource<IValueConverter>("inverter")));
            sizeSeparatorLabel.Triggers.Add(SmallScreenFontSizeTrigger("FontSizeBig"));
            priceLayout.Children.Add(sizeSeparatorLabel);

            var sizeLabel = new Label
            {
                TextColor = Color.Black
            };
            sizeLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.SizeFormatted"));
            sizeLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeSupraBig"));
            sizeLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsSaleMode", converter: AppResource<IValueConverter>("inverter")));
            sizeLabel.Triggers.Add(SmallScreenFontSizeTrigger("FontSizeBig"));
            priceLayout.Children.Add(sizeLabel);
            topAddressGrid.Children.Add(priceLayout);

            // Price info and capacity
            var capacityLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            Grid.SetRow(capacityLayout, 1);
            Grid.SetColumn(capacityLayout, 0);
            Grid.SetColumnSpan(capacityLayout, 2);
            capacityLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShort"));

            var priceInfoLabel = new Label
            {
                TextColor = AppResource<Color>("AccentColor"),
                TextDecorations = TextDecorations.Underline,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = Translate("PriceInfo"),
                Margin = PlatformValue(new Thickness(0), new Thickness(0, 2, 0, 0)),
                Padding = PlatformValue(new Thickness(0), new Thickness(0, 3, 0, 0))
            };
            priceInfoLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            priceInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatDetails.PriceInfoVisible"));
            priceInfoLabel.Effects.Add(new UnderlineEffect());
            var priceInfoTap = new TapGestureRecognizer();
            priceInfoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PriceInfoCommand"));
            priceInfoLabel.GestureRecognizers.Add(priceInfoTap);
            capacityLayout.Children.Add(priceInfoLabel);

            var priceInfoSeparatorLabel = new Label
            {
                Text = "·",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Gray,
                Margin = PlatformValue(new Thickness(0, 2, 0, 0), new Thickness(0, 3, 0, 0)),
                FontFamily = PlatformValue("HelveticaBold", "Helvetica")
            };
            priceInfoSeparatorLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            priceInfoSeparatorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatDetails.PriceInfoVisible"));
            capacityLayout.Children.Add(priceInfoSeparatorLabel);

            var peopleImage = new Image
            {
                Source = "capacity.png",
                VerticalOptions = LayoutOptions.Center,
                Margin = PlatformValue(new Thickness(0, -2, 0, 0), new Thickness(0, 3, 0, 0))
            };
            peopleImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("IconSize"));
            peopleImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("IconSize"));
            capacityLayout.Children.Add(peopleImage);

            var peopleLabel = new Label
            {
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.NoWrap,
                Margin = PlatformValue(new Thickness(0), new Thickness(0, 6, 0, 0))
            };
            peopleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            peopleLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.Capacity.People"));
            capacityLayout.Children.Add(peopleLabel);

            var sleepingSeparatorLabel = new Label
            {
                Text = "·",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Gray,
                Margin = PlatformValue(new Thickness(0, 2, 0, 0), new Thickness(0, 3, 0, 0)),
                FontFamily = PlatformValue("HelveticaBold", "Helvetica")
            };
            sleepingSeparatorLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            capacityLayout.Children.Add(sleepingSeparatorLabel);

            var sleepingImage = new Image
            {
                Source = "sleepPlaces.png",
                VerticalOptions = LayoutOptions.Center,
                Margin = PlatformValue(new Thickness(0, -3, 0, 0), new Thickness(0))
            };
            sleepingImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("IconSizeBig"));
            sleepingImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("IconSizeBig"));
            capacityLayout.Children.Add(sleepingImage);

            var sleepingLabel = new Label
            {
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.NoWrap,
                Margin = PlatformValue(new Thickness(0), new Thickness(0, 5, 0, 0))
            };
            sleepingLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            sleepingLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.Capacity.SleepingPlaces"));
            capacityLayout.Children.Add(sleepingLabel);
            topAddressGrid.Children.Add(capacityLayout);

            // District
            var districtLayout = new StackLayout
            {
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(districtLayout, 2);
            Grid.SetColumn(districtLayout, 0);
            Grid.SetColumnSpan(districtLayout, 2);

            var districtLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.TailTruncation,
                Padding = PlatformValue(new Thickness(0), new Thickness(0, 3, 0, 0))
            };
            districtLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatIncluded.DistrictVisible"));
            districtLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            districtLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.DistrictText"));
            districtLayout.Children.Add(districtLabel);

            var subDistrictSeparatorLabel = new Label
            {
                Text = "·",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Gray,
                Margin = PlatformValue(new Thickness(0, 2, 0, 0), new Thickness(0)),
                FontFamily = PlatformValue("HelveticaBold", "Helvetica")
            };
            subDistrictSeparatorLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            subDistrictSeparatorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatIncluded.SubDistrictVisible"));
            districtLayout.Children.Add(subDistrictSeparatorLabel);

            var subDistrictLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.TailTruncation,
                Padding = PlatformValue(new Thickness(0), new Thickness(0, 3, 0, 0))
            };
            subDistrictLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            subDistrictLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.SubDistrictText"));
            var subDistrictTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            subDistrictTap.Tapped += SubDistrictTapped;
            subDistrictLabel.GestureRecognizers.Add(subDistrictTap);
            districtLayout.Children.Add(subDistrictLabel);
            topAddressGrid.Children.Add(districtLayout);

            // Metro
            var metroLayout = new StackLayout
            {
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(metroLayout, 3);
            Grid.SetColumn(metroLayout, 0);
            Grid.SetColumnSpan(metroLayout, 2);

            var metroImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center
            };
            metroImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("IconSize"));
            metroImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("IconSize"));
            metroImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatIncluded.MetroVisible"));
            metroImage.SetBinding(Image.SourceProperty, new Binding("MetroIcon"));
            metroLayout.Children.Add(metroImage);

            var metroLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Gray,
                Margin = PlatformValue(new Thickness(0, 2, 0, 0), new Thickness(-5, 3, 0, 0))
            };
            metroLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            metroLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatIncluded.MetroVisible"));
            metroLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.MetroText"));
            metroLayout.Children.Add(metroLabel);

            var walkingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                VerticalOptions = LayoutOptions.Center
            };
            walkingLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatIncluded.MinutesToMetroVisible"));

            var walkingSeparatorLabel = new Label
            {
                Text = "·",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Gray,
                Margin = PlatformValue(new Thickness(0, 2, 0, 0), new Thickness(0, 3, 0, 0)),
                FontFamily = PlatformValue("HelveticaBold", "Helvetica")
            };
            walkingSeparatorLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            walkingSeparatorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlatIncluded.MinutesToMetroVisible"));
            walkingLayout.Children.Add(walkingSeparatorLabel);

            var walkingImage = new Image
            {
                Source = "walking.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = PlatformValue(new Thickness(0, 2, 0, 0), new Thickness(0, -1, 0, 0))
            };
            walkingImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("IconSize"));
            walkingImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("IconSize"));
            walkingLayout.Children.Add(walkingImage);

            var minutesLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Gray,
                Margin = new Thickness(0, 3, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            minutesLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            minutesLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.Location.MinutesToMetro"));
            walkingLayout.Children.Add(minutesLabel);

            var minutesUnitLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Gray,
                Margin = new Thickness(0, 3, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Translate("MinShort")
            };
            minutesUnitLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            walkingLayout.Children.Add(minutesUnitLabel);
            metroLayout.Children.Add(walkingLayout);
            topAddressGrid.Children.Add(metroLayout);

            // Address
            var addressLayout = new StackLayout
            {
                Margin = new Thickness(0, -2, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(addressLayout, 4);
            Grid.SetColumn(addressLayout, 0);
            Grid.SetColumnSpan(addressLayout, 2);

            var pinImage = new Image
            {
                Source = "pin.png",
                HorizontalOptions = LayoutOptions.Center
            };
            pinImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("IconSize"));
            pinImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("IconSize"));
            addressLayout.Children.Add(pinImage);

            var addressLabel = new LineSpacingLabel
            {
                TextColor = AppResource<Color>("AccentColor"),
                TextDecorations = TextDecorations.Underline,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = PlatformValue(new Thickness(5, 0, 0, 0), new Thickness(0, 2, 0, 0)),
                Padding = PlatformValue(new Thickness(0), new Thickness(0, 3, 0, 0))
            };
            addressLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSizeExtraBig"));
            addressLabel.SetValue(LineSpacingLabel.LineSpacingProperty, 1.2);
            addressLabel.SetBinding(Label.TextProperty, new Binding("FlatIncluded.Location.Address"));
            addressLabel.Effects.Add(new UnderlineEffect());
            var mapTap = new TapGestureRecognizer();
            mapTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("MapCommand"));
            addressLabel.GestureRecognizers.Add(mapTap);
            addressLayout.Children.Add(addressLabel);
            topAddressGrid.Children.Add(addressLayout);

            content.Children.Add(topAddressGrid);
            Content = content;
        }

        private static DataTrigger SmallScreenFontSizeTrigger(string fontSizePath)
        {
            // The setter's value is a Binding, so on small screens the font size is read from
            // fontSizePath on the binding context.
            return new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSmallScreen"),
                Value = "true",
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = new Binding(fontSizePath) } }
            };
        }

        /// <summary>
        /// Any platform other than Android or iOS gets default(T), such as null for a font family
        /// or a zero Thickness.
        /// </summary>
        private static T PlatformValue<T>(T android, T ios)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                default:
                    return default(T);
            }
        }

        private static T AppResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
