using Bravetec.Common.Core.Models.Json.Chat.Call;
using Bravetec.Common.Core.Models.Json.Subscriptions;
using ZenreMex.Controls;
using ZenreMex.Resources.Locales;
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
        public SubscriptionsPageContrast()
        {
            InitializeComponent();
			
            #region Class Features
            // The order of this list is the order the carousel shows the cards and cycles through
            // them.
            List<ItemInformationType> myFeatures = new List<ItemInformationType>
            {
                new ItemInformationType()
                {
                    Image = "{0: Аудиосоздания.jpg}",
					           Text = WordingExtensions.Wording[Wording.audioCreations]
                },
                new ItemInformationType()
                {
                    Image = "{0: Не ждите.jpg}",
                    Text = WordingExtensions.Wording[Wording.dontBeat]
                },
                 new ItemInformationType()
                {
                     Image = "{0: Общайтесь свободно.jpg}",
                    Text = WordingExtensions.Wording[Wording.freeCommunication]
                },
                 new ItemInformationType()
                {
                     Image = "{0: Новые места.jpg}",
                    Text = WordingExtensions.Wording[Wording.newPlaces]
                },
                 new ItemInformationType()
                {
                     Image = "{0: Простое нажатие.jpg}",
                    Text = WordingExtensions.Wording[Wording.simpleClick]
                }, 
                 new ItemInformationType()
                {
                     Image = "{0: Встреча.jpg}",
                    Text = WordingExtensions.Wording[Wording.feed]
                }
            };
            #endregion

            // The template is set before the items, so every card is built with the feature
            // layout.
            FeaturesGallery.ItemTemplate = CreateFeatureTemplate();
            FeaturesGallery.ItemsSource = myFeatures;
            // Started after ItemsSource is set, so ItemsCount already counts all six features when
            // the loop first compares indexes.
            Task.Run(TimerTeatures);

            #region TAP
           var MonthFrameTapRecognizer = new TapGestureRecognizer();
            MonthFrameTapRecognizer.Tapped += new EventHandler((object sender, EventArgs args) =>
            {
                Vibration.Vibrate();

                // Only the pay choice leads anywhere. Back and cancel both leave the page as it
                // was.
                var buttons = new string[2] { WordingExtensions.Wording[Wording.pay], WordingExtensions.Wording[Wording.back] };
                // A null title and an empty destructive label leave the sheet with just the two
                // buttons and cancel.
                var resultButton = DependencyService.Get<IMethodsForMyApp>().DisplayActionSheet(null, WordingExtensions.Wording[Wording.cancel], "", buttons);
                // The match is on the localized text, so the pay button must use the same wording
                // entry as this check.
                if (resultButton.Result == WordingExtensions.Wording[Wording.pay]) 
                {
                    // Paying is not offered yet, so a confirmed choice only shows the coming-soon
                    // message.
                    DependencyService.Get<IMethodsForMyApp>().CrossCallShowMessageAboutComingSoon();
                    return;
                }
                else return;
            });

            MonthFrame.GestureRecognizers.Add(MonthFrameTapRecognizer);

            var WeekFrameTapRecognizer = new TapGestureRecognizer();
            // Same flow as the month plan. Changes to one plan's sheet need repeating in the other
            // two.
            WeekFrameTapRecognizer.Tapped += new EventHandler((object sender, EventArgs args) =>
            {
                Vibration.Vibrate();

                var buttons = new string[2] { WordingExtensions.Wording[Wording.pay], WordingExtensions.Wording[Wording.back] };
                var resultButton = DependencyService.Get<IMethodsForMyApp>().DisplayActionSheet(null, WordingExtensions.Wording[Wording.cancel], "", buttons);
                if (resultButton.Result == WordingExtensions.Wording[Wording.pay])
                {
                    DependencyService.Get<IMethodsForMyApp>().CrossCallShowMessageAboutComingSoon();
                    return;
                }
                else return;
            });
            WeekFrame.GestureRecognizers.Add(WeekFrameTapRecognizer);

            var ThreeMonthFrameTapRecognizer = new TapGestureRecognizer();
            ThreeMonthFrameTapRecognizer.Tapped += new EventHandler((object sender, EventArgs args) =>
            {
                Vibration.Vibrate();

                var buttons = new string[2] { WordingExtensions.Wording[Wording.pay], WordingExtensions.Wording[Wording.back] };
                var resultButton = DependencyService.Get<IMethodsForMyApp>().DisplayActionSheet(null, WordingExtensions.Wording[Wording.cancel], "", buttons);
                if (resultButton.Result == WordingExtensions.Wording[Wording.pay])
                {
                    DependencyService.Get<IMethodsForMyApp>().CrossCallShowMessageAboutComingSoon();
                    return;
                }
                else return;
            });
            ThreeMonthFrame.GestureRecognizers.Add(ThreeMonthFrameTapRecognizer);
            #endregion

           

            #region Helper
            // Advances the feature carousel forever, one card per cycle, for as long as the page's
            // process runs.
            async void TimerTeatures()
            {
                // The first card stays up for two delays before the first move; every later card
                // gets one.
                await Task.Delay(delay);
                while (true)
                {
                    await Task.Delay(delay);
                    // After a touch, the next move waits ten more seconds. The flag is cleared
                    // afterwards, so one touch buys only one longer pause.
                    if(_userInteracted)
                    {
                        await Task.Delay(10000);
                        _userInteracted = false;
                    }

                    // Wraps to the first card. With six features, index 5 goes back to 0 instead
                    // of stepping past the last item.
                    if (FeaturesGallery.SelectedIndex == FeaturesGallery.ItemsCount - 1)
                    {
                        FeaturesGallery.SelectedIndex = 0;
                        continue;
                    } else
                        FeaturesGallery.SelectedIndex++;
                }
            }
            #endregion
        }

        #region Template
        private DataTemplate CreateFeatureTemplate()
        {
            // The factory runs once per card, so each card gets its own image and label instances.
            return new DataTemplate(() =>
            {
                var image = new Image { HeightRequest = 100d };
                image.SetBinding(Image.SourceProperty, "Image");

                var label = new LineSpacingLabel();
                label.SetBinding(Label.TextProperty, "Text");
                // The explicit properties below override whatever this dynamic style sets for the
                // same properties.
                label.SetDynamicResource(VisualElement.StyleProperty, "LineSpacingLabelStyle");
                label.FontSize = Device.GetNamedSize(NamedSize.Medium, label);
                label.TextColor = Color.White;
                label.VerticalOptions = LayoutOptions.CenterAndExpand;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.FontAttributes = FontAttributes.Bold;
                label.HorizontalTextAlignment = TextAlignment.Center;

                // The bottom margins keep the caption clear of the carousel's lower edge, and each
                // platform uses its own font and spacing.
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
                    // Platforms other than Android and iOS fall back to the default font and no
                    // margin.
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
