/*
 * Builds the subscription popup's view tree in code: a close row, a header with feature rows, and
 * a rounded panel with month and week plan frames, a continue button and terms. Prices, visibility
 * and the buy command come from bindings to the binding context. The spinner and the banner share
 * grid cell 0,0, and both bind to ProgressVisibility, the banner through the "inverter" converter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views.BravetecControls;

namespace ZenreMex.Views
{
    public partial class SubscriptionsBanner : PopupPage
    {
        private RoundedContentView MonthFrame;
        private RoundedContentView WeekFrame;
        private Image MonthImage;
        private Image WeekImage;

        private void InitializeComponent()
        {
            var bannerColor = Color.FromHex("#FEF8D9");

            var headerStyle = new Style(typeof(Label));
            headerStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            headerStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            headerStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            headerStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
            headerStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });

            var featureStyle = new Style(typeof(LineSpacingLabel));
            featureStyle.Setters.Add(new Setter { Property = LineSpacingLabel.LineSpacingProperty, Value = 1.2 });
            featureStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            featureStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 17d });

            var resources = new ResourceDictionary();
            resources.Add("HeaderStyle", headerStyle);
            resources.Add("FeatureStyle", featureStyle);
            Resources = resources;
            Title = "";

            var accentColor = (Color)Application.Current.Resources["AccentColor"];

            var progressIndicator = new ActivityIndicator
            {
                WidthRequest = 60,
                HeightRequest = 60,
                Margin = new Thickness(0, 16),
                Color = accentColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            progressIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "ProgressVisibility");
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, "ProgressVisibility");

            var crossTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            crossTap.Tapped += CrossTapped;
            var crossLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 15, 0, 20)
            };
            crossLayout.GestureRecognizers.Add(crossTap);
            crossLayout.Children.Add(new Image { HeightRequest = 20, Source = "cross.png" });
            var crossRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0)
            };
            crossRow.Children.Add(crossLayout);

            var header1 = CreateHeaderLabel("PremiumBannerHeader1");
            var header2 = CreateHeaderLabel("PremiumBannerHeader2");
            var header3 = CreateHeaderLabel("PremiumBannerHeader3");
            header3.TextColor = accentColor;
            var headerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            headerRow.Children.Add(header2);
            headerRow.Children.Add(header3);

            var featuresGrid = new Grid
            {
                Margin = new Thickness(10, 25, 20, 25),
                RowSpacing = 15
            };
            featuresGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            featuresGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });
            featuresGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            featuresGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            featuresGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var lightningIcon = CreateIconLabel("⚡");
            lightningIcon.Margin = new Thickness(0, 5, 0, 0);
            featuresGrid.Children.Add(lightningIcon, 0, 0);
            featuresGrid.Children.Add(CreateFeatureLabel("PremiumBannerFeature1"), 1, 0);

            var metroIcon = CreateIconLabel("🚇");
            metroIcon.SetBinding(VisualElement.IsVisibleProperty, "IsMinsk");
            metroIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
            featuresGrid.Children.Add(metroIcon, 0, 1);
            var metroFeature = CreateFeatureLabel("PremiumBannerFeature2");
            metroFeature.SetBinding(VisualElement.IsVisibleProperty, "IsMinsk");
            featuresGrid.Children.Add(metroFeature, 1, 1);

            var pinIcon = CreateIconLabel("📍");
            pinIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
            featuresGrid.Children.Add(pinIcon, 0, 2);
            featuresGrid.Children.Add(CreateFeatureLabel("PremiumBannerFeature3"), 1, 2);

            var headerLayout = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = bannerColor
            };
            headerLayout.Children.Add(header1);
            headerLayout.Children.Add(headerRow);
            headerLayout.Children.Add(featuresGrid);

            var monthTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            monthTap.Tapped += MonthTapped;
            MonthFrame = new RoundedContentView
            {
                BackgroundColor = Color.FromHex("#F5F5F5"),
                Padding = new Thickness(10, 17)
            };
            MonthFrame.SetValue(RoundedContentView.BorderSizeProperty, 0f);
            MonthFrame.SetValue(RoundedContentView.HasShadowProperty, false);
            MonthFrame.SetValue(RoundedContentView.CornerRadiusProperty, OnPlatformValue(15f, 12.5f));
            MonthFrame.GestureRecognizers.Add(monthTap);

            MonthImage = new Image
            {
                Margin = new Thickness(0, 5),
                HeightRequest = 25,
                Source = "full_circle.png"
            };

            var monthPriceLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.None,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 1, 0, 2)
            };
            monthPriceLabel.SetBinding(Label.TextProperty, "MonthPrice");
            var monthPriceCaption = new Label
            {
                Text = Translate("MonthPriceInverted"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = new Thickness(10, 0),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            var monthPriceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            monthPriceLayout.Children.Add(monthPriceLabel);
            monthPriceLayout.Children.Add(monthPriceCaption);

            var discountLabel = new Label
            {
                Text = Translate("SubDiscount"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Margin = new Thickness(0),
                TextColor = accentColor
            };

            var monthDetailsGrid = new Grid { RowSpacing = 0 };
            monthDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            monthDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            monthDetailsGrid.Children.Add(monthPriceLayout, 0, 0);
            monthDetailsGrid.Children.Add(discountLabel, 0, 1);

            var monthGrid = new Grid();
            monthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            monthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            monthGrid.Children.Add(MonthImage, 0, 0);
            monthGrid.Children.Add(monthDetailsGrid, 1, 0);
            MonthFrame.Content = monthGrid;

            var weekTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            weekTap.Tapped += WeekTapped;
            WeekFrame = new RoundedContentView
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 15)
            };
            WeekFrame.SetValue(RoundedContentView.BorderSizeProperty, 0f);
            WeekFrame.SetValue(RoundedContentView.HasShadowProperty, false);
            WeekFrame.SetValue(RoundedContentView.CornerRadiusProperty, OnPlatformValue(15f, 12.5f));
            WeekFrame.GestureRecognizers.Add(weekTap);

            WeekImage = new Image
            {
                Margin = new Thickness(0, 5),
                HeightRequest = 25,
                Source = "empty_circle.png"
            };

            var weekPriceLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                Margin = new Thickness(0, 1, 0, 2),
                Padding = new Thickness(0, 7)
            };
            weekPriceLabel.SetBinding(Label.TextProperty, "WeekPrice");
            var weekPriceCaption = new Label
            {
                Text = Translate("WeekPriceInverted"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = new Thickness(10, 0),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 7)
            };
            var weekPriceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            weekPriceLayout.Children.Add(weekPriceLabel);
            weekPriceLayout.Children.Add(weekPriceCaption);

            var weekGrid = new Grid { Padding = new Thickness(0, 3, -5, 3) };
            weekGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            weekGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            weekGrid.Children.Add(WeekImage, 0, 0);
            weekGrid.Children.Add(weekPriceLayout, 1, 0);
            WeekFrame.Content = weekGrid;

            var continueButton = new Button
            {
                Padding = new Thickness(0, 25),
                Margin = new Thickness(0, 15),
                BackgroundColor = accentColor,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Text = Translate("Continue"),
                CornerRadius = OnPlatformValue(45, 33)
            };
            continueButton.SetBinding(Button.CommandProperty, "BuyCommand");

            var plansLayout = new StackLayout
            {
                Spacing = 1,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 10, 0, 20)
            };
            plansLayout.Children.Add(MonthFrame);
            plansLayout.Children.Add(WeekFrame);
            plansLayout.Children.Add(continueButton);
            plansLayout.Children.Add(new TermsView());

            var plansView = new RoundedContentView
            {
                Margin = new Thickness(-3, 0, -3, -30),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(20, 5)
            };
            plansView.SetValue(RoundedContentView.BorderSizeProperty, 0f);
            plansView.SetValue(RoundedContentView.BorderColorProperty, bannerColor);
            plansView.SetValue(RoundedContentView.FillColorProperty, bannerColor);
            plansView.SetValue(RoundedContentView.HasShadowProperty, false);
            plansView.SetValue(RoundedContentView.CornerRadiusProperty, OnPlatformValue(35f, 25f));
            plansView.Content = plansLayout;

            var bannerGrid = new Grid
            {
                RowSpacing = 2,
                BackgroundColor = bannerColor
            };
            bannerGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ProgressVisibility", converter: (IValueConverter)Application.Current.Resources["inverter"]));
            bannerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            bannerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            bannerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            bannerGrid.Children.Add(crossRow, 0, 0);
            bannerGrid.Children.Add(headerLayout, 0, 1);
            bannerGrid.Children.Add(plansView, 0, 2);

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            rootGrid.Children.Add(progressIndicator, 0, 0);
            rootGrid.Children.Add(bannerGrid, 0, 0);

            var frame = new Frame
            {
                CornerRadius = 20,
                Padding = new Thickness(0),
                BackgroundColor = bannerColor,
                Content = rootGrid
            };

            Content = new ScrollView
            {
                IsClippedToBounds = true,
                Content = frame
            };
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Any platform other than Android or iOS gets default(T): null for the font family, 0 for
        /// the corner radii.
        /// </summary>
        private static T OnPlatformValue<T>(T android, T ios)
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

        private static Label CreateHeaderLabel(string key)
        {
            var label = new Label
            {
                Text = Translate(key),
                FontFamily = OnPlatformValue("HelveticaBold", "Helvetica")
            };
            // A dynamic resource lookup by key finds the styles placed in this page's Resources.
            label.SetDynamicResource(VisualElement.StyleProperty, "HeaderStyle");
            return label;
        }

        private static Label CreateIconLabel(string icon)
        {
            var label = new Label { Text = icon };
            label.SetDynamicResource(VisualElement.StyleProperty, "HeaderStyle");
            return label;
        }

        private static LineSpacingLabel CreateFeatureLabel(string key)
        {
            var label = new LineSpacingLabel { Text = Translate(key) };
            label.SetDynamicResource(VisualElement.StyleProperty, "FeatureStyle");
            return label;
        }
    }
}
