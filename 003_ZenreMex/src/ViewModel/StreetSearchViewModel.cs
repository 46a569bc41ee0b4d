/*
 * Drives street search: typed text becomes a list of street prompts, and a chosen street name or
 * cleaned text is saved both to SettingsSaver.StreetSearches and to the visible SavedSearches
 * list. Saving and deleting keep those two lists in step. Each change sets App.FlatsPageIsInited
 * to false and sends SavedSearchesChangedMessage. A view selects a prompt with SetSearchStreet
 * before calling SaveSearch, so the street name wins over the raw text.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities;
using ZenreMex.Helpers;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Messages.SavedSearches;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using MvvmHelpers;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    public class StreetSearchViewModel : BaseViewModel
    {
        /// <summary>
        /// ReloadPrompts replaces this collection as a whole, so bindings receive a property change
        /// rather than a series of item changes.
        /// </summary>
        private ObservableRangeCollection<Street> _searchPrompts = new ObservableRangeCollection<Street>();

        private ObservableRangeCollection<SavedSearchItem> _savedSearches = new ObservableRangeCollection<SavedSearchItem>();

        private string _searchText;
        
        private Street _searchStreet;
        
        public ICommand DeleteCommand { get; }
        
        #region Public props

        public ObservableRangeCollection<Street> SearchPrompts
        {
            get => _searchPrompts;
            set => SetProperty(ref _searchPrompts, value);
        }
        
        public ObservableRangeCollection<SavedSearchItem> SavedSearches
        {
            get => _savedSearches;
            set => SetProperty(ref _savedSearches, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public Street SearchStreet
        {
            get => _searchStreet;
            set => SetProperty(ref _searchStreet, value);
        }

        #endregion Public props
        
        public StreetSearchViewModel()
        {
            DeleteCommand = new Command(DeleteImpl);
            
            ProgressVisibility = true;
        }

        internal override void OnAppearing(object lNavigationInParams)
        {
            base.OnAppearing(lNavigationInParams);
            
            // The list is refilled from the stored searches on each appearance; empty or null
            // names are skipped.
            var savedSearches = SettingsSaver.StreetSearches;
            // Rebuilt from the stored list on each appearance. Null or empty names are skipped.
            SavedSearches.Clear();

            foreach (var search in savedSearches.Where(street => street.IsNotNullOrEmpty()))
            {
                SavedSearches.Add(new SavedSearchItem
                {
                    Name = search
                });
            }

            // The message is sent only when at least one saved search exists.
            if (SavedSearches.Count > 0)
            {
                App.SendMessage(new SavedSearchesChangedMessage());
            }
        }
        
        public void ReloadPrompts()
        {
            // A fresh collection each time, so null or empty text leaves an empty prompt list.
            SearchPrompts = new ObservableRangeCollection<Street>();

            if (SearchText.IsNullOrEmpty())
                return;
            
            foreach (var street in StreetSearchHelper.GetPromptsStartsWith(SearchText))
                SearchPrompts.Add(street);
            
            // The looser GetPrompts search runs only when no street starts with the text. If any
            // prefix match exists, only those matches are shown.
            if (!SearchPrompts.Any())
                foreach (var street in StreetSearchHelper.GetPrompts(SearchText))
                    SearchPrompts.Add(street);
        }

        /// <summary>
        /// A selected SearchStreet with a name takes priority over the typed text, and typed text
        /// is passed through CleanAddress first. SearchStreet is left set, so it still wins on the
        /// next call.
        /// </summary>
        public void SaveSearch()
        {
            void PushValueToStreetsList(string value)
            {
                var streetsList = SettingsSaver.StreetSearches;
                
                // Duplicates are not stored again, nor shown again in the visible list below.
                if (streetsList == null)
                    streetsList = new List<string> { value };
                else if (!streetsList.Contains(value))
                    streetsList.Add(value);

                SettingsSaver.StreetSearches = streetsList;

                // Makes the flats page rebuild with the new search list.
                App.FlatsPageIsInited = false;
                
                if (SavedSearches.All(x => x.Name != value))
                    SavedSearches.Add(new SavedSearchItem { Name = value });
                
                App.SendMessage(new SavedSearchesChangedMessage());

                App.SendMessage(new RegionChangedMessage());
            }

            if (SearchStreet != null && SearchStreet.Name.IsNotNullOrEmpty())
                PushValueToStreetsList(SearchStreet.Name);
            else if (SearchText.IsNotNullOrEmpty())
                PushValueToStreetsList(Utils.Extensions.StringExtensions.CleanAddress(SearchText));
            
            SearchText = string.Empty;
        }

        /// <summary>
        /// promptIndex must be a valid position in SearchPrompts. The chosen street's name also
        /// replaces the typed text.
        /// </summary>
        public void SetSearchStreet(int promptIndex)
        {
            SearchStreet = SearchPrompts[promptIndex];

            SearchText = SearchStreet.Name;
        }
        
        private void DeleteImpl(object param)
        {
            // The parameter must be a boxed int index into SavedSearches.
            var index = (int) param;
            var name = SavedSearches[index].Name;
            SavedSearches.RemoveAt(index);

            App.FlatsPageIsInited = false;

            // The stored list is rewritten from the visible list, so both keep the same order
            // after the removal.
            SettingsSaver.StreetSearches = SavedSearches.Select(x => x.Name).ToList();

            // If the deleted name is the active street search, that setting is cleared as well.
            if (SettingsSaver.StreetSearch == name)
            {
                SettingsSaver.StreetSearch = string.Empty;
            }

            App.SendMessage(new SavedSearchesChangedMessage());
        }
    }
}
