/*
 * Backs the settings page's amenity checkboxes and its metro filter. Each amenity setter stores
 * the new value and, for user changes only, sets ForceRefresh and copies the value into
 * SettingsSaver. The metro part has a master switch, three modes ("any", lines, stations) chosen
 * through MetroSelectedFilterType, and per-city line and station collections whose IsSelected
 * flags are mirrored into database rows through App.DbInstance and LiteDbEngine.
 * ChangeProgramatically is the shared guard: internal code raises it before setting properties so
 * their setters skip user-driven side effects, then lowers it. Every database change ends by
 * clearing LiteDbEngine.SavedMetroFilterIsInited.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Utils;
using Bravetec.Common.Core.Entities;
using ZenreMex.Messages.SavedSearches;
using ZenreMex.DataBase;
using Bravetec.Common.Core.Utils.Extensions;

namespace ZenreMex.ViewModel
{
    public partial class BaseSettingsPageViewModel : BaseViewModel
    {
		/// <summary>
		/// The body runs only when SetProperty reports a real change. By the time
		/// ValidateSleepPlaces is called the field already holds the new value. For example, if
		/// only this box is checked and the user unchecks it, all five are false and validation
		/// fails. The box is then set back to true, a toast is shown, and nothing is saved to
		/// SettingsSaver.
		/// </summary>
		public bool SleepPlaces2IsChecked
		{
			get => _sleepingPlaces2IsChecked;
            set
            {
                if (SetProperty(ref _sleepingPlaces2IsChecked, value))
                { 
                    if (!ChangeProgramatically)
                    { 
                        if (!value && !ValidateSleepPlaces())
                        {
                            ChangeProgramatically = true;
                            // This re-enters the setter, and SetProperty notifies the view of the
                            // restored value. Because ChangeProgramatically is raised, the nested
                            // call stores the value and returns without validating or saving.
                            SleepPlaces2IsChecked = true;
                            App.ShowToast("NoSleepingPlacesSelected");
                            // The guard is lowered again so that later user clicks go through
                            // validation and saving.
                            ChangeProgramatically = false;
                            return;
                        }
                        ForceRefresh = true;
                        SettingsSaver.SleepPlaces2IsChecked = value;
                    }
                }
            }
				
		}
		/// <summary>
		/// Same rules as SleepPlaces2IsChecked: an uncheck that leaves validation failing is
		/// reverted with a toast.
		/// </summary>
		public bool SleepPlaces3IsChecked
		{
			get => _sleepingPlaces3IsChecked;
            set
            {
                if (SetProperty(ref _sleepingPlaces3IsChecked, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        if (!value && !ValidateSleepPlaces())
                        {
                            ChangeProgramatically = true;
                            SleepPlaces3IsChecked = true;
                            App.ShowToast("NoSleepingPlacesSelected");
                            ChangeProgramatically = false;
                            return;
                        }
                        ForceRefresh = true;
                        SettingsSaver.SleepPlaces3IsChecked = value;
                    }
                }
            }
				
		}
		/// <summary>
		/// Same revert-on-invalid rule as the other sleep-place setters.
		/// </summary>
		public bool SleepPlaces4IsChecked
		{
			get => _sleepingPlaces4IsChecked;
            set
            {
                if (SetProperty(ref _sleepingPlaces4IsChecked, value))
                {
                    if (!ChangeProgramatically)
                    {
                        if (!value && !ValidateSleepPlaces())
                        {
                            ChangeProgramatically = true;
                            SleepPlaces4IsChecked = true;
                            App.ShowToast("NoSleepingPlacesSelected");
                            ChangeProgramatically = false;
                            return;
                        }
                        ForceRefresh = true;
                        SettingsSaver.SleepPlaces4IsChecked = value;
                    }
                }
            }
				
		}
		/// <summary>
		/// Same revert-on-invalid rule as the other sleep-place setters.
		/// </summary>
		public bool SleepPlaces5IsChecked
		{
			get => _sleepingPlaces5IsChecked;
            set
            {
                if (SetProperty(ref _sleepingPlaces5IsChecked, value))
                { 
                    if (!ChangeProgramatically)
                    { 
                        if (!value && !ValidateSleepPlaces())
                        {
                            ChangeProgramatically = true;
                            SleepPlaces5IsChecked = true;
                            App.ShowToast("NoSleepingPlacesSelected");
                            ChangeProgramatically = false;
                            return;
                        }
                        ForceRefresh = true;
                        SettingsSaver.SleepPlaces5IsChecked = value;
                    }
                }
            }
				
		}

        /// <summary>
        /// True only when App.AdType is Rent and at least one of the five boxes is checked. For
        /// every other ad type it returns false, so any uncheck made by the user is reverted there.
        /// </summary>
        private bool  ValidateSleepPlaces() =>  App.AdType == AdType.Rent && (SleepPlaces1IsChecked || SleepPlaces2IsChecked
                    || SleepPlaces3IsChecked ||
                    SleepPlaces4IsChecked || SleepPlaces5IsChecked);

		/// <summary>
		/// Like every amenity setter below, a programmatic assignment, such as loading saved
		/// settings, only updates the bound value. A user change also sets ForceRefresh and writes
		/// the value to SettingsSaver.
		/// </summary>
		public bool WiFi
		{
			get => _wifi;
            set
            {
                if (SetProperty(ref _wifi, value))
                { 
                    if (!ChangeProgramatically)
                    {
                        ForceRefresh = true;
                        SettingsSaver.WiFi = value;                       
                    }
                }
            }
				
		}
		public bool CheckInAnyTime
		{
			get => _checkInAnyTime;
            set
            {
                if (SetProperty(ref _checkInAnyTime, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        ForceRefresh = true;
                        SettingsSaver.CheckInAnyTime = value;
                    }
                }
            }
				
		}
		public bool Foreign
		{
			get => _foreign;
            set
            {
                if (SetProperty(ref _foreign, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        ForceRefresh = true;
                        SettingsSaver.Foreign = value;
                    }
                }
            }
				
		}
		public bool Animals
		{
			get => _animals;
            set
            {
                if (SetProperty(ref _animals, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        ForceRefresh = true;
                        SettingsSaver.Animals = value;
                    }
                }
            }
				
		}
		public bool Children
		{
			get => _children;
            set
            {
                if (SetProperty(ref _children, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        ForceRefresh = true;
                        SettingsSaver.Children = value;
                    }
                }
            }
				
		}
		public bool Jakuzi
		{
			get => _jakuzi;
            set
            {
                if (SetProperty(ref _jakuzi, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        ForceRefresh = true;
                        SettingsSaver.Jakuzi = value;
                    }
                }
            }
		}
		public bool Balcony
		{
			get => _balcony;
            set
            {
                if (SetProperty(ref _balcony, value))
                { 
                    if (!ChangeProgramatically)
                    {
                        ForceRefresh = true;
                        SettingsSaver.Balcony = value;
                    }
                }
            }
				
		}
		public bool FirePlace
		{
			get => _firePlace;
            set
            {
                if (SetProperty(ref _firePlace, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        ForceRefresh = true;
                        SettingsSaver.FirePlace = value;
                    }
                }
            }
				
		}
		public bool Smoke
		{
			get => _smoke;
            set
            {
                if (SetProperty(ref _smoke, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        ForceRefresh = true;
                        SettingsSaver.Smoke = value;
                    }
                }
            }		
		}
        public bool AccountingDocs
        {
            get => _accountingDocs;
            set
            {
                if (SetProperty(ref _accountingDocs, value))
                { 
                    if (!ChangeProgramatically)
                    {
                        ForceRefresh = true;
                        SettingsSaver.AccountingDocs = value;
                    }
                }
            }

        }

        public bool PreCleaning
        {
            get => _preCleaning;
            set
            {
                if (SetProperty(ref _preCleaning, value))
                { 
                    if (!ChangeProgramatically)
                    {
                        ForceRefresh = true;
                        SettingsSaver.PreCleaning = value;
                    }
                }
            }

        }
        /// <summary>
        /// The four collections hold selectable items per city. Minsk lines use the same item type
        /// as Minsk stations, and likewise for Warsaw. ResetMetroSelections, the Save methods and
        /// ValidateMetroFilterSelection all work from the items' IsSelected flags.
        /// </summary>
        public MvvmHelpers.ObservableRangeCollection<MetroMinskFilterItem> MetroFilterItemsMinsk
        {
            get => _metroFilterItemsMinsk;
            set => SetProperty(ref _metroFilterItemsMinsk, value);
        }

        public MvvmHelpers.ObservableRangeCollection<MetroWarsawFilterItem> MetroFilterItemsWarsaw
        {
            get => _metroFilterItemsWarsaw;
            set => SetProperty(ref _metroFilterItemsWarsaw, value);
        }

        public MvvmHelpers.ObservableRangeCollection<MetroMinskFilterItem> MetroLineFilterItemsMinsk
        {
            get => _metroLineFilterItemsMinsk;
            set => SetProperty(ref _metroLineFilterItemsMinsk, value);
        }

        public MvvmHelpers.ObservableRangeCollection<MetroWarsawFilterItem> MetroLineFilterItemsWarsaw
        {
            get => _metroLineFilterItemsWarsaw;
            set => SetProperty(ref _metroLineFilterItemsWarsaw, value);
        }


		/// <summary>
		/// The master metro switch. A user toggle logs an event. A programmatic switch-off clears
		/// all three modes directly. A user switch-on picks a mode: "any" for premium users,
		/// stations for others. A user switch-off clears modes, selections and stored rows. A
		/// programmatic switch-on stores the value and does nothing else.
		/// </summary>
		public bool MetroFilterEnabled
		{
			get => _metroFilterEnabled;
            set
            {
                // The event name depends on whether the page is shown as the fast filter.
                var eventId = IsFastFilter ? "filter_subway_click" : "settings_subway_click";

                if (!ChangeProgramatically)
                    OnEvent(eventId);

                else if (!value && ChangeProgramatically)
                {
                    // The field is written before SetProperty, so the SetProperty call further
                    // down sees no change and the user branch is skipped. OnPropertiesChanged then
                    // notifies the view instead.
                    _metroFilterEnabled = false;
                    MetroAnyFilterEnabled = false;
                    MetroLineFilterEnabled = false;
                    MetroStationsFilterEnabled = false;

                    // Selections, and through ClearFilterInDb their stored rows, are cleared only
                    // once Inited is true.
                    if (Inited)
                        ResetMetroSelections();

                    OnPropertiesChanged();
                }

                if (SetProperty(ref _metroFilterEnabled, value) && !ChangeProgramatically)
                {
                    ForceRefresh = true;
                    // Only premium users have the switch itself persisted in SettingsSaver.
                    if (IsPremium)
                        SettingsSaver.MetroFilterEnabled = value;

                    if (value)
                    {
                        if (IsPremium)
                        {
                            UnsetFilters(FilterType.Metro);
                            // Under the guard, MetroAnyFilterEnabled does not write a Metro.Any
                            // row or send a premium message. Only the SettingsSaver flag is
                            // written, explicitly, on the next lines.
                            ChangeProgramatically = true;
                            MetroAnyFilterEnabled = true;
                            SettingsSaver.MetroAnyFilterEnabled = true;

                            // Turning metro on turns district filtering off. Minsk clears both its
                            // district and sub-district flags, while Warsaw has only district
                            // flags.
                            if (App.Region == Region.Minsk)
                            {
                                MinskDistrictsIsSet = false; 
                                MinskSubDistrictsIsSet = false;
                            }
                            if (App.Region == Region.Warsaw)
                                WarsawDistrictsIsSet = false;

                            ChangeProgramatically = false;

                            OnPropertiesChanged();
                        }
                        else
                        {
                            // Non-premium path: stations mode is chosen and
                            // SettingsSaver.MetroFilterEnabled is not written. App.Trigger records
                            // the event name.
                            ChangeProgramatically = true;

                            if (App.Region == Region.Minsk)
                                MinskDistrictsIsSet = false;

                            if (App.Region == Region.Warsaw)
                                WarsawDistrictsIsSet = false;

                            // "2" means stations in MetroSelectedFilterType. Under the guard that
                            // setter returns right after storing, so the stations flag has to be
                            // set explicitly on the next line.
                            MetroSelectedFilterType = "2";
                            MetroStationsFilterEnabled = true;

                             ChangeProgramatically = false;

                            App.Trigger = eventId;
                        }
                    }
                    else
                    {
                        if (!ChangeProgramatically)
                        {
                            // User switch-off: the radio value returns to "0", and all three mode
                            // flags become false both in memory and in SettingsSaver. Selections
                            // are then cleared. Because the guard is up during this,
                            // ResetMetroSelections leaves it raised.
                            UnsetFilters(FilterType.NoFilter);
							ChangeProgramatically = true;					
							MetroSelectedFilterType = "0";
							MetroAnyFilterEnabled = false;
							SettingsSaver.MetroAnyFilterEnabled = false;
							MetroLineFilterEnabled = false;
							SettingsSaver.MetroLineFilterEnabled = false;
							MetroStationsFilterEnabled = false;
							SettingsSaver.MetroStationsFilterEnabled = false;
							ResetMetroSelections();
							ChangeProgramatically = false;
							OnPropertiesChanged();
							// Every stored Minsk metro row is removed in the background. The call
							// is not awaited, so SavedMetroFilterIsInited is cleared again once the
							// removal has finished, dropping rows a read reloaded meanwhile.
							Task.Run(async () => { IEnumerable<MetroMinskFilterItem> savedFilter = await LiteDbEngine.ReadTable<MetroMinskFilterItem>();
                                        await App.DbInstance.RemoveMany(savedFilter);
                                        LiteDbEngine.SavedMetroFilterIsInited = false;});
                            LiteDbEngine.SavedMetroFilterIsInited = false;
                        }
                    }
                }
            }
				
		}


		/// <summary>
		/// For a user change to true, non-premium users get a GoToPremiumMessage. The property
		/// itself stays true, because SetProperty has already stored it. Turning it off by the user
		/// has no further effect.
		/// </summary>
		public bool MetroAnyFilterEnabled
		{
			get => _metroAnyFilterEnabled;
            set
            {
                if (SetProperty(ref _metroAnyFilterEnabled, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        if (value && !IsPremium)
							App.SendMessage(new GoToPremiumMessage(), GetType());
						else if (value)
                        {
                            // "Any station" is stored as a single Metro.Any row after earlier
                            // selections are cleared. It is always saved as a Minsk item, whatever
                            // the region.
                            ResetMetroSelections();
                            var metroItem = new MetroMinskFilterItem(Metro.Any);

                            // The save task is passed to Forget instead of being awaited, so the
                            // setter returns without waiting for the row to be written.
                            App.DbInstance.SaveNewInTable(metroItem).Forget();
							LiteDbEngine.SavedMetroFilterIsInited = false;
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Only a user switch to true clears selections. Switching it off changes nothing else.
        /// </summary>
        public bool MetroLineFilterEnabled
        {
            get => _metroLineFilterEnabled;
            set
            {
                if (SetProperty(ref _metroLineFilterEnabled, value))
                {
                    if (!ChangeProgramatically)
                    { 
                        if (value)
                            ResetMetroSelections();
                    }
                }
            }
        }

		/// <summary>
		/// Unlike line mode, any user change, on or off, clears all selections and the stored rows
		/// for the current region.
		/// </summary>
		public bool MetroStationsFilterEnabled
		{
			get => _metroStationsFilterEnabled;
            set
            {
                if (SetProperty(ref _metroStationsFilterEnabled, value))
                {
                    if (!ChangeProgramatically)
                        ResetMetroSelections();
                }
            }
				
		}

        /// <summary>
        /// Clears every selected item in all four lists, whatever the region, but ClearFilterInDb
        /// removes rows only for the current region. The earlier guard value is saved and restored,
        /// so a caller already inside a programmatic block keeps the guard raised after this
        /// returns.
        /// </summary>
        private void ResetMetroSelections()
		{
			var changeProgramaticallyAlreadyTrue = ChangeProgramatically;
			
			if (!changeProgramaticallyAlreadyTrue)
				ChangeProgramatically = true;
			
			foreach (var minskFilterItem in MetroLineFilterItemsMinsk.Where(x => x.IsSelected))
				minskFilterItem.IsSelected = false;
			
			foreach (var minskFilterItem in MetroFilterItemsMinsk.Where(x => x.IsSelected))
				minskFilterItem.IsSelected = false;
			
			foreach (var warsawFilterItem in MetroLineFilterItemsWarsaw.Where(x => x.IsSelected))
				warsawFilterItem.IsSelected = false;
			
			foreach (var warsawFilterItem in MetroFilterItemsWarsaw.Where(x => x.IsSelected))
				warsawFilterItem.IsSelected = false;
			
			// ClearFilterInDb is async void, so it returns at its first await. Row removal may
			// still be running when this method finishes.
			ClearFilterInDb();
			OnPropertiesChanged();
			
			if (!changeProgramaticallyAlreadyTrue)
				ChangeProgramatically = false;
		}
        
		/// <summary>
		/// Radio value: "0" means any, "1" lines, "2" stations. A programmatic set only stores it.
		/// A user change sets ForceRefresh, clears stored rows, and then turns one mode on and the
		/// other two off, in memory and in SettingsSaver. Because the guard is down, the mode
		/// setters run their own logic. For example, going from "2" to "1" makes
		/// MetroLineFilterEnabled reset selections, and turning MetroStationsFilterEnabled off
		/// resets them again. Any other value only clears the stored rows.
		/// </summary>
		public string MetroSelectedFilterType
		{
			get => _metroSelectedFilterType;
            set
            {
                if (SetProperty(ref _metroSelectedFilterType, value))
                {
                    if (ChangeProgramatically)
                        return;

                    ForceRefresh = true;

                    ClearFilterInDb();

                    switch (value)
                    {
                        case "0":
                            // With the guard down, this writes a Metro.Any row for premium users
                            // or sends a premium message for others.
                            MetroAnyFilterEnabled = true;
                            MetroLineFilterEnabled = false;				
                            MetroStationsFilterEnabled = false;

                            SettingsSaver.MetroAnyFilterEnabled = true;							              
                            SettingsSaver.MetroLineFilterEnabled = false;
                            SettingsSaver.MetroStationsFilterEnabled = false;
                            break;
                        case "1":
                            MetroLineFilterEnabled = true;
                            MetroAnyFilterEnabled = false;
                            MetroStationsFilterEnabled = false;
                            SettingsSaver.MetroLineFilterEnabled = true;
                            SettingsSaver.MetroAnyFilterEnabled = false;
                            SettingsSaver.MetroStationsFilterEnabled = false;
                            break;
                        case "2":
                            MetroStationsFilterEnabled = true;
                            MetroAnyFilterEnabled = false;
                            MetroLineFilterEnabled = false;
                            SettingsSaver.MetroStationsFilterEnabled = true;
                            SettingsSaver.MetroAnyFilterEnabled = false;
                            SettingsSaver.MetroLineFilterEnabled = false;
                            break;
                    }
                }
            }		
		}

		/// <summary>
		/// Removes the saved metro rows of the current region, loaded by LiteDbEngine with the
		/// argument true. For regions other than Minsk and Warsaw nothing is removed, but the flag
		/// is still cleared. Being async void, callers cannot await it.
		/// </summary>
		private async void ClearFilterInDb()
		{
			if (App.Region == Region.Minsk)
            {
                IEnumerable<MetroMinskFilterItem> savedFilter = LiteDbEngine.GetSavedMetroFilterMinsk(true);
                await App.DbInstance.RemoveMany(savedFilter);
            }

            if (App.Region == Region.Warsaw)
            {
                IEnumerable<MetroWarsawFilterItem> savedFilter = LiteDbEngine.GetSavedMetroFilterWarsaw(true);
                await App.DbInstance.RemoveMany(savedFilter);
            }

            LiteDbEngine.SavedMetroFilterIsInited = false;
		}
		
		/// <summary>
		/// Turns the metro filter off when the active mode has nothing selected: line mode with no
		/// line picked in either city, or stations mode with no station picked. MetroFilterEnabled
		/// is set to false under the guard, which takes its programmatic switch-off path and clears
		/// all three modes. For that reason, if the first block runs, the stations check that
		/// follows finds the mode already off and is skipped. At the end the guard is lowered
		/// whatever its earlier value was.
		/// </summary>
		private async void ValidateMetroFilterSelection()
		{
			ChangeProgramatically = true;
			
			var anyLineSelected = MetroLineFilterItemsMinsk.Any(x => x.IsSelected) || MetroLineFilterItemsWarsaw.Any(x => x.IsSelected);

			if (MetroLineFilterEnabled && !anyLineSelected)
			{
				// A SavedSearchesChangedMessage is sent before the filter state is cleared.
				App.SendMessage(new SavedSearchesChangedMessage(), GetType());
				MetroFilterEnabled = false;
				SettingsSaver.MetroFilterEnabled = false;
				MetroLineFilterEnabled = false;
				SettingsSaver.MetroLineFilterEnabled = false;
				ClearFilterInDb();
				SetMetroFilterType();
			}

            var anyStationSelected = MetroFilterItemsMinsk.Any(x => x.IsSelected) || MetroFilterItemsWarsaw.Any(x => x.IsSelected);

			if (MetroStationsFilterEnabled && !anyStationSelected)
			{
				App.SendMessage(new SavedSearchesChangedMessage(), GetType());
				MetroFilterEnabled = false;
				SettingsSaver.MetroFilterEnabled = false;
				MetroStationsFilterEnabled = false;
				SettingsSaver.MetroStationsFilterEnabled = false;
				ClearFilterInDb();
				SetMetroFilterType();
			}
			
			ChangeProgramatically = false;
		}
		
		/// <summary>
		/// Syncs the current region's line selections with stored rows. It returns at once when
		/// both line lists are empty. Stored rows are read once, before the loop. A selected item
		/// whose EnumValue is not stored yet is inserted. An unselected item is removed whether or
		/// not it was stored. For example, with stored {A}, selected A and B, and unselected C: B
		/// is inserted, C is removed and A is left as it is.
		/// </summary>
		private async Task SaveLinesFilter()
		{
			if (!MetroLineFilterItemsMinsk.Any() && !MetroLineFilterItemsWarsaw.Any())
				return;

			var filterWasChanged = false;

            if (App.Region == Region.Minsk)
            {
                var savedFilter = LiteDbEngine.GetSavedMetroFilterMinsk(true).ToList();


                foreach (var item in MetroLineFilterItemsMinsk)
                {
                    if (item.IsSelected)
                    {
                        var shouldSaveItem = savedFilter.All(x => x.EnumValue != item.EnumValue);

                        if (shouldSaveItem)
                        {
                            await App.DbInstance.SaveNewInTable(item);
                            // After the insert, the item is given the id that GetMetroItemGuid
                            // returns for its EnumValue.
                            item.SqliteId = await App.DbInstance.GetMetroItemGuid(item.EnumValue);
                        }
                    }
                    else
                        await App.DbInstance.Remove(item);
                }
                // This is true only when at least one line remains selected. Deselecting every
                // line therefore does not set ForceRefresh.
                filterWasChanged = MetroLineFilterItemsMinsk.Any(x => x.IsSelected);

            }

            if (App.Region == Region.Warsaw)
            {
                var savedFilter = LiteDbEngine.GetSavedMetroFilterWarsaw(true).ToList();

                foreach (var item in MetroLineFilterItemsWarsaw)
                {
                    if (item.IsSelected)
                    {
                        var shouldSaveItem = savedFilter.All(x => x.EnumValue != item.EnumValue);

                        if (shouldSaveItem)
                        {
                            await App.DbInstance.SaveNewInTable(item);
                            item.SqliteId = await App.DbInstance.GetMetroItemGuid(item.EnumValue);
                        }
                    }
                    else
                        await App.DbInstance.Remove(item);
                }
                filterWasChanged = MetroLineFilterItemsWarsaw.Any(x => x.IsSelected);

            }

            if (filterWasChanged)
				ForceRefresh = true;

			LiteDbEngine.SavedMetroFilterIsInited = false;
		}
		
		/// <summary>
		/// Performs the same steps as SaveLinesFilter over the station lists of the current region,
		/// including the early return when both lists are empty.
		/// </summary>
		private async Task SaveStationsFilter()
		{
			if (!MetroFilterItemsMinsk.Any() && !MetroFilterItemsWarsaw.Any())
				return;

            var filterWasChanged = false;

            if (App.Region == Region.Minsk)
            {
                var savedFilter = LiteDbEngine.GetSavedMetroFilterMinsk(true).ToList();

                foreach (var item in MetroFilterItemsMinsk)
                {
                    if (item.IsSelected)
                    {
                        var shouldSaveItem = savedFilter.All(x => x.EnumValue != item.EnumValue);

                        if (shouldSaveItem)
                        {
                            await App.DbInstance.SaveNewInTable(item);
                            item.SqliteId = await App.DbInstance.GetMetroItemGuid(item.EnumValue);
                        }
                    }
                    else
                        await App.DbInstance.Remove(item);
                }
                // This is true only when a station is still selected after the sync.
                filterWasChanged = MetroFilterItemsMinsk.Any(x => x.IsSelected);

            }

            if (App.Region == Region.Warsaw)
            {
                var savedFilter = LiteDbEngine.GetSavedMetroFilterWarsaw(true).ToList();


                foreach (var item in MetroFilterItemsWarsaw)
                {
                    if (item.IsSelected)
                    {
                        var shouldSaveItem = savedFilter.All(x => x.EnumValue != item.EnumValue);

                        if (shouldSaveItem)
                        {
                            await App.DbInstance.SaveNewInTable(item);
                            item.SqliteId = await App.DbInstance.GetMetroItemGuid(item.EnumValue);
                        }
                    }
                    else
                        await App.DbInstance.Remove(item);
                }
                filterWasChanged = MetroFilterItemsWarsaw.Any(x => x.IsSelected);

            }

            if (filterWasChanged)
                ForceRefresh = true;

            // The flag is cleared on every run that passes the empty-list check, even when no row
            // changed.
            LiteDbEngine.SavedMetroFilterIsInited = false;
        }
	}
}
