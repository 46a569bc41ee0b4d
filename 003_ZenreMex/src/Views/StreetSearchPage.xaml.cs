/*
 * Runs a street search page with a list of saved searches. The page subscribes to
 * SavedSearchesChangedMessage while it is visible and unsubscribes when hidden; on each message it
 * rebuilds the saved-searches grid in code from the view model's SavedSearches. Typing in the
 * search entry refreshes a prompt list in the Minsk region and enables or disables the add image.
 * Tapping a prompt fills the entry and picks the matching street, with a flag stopping that text
 * change from reopening the prompts. Tapping add saves the search for premium users and otherwise
 * opens the premium offer.
 */
using System;
using System.Diagnostics;
using Bravetec.Common.Core.Entities;
using Region = Bravetec.Common.Core.Entities.Region;
using ZenreMex.Entities;
using ZenreMex.Messages.SavedSearches;
using ZenreMex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StreetSearchPage : BaseContentPage
    {
        /// <summary>
        /// Set only while SearchPrompts_OnItemTapped writes the entry text, so the text-change
        /// handler skips its prompt branch and does not clear the street just picked.
        /// </summary>
        private bool _suppressSearchChange;

        /// <summary>
        /// Null if MViewModel is not a StreetSearchViewModel; the constructor always assigns one.
        /// </summary>
        private StreetSearchViewModel ViewModelCasted => MViewModel as StreetSearchViewModel;

        public StreetSearchPage()
            : base(null, false)
        {
            InitializeComponent();

            // The view model is created before BindingContext is set so the XAML bindings resolve
            // against it.
            MViewModel = new StreetSearchViewModel();
            BindingContext = MViewModel;
        }

        protected override void OnAppearing()
        {
            // Unsubscribing first means repeated OnAppearing calls keep a single handler, so rows
            // are not built twice per message.
            MessagingCenter.Unsubscribe<SavedSearchesChangedMessage>(this, nameof(SavedSearchesChangedMessage));
            MessagingCenter.Subscribe<SavedSearchesChangedMessage>(this, nameof(SavedSearchesChangedMessage), message =>
            {
                // The stopwatch starts before the main-thread dispatch, so the logged time
                // includes the wait in the dispatch queue.
                var sw = new Stopwatch();
                sw.Start();
                App.BeginOperation(GetType(), message.GetType());

                App.BeginInvokeOnMainThread(() =>
                {
                    // Both children and row definitions are cleared so a shorter list leaves no
                    // stale rows or empty row heights behind.
                    SavedSearchesGrid.Children.Clear();
                    SavedSearchesGrid.RowDefinitions.Clear();

                    var index = 0;
                    foreach (var item in ViewModelCasted.SavedSearches)
                    {
                        SavedSearchesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                        var pinIconBtn = new Button
                        {
                            Text = "📍",
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.End,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            Margin = new Thickness(0),
                        };

                        var searchLabel = new Label
                        {
                            Text = item.Name,
                            TextColor = Color.Black,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontSize = 20,
                            FontFamily = "Helvetica",
                        };

                        // The index is the item's position in SavedSearches when the grid is
                        // built; the delete command gets this number, so rows stay correct only
                        // while the grid is rebuilt after each change.
                        var deleteBtn = new Button
                        {
                            Text = "🗑\uFE0F",
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            Margin = new Thickness(0, 0, 10, 0),
                            Command = ViewModelCasted.DeleteCommand,
                            CommandParameter = index //passed as parameter to use this number to get object in viewmodel when to delete
                        };

                        var savedSearchesLine = new BoxView
                        {
                            Color = Color.FromHex("#f1f1f1"),
                            HeightRequest = 0.9
                        };



                        var stackView = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(0, 15, 0, 0),
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                                            {
                                                pinIconBtn,
                                                searchLabel,
                                                deleteBtn
                                            }
                        };

                        // Each row carries a separator above it, and the last row also gets one
                        // below. For example, three searches give four lines, and an empty list
                        // gives no rows and no lines.
                        var holder = new StackLayout
                        {
                            Margin = new Thickness(5, 15),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                                            {
                                                savedSearchesLine,
                                                stackView
                                            }
                        };

                        if (index == ViewModelCasted.SavedSearches.Count - 1) //last row - add another line
                        {
                            var savedSearchesLine2 = new BoxView
                            {
                                Color = Color.FromHex("#f1f1f1"),
                                Margin = new Thickness(0, 15, 0, 0),
                                HeightRequest = 0.9
                            };

                            holder.Children.Add(savedSearchesLine2);
                        }

                        // Places the row in column 0 at the item's position.
                        SavedSearchesGrid.Children.Add(holder, 0, index);
                        index++;
                    }

                    sw.Stop();
                    App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds);
                }, GetType(), false);
            });

            // The handler is subscribed before this call, so a change message raised during it
            // still reaches the grid.
            ViewModelCasted.OnAppearing(null);
        }

        protected override void OnDisappearing()
        {
            // Stops a hidden page from rebuilding its grid.
            MessagingCenter.Unsubscribe<SavedSearchesChangedMessage>(this, nameof(SavedSearchesChangedMessage));
            base.OnDisappearing();
        }

        private void AdvancedEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Prompts are only offered in the Minsk region; elsewhere only the add button state
            // below is updated.
            if (!_suppressSearchChange && App.Region == Region.Minsk)
            {
                ViewModelCasted.ReloadPrompts();
                SearchPrompts.IsVisible = true;
                // Typed text is no longer tied to a picked street until a prompt is tapped again.
                ViewModelCasted.SearchStreet = null;

                // Each prompt's height and the cap depend on the platform. iOS also shifts the
                // scroll up by 25.
                var cellHeight = App.IsAndroid ? 43 : 65;
                var max = App.IsAndroid ? 129 : 159;
                SearchPromptsScroll.Padding = App.IsAndroid ? new Thickness(0) : new Thickness(0, -25, 0, 0);

                // Prompts that fit under the cap get their exact height; more are capped and scroll.
                // On Android 3 prompts give 3 × 43 = 129, the same as the cap.
                SearchPrompts.HeightRequest = ViewModelCasted.SearchPrompts.Count * cellHeight > max ? max : ViewModelCasted.SearchPrompts.Count * cellHeight;
                // The label shows only when the list height is below 10, which happens only with
                // zero prompts, because one prompt already gives 43 or 65.
                PromptLabel.IsVisible = SearchPrompts.HeightRequest < 10;
            }

            // The image is switched to enabled only when it currently shows the disabled file, so
            // it is not reassigned on every keystroke.
            if (string.IsNullOrEmpty(SearchAdvEntry.Text))
            {
                AddSearch.Source = "add_disabled.png";
            }
            else if (AddSearch.Source.ToString() == "File: add_disabled.png" && !string.IsNullOrEmpty(SearchAdvEntry.Text))
            {
                AddSearch.Source = "add_enabled.png";
            }

            // The add control is enabled exactly when the entry has text.
            AddSearch.IsEnabled = !string.IsNullOrEmpty(SearchAdvEntry.Text);
        }

        private void SearchPrompts_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            _suppressSearchChange = true;

            // Setting the text raises the text-change handler, and the flag keeps it from nulling
            // the street that SetSearchStreet then sets by the tapped index.
            SearchAdvEntry.Text = e.Item.ToString();
            ViewModelCasted.SetSearchStreet(e.ItemIndex);

            // The prompt list is collapsed and the iOS offset removed once a choice is made.
            SearchPrompts.HeightRequest = 0;
            SearchPromptsScroll.Padding = new Thickness(0);

            _suppressSearchChange = false;
        }

        void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The event is logged for every tap, premium or not.
            App.LogEvent("street_search_add");

            if (App.IsPremiumUser)
            {
                ViewModelCasted.SaveSearch();
            }
            else
            {
                // The trigger is set before the premium command runs, so it records where the
                // offer came from.
                App.Trigger = "street_search_add";
                ViewModelCasted.GoToPremiumCommand.Execute(PremiumFeature.AdditionalFilters);
            }
        }
    }
}
