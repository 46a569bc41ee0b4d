/*
 * Fetches flats, turns those with coordinates into map pins and sends them to the map as messages.
 * OnAppearing loads under a static semaphore, sends pins in chunks and starts background loops
 * that page in more. The loops and message handlers share _pins, _tags and in-progress and
 * interrupted flags; a new load sets a loop's flag, and the loop then clears the map and schedules
 * a fresh OnAppearing. ProcessApiUpdate adds and removes pins as updates arrive, and DrawPolygons
 * sends district and metro outlines. District, subscription and filter changes empty the pin lists
 * so a later load starts over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravetec.Common.Core.Data;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Ads;
using ZenreMex.Messages.Map;
using ZenreMex.Messages.Map.Filter;
using ZenreMex.Messages.Map.Pins;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Region = Bravetec.Common.Core.Entities.Region;

namespace ZenreMex.ViewModel
{
    public class MapPageViewModel : BaseViewModel
    {
        /// <summary>
        /// A non-null position is copied into Position together with the address. A null position
        /// leaves Position null, which is one of the two conditions under which OnAppearing runs
        /// its full load. The four handlers below are registered once here, while those in
        /// InitEventHandlers are renewed on every appearance.
        /// </summary>
        public MapPageViewModel(Position? position, string address = null, bool showOlxBanner = false)
        {
            if (position != null)
            {
                Position = new Position(position.Value.Latitude, position.Value.Longitude);
                Address = address;
            }            
            ShowOlxBanner = showOlxBanner;
            MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, App.MessageTypes.SubscriptionStatusChangedMessage.ToString());
            MessagingCenter.Subscribe<SubscriptionStatusChangedMessage>(this,
               App.MessageTypes.SubscriptionStatusChangedMessage.ToString(), message =>
              {
                  var sw = new Stopwatch();
                  sw.Start();
                  App.BeginOperation(GetType(), message.GetType(), ".ctor", 135);
                  // Only a subscription that has just become active triggers a reload. Clearing
                  // _pins and _tags makes the next OnAppearing pass its empty-pins check, so the
                  // limited free set is replaced by the premium one.
                  if (message.IsActiveNow)
                  {
                      // IsPremium is raised again so bindings read the new state. The
                      // skipped-listings banner is only ever shown to non-premium users, so it is
                      // hidden here.
                      OnPropertyChanged(nameof(IsPremium));
                      ShowSkippedBanner = false;
                      ClearPinsAndTags();
                      // OnAppearing runs on the main thread; if a load is already in progress it
                      // returns at once.
                      App.BeginInvokeOnMainThread(() => { OnAppearing(null); }, GetType(),
                                                  false, ".ctor", 142);
                  }
                  sw.Stop();
                  App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds, ".ctor", 149);
                  sw = null;
              });
            MessagingCenter.Unsubscribe<SubDistrictsChangedMessage>(this,
                                                             App.MessageTypes.SubDistrictsChangedMessage.ToString());
            // A change of sub-districts empties the lists and switches the filter off.
            // _changeProgramatically is false at that moment, so the setter also stores false in
            // SettingsSaver.IsMapFilterEnabled when the value actually changes. No reload is
            // started here.
            MessagingCenter.Subscribe<SubDistrictsChangedMessage>(this,
                                                                   App.MessageTypes.SubDistrictsChangedMessage.
                                                                   ToString(),
                                                                   message =>
                                                                   {
                                                                       App.BeginOperation(GetType(), message.GetType(), ".ctor", 157);
                                                                       ClearPinsAndTags();
                                                                       App.BeginInvokeOnMainThread(() =>
                                                                                                   {
                                                                                                       IsFilterEnabled =
                                                                                                           false;
                                                                                                       App.EndOperation(GetType(), message.GetType(), 0L, ".ctor", 164);
                                                                                                   }, GetType(),
                                                                                                   false, ".ctor", 161);
                                                                   });
            MessagingCenter.Unsubscribe<RegionChangedMessage>(this,
                                                                     App.MessageTypes.RegionChangedMessage.ToString());
            MessagingCenter.Subscribe<RegionChangedMessage>(this, App.MessageTypes.RegionChangedMessage.ToString(),
                                                                     message =>
                                                                     {
                                                                         try
                                                                         {
                                                                             App.BeginOperation(GetType(), message.GetType(), ".ctor", 173);
                                                                             // Only the IsMinsk binding is refreshed; the pins
                                                                             // stay as they are.
                                                                             OnPropertyChanged(nameof(IsMinsk));
                                                                         }
                                                                         catch (Exception)
                                                                         {
                                                                         }
                                                                     });
            MessagingCenter.Unsubscribe<DistrictsChangedMessage>(this,
                                                                      App.MessageTypes.DistrictsChangedMessage.
                                                                          ToString());
            // Same steps as the sub-district handler; the elapsed time is measured until the
            // main-thread part has run.
            MessagingCenter.Subscribe<DistrictsChangedMessage>(this,
                                                                    App.MessageTypes.DistrictsChangedMessage.ToString(),
                                                                    message =>
                                                                    {
                                                                        var sw = new Stopwatch();
                                                                        sw.Start();
                                                                        App.BeginOperation(GetType(), message.GetType(), ".ctor", 186);
                                                                        ClearPinsAndTags();
                                                                        App.BeginInvokeOnMainThread(() =>
                                                                        {
                                                                            IsFilterEnabled = false;
                                                                            sw.Stop();
                                                                            App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds, ".ctor", 194);
                                                                            sw = null;
                                                                        }, GetType(),
                                                                                                    false, ".ctor", 190);
                                                                    });
        }


        /// <summary>
        /// Declared async void, so callers go on as soon as it first awaits.
        /// _onAppearingInProgress, not awaiting, keeps a second call out until this one ends. Calls
        /// come from page appearance, from the handlers in this class and from the background
        /// loops' delayed restarts.
        /// </summary>
        internal override async void OnAppearing(object lNavigationInParams)
        {
            if (_onAppearingInProgress)
            {
                return;
            }
            _onAppearingInProgress = true;
            App.BeginMethod(GetType(), nameof(OnAppearing), 209);
            var sw = new Stopwatch();
            sw.Start();
            // A switch to the map page is reported only when the app was on another page.
            if (App.CurrentPageType != PageType.MapPage)
            {
                OnPageChanged("navbar_karta_click", PageType.MapPage);
            }
            if (!IsPremium)
            {
                App.SendMessage(new ShowBannerMessage(false), GetType(), nameof(OnAppearing), 220);
            }
            // MoveToRegionMessage goes out at most once per instance, and only when the region is
            // not Minsk.
            if (!_movedToRegion && App.Region != Region.Minsk)
            {
                _movedToRegion = true;
                App.SendMessage(new MoveToRegionMessage(), GetType(), nameof(OnAppearing), 226);
            }
            // The saved filter state is mirrored into IsFilterEnabled with _changeProgramatically
            // raised, so the setter does not write the same value back to SettingsSaver.
            _changeProgramatically = true;
            IsFilterEnabled = App.IsMapFilterEnabled;
            _changeProgramatically = false;
            // _interrupted is set by a background batch loop that has cleared the map and
            // scheduled a new OnAppearing. This call is consumed here and the scheduled one does
            // the reload, which avoids two loads running at once. The guard flag is cleared, or
            // every later call would return at once.
            if (_interrupted)
            {
                _interrupted = false;
                _onAppearingInProgress = false;
                return;
            }
            // && binds tighter than ||. A load runs when there are no pins and no position was
            // given, or whenever JustSetMapFilter is set. A view model built with a position skips
            // this load until JustSetMapFilter is set, for as long as Position stays non-null.
            if (_pins.Count == 0 && Position == null || JustSetMapFilter)
            {
                ProgressVisibility = true;
                JustSetMapFilter = false;
                // A running loader is asked to stop. It checks its flag before its next batch,
                // then clears the map and schedules its own OnAppearing.
                if (_backgroundLoad1InProgress)
                {
                    _backgroundLoad1Interrupted = true;
                }
                if (_backgroundLoad2InProgress)
                {
                    _backgroundLoad2Interrupted = true;
                }
                // Paging after this load starts again from offset 0.
                _pagingOffset = 0;
                App.SendMessage(new MapSpinnerMessage(true), GetType(), nameof(OnAppearing), 255);
                if (_backgroundLoad1Interrupted || _backgroundLoad2Interrupted)
                {
                    // The chunk loop checks its flag after each 150 ms pause. The paging loop
                    // checks only once per pass, after a fetch and 10 ms per batch item of sleep,
                    // which is 500 ms for a batch of 50. The three seconds here give them that
                    // time before the flags are reset below.
                    await Task.Delay(3000);
                    // This load is the reload the stopped loaders asked for; their scheduled call,
                    // which the guard above may have turned away, must not swallow a later one.
                    // A loader that ended without seeing its stop request must not stop the next
                    // one, which would clear these pins and leave its reload to that guard.
                    _interrupted = _backgroundLoad1Interrupted = _backgroundLoad2Interrupted = false;
                }
                // MapLocker is static, so this serialises loads across all instances of this view
                // model. The finally block releases it, or OnDisappearing if that comes first.
                await MapLocker.WaitAsync();
                _holdsMapLocker = 1;
                try
                {
                    IEnumerable<FlatMobile> flats;
                    try
                    {
                        // The first fetch always starts at offset 0 and asks for LimitToLoad
                        // flats. App.ForceRefresh is passed through to the data source.
                        flats =
                            await App.AppDataSource.GetFlatsAsync(0, App.ForceRefresh, LimitToLoad, false);
                        // The result is materialised once, so the checks below and the pin
                        // building do not enumerate it again.
                        var flatsArray = flats.ToArray();
                        // The banner is hidden first, so it shows only if one of the checks below
                        // sets it again for this load.
                        if (ShowSkippedBanner)
                        {
                            ShowSkippedBanner = false;
                        }
                        if (flatsArray.Any())
                        {                            
                            // Example: a free user with limits enabled and a SkipCount of 45 sees
                            // "30+" in the banner; with a SkipCount of 12 the text is "12".
                            if (!App.IsPremiumUser && !App.IsShort && SettingsSaver.EnableLimits && App.SkipCount > 0)
                            {
                                var skippedText = App.SkipCount > 30 ? "30+" : App.SkipCount.ToString();
                                SkippedText = string.Format(TranslateExtension.ProvideValue("SkippedTextFormat"), skippedText);
                                ShowSkippedBanner = true;
                            }
                        }
                        // This second check ignores SettingsSaver.EnableLimits. A free user
                        // outside short mode whose fetch returned fewer than 25 flats sees the
                        // banner whenever SkipCount is positive, even when the result is empty.
                        if (!App.IsPremiumUser && flatsArray.Length < 25 && !App.IsShort && App.SkipCount > 0)
                        {
                            var skippedText = App.SkipCount > 30 ? "30+" : App.SkipCount > 0 ? App.SkipCount.ToString() : "10+";
                            SkippedText = string.Format(TranslateExtension.ProvideValue("SkippedTextFormat"), skippedText);
                            ShowSkippedBanner = true;
                        }
                        // Premium and short-mode users see the shape stored as SqlItePosition rows
                        // through LiteDbEngine, when one exists; the rows are sent half a second
                        // later from a background task while this method goes on to the pins.
                        // Without saved rows, DrawPolygons sends the district and metro outlines
                        // instead.
                        if (App.IsPremiumUser || App.IsShort)
                        {
                            var savedPolygon =
                                LiteDbEngine.ReadTable<SqlItePosition>().Result.ToList();
                            if (savedPolygon.Any())
                            {
                                Task.Run(() =>
                                              {
                                                  Thread.Sleep(500);
                                                  App.SendMessage(new SavedPolygonMessage(savedPolygon), GetType(),
                                                                  nameof(OnAppearing), 302);
                                              }).Forget();
                            }
                            else
                            {
                                DrawPolygons(null);
                            }
                        }
                        // Every pin is recorded in _pins and its flat id in _tags before anything
                        // is sent. ProcessApiUpdate depends on _tags to skip duplicates, and
                        // LoadBatchPackages depends on it to measure progress. The list's fetch
                        // also returns flats without coordinates; they get no pin.
                        var pins = flatsArray.Where(x => x.HasCoordinates(true)).Select(CreatePin).ToList();
                        _pins.AddRange(pins);
                        pins.ForEach(x => _tags.Add(x.Tag));
                        // Example: 120 pins give chunks of 50, 50 and 20. The first goes out at
                        // once and the rest from the loop below, 150 ms apart. The chunk size is
                        // 50 for every user.
                        var splitList = SplitList(pins, PremiumBatchSize).ToArray();
                        if (splitList.Any())
                        {
                            App.SendMessage(new AddPinMessage(splitList.First()), GetType(), nameof(OnAppearing), 320);
                            if (splitList.Length > 1)
                            {
                                // The chunk loop is counted in _backgroundLoadings. While it runs,
                                // a paging loop that ends does not send the finished spinner
                                // state.
                                _backgroundLoad1InProgress = true;
                                Interlocked.Increment(ref _backgroundLoadings);
                                App.SendMessage(new MapSpinnerMessage(false), GetType(), nameof(OnAppearing), 326);
                                App.SendMessage(new MapSpinnerMessage(true, true), GetType(), nameof(OnAppearing),
                                                327);

                                Task.Run(() =>
                                              {
                                                  foreach (var list in splitList.Skip(1))
                                                  {
                                                      // Checked before each chunk. On a stop request the
                                                      // map is cleared with Interrupted set, so the
                                                      // ClearPinsMessage handler in InitEventHandlers does
                                                      // not reload on its own; a fresh OnAppearing is
                                                      // scheduled two seconds later instead.
                                                      if (_backgroundLoad1Interrupted)
                                                      {
                                                          _backgroundLoad1Interrupted = false;
                                                          _interrupted = true;
                                                          App.SendMessage(new ClearPinsMessage
                                                          {
                                                              Interrupted = true
                                                          }, GetType(), nameof(OnAppearing),337);
                                                          Task.Run(async () =>
                                                          {
                                                              await Task.Delay(2000);
                                                              OnAppearing(null);
                                                          }).Forget();
                                                          break;
                                                      }
                                                      // Example: 1000 pins in chunks of 50 leave 19 chunks
                                                      // for this loop, which take about three seconds at
                                                      // 150 ms apiece.
                                                      App.SendMessage(new AddPinMessage(list), GetType(),
                                                                      nameof(OnAppearing), 347);
                                                      Thread.Sleep(150);
                                                  }
                                                  // The count is decremented before paging starts.
                                                  // LoadBatchPackages increments it again, so when it
                                                  // ends it sees only its own count.
                                                  Interlocked.Decrement(ref _backgroundLoadings);
                                                  _backgroundLoad1InProgress = false;
                                                  // Paging continues only when the loop was not
                                                  // interrupted and the first fetch came back below
                                                  // LimitToLoadMore, which is 9999 on Android. Otherwise
                                                  // the spinner is switched over to its finished state.
                                                  if (!_interrupted && flatsArray.Length < LimitToLoadMore)
                                                  {
                                                      // Free users page in batches of 35, premium users in
                                                      // batches of 50.
                                                      LoadBatchPackages(App.IsPremiumUser ? PremiumBatchSize : LimitToLoadMoreFree);
                                                  }
                                                  else
                                                  {
                                                      App.SendMessage(new MapSpinnerMessage(false), GetType(),
                                                                      nameof(OnAppearing),362);
                                                      App.SendMessage(new MapSpinnerMessage(true, false), GetType(),
                                                                      nameof(OnAppearing),363);
                                                  }
                                              }).Forget();
                            }
                            else
                            {
                                // A single chunk needs no chunk loop, so paging starts at once.
                                // This branch has no LimitToLoadMore check, unlike the other two.
                                App.SendMessage(new MapSpinnerMessage(false), GetType(), nameof(OnAppearing),369);
                                LoadBatchPackages(App.IsPremiumUser ? PremiumBatchSize : LimitToLoadMoreFree);
                            }
                        }
                        else
                        {
                            // No flat had coordinates, or the fetch was empty. Paging is still
                            // tried when the fetch returned fewer than LimitToLoadMore flats.
                            App.SendMessage(new MapSpinnerMessage(false), GetType(),
                                                        nameof(OnAppearing), 377);
                            if (flatsArray.Length < LimitToLoadMore)
                            {
                                LoadBatchPackages(App.IsPremiumUser ? PremiumBatchSize : LimitToLoadMoreFree);
                            }                            
                        }
                        // Reached only after a fetch without an exception. The filter controls are
                        // enabled, and _wasClearedProgrammatically is lowered so ProcessApiUpdate
                        // applies updates again.
                        IsFilterButtonEnabled = true;
                        _wasClearedProgrammatically = false;
                        ShowSetupFilter = true;
                        // The sub-districts button is offered only in the Minsk region.
                        ShowSubDistrictsButton = App.Region == Region.Minsk;
                    }
                    catch (Exception ex)
                    {
                         // A failed fetch is only logged. The finally block still hides progress
                         // and releases the lock, and LoadCompleted is still set.
                         Log.E(this, nameof(OnAppearing), ex);
                    }
                }
                finally
                {
                    ProgressVisibility = false;
                    // Interlocked.Exchange gives the release to whichever of this block and
                    // OnDisappearing gets here first; the other sees 0 and skips it. Each
                    // WaitAsync is therefore matched by exactly one Release.
                    if (Interlocked.Exchange(ref _holdsMapLocker, 0) == 1)
                    {
                        MapLocker.Release();
                    }
                }
                // Set after the first load attempt, whether it failed or not; nothing in this
                // class sets it back.
                LoadCompleted = true;
            }
            else
            {
                // Either pins are already on the map or a position was given, and no filter was
                // just set. Nothing is fetched and the spinner is turned off.
                App.SendMessage(new MapSpinnerMessage(false), GetType(), nameof(OnAppearing),504);
            }
            // Handlers are renewed on every appearance that gets this far; the early returns above
            // skip this step.
            InitEventHandlers();
            _onAppearingInProgress = false;
            App.EndMethod(GetType(), sw, nameof(OnAppearing), 511);
        }


        internal override void OnDisappearing()
        {
            // Leaving the page during filter setup cancels the setup and brings the setup control
            // back.
            if (SetupFilterInProcess)
            {
                App.SendMessage(new CancelMapFilterSetupMessage(), GetType(), nameof(OnDisappearing), 587);
                ShowSetupFilter = true;
            }
            // A load still holding MapLocker has its permit released here. Leaving the page during
            // a fetch then does not keep other instances waiting on the lock.
            if (Interlocked.Exchange(ref _holdsMapLocker, 0) == 1)
            {
                MapLocker.Release();
            }
        }


        /// <summary>
        /// Applies a live update to the pin set. Nothing is applied between a programmatic clear
        /// and the next completed load. New flats become pins, archived and fixed ids remove pins,
        /// and each change is sent to the map as its own message.
        /// </summary>
        private void ProcessApiUpdate(ApiUpdatesMessage message)
        {
            var sw = new Stopwatch();
            sw.Start();
            App.BeginOperation(GetType(), message.GetType(), nameof(ProcessApiUpdate), 598);
            try
            {
                if (!_wasClearedProgrammatically)
                {
                    if (message.NewFlats != null && message.NewFlats.Any())
                    {
                        // Free users with limits on get no flat parsed within the last three
                        // hours. Example: at 12:00 with SecondsOffset 0, a flat parsed at 10:30 is
                        // later than 09:00 and is dropped, while one parsed at 08:30 stays.
                        // ToArray takes a copy, so removing from the message's own NewFlats list
                        // inside the loop does not break the enumeration.
                        if (!App.IsPremiumUser && SettingsSaver.EnableLimits)
                        {
                            foreach (var newFlat in message.NewFlats.Where(x => x.DateParsed.AddSeconds(App.SecondsOffset) > DateTime.Now.AddHours(-3)).ToArray())
                            {
                                message.NewFlats.Remove(newFlat);                                                            
                            }
                        }
                        // Flats are taken oldest first. One is skipped when its latitude is not
                        // above zero, its id is already in _tags, or MustBeShown is false. Adding
                        // the new ids to _tags keeps a repeated update from adding the same pin
                        // twice.
                        var newPins = message.NewFlats.OrderBy(x => x.DateParsed)
                                         .Where(newFlat => newFlat.Location.Latitude > 0
                                                           && !_tags.Contains(newFlat.Id)
                                                           && newFlat.MustBeShown)
                                         .Select(newFlat => CreatePin(newFlat)).ToList();
                        _pins.AddRange(newPins);
                        foreach (var pin in newPins)
                        {
                            _tags.Add(pin.Tag);
                        }
                        if (newPins.Any())
                        {
                            App.SendMessage(new AddPinMessage(newPins), GetType(), nameof(ProcessApiUpdate), 630);
                        }
                    }
                    if (message.ArchivedFlats != null && message.ArchivedFlats.Any())
                    {
                        foreach (var archivedFlat in message.ArchivedFlats)
                        {
                            // Pin tags hold flat ids as objects, so they are matched against the
                            // string ids through ToString. Only an id that is on the map is
                            // removed and reported.
                            if (_pins.Any(x => x.Tag.ToString() == archivedFlat))
                            {
                                _pins.Remove(_pins.FirstOrDefault(x => x.Tag.ToString() == archivedFlat));
                                _tags.Remove(_tags.FirstOrDefault(x => x.ToString() == archivedFlat));
                                App.SendMessage(new RemovePinMessage(archivedFlat), GetType(), nameof(ProcessApiUpdate),643);
                            }
                        }
                    }
                    if (message.FixedFlats != null && message.FixedFlats.Any())
                    {
                        foreach (var fixedFlat in message.FixedFlats)
                        {
                            // Unlike the archived case, the removal is sent without checking that
                            // the pin exists. An absent id removes nothing from either list,
                            // because FirstOrDefault yields null and Remove(null) returns false.
                            _pins.Remove(_pins.FirstOrDefault(x => x.Tag.ToString() == fixedFlat.Id));
                            _tags.Remove(_tags.FirstOrDefault(x => x.ToString() == fixedFlat.Id));
                            App.SendMessage(new RemovePinMessage(fixedFlat.Id), GetType(), nameof(ProcessApiUpdate),655);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.E(this, nameof(ProcessApiUpdate), ex);
            }
            finally
            {
                sw.Stop();
                App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds, nameof(ProcessApiUpdate), 667);
                sw = null;
            }            
        }
        

        /// <summary>
        /// Icon and z-order come from the flat's extension methods. The flat id goes into Tag,
        /// which _tags and the archive and fix lookups key on. The label is left empty.
        /// </summary>
        private Pin CreatePin(FlatMobile flatMobile)
        {
            return new Pin
            {
                Icon = flatMobile.GetPinIcon(),
                Type = PinType.Place,
                Label = "",
                Position = new Position(flatMobile.Location.Latitude, flatMobile.Location.Longitude),
                Tag = flatMobile.Id,
                ZIndex = flatMobile.GetZindex()
            };
        }


        /// <summary>
        /// Empties the local pin bookkeeping and resets paging to offset 0; it sends nothing to the
        /// map itself. With _pins empty, the next OnAppearing passes its load check as long as
        /// Position is null.
        /// </summary>
        public void ClearPinsAndTags()
        {
            _pins.Clear();
            _tags.Clear();
            _pagingOffset = 0;
        }


        /// <summary>
        /// Collects every outline into one SavedPolygonMessage and sends it once at the end. Reset
        /// starts true, and each section that runs sets it false. It stays true only when no
        /// sub-district or district outline is added and no metro section runs.
        /// </summary>
        private void DrawPolygons(object obj)
        {
            var polygonsMessage = new SavedPolygonMessage(new List<List<SqlItePosition>>())
            {
                MetroPolygons =
                    new Dictionary<Metro, List<SqlItePosition>>(),
                Reset = true
            };
            // Sub-district outlines are added whatever the region or filter.
            foreach (var subDistrict in App.MinskSubDistrictsList)
            {
                var savedSubDistrictsPolygon = SubDistrictsData.GetPolygonForDistrict(subDistrict);
                var savedSubDistrictsList = new List<SqlItePosition>();
                var positionSubDisCounter = 0;
                // Each outline array has one row per point, with latitude in column 0 and
                // longitude in column 1. Points are numbered in row order: a 3×2 array gives three
                // positions with indices 0, 1 and 2.
                for (var i = 0; i <= savedSubDistrictsPolygon.GetLength(0) - 1; i++)
                {
                    savedSubDistrictsList.Add(new SqlItePosition
                    (
                        new Position(savedSubDistrictsPolygon[i, 0], savedSubDistrictsPolygon[i, 1]),
                        positionSubDisCounter
                        ));

                    positionSubDisCounter++;
                }
                polygonsMessage.Polygons.Add(savedSubDistrictsList);
                polygonsMessage.Reset = false;
            }
            if (App.MinskDistrictsIsSet)
            {
                foreach (var district in App.MinskDistrictsList)
                {
                    var savedPolygon = DistrictsData.GetPolygonForDistrict(district);
                    var savedDistrictList = new List<SqlItePosition>();
                    var positionCounter = 0;
                    for (var i = 0; i <= savedPolygon.GetLength(0) - 1; i++)
                    {
                        savedDistrictList.Add(new SqlItePosition
                        (
                            new Position(savedPolygon[i, 0], savedPolygon[i, 1]),
                            positionCounter
                            ));

                        positionCounter++;
                    }
                    polygonsMessage.Polygons.Add(savedDistrictList);
                    polygonsMessage.Reset = false;
                }
            }
            if (App.WarsawDistrictsIsSet)
            {
                foreach (var district in App.WarsawDistrictsList)
                {
                    var savedPolygon = DistrictsData.GetPolygonForDistrict(district);
                    var savedDistrictList = new List<SqlItePosition>();
                    var positionCounter = 0;
                    for (var i = 0; i <= savedPolygon.GetLength(0) - 1; i++)
                    {
                        savedDistrictList.Add(new SqlItePosition
                        (
                            new Position(savedPolygon[i, 0], savedPolygon[i, 1]),
                            positionCounter
                            ));

                        positionCounter++;
                    }
                    polygonsMessage.Polygons.Add(savedDistrictList);
                    polygonsMessage.Reset = false;
                }
            }
            
            // When MetroAnyFilterEnabled is on, the blue, red and green lines are all drawn, with
            // no region check.
            if (App.MetroAnyFilterEnabled)
            {
                //minsk
                ProcessMetroLine(Metro.BlueLine);
                ProcessMetroLine(Metro.RedLine);
                ProcessMetroLine(Metro.GreenLine);

                polygonsMessage.Reset = false;
            }
            if (App.MetroStationsFilterEnabled)
            {
                if (App.Region == Region.Minsk)
                {
                    var isGreenLineDrawn = false;
                    var isBlueLineDrawn = false;
                    var isRedLineDrawn = false;
                    // A saved station's value is tested against each line's flags;
                    // Metro.BlueLine.HasFlag(x) is true when every bit of x is set in BlueLine.
                    // The three bools draw each line once, however many of its stations are saved.
                    foreach (var item in LiteDbEngine.GetSavedMetroFilterMinsk(false))
                    {
                        if (!isBlueLineDrawn && Metro.BlueLine.HasFlag(item.EnumValue))
                        {
                            ProcessMetroLine(Metro.BlueLine);
                            isBlueLineDrawn = true;
                        }
                        if (!isRedLineDrawn && Metro.RedLine.HasFlag(item.EnumValue))
                        {
                            ProcessMetroLine(Metro.RedLine);
                            isRedLineDrawn = true;
                        }
                        if (!isGreenLineDrawn && Metro.GreenLine.HasFlag(item.EnumValue))
                        {
                            ProcessMetroLine(Metro.GreenLine);
                            isGreenLineDrawn = true;
                        }
                    }
                    polygonsMessage.Reset = false;
                }
                if (App.Region == Region.Warsaw)
                {
                    //warsaw
                    var isM1Drawn = false;
                    var isM2Drawn = false;
                    // The same pattern for Warsaw's two lines, each handled at most once per pass.
                    foreach (var item in LiteDbEngine.GetSavedMetroFilterWarsaw(false))
                    {
                        if (!isM2Drawn && MetroWarsaw.RedLine.HasFlag(item.EnumValue))
                        {
                            ProcessMetroLineWarsaw(MetroWarsaw.RedLine);
                            isM2Drawn = true;
                        }
                        if (!isM1Drawn && MetroWarsaw.BlueLine.HasFlag(item.EnumValue))
                        {
                            ProcessMetroLineWarsaw(MetroWarsaw.BlueLine);
                            isM1Drawn = true;
                        }                        
                    }
                    polygonsMessage.Reset = false;
                }
            }
            if (App.MetroLineFilterEnabled)
            {
                if (App.Region == Region.Minsk)
                {
                    //minsk
                    foreach (var item in LiteDbEngine.GetSavedMetroFilterMinsk(false))
                    {
                        // Each saved item's value goes to ProcessMetroLine as it is, with no
                        // matching against line flags.
                        ProcessMetroLine(item.EnumValue);
                    }
                    polygonsMessage.Reset = false;
                }
                if (App.Region == Region.Warsaw)
                {
                    //warsaw
                    foreach (var item in LiteDbEngine.GetSavedMetroFilterWarsaw(false))
                    {
                        ProcessMetroLineWarsaw(item.EnumValue);
                    }
                    polygonsMessage.Reset = false;
                }
            }
            App.SendMessage(polygonsMessage, GetType(), nameof(DrawPolygons),840);

            // Captures polygonsMessage from the enclosing method. It converts the line's outline
            // array the same way as the district loops and stores it under the line key.
            void ProcessMetroLine(Metro line)
            {
                var metroPolygon = MetroData.GetPolygonForMetroLine(line);
                var savedMetroList =
                    new List<SqlItePosition>();
                var positionCounterMetro = 0;
                for (var i = 0; i <= metroPolygon.GetLength(0) - 1; i++)
                {
                    savedMetroList.Add(new SqlItePosition
                    (
                        new Position(metroPolygon[i, 0], metroPolygon[i, 1]),
                        positionCounterMetro
                        ));

                    positionCounterMetro++;
                }
                // The same line may come twice when more than one metro filter is enabled at once,
                // for example the "any" filter together with station filters; it is drawn once.
                polygonsMessage.MetroPolygons[line] = savedMetroList;
            }

            void ProcessMetroLineWarsaw(MetroWarsaw line)
            {
            }
        }


        /// <summary>
        /// The cap on the first fetch for premium and short mode, and the threshold below which
        /// paging starts.
        /// </summary>
        private int LimitToLoadMore => App.IsAndroid ? 9999 : SettingsSaver.MaxPins;
        /// <summary>
        /// Example: a free user in Poland gets 200, a free user elsewhere 35, and a premium or
        /// short-mode user gets LimitToLoadMore. The paging loop stops 10 short of this value.
        /// </summary>
        private int LimitToLoad => !App.IsPremiumUser && !App.IsShort ? App.IsPoland ? LimitToLoadMoreFreePoland : LimitToLoadMoreFree : LimitToLoadMore;


        /// <summary>
        /// 35 is both the first-fetch limit for free users outside Poland and the paging batch size
        /// for every non-premium user.
        /// </summary>
        private const int LimitToLoadMoreFree = 35;
        private const int LimitToLoadMoreFreePoland = 200;
        /// <summary>
        /// The size of every AddPinMessage chunk sent on a load, and the paging batch size for
        /// premium users.
        /// </summary>
        private const int PremiumBatchSize = 50;
        /// <summary>
        /// Pair 1 belongs to the chunk loop inside OnAppearing and pair 2 to LoadBatchPackages. A
        /// new load sets the interrupted flag of a running loop, and the loop clears it when it
        /// stops.
        /// </summary>
        private bool _backgroundLoad1InProgress;
        private bool _backgroundLoad2InProgress;
        private bool _backgroundLoad1Interrupted;
        private bool _backgroundLoad2Interrupted;

        /// <summary>
        /// Set by a stopped loop. The next OnAppearing returns early on it, and the chunk loop does
        /// not start paging while it is set.
        /// </summary>
        private bool _interrupted;
        private bool _onAppearingInProgress;
        private int _pagingOffset;
        /// <summary>
        /// The number of background loops running, changed only with Interlocked.
        /// </summary>
        private int _backgroundLoadings;
        private List<Pin> _pins = new List<Pin>();
        /// <summary>
        /// Filled and cleared together with _pins. A HashSet makes the duplicate test in
        /// ProcessApiUpdate a lookup.
        /// </summary>
        private HashSet<object> _tags = new HashSet<object>();
        private bool _movedToRegion;
        internal bool SetupFilterInProcess;


        /// <summary>
        /// True from a clear through ClearPinsMessage or ClearMapFilterMessage until the next
        /// successful load. While it is true, ProcessApiUpdate ignores updates.
        /// </summary>
        private bool _wasClearedProgrammatically;


        private bool _isFilterEnabled;
        /// <summary>
        /// A user change is saved to SettingsSaver. When SetProperty returns false the value did
        /// not change, so nothing is saved.
        /// </summary>
        public bool IsFilterEnabled
        {
            get => _isFilterEnabled;
            set
            {
                if (SetProperty(ref _isFilterEnabled, value))
                {
                    if (!_changeProgramatically)
                    {
                        SettingsSaver.IsMapFilterEnabled = value;
                    }
                }
            }
        }


        private bool _isFilterButtonEnabled;
        public bool IsFilterButtonEnabled
        {
            get => _isFilterButtonEnabled;
            set => SetProperty(ref _isFilterButtonEnabled, value);
        }
        

        private bool _loadCompleted;
        public bool LoadCompleted
        {
            get => _loadCompleted;
            set => SetProperty(ref _loadCompleted, value);
        }
        
        /// <summary>
        /// True only while OnAppearing copies the saved filter state into IsFilterEnabled.
        /// </summary>
        private bool _changeProgramatically;
        private Position? _position;
        public Position? Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }


        private string _address;
        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }


        private bool _showOlxBanner;
        public bool ShowOlxBanner
        {
            get => _showOlxBanner;
            set => SetProperty(ref _showOlxBanner, value);
        }

        private bool _showSetupFilter;
        public bool ShowSetupFilter
        {
            get => _showSetupFilter;
            set => SetProperty(ref _showSetupFilter, value);
        }

        private bool _showSubDistrictsButton;
        public bool ShowSubDistrictsButton
        {
            get => _showSubDistrictsButton;
            set => SetProperty(ref _showSubDistrictsButton, value);
        }

        /// <summary>
        /// When set, the next OnAppearing reloads even with pins on the map or a Position given,
        /// and clears it again.
        /// </summary>
        public bool JustSetMapFilter { get; set; }

        /// <summary>
        /// Static, so only one MapPageViewModel instance at a time loads; OnAppearing waits on it
        /// before the first fetch.
        /// </summary>
        private static readonly SemaphoreSlim MapLocker = new SemaphoreSlim(1);
        /// <summary>
        /// 1 while this instance holds MapLocker, so that only the holder releases it, and only once.
        /// </summary>
        private int _holdsMapLocker;

        /// <summary>
        /// Cuts the list into consecutive chunks of chunkSize, with the last chunk holding the
        /// remainder. An empty list gives no chunks. chunkSize must be positive, or the loop never
        /// moves forward.
        /// </summary>
        internal static IEnumerable<List<Pin>> SplitList(List<Pin> pins, int chunkSize)
        {
            var list = new List<List<Pin>>();

            // Example: 7 pins with a chunkSize of 3 give GetRange(0, 3), GetRange(3, 3) and
            // GetRange(6, 1).
            for (var i = 0; i < pins.Count; i += chunkSize)
            {
                list.Add(pins.GetRange(i, Math.Min(chunkSize, pins.Count - i)));
            }

            return list;
        }


        /// <summary>
        /// Pages in more flats in the background. The fetch's return value is not read; progress is
        /// measured only from _tags, which grows through ProcessApiUpdate while the loop runs. The
        /// loop ends after two passes in a row with no new id, once the count nears LimitToLoad, or
        /// on a stop request.
        /// </summary>
        private void LoadBatchPackages(int batchSize)
        {
            Task.Run(async () =>
                          {
                              var sw = new Stopwatch();
                              sw.Start();
                              // 999 marks the first pass.
                              var tagsDelta = 999;
                              var tagsCount = _tags.Count;
                              var emptyBatches = 0;
                              Interlocked.Increment(ref _backgroundLoadings);
                              _backgroundLoad2InProgress = true;
                              App.SendMessage(new MapSpinnerMessage(true, true), GetType(), nameof(OnAppearing), 429);
                              // Example: with a LimitToLoad of 200 (a free user in Poland), paging
                              // stops once 190 ids are known. A free user outside Poland gets a
                              // single pass because of the break below.
                              while (emptyBatches < 2 && tagsCount < LimitToLoad - 10 )
                              {
                                  if (_backgroundLoad2Interrupted)
                                  {
                                      _backgroundLoad2Interrupted = false;
                                      _interrupted = true;
                                      App.SendMessage(new ClearPinsMessage
                                      {
                                          Interrupted = true
                                      }, GetType(), nameof(OnAppearing),437);
                                      Task.Run(async () =>
                                      {
                                          await Task.Delay(2000);
                                          OnAppearing(null);
                                      }).Forget();
                                      break;
                                  }
                                  App.BeginMethod(GetType(), nameof(OnAppearing), 447);
                                  await App.AppDataSource.GetFlatsAsync(_pagingOffset, true, batchSize, true);
                                  Thread.Sleep(batchSize * 3);
                                  // On the first pass tagsDelta becomes the whole current count
                                  // while tagsCount keeps the starting count. On later passes
                                  // tagsDelta is the growth since the previous pass, and tagsCount
                                  // moves up to the current count.
                                  if (tagsDelta == 999)
                                  {
                                      tagsDelta = _tags.Count;
                                  }
                                  else
                                  {
                                      tagsDelta = _tags.Count - tagsCount;
                                      tagsCount = _tags.Count;
                                  }
                                  // Example with a batch of 50 and 300 ids at the start: the first
                                  // pass fetches from offset 0 and sets the offset to 300. If the
                                  // second fetch adds 48 ids, 48 > 45 and the offset grows by 48
                                  // to 348; if it adds only 10, the offset grows by 50 to 350.
                                  if (_pagingOffset == 0)
                                  {
                                      _pagingOffset = tagsCount;
                                  }
                                  else
                                  {
                                      _pagingOffset += tagsDelta > batchSize - 5 ? tagsDelta : batchSize;
                                  }
                                  App.InMethod(GetType(),sw,nameof(OnAppearing), 473, tagsCount.ToString());
                                  Thread.Sleep(batchSize * 7);
                                  if (!App.IsPremiumUser && !App.IsPoland)
                                  {
                                      break;
                                  }
                                  // Two passes in a row with no new id end the loop; a single pass
                                  // that adds ids resets the count.
                                  if (tagsDelta == 0)
                                  {
                                      emptyBatches++;
                                  }
                                  else
                                  {
                                      emptyBatches = 0;
                                  }
                              }
                              Interlocked.Decrement(ref _backgroundLoadings);
                              _backgroundLoad2InProgress = false;
                              // Only the last loop still running sends the finished spinner state.
                              if (_backgroundLoadings == 0)
                              {
                                  App.SendMessage(new MapSpinnerMessage(true, false), GetType(), nameof(OnAppearing), 496);
                              }
                          }).Forget();
        }


        /// <summary>
        /// Each subscription is removed before it is added. Calling this on every appearance
        /// therefore leaves one handler per message for this instance.
        /// </summary>
        private void InitEventHandlers()
        {
            MessagingCenter.Unsubscribe<ApiUpdatesMessage>(this,App.MessageTypes.ApiUpdatesMessage.ToString());
            MessagingCenter.Subscribe<ApiUpdatesMessage>(this,App.MessageTypes.ApiUpdatesMessage.ToString(),ProcessApiUpdate);
            MessagingCenter.Unsubscribe<ClearPinsMessage>(this, nameof(ClearPinsMessage));
            // Empties the local lists, hides the filter-setup control and blocks ProcessApiUpdate
            // until the next load. A reload starts here only for a ReloadPage request that is not
            // marked Interrupted; an interrupted clear is followed by the loop's own delayed
            // OnAppearing.
            MessagingCenter.Subscribe<ClearPinsMessage>(this, nameof(ClearPinsMessage), message =>
             {
                 var sw = new Stopwatch();
                 sw.Start();
                 App.BeginOperation(GetType(),message.GetType(),nameof(OnAppearing),523);
                 
                 ClearPinsAndTags();
                 ShowSetupFilter = false;
                 _wasClearedProgrammatically = true;
                 if (message.ReloadPage && !message.Interrupted)
                 {
                     App.BeginInvokeOnMainThread(() =>
                     {
                         OnAppearing(null);
                         sw.Stop();
                         App.EndOperation(GetType(),message.GetType(), sw.ElapsedMilliseconds,nameof(OnAppearing),535);
                         sw = null;
                     }, GetType(), false, nameof(OnAppearing), 531);
                 }
                 else
                 {
                     sw.Stop();
                     App.EndOperation(GetType(),message.GetType(), sw.ElapsedMilliseconds,nameof(OnAppearing),542);
                     sw = null;
                 }
             });
            MessagingCenter.Unsubscribe<ClearMapFilterMessage>(this, nameof(ClearMapFilterMessage));
            // Deletes every stored polygon row and writes false to SettingsSaver directly,
            // bypassing the IsFilterEnabled property. The switch shows the new state on the next
            // OnAppearing, which copies the saved value in. The lambda is async, so the handler
            // returns at its first await and the rest runs afterwards.
            MessagingCenter.Subscribe<ClearMapFilterMessage>(this, nameof(ClearMapFilterMessage), async message =>
             {
                 var sw = new Stopwatch();
                 sw.Start();
                 App.BeginOperation(GetType(),message.GetType(),nameof(OnAppearing),552);
                 
                 ClearPinsAndTags();
                 _wasClearedProgrammatically = true;
                 var table = await LiteDbEngine.ReadTable<SqlItePosition>();
                 await App.DbInstance.RemoveMany(table);
                 App.DbInstance.SavedPolygonIsInited = false;
                 SettingsSaver.IsMapFilterEnabled = false;
                 sw.Stop();
                 App.EndOperation(GetType(),message.GetType(), sw.ElapsedMilliseconds,nameof(OnAppearing),563);
             });
            MessagingCenter.Unsubscribe<ActualizationNeededMessage>(this,
                                                                            App.MessageTypes.ActualizationNeededMessage.ToString());
            // Progress stays visible from an actualization request until its completion message
            // arrives.
            MessagingCenter.Subscribe<ActualizationNeededMessage>(this,
                                                                    App.MessageTypes.ActualizationNeededMessage.ToString(),
                                                                    message =>
                                                                    {
                                                                        App.BeginOperation(GetType(),message.GetType(),nameof(OnAppearing),570);
                                                                        ProgressVisibility = true;
                                                                    });
            MessagingCenter.Unsubscribe<ActualizationCompletedMessage>(this,
                                                                          App.MessageTypes.ActualizationCompletedMessage.
                                                                              ToString());
            MessagingCenter.Subscribe<ActualizationCompletedMessage>(this,
                                                                     App.MessageTypes.ActualizationCompletedMessage.
                                                                         ToString(),
                                                                     message =>
                                                                     {
                                                                         App.BeginOperation(GetType(),message.GetType(),nameof(OnAppearing),577);
                                                                         ProgressVisibility = false;
                                                                     });
        }
    }
}
