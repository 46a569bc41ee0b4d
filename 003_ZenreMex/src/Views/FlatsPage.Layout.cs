/*
 * Builds the flats page in code as one grid of overlapping layers: street filter, banners, flats
 * list, spinner, load-more, scroll-to-top, update prompt and empty-results panel. Their visibility
 * is driven by bindings and triggers.
 */
using Binwell.Controls.FastGrid.FastGrid;
using ZenreMex.Controls;
using ZenreMex.Utils.Extensions;
using ZenreMex.Views.FlattyControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    public partial class FlatsPage : BaseContentPage
    {
        private Grid StreetSearch;
        private Picker StreetSearchPicker;
        private PremiumBanner MyPremiumBanner;
        private SkippedBanner MySkippedBanner;
        private FastGridView FastGridView;
        private StackLayout InvalidVersionView;

        /// <summary>
        /// The six fields are assigned only at the end, after every view is built.
        /// </summary>
        private void InitializeComponent()
        {
            var rootGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#E5E5E5"),
                IsClippedToBounds = true
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            for (var i = 0; i < 9; i++)
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (var i = 0; i < 6; i++)
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Street filter header
            var streetSearch = new Grid
            {
                BackgroundColor = Color.FromHex("#E5E5E5"),
                Padding = new Thickness(15, 0),
                RowSpacing = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            Grid.SetRow(streetSearch, 0);
            Grid.SetColumn(streetSearch, 0);
            Grid.SetColumnSpan(streetSearch, 7);
            streetSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            streetSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            streetSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var streetSearchTrigger = new MultiTrigger(typeof(Grid));
            streetSearchTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("ShowStreetSearch"), Value = "true" });
            streetSearchTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("ProgressVisibility"), Value = "false" });
            streetSearchTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            streetSearch.Triggers.Add(streetSearchTrigger);

            var streetSearchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            streetSearchTap.Tapped += StreetSearchPickerTapped;
            streetSearch.GestureRecognizers.Add(streetSearchTap);

            var streetSearchTitle = new Label
            {
                Text = Translate("StreetSearchFeed"),
                TextColor = Color.Black,
                FontFamily = "Helvetica",
                FontSize = OnPlatform(18d, 15d),
                Padding = OnPlatform(new Thickness(0), new Thickness(0, 2, 0, 0)),
                Margin = OnPlatform(new Thickness(0), new Thickness(0, -2, 0, 0))
            };
            Grid.SetColumn(streetSearchTitle, 0);
            streetSearch.Children.Add(streetSearchTitle);

            var streetSearchArrow = new Image
            {
                Margin = new Thickness(-2, -1, 0, 0),
                HeightRequest = 5,
                Source = ImageSource.FromFile("down_arrow.png")
            };
            Grid.SetColumn(streetSearchArrow, 1);
            streetSearch.Children.Add(streetSearchArrow);

            var streetSearchValue = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.NoWrap,
                MaxLines = 1,
                FontFamily = "Helvetica",
                FontSize = OnPlatform(18d, 15d),
                Padding = OnPlatform(new Thickness(0), new Thickness(0, 2, 0, 0)),
                Margin = OnPlatform(new Thickness(0), new Thickness(0, -2, 0, 0))
            };
            streetSearchValue.SetBinding(Label.TextProperty, "StreetSearch");
            Grid.SetColumn(streetSearchValue, 2);
            streetSearch.Children.Add(streetSearchValue);

            var streetSearchPicker = new Picker
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                FontFamily = "Helvetica"
            };
            Grid.SetColumn(streetSearchPicker, 2);
            streetSearchPicker.SetBinding(Picker.ItemsSourceProperty, "SearchStreets");
            streetSearchPicker.SetBinding(Picker.SelectedIndexProperty, "StreetSearchIndex");
            streetSearch.Children.Add(streetSearchPicker);

            rootGrid.Children.Add(streetSearch);

            // Banners
            var premiumBanner = new PremiumBanner { BackgroundColor = Color.FromHex("#FEF8D9") };
            Grid.SetRow(premiumBanner, 0);
            Grid.SetColumn(premiumBanner, 0);
            Grid.SetColumnSpan(premiumBanner, 7);
            premiumBanner.SetBinding(VisualElement.IsVisibleProperty, "ShowPremiumBanner");
            rootGrid.Children.Add(premiumBanner);

            var skippedBanner = new SkippedBanner { BackgroundColor = Color.FromHex("#FEF8D9") };
            Grid.SetRow(skippedBanner, 0);
            Grid.SetColumn(skippedBanner, 0);
            Grid.SetColumnSpan(skippedBanner, 7);
            skippedBanner.SetBinding(SkippedBanner.TextProperty, "SkippedText");
            skippedBanner.SetBinding(VisualElement.IsVisibleProperty, "ShowSkippedBanner");
            rootGrid.Children.Add(skippedBanner);

            // Flats grid
            var fastGridView = new FastGridView
            {
                IsPullToRefreshEnabled = true,
                RowSpacing = 10,
                Margin = OnPlatform(new Thickness(0, -5, 0, 0), new Thickness(0))
            };
            Grid.SetRow(fastGridView, 0);
            Grid.SetRowSpan(fastGridView, 11);
            Grid.SetColumn(fastGridView, 0);
            Grid.SetColumnSpan(fastGridView, 7);
            fastGridView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ProgressVisibility", converter: (IValueConverter)FindStaticResource("inverter")));
            fastGridView.SetBinding(FastGridView.ItemsSourceProperty, "Flats");
            fastGridView.SetBinding(FastGridView.LoadMoreCommandProperty, "LoadMoreCommand");
            fastGridView.SetBinding(FastGridView.ItemSelectedCommandProperty, "ItemSelectedCommand");
            fastGridView.SetBinding(FastGridView.RefreshCommandProperty, "RefreshCommand");
            fastGridView.SetBinding(FastGridView.IsRefreshingProperty, "IsRefreshing");
            fastGridView.SetBinding(VisualElement.BackgroundColorProperty, "BackGroundColor");

            var premiumMarginTrigger = new DataTrigger(typeof(FastGridView)) { Binding = new Binding("ShowPremiumBanner"), Value = "true" };
            premiumMarginTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 40, 0, 0) });
            fastGridView.Triggers.Add(premiumMarginTrigger);

            var loadMoreMarginTrigger = new DataTrigger(typeof(FastGridView)) { Binding = new Binding("ShowLoadMore"), Value = "true" };
            loadMoreMarginTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 41) });
            fastGridView.Triggers.Add(loadMoreMarginTrigger);

            rootGrid.Children.Add(fastGridView);

            // Progress
            var progress = new ActivityIndicator
            {
                WidthRequest = 60,
                HeightRequest = 60,
                Color = (Color)FindStaticResource("AccentColor"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(progress, 0);
            Grid.SetRowSpan(progress, 11);
            Grid.SetColumn(progress, 0);
            Grid.SetColumnSpan(progress, 7);
            progress.SetBinding(VisualElement.IsVisibleProperty, "ProgressVisibility");
            progress.SetBinding(ActivityIndicator.IsRunningProperty, "ProgressVisibility");
            rootGrid.Children.Add(progress);

            // Load more
            var loadMoreLayout = new StackLayout { BackgroundColor = Color.FromHex("#E5E5E5") };
            Grid.SetRow(loadMoreLayout, 10);
            Grid.SetColumn(loadMoreLayout, 0);
            Grid.SetColumnSpan(loadMoreLayout, 7);
            loadMoreLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowLoadMore");

            var loadMoreButton = new Button
            {
                BackgroundColor = Color.White,
                BorderColor = Color.LightGray,
                BorderWidth = 1,
                CornerRadius = 7,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(4, 0, 4, 4),
                Text = Translate("LoadMoreVk")
            };
            loadMoreButton.SetBinding(Button.CommandProperty, "LoadMoreButtonCommand");
            loadMoreLayout.Children.Add(loadMoreButton);
            rootGrid.Children.Add(loadMoreLayout);

            // Scroll to top
            var scrollToTop = new Image
            {
                Source = ImageSource.FromFile("up_arrow.png"),
                BackgroundColor = Color.Transparent,
                Opacity = 0.8,
                MinimumWidthRequest = 45,
                MinimumHeightRequest = 45,
                WidthRequest = 45,
                HeightRequest = 45,
                Margin = new Thickness(0, 20, 13, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(scrollToTop, 9);
            Grid.SetRowSpan(scrollToTop, 2);
            Grid.SetColumn(scrollToTop, 5);
            Grid.SetColumnSpan(scrollToTop, 2);
            scrollToTop.SetBinding(VisualElement.IsVisibleProperty, "ShowScrollToTop");

            var smallScreenTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding("IsSmallScreen"), Value = "true" };
            smallScreenTrigger.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 35d });
            smallScreenTrigger.Setters.Add(new Setter { Property = VisualElement.MinimumHeightRequestProperty, Value = 35d });
            smallScreenTrigger.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 35d });
            smallScreenTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 35d });
            smallScreenTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 20, 15, 0) });
            scrollToTop.Triggers.Add(smallScreenTrigger);

            var scrollLoadMoreTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding("ShowLoadMore"), Value = "true" };
            scrollLoadMoreTrigger.Setters.Add(new Setter { Property = Grid.RowProperty, Value = 8 });
            scrollToTop.Triggers.Add(scrollLoadMoreTrigger);

            var scrollTap = new TapGestureRecognizer();
            scrollTap.SetBinding(TapGestureRecognizer.CommandProperty, "ScrollCommand");
            scrollToTop.GestureRecognizers.Add(scrollTap);
            rootGrid.Children.Add(scrollToTop);

            // Outdated version
            var invalidVersionView = new StackLayout { IsVisible = false };
            Grid.SetRow(invalidVersionView, 4);
            Grid.SetRowSpan(invalidVersionView, 3);
            Grid.SetColumn(invalidVersionView, 0);
            Grid.SetColumnSpan(invalidVersionView, 7);

            var updateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20, 0),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindStaticResource("AccentColor"),
                Text = Translate("LetsUpdate"),
                FontFamily = OnPlatform("HelveticaBold", "Helvetica")
            };
            updateLabel.SetBinding(Label.FontSizeProperty, "FontSizeBig");
            invalidVersionView.Children.Add(updateLabel);

            var marketButton = new Button
            {
                Padding = new Thickness(0, 10),
                Margin = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = (Color)FindStaticResource("AccentColor"),
                TextColor = Color.White,
                CornerRadius = 3,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button))
            };
            marketButton.SetBinding(Button.CommandProperty, "MarketCommand");
            marketButton.SetBinding(Button.TextProperty, "MarketName");
            invalidVersionView.Children.Add(marketButton);
            rootGrid.Children.Add(invalidVersionView);

            // No flats
            var noFlatsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White
            };
            Grid.SetRow(noFlatsLayout, 1);
            Grid.SetRowSpan(noFlatsLayout, 10);
            Grid.SetColumn(noFlatsLayout, 0);
            Grid.SetColumnSpan(noFlatsLayout, 7);
            noFlatsLayout.SetBinding(VisualElement.IsVisibleProperty, "NoFlats");

            var noFlatsPremiumTrigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("ShowPremiumBanner"), Value = "true" };
            noFlatsPremiumTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, -40, 0, 0) });
            noFlatsLayout.Triggers.Add(noFlatsPremiumTrigger);

            var noFlatsShortTrigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("IsShort"), Value = "true" };
            noFlatsShortTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, -45, 0, 0) });
            noFlatsLayout.Triggers.Add(noFlatsShortTrigger);

            var noFlatsContent = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10
            };

            var noFlatsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                Text = Translate("NoFlats"),
                FontFamily = OnPlatform("HelveticaBold", "Helvetica")
            };
            noFlatsLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("NoFlatsSearchSelected", converter: (IValueConverter)FindStaticResource("inverter")));
            noFlatsLabel.SetBinding(Label.FontSizeProperty, "FontSizeExtraBig");
            noFlatsContent.Children.Add(noFlatsLabel);

            var noResultsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            noResultsLayout.SetBinding(VisualElement.IsVisibleProperty, "NoFlatsSearchSelected");

            var noResultsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                Text = Translate("NoFlatsNoResults"),
                FontFamily = OnPlatform("HelveticaBold", "Helvetica")
            };
            noResultsLabel.SetBinding(Label.FontSizeProperty, "FontSizeExtraBig");
            noResultsLayout.Children.Add(noResultsLabel);

            var noResultsStreet = new Label
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                Padding = OnPlatform(new Thickness(0), new Thickness(0, 3, 0, 0))
            };
            noResultsStreet.SetBinding(Label.TextProperty, "StreetSearch");
            noResultsStreet.SetBinding(Label.FontSizeProperty, "FontSizeExtraBig");
            noResultsLayout.Children.Add(noResultsStreet);
            noFlatsContent.Children.Add(noResultsLayout);

            var filterText = new LineSpacingLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                Opacity = 0.3,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center
            };
            filterText.SetValue(LineSpacingLabel.LineSpacingProperty, 2d);
            filterText.SetBinding(Label.FontSizeProperty, "FontSizeExtraBig");
            filterText.SetBinding(Label.TextProperty, "NoFlatsFilterText");
            noFlatsContent.Children.Add(filterText);

            var willNotifyLayout = new StackLayout
            {
                Margin = new Thickness(0, -15, 0, 0),
                Spacing = 2
            };
            willNotifyLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowWillNotify");

            var willNotifyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#777777")
            };
            willNotifyLabel.SetBinding(Label.FontSizeProperty, "FontSizeBig");
            willNotifyLabel.SetBinding(Label.TextProperty, "WillNotifyText");
            willNotifyLayout.Children.Add(willNotifyLabel);

            var willNotifyEndLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#777777"),
                Text = Translate("NoFlatsWillNotifyEnd")
            };
            willNotifyEndLabel.SetBinding(Label.FontSizeProperty, "FontSizeBig");
            willNotifyLayout.Children.Add(willNotifyEndLabel);

            noFlatsContent.Children.Add(willNotifyLayout);
            noFlatsLayout.Children.Add(noFlatsContent);
            rootGrid.Children.Add(noFlatsLayout);

            StreetSearch = streetSearch;
            StreetSearchPicker = streetSearchPicker;
            MyPremiumBanner = premiumBanner;
            MySkippedBanner = skippedBanner;
            FastGridView = fastGridView;
            InvalidVersionView = invalidVersionView;

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private object FindStaticResource(string key)
        {
            // Looks in the page's own resources first, then in the application's.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Any platform other than Android or iOS gets default(T), so a font size passed through
        /// here becomes 0 there.
        /// </summary>
        private static T OnPlatform<T>(T android, T iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    return default(T);
            }
        }
    }
}
