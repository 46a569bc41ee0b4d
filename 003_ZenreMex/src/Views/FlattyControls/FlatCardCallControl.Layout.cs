/*
 * Builds this card's whole view tree in code: a two-column grid holding a call button, name and
 * call-time info, an ad-wait panel, a new-phone hint, a related-flats list and two feedback cards.
 * Almost every value and visibility comes from bindings and triggers on BindingContext properties
 * such as AdProtected and HasPhone. Three helpers support the build: one reads application
 * resources, one picks a value per platform and one translates text keys.
 */
using ZenreMex.Controls;
using ZenreMex.Entities;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views.FlattyControls
{
    public partial class FlatCardCallControl : ContentView
    {
        private Label RelatedLabel;
        private StackLayout RelatedLayout;

        /// <summary>
        /// Content is set only after the whole tree is built. Each resource key read through
        /// GetResource must already exist in the application resources with the requested type.
        /// </summary>
        private void InitializeComponent()
        {
            var inverter = GetResource<IValueConverter>("inverter");
            var boldFontFamily = ForPlatform("HelveticaBold", "Helvetica");
            var cardBorderColor = Color.FromHex("#DFDFDF");
            var tappedColor = Color.FromHex("#f1f1f1");
            var hintTextColor = Color.FromHex("#777777");

            var rootGrid = new Grid
            {
                Padding = new Thickness(25, 23, 20, 15),
                RowSpacing = 2,
                ColumnSpacing = 15,
                BackgroundColor = Color.White
            };
            rootGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProgressVisibility", converter: inverter));
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < 7; i++)
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Call button
            var callLayout = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(callLayout, 0);
            Grid.SetRowSpan(callLayout, 3);
            Grid.SetColumn(callLayout, 0);

            var callFrame = new RoundedContentView
            {
                MinimumWidthRequest = 150,
                Padding = new Thickness(5, 20),
                BorderColor = GetResource<Color>("AccentColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            callFrame.SetValue(RoundedContentView.CornerRadiusProperty, 3f);
            callFrame.SetValue(RoundedContentView.BorderSizeProperty, ForPlatform(5f, 2f));
            callFrame.Triggers.Add(new DataTrigger(typeof(RoundedContentView))
            {
                Binding = new Binding("AdProtected"),
                Value = false,
                Setters = { new Setter { Property = RoundedContentView.BorderColorProperty, Value = GetResource<Color>("AccentColor") } }
            });
            callFrame.Triggers.Add(new DataTrigger(typeof(RoundedContentView))
            {
                Binding = new Binding("AdProtected"),
                Value = true,
                Setters = { new Setter { Property = RoundedContentView.BorderColorProperty, Value = Color.LightGray } }
            });
            var callTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            callTap.SetBinding(TapGestureRecognizer.CommandProperty, "CallCommand");
            callFrame.GestureRecognizers.Add(callTap);

            var callContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var phoneImage = new Image
            {
                HeightRequest = 15,
                WidthRequest = 15,
                Margin = new Thickness(0, 0, 5, 0),
                Opacity = 0.6,
                Aspect = Aspect.AspectFill
            };
            phoneImage.Triggers.Add(new DataTrigger(typeof(Image))
            {
                Binding = new Binding("AdProtected"),
                Value = false,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });
            phoneImage.Triggers.Add(new DataTrigger(typeof(Image))
            {
                Binding = new Binding("AdProtected"),
                Value = true,
                Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("phone_inactive.png") } }
            });
            callContent.Children.Add(phoneImage);

            var callLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                TextColor = GetResource<Color>("AccentColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = boldFontFamily
            };
            callLabel.SetBinding(Label.FontSizeProperty, "FontSizeSupraBig");
            callLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("AdProtected"),
                Value = true,
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Color.Gray },
                    new Setter { Property = Label.TextProperty, Value = new Binding("AdRemained") }
                }
            });
            callLabel.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("AdProtected"), Value = false },
                    new BindingCondition { Binding = new Binding("HasPhone"), Value = true }
                },
                Setters = { new Setter { Property = Label.TextProperty, Value = Translate("Call") } }
            });
            callLabel.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("AdProtected"), Value = false },
                    new BindingCondition { Binding = new Binding("HasPhone"), Value = false }
                },
                Setters = { new Setter { Property = Label.TextProperty, Value = Translate("Contact") } }
            });
            callContent.Children.Add(callLabel);

            callFrame.Content = callContent;
            callLayout.Children.Add(callFrame);
            rootGrid.Children.Add(callLayout);

            // Name, call time and related link
            var infoGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(infoGrid, 0);
            Grid.SetColumn(infoGrid, 1);
            Grid.SetRowSpan(infoGrid, 3);
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var nameLabel = new LineSpacingLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Gray,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetRow(nameLabel, 0);
            nameLabel.SetBinding(Grid.RowSpanProperty, "NameRowSpan");
            nameLabel.SetBinding(Label.TextProperty, "FlatDetails.CallName");
            nameLabel.SetBinding(Label.FontSizeProperty, "FontSizeBig");
            nameLabel.SetValue(LineSpacingLabel.LineSpacingProperty, 1.1);
            nameLabel.Triggers.Add(new DataTrigger(typeof(LineSpacingLabel))
            {
                Binding = new Binding("FlatIncluded.CallTimeVisible"),
                Value = false,
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = new Binding("FontSizeExtraBig") } }
            });
            nameLabel.Triggers.Add(new DataTrigger(typeof(LineSpacingLabel))
            {
                Binding = new Binding("IsRelatedVisible"),
                Value = false,
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = new Binding("FontSizeExtraBig") } }
            });
            infoGrid.Children.Add(nameLabel);

            var callTimeLabel = new LineSpacingLabel
            {
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(callTimeLabel, 1);
            callTimeLabel.SetBinding(Label.FontSizeProperty, "FontSizeBig");
            callTimeLabel.SetValue(LineSpacingLabel.LineSpacingProperty, 1.4);
            callTimeLabel.SetBinding(VisualElement.IsVisibleProperty, "FlatIncluded.CallTimeVisible");
            callTimeLabel.SetBinding(Label.TextProperty, "FlatIncluded.CallTimeFormatted");
            infoGrid.Children.Add(callTimeLabel);

            RelatedLabel = new Label
            {
                StyleId = "RelatedLabel",
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(RelatedLabel, 2);
            RelatedLabel.SetBinding(Label.FontSizeProperty, "FontSizeBig");
            RelatedLabel.SetDynamicResource(VisualElement.StyleProperty, "labelStyle");
            RelatedLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRelatedVisible");
            RelatedLabel.SetBinding(Label.TextProperty, "RelatedText");
            var relatedTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            relatedTap.Tapped += RelatedTapped;
            RelatedLabel.GestureRecognizers.Add(relatedTap);
            infoGrid.Children.Add(RelatedLabel);

            rootGrid.Children.Add(infoGrid);

            // Ad waiting and premium offer
            var adLayout = new StackLayout { Margin = new Thickness(0, 15, 0, 0) };
            adLayout.SetBinding(VisualElement.IsVisibleProperty, "AdProtected");
            Grid.SetRow(adLayout, 3);
            Grid.SetColumn(adLayout, 0);
            Grid.SetColumnSpan(adLayout, 2);

            var waitLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                Text = Translate("WaitOrWatchAd")
            };
            waitLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAndroid", converter: GetResource<IValueConverter>("inverter")));
            waitLabel.SetBinding(Label.FontSizeProperty, "FontSizeExtraBig");
            adLayout.Children.Add(waitLabel);

            var showAdButton = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = GetResource<Color>("AccentColor"),
                TextColor = GetResource<Color>("AccentColor"),
                Margin = new Thickness(5, 10, 5, 0),
                BorderWidth = 2,
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 5,
                Padding = new Thickness(40, 10),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = boldFontFamily
            };
            showAdButton.SetBinding(Button.TextProperty, "AdButtonText");
            showAdButton.SetBinding(Button.FontSizeProperty, "FontSizeExtraBig");
            showAdButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAndroid", converter: GetResource<IValueConverter>("inverter")));
            showAdButton.SetBinding(Button.CommandProperty, "ShowAdCommand");
            adLayout.Children.Add(showAdButton);

            var premiumButton = new Button
            {
                Text = Translate("TiredOfWaiting"),
                BackgroundColor = GetResource<Color>("AccentColor"),
                BorderColor = GetResource<Color>("AccentColor"),
                TextColor = Color.White,
                Margin = new Thickness(5, 10, 5, 0),
                BorderWidth = 2,
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 5,
                Padding = new Thickness(10, 10),
                HeightRequest = 50,
                CommandParameter = PremiumFeature.Trial,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = boldFontFamily
            };
            premiumButton.SetBinding(Button.FontSizeProperty, "FontSizeExtraBig");
            premiumButton.SetBinding(Button.CommandProperty, "GoToPremiumCommand");
            premiumButton.Clicked += GoToPremium_OnClicked;
            adLayout.Children.Add(premiumButton);

            rootGrid.Children.Add(adLayout);

            // New phone hint
            var newPhoneLayout = new StackLayout
            {
                Margin = new Thickness(0, 15, 0, 0),
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#EDFFD2"),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(newPhoneLayout, 4);
            Grid.SetColumn(newPhoneLayout, 0);
            newPhoneLayout.SetBinding(VisualElement.IsVisibleProperty, "FlatIncluded.IsPhoneNew");
            newPhoneLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("AdProtected"),
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });
            newPhoneLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsSmallScreen"),
                Value = true,
                Setters =
                {
                    new Setter { Property = Grid.ColumnSpanProperty, Value = 2 },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand }
                }
            });
            var newPhoneTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            newPhoneTap.Tapped += NewPhoneInfoTapped;
            newPhoneLayout.GestureRecognizers.Add(newPhoneTap);

            var newPhoneLabel = new Label
            {
                Text = Translate("NewPhone"),
                Opacity = 0.8,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            newPhoneLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");
            newPhoneLayout.Children.Add(newPhoneLabel);

            newPhoneLayout.Children.Add(new Image
            {
                Source = ImageSource.FromFile("info.png"),
                Margin = new Thickness(3, 0, 0, 0),
                Opacity = 0.8,
                HeightRequest = 13
            });

            rootGrid.Children.Add(newPhoneLayout);

            // Related flats
            RelatedLayout = new StackLayout
            {
                StyleId = "RelatedLayout",
                Spacing = 5,
                Margin = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(RelatedLayout, 4);
            Grid.SetColumn(RelatedLayout, 0);
            Grid.SetColumnSpan(RelatedLayout, 2);
            RelatedLayout.SetBinding(VisualElement.IsVisibleProperty, "IsRelatedHasValues");

            var relatedFlatsView = new ClickableRepeaterView();
            relatedFlatsView.SetValue(StackLayout.SpacingProperty, 10d);
            relatedFlatsView.SetBinding(VisualElement.IsVisibleProperty, "IsRelatedHasValues");
            relatedFlatsView.SetBinding(RepeaterView.ItemsSourceProperty, "RelatedFlats");
            relatedFlatsView.ItemTemplate = GetResource<DataTemplate>("RelatedFlatListItem");
            relatedFlatsView.OnItemClicked += OnItemClicked;
            RelatedLayout.Children.Add(relatedFlatsView);

            var relatedIndicator = new ActivityIndicator
            {
                WidthRequest = 20,
                HeightRequest = 20,
                Color = GetResource<Color>("AccentColor"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            relatedIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsRelatedLoading");
            relatedIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsRelatedLoading");
            RelatedLayout.Children.Add(relatedIndicator);

            rootGrid.Children.Add(RelatedLayout);

            // Feedback after the call
            var feedbackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 25
            };
            Grid.SetRow(feedbackLayout, 5);
            Grid.SetColumnSpan(feedbackLayout, 2);
            feedbackLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCalled");

            feedbackLayout.Children.Add(CreateFeedbackCard("IsAgentTapped", "AgentTappedCommand", "ThisIsAgency", cardBorderColor, tappedColor, hintTextColor));
            feedbackLayout.Children.Add(CreateFeedbackCard("IsNotActualTapped", "NotActualTappedCommand", "AlreadyRented", cardBorderColor, tappedColor, hintTextColor));

            rootGrid.Children.Add(feedbackLayout);

            var agentThanksLabel = new Label
            {
                TextColor = hintTextColor,
                Margin = new Thickness(0, 10, 0, 0),
                Text = Translate("ThxForReply"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetRow(agentThanksLabel, 6);
            Grid.SetColumn(agentThanksLabel, 0);
            agentThanksLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");
            agentThanksLabel.SetBinding(VisualElement.IsVisibleProperty, "IsAgentTapped");
            rootGrid.Children.Add(agentThanksLabel);

            var notActualThanksLabel = new Label
            {
                TextColor = hintTextColor,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 0),
                Text = Translate("ThxForReply"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Grid.SetRow(notActualThanksLabel, 6);
            Grid.SetColumn(notActualThanksLabel, 1);
            notActualThanksLabel.SetBinding(Label.FontSizeProperty, "FontSizeMedium");
            notActualThanksLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotActualTapped");
            rootGrid.Children.Add(notActualThanksLabel);

            Content = rootGrid;
        }

        /// <summary>
        /// Builds one feedback card. When the bound tappedPath becomes true, the trigger switches
        /// the card's background to tappedColor, and a tap runs the command bound at commandPath.
        /// </summary>
        private static RoundedContentView CreateFeedbackCard(string tappedPath, string commandPath, string textKey, Color borderColor, Color tappedColor, Color textColor)
        {
            var card = new RoundedContentView
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(5, 15),
                Margin = new Thickness(-8, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            card.SetValue(RoundedContentView.BorderColorProperty, borderColor);
            card.SetValue(RoundedContentView.BorderSizeProperty, ForPlatform(5f, 2f));
            card.SetValue(RoundedContentView.CornerRadiusProperty, ForPlatform(30f, 25f));
            card.Triggers.Add(new DataTrigger(typeof(RoundedContentView))
            {
                Binding = new Binding(tappedPath),
                Value = true,
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = tappedColor } }
            });
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            card.GestureRecognizers.Add(tap);

            var label = new Label
            {
                TextColor = textColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate(textKey)
            };
            label.SetBinding(Label.FontSizeProperty, "FontSizeExtraBig");
            card.Content = label;
            return card;
        }

        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// On a platform other than Android or iOS this returns default, such as 0f for sizes or
        /// null for font names.
        /// </summary>
        private static T ForPlatform<T>(T android, T iOS)
        {
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            return default;
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
