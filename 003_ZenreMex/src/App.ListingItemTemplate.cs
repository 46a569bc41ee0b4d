/*
 * Builds, in code, the row template for related listings: each call creates a header line
 * (address, separator, price) and a details line (size, price, placed time, source) inside one
 * stack. Every label binds to properties of the row's item. StillActive drives the look through
 * data triggers: inactive rows strike out the address and change the price font, while active rows
 * get their own background and an underlined blue source. IsSmallScreen decides whether the price
 * shows in the header or in the details line. BoldFontFamily chooses the bold font for each
 * platform.
 */
using Xamarin.Forms;

namespace ZenreMex
{
    public partial class App : Application
    {
        /// <summary>
        /// The related-listing row (ArchiveFlat), built in code. InitializeComponent must have run,
        /// because the factory reads Resources["AccentColor"] and Resources["inverter"] each time
        /// it creates a row, and it throws if those keys are missing.
        /// </summary>
        public DataTemplate ListingItemTemplate => new DataTemplate(() =>
            {
                // Address label. Its own style holds one trigger, so while StillActive is false
                // the trigger's strikethrough, no bold and gray replace the black bold text set
                // here.
                var addressLabel = new Label()
                {
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(5, 0),
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontFamily = BoldFontFamily(),
                    Style = new Style(typeof(Label))
                    {
                        Triggers =
                        {
                            new DataTrigger(typeof(Label))
                            {
                                Binding = new Binding("StillActive"),
                                Value = false,
                                Setters =
                                {
                                    new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Strikethrough },
                                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray },
                                }
                            }
                        }
                    }
                };
                // Paths resolve against the row's BindingContext. FontSizeMedium is read from the
                // item too, so each item controls its own text size.
                addressLabel.SetBinding(Label.TextProperty, "Address");
                addressLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");

                // Only the separator and the header price read the AccentColor and inverter
                // resources. The casts throw if a key holds a value of another type.
                var separatorLabel = new Label()
                {
                    Text = " · ",
                    Margin = new Thickness(2, 0),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)Resources["AccentColor"],
                    FontFamily = BoldFontFamily(),
                };
                separatorLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");
                // The separator and header price share the IsSmallScreen binding, so they show or
                // hide together.
                separatorLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSmallScreen");

                var headerPriceLabel = new Label()
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    FontFamily = BoldFontFamily(),
                };
                // Header price. It binds the same Price path as priceLabel below, and
                // IsSmallScreen chooses which of the two the user sees.
                headerPriceLabel.SetBinding(Label.TextProperty, "Price");
                headerPriceLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");
                headerPriceLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSmallScreen");

                // Horizontal, so on a small screen the address, dot and price sit on one line, and
                // the address wraps when it runs out of room.
                var headerLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { addressLabel, separatorLabel, headerPriceLabel }
                };

                // Size text. Tail truncation keeps it on one line so the details row keeps its
                // height.
                var sizeLabel = new Label()
                {
                    TextColor = Color.Black,
                    Margin = new Thickness(0, 1, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                sizeLabel.SetBinding(Label.TextProperty, "SizeFormatted");
                sizeLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");

                // Details-line price. Unlike the address, an inactive price keeps its colour and
                // weight; the trigger changes only its font family.
                var priceLabel = new Label()
                {
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(3, 0),
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.NoWrap,
                    FontFamily = BoldFontFamily(),
                    Style = new Style(typeof(Label))
                    {
                        Triggers =
                        {
                            new DataTrigger(typeof(Label))
                            {
                                Binding = new Binding("StillActive"),
                                Value = false,
                                Setters =
                                {
                                    new Setter { Property = Label.FontFamilyProperty, Value = "Helvetica" },
                                }
                            }
                        }
                    }
                };
                priceLabel.SetBinding(Label.TextProperty, "Price");
                priceLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");
                // This visibility passes IsSmallScreen through the converter stored under
                // "inverter", while the header price binds it directly.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsSmallScreen", converter: (IValueConverter)Resources["inverter"]));

                // StartAndExpand takes the spare width between the price and the source.
                var placedTimeLabel = new Label()
                {
                    TextColor = Color.DimGray,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 1, 10, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                placedTimeLabel.SetBinding(Label.TextProperty, "PlacedTimeFormatted");
                placedTimeLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");

                // EndAndExpand pushes the source to the right edge. It is black by default, and
                // blue underlined only while StillActive is true.
                var sourceLabel = new Label()
                {
                    TextColor = Color.Black,
                    Margin = new Thickness(0, 1, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = new Style(typeof(Label))
                    {
                        Triggers =
                        {
                            new DataTrigger(typeof(Label))
                            {
                                Binding = new Binding("StillActive"),
                                Value = true,
                                Setters =
                                {
                                    new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Underline },
                                    new Setter { Property = Label.TextColorProperty, Value = Color.Blue },
                                }
                            }
                        }
                    }
                };
                sourceLabel.SetBinding(Label.TextProperty, "SourceFormatted");
                sourceLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");

                // Spacing is 0, so the gaps between these labels come only from their own margins.
                var detailsLayout = new StackLayout()
                {
                    Margin = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children = { sizeLabel, priceLabel, placedTimeLabel, sourceLabel }
                };

                // The root of the row. Its BackgroundColor is the value for inactive rows, and the
                // trigger below replaces it while StillActive is true.
                var rowLayout = new StackLayout()
                {
                    Spacing = 0,
                    BackgroundColor = Color.FromHex("#F2F2F2"),
                    Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 5, 0, 0) : new Thickness(0),
                    Style = new Style(typeof(StackLayout))
                    {
                        Triggers =
                        {
                            new DataTrigger(typeof(StackLayout))
                            {
                                Binding = new Binding("StillActive"),
                                Value = true,
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = VisualElement.BackgroundColorProperty,
                                        Value = Color.FromHex("#EDFFEE"),
                                    }
                                }
                            }
                        }
                    },
                    Children = { headerLayout, detailsLayout }
                };
                // The row stack is wrapped in a ContentView, and that wrapper is the view the
                // template returns.
                var contentView = new ContentView();
                contentView.Content = rowLayout;
                return contentView;
            });

        /// <summary>
        /// The returned name goes into FontFamily on the address, separator and both price labels.
        /// On platforms other than Android and iOS it returns null, so those labels keep the
        /// default family and show bold only through FontAttributes.
        /// </summary>
        static string BoldFontFamily()
        {
            if (Device.RuntimePlatform == Device.Android)
                return "HelveticaBold";
            if (Device.RuntimePlatform == Device.iOS)
                return "Helvetica";
            return null;
        }
    }
}
