/*
 * Lets the user pick Minsk sub-districts from a list that can be narrowed by search text, and
 * saves the chosen set to settings. OnAppearing builds the items once from the MinskSubDistrict
 * values and pre-selects those already saved. Each change of the search text splits every item
 * between the bound SubDistrictFilterItems and the private list of hidden items, so between them
 * the two lists hold all items. Save and Reset walk both lists, so a selection hidden by the
 * search is still saved or cleared. Save then stores the result, unsets the sub-district filter
 * when App.SubDistrictChanged is set, and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using MvvmHelpers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZenreMex.ViewModel
{
    public class MinskSubDistrictsFilterViewModel:BaseViewModel
    {
        #region Fields

        private bool _cancelSearchIsVisible;
        private ObservableRangeCollection<MinskSubDistrictMenuItem> _subDistrictFilterItems = new ObservableRangeCollection<MinskSubDistrictMenuItem>();
        /// <summary>
        /// Items the current search hides; Save and Reset read them so hidden selections are not
        /// lost.
        /// </summary>
        private List<MinskSubDistrictMenuItem> _notVisibleMenuItems = new List<MinskSubDistrictMenuItem>();
        private string _searchText;

        #endregion

        #region Properties

        public ObservableRangeCollection<MinskSubDistrictMenuItem> SubDistrictFilterItems
        {
            get
            {
                return _subDistrictFilterItems;
            }
            set
            {
                SetProperty(ref _subDistrictFilterItems, value);
            }
        }

        public bool CancelSearchIsVisible
        {
            get
            {
                return _cancelSearchIsVisible;
            }
            set
            {
                SetProperty(ref _cancelSearchIsVisible, value);
            }
        }


        public ICommand CancelSearchCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand ResetCommand { get; }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value))
                {
                    // Length is read without a null check, so SearchText must not be set to null;
                    // CancelSearch clears it with string.Empty.
                    CancelSearchIsVisible = _searchText.Length > 0;
                    RefreshDistrictsItemsBySearch();
                }
            }
        }
        #endregion

        #region Constructors
        public MinskSubDistrictsFilterViewModel()
        {
            CancelSearchCommand = new Command(CancelSearch);
            SaveCommand = new Command(Save);
            ResetCommand = new Command(Reset);
        }
        #endregion

        #region Methods
        internal override void OnAppearing(object lNavigationInParams)
        {
            // Adds one item per enum name except Default, ordered by the ProvideValue of each
            // name, and selects those found in the saved list; a null saved list counts as empty.
            void SetSubDistrictFilterValues()
            {
                var districts = Enum.GetNames(typeof(MinskSubDistrict)).OrderBy(x => x.ProvideValue());

                var subDistricts = SettingsSaver.MinskSubDistrictsList ?? new List<MinskSubDistrict>();

                foreach (var district in districts)
                {
                    // The names come from GetNames on the same enum, so the parse finds the
                    // matching value.
                    Enum.TryParse(district, true, out MinskSubDistrict subDistrict);

                    // Default is a sentinel and never becomes a selectable item.
                    if (subDistrict != MinskSubDistrict.Default)
                    {
                        SubDistrictFilterItems.Add(new MinskSubDistrictMenuItem()
                        {
                            EnumValue = subDistrict,
                            IsVisible = true,
                            Height = 1,
                            IsSelected = subDistricts.Contains(subDistrict)
                        });
                    }
                }
            }

            ProgressVisibility = true;

            // Only an empty list is built, so later appearances keep the existing items with their
            // selections and search split.
            if (_subDistrictFilterItems.Count == 0)
            {
                _notVisibleMenuItems = new List<MinskSubDistrictMenuItem>();
               
                // App.ChangeProgrammatically is true only while the items are being created and
                // pre-selected.
                App.ChangeProgrammatically = true;
                SetSubDistrictFilterValues();
                App.ChangeProgrammatically = false;
            }

            ProgressVisibility = false;
        }

        /// <summary>
        /// Matches Name against SearchText after upper-casing both, so the match ignores case;
        /// searching "ab" shows "XABY" and hides "XBAY". An empty search matches every name and
        /// brings all items back.
        /// </summary>
        private void RefreshDistrictsItemsBySearch()
        {
            var mergedListItems = new List<MinskSubDistrictMenuItem>();
            
            mergedListItems.AddRange(_subDistrictFilterItems);
            mergedListItems.AddRange(_notVisibleMenuItems);

            foreach (var item in mergedListItems)
            {
                item.IsVisible = item.Name.ToUpper().Contains(SearchText.ToUpper());
            }

            // Assigning a new collection raises a change of SubDistrictFilterItems itself; visible
            // items are then added sorted by Name, while hidden ones keep their merged order.
            SubDistrictFilterItems = new ObservableRangeCollection<MinskSubDistrictMenuItem>();
            _notVisibleMenuItems.Clear();

            // These queries run later, but over mergedListItems, a separate list, so clearing the
            // hidden list above does not empty them.
            var visible = mergedListItems.Where(x => x.IsVisible);
            var notVisible = mergedListItems.Where(x => !x.IsVisible);


            SubDistrictFilterItems.AddRange(visible.OrderBy(x => x.Name), NotifyCollectionChangedAction.Add);
            _notVisibleMenuItems.AddRange(notVisible);
        }

        private void CancelSearch()
        {
            SearchText = string.Empty;
        }

        private void Save()
        {
            var result = new List<MinskSubDistrict>();

            // Selections come from both lists, so a district hidden by the current search is still
            // saved.
            result.AddRange(SubDistrictFilterItems.Where(x => x.IsSelected).Select(x => x.EnumValue));
            result.AddRange(_notVisibleMenuItems.Where(x => x.IsSelected).Select(x => x.EnumValue));

            // A non-empty result sets the flag and stores the list; an empty one clears the flag,
            // stores an empty list and is the only case that sends SubDistrictsChangedMessage.
            if (result.Any())
            {
                SettingsSaver.MinskSubDistrictsIsSet = true;
                SettingsSaver.MinskSubDistrictsList = result;
            }
            else
            {
                SettingsSaver.MinskSubDistrictsIsSet = false;
                SettingsSaver.MinskSubDistrictsList = new List<MinskSubDistrict>();
                App.SendMessage(new Messages.Map.SubDistrictsChangedMessage(), GetType(), "Save");
            }

            // App.SubDistrictChanged is reset here after it is acted on, so a later Save without a
            // new change does not unset the filter again.
            if (App.SubDistrictChanged)
            {
                UnsetFilters(FilterType.SubDistrict);
                App.ForceRefresh = true;
                App.SubDistrictChanged = false;
            }

            base.OnDisappearing();
            try
            {
                // The pop is not awaited, so the catch sees only exceptions thrown before the task
                // is returned.
                PopupNavigation.Instance.PopAsync(false).Forget();
            }
            catch (Exception e)
            {
                Console.Write($"EXCEPTION: {e}");
            }
        }

        /// <summary>
        /// Only clears selections in both lists; settings change only when Save runs.
        /// </summary>
        private void Reset()
        {
            foreach (var item in _notVisibleMenuItems)
            {
                item.IsSelected = false;
            }

            foreach (var item in SubDistrictFilterItems)
            {
                item.IsSelected = false;
            }
        }
        #endregion
    }
}
