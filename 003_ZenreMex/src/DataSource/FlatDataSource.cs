/*
 * Keeps an in-memory list of FlatMobile records in sync with the local LiteDB table and with
 * server responses, and serves filtered, sorted views of it to the rest of the app. The
 * constructor starts loading without awaiting; that load fills the list newest-first, may start
 * old-row cleanup and a server update, and subscribes to app messages and connectivity changes.
 * Server results go through ProcessApiResponse or ForceUpdate, which add new flats, replace
 * changed ones and delete archived ones in both memory and the database. Readers poll _isInited
 * before reading, and most operations on the shared list are bracketed by LockLocker and
 * ReleaseLocker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenreMex.DataBase;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Messages;
using ZenreMex.Messages.Map.Pins;
using ZenreMex.Messages.Services;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Web;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace ZenreMex.DataSource
{
    /// <summary>
    /// Implements IDisposable so that Dispose can remove the message subscriptions and connectivity
    /// handler that InitializeAsync registers; until then the instance keeps receiving them.
    /// </summary>
    public class FlatDataSource : DataSourceCommon, IDisposable
    {
        /// <summary>
        /// Becomes true when a load or update path finishes, including failed or throttled ones, so
        /// that the polling loops in GetFlatsAsync and GetFavoritesFlatsAsync stop waiting; Dispose
        /// sets it back to false.
        /// </summary>
        public bool IsInited => _isInited;

        /// <summary>
        /// Stops overlapping UpdateByLastKnownFlat runs: a call made while this is set returns at
        /// once and is not queued.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Set for the duration of ForceUpdate; AutoUpdate returns without calling the server while
        /// it is set.
        /// </summary>
        private bool _forceUpdateInProgress;
        /// <summary>
        /// Allows only one extra ForceUpdate from GetOrderedFlats per 15 seconds; a delayed task
        /// clears it, and while it is set the recursion in GetOrderedFlats ends after one more
        /// pass.
        /// </summary>
        private bool _isForceReloadOnEmptyResult;
        /// <summary>
        /// Id checks in ProcessNewItem and AddFlat keep this list free of repeated Ids, and the
        /// GroupBy in GetOrderedFlats drops any repeats that remain. Insertion order does not
        /// matter to readers, because every read sorts the list.
        /// </summary>
        private SynchronizedCollection<FlatMobile> Flats { get; set; } = new SynchronizedCollection<FlatMobile>();

        /// <summary>
        /// InitializeAsync is async void and is not awaited, so the constructor returns before any
        /// data is loaded.
        /// </summary>
        public FlatDataSource(DataProvider api) : base(api)
        {
            InitializeAsync();
        }

        /// <summary>
        /// Deletes from the database every flat that is neither MustBeShown nor IsLiked, then
        /// empties the whole in-memory list, favorites included. It then reloads from the database
        /// with skipApiCall true, so the remaining rows come back without a server request.
        /// </summary>
        public async Task ClearAllExceptFavorites()
        {
            LockLocker(GetType(), nameof(ClearAllExceptFavorites), 32, 3000);

            // .Result blocks this thread until the table read completes.
            var notFavorites = DataBase.LiteDbEngine.ReadTable<FlatMobile>().Result
                .Where(item => !item.MustBeShown && !item.IsLiked)
                .ToArray();

            await App.DbInstance.RemoveMany(notFavorites).ConfigureAwait(false);

            Flats.Clear();

            ReleaseLocker(GetType(), nameof(ClearAllExceptFavorites), 36);

            // Not awaited, so this method returns before the list is filled again. Re-running
            // initialization does not add duplicate handlers, because InitializeAsync unsubscribes
            // before it subscribes.
            InitializeAsync(true);
        }

        /// <summary>
        /// Exceptions are caught inside because async void gives callers no task to observe. It
        /// loads rows, decides whether to request a server update, then always registers the
        /// message and connectivity handlers, even after a failed load.
        /// </summary>
        private async void InitializeAsync(bool skipApiCall = false)
        {
            var locked = false;
            try
            {
                var flatsWereLoaded = false;

                Log.I(this, "FlatsDataSource Init");

                // Reads the table before taking the locker, so the database read does not hold it.
                var flats = await LiteDbEngine.ReadTable<FlatMobile>();

                LockLocker(GetType(), nameof(InitializeAsync), 51, 3000);
                locked = true;

                // Adds rows newest DateParsed first; flatsWereLoaded records whether the table had
                // at least one row.
                foreach (var f in flats.OrderByDescending(x => x.DateParsed))
                {
                    if (!flatsWereLoaded) flatsWereLoaded = true;

                    // ToRelativeTimeString may return null, and Mined then gets an empty string.
                    f.Mined = f.DateParsed.ToRelativeTimeString() ?? "";
                    Flats.Add(f);
                }

                // When rows exist, the locker is released early so that the cleanup and update
                // started below can take it. In the foreground, cleanup runs on a pool thread and
                // the update is awaited with ignoreTimePenalty true. That update then sets
                // _isInited. In the background or with an empty table, the source is marked
                // initialized at once.
                if (flatsWereLoaded)
                {
                    ReleaseLocker(GetType(), nameof(InitializeAsync), 66);
                    locked = false;

                    if (!SettingsSaver.IsInBackground)
                    {
                        Task.Run(async () =>
                        {
                            await ClearOldFlats();
                        }).Forget();

						if (!skipApiCall)
							await UpdateByLastKnownFlat(false, true).ConfigureAwait(false);
					}
					else
					{
						if (!_isInited) _isInited = true;
					}
                }
                else
                {
                    if (!_isInited) _isInited = true;
                }
            }
            catch (KeyNotFoundException)
            {
                SettingsSaver.DbWasDropped = true;
                DependencyService.Get<ISqLite>().DropDataBaseFileAndExit();
            }
            catch (Exception e)
            {
                Log.E(e, nameof(InitializeAsync), e);
            }
            finally
            {
                // Releases only when the locker is still held, which is when the table was empty
                // or an exception was thrown after locking.
                if (locked)
                    ReleaseLocker(GetType(), nameof(InitializeAsync), 102);
            }

            // Each subscription is removed before it is added, so running this method again leaves
            // one handler per message type.
            MessagingCenter.Unsubscribe<AutoUpdateMessage>(this, AutoUpdateMessage.Key);
            // A normal auto-update message runs AutoUpdate. A forced one runs ForceUpdate from
            // offset 0 with limit 0. Both are timed and reported through BeginOperation and
            // EndOperation.
            MessagingCenter.Subscribe<AutoUpdateMessage>(this, AutoUpdateMessage.Key, async message =>
            {
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                App.BeginOperation(GetType(), message.GetType());

                if (!message.IsFromForceRefresh)
                {
                    await AutoUpdate().ConfigureAwait(false);
                }
                else
                {
                    await ForceUpdate(0, 0).ConfigureAwait(false);
                }

                sw.Stop();

                App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds);
            });

            MessagingCenter.Unsubscribe<ResetHiddenMessage>(this, ResetHiddenMessage.Key);
            // Clears Hidden on every hidden flat, iterating over a ToArray snapshot; only the
            // in-memory objects are changed here.
            MessagingCenter.Subscribe<ResetHiddenMessage>(this, ResetHiddenMessage.Key, message =>
            {
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                App.BeginOperation(GetType(), message.GetType());
                foreach (var f in Flats.Where(x=>x.Hidden).ToArray())
                {
                    f.Hidden = false;
                }
                sw.Stop();

                App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds);
            });

            MessagingCenter.Unsubscribe<AdOpenedMessage>(this, AdOpenedMessage.Key);
            // Marks the flat with the message's FlatId as Viewed and saves it, holding the locker
            // across the await. An Id not in the list is ignored.
            MessagingCenter.Subscribe<AdOpenedMessage>(this, AdOpenedMessage.Key, async message =>
           {
               var sw = new System.Diagnostics.Stopwatch();
               sw.Start();

               App.BeginOperation(GetType(), message.GetType());

               LockLocker(GetType(), nameof(InitializeAsync));

               var flat = Flats.FirstOrDefault(x => x.Id == message.FlatId);
               if (flat != null)
               {
                   flat.Viewed = true;
                   await App.DbInstance.SaveChangesInTable(flat);
               }

               ReleaseLocker(GetType(), nameof(InitializeAsync));

               sw.Stop();

               App.EndOperation(GetType(), message.GetType(), sw.ElapsedMilliseconds);
           });

            // Removing the handler before adding it keeps exactly one ConnectivityChanged handler
            // registered.
            CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;

            // Only on a fresh start (not a wake from sleep) and when server calls are allowed:
            // after a 3-second delay, asks the app to start the auto-update task and refresh the
            // view.
            if (!App.WasSleeping && !skipApiCall)
            {
                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(3));

                    App.SendMessage(new StartAutoUpdateTaskMessage(), GetType());
                    App.SendMessage(new StartRefreshViewMessage(), GetType());
                }).Forget();
            }

            Log.I(this, "FlatsDataSource Init finished");
        }

        /// <summary>
        /// Reacts only when the connection comes back. It uses default arguments, so the
        /// five-minute throttle in UpdateByLastKnownFlat applies and an update soon after the last
        /// one is skipped.
        /// </summary>
        private void ConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
        {
            if (!args.IsConnected) return;

            UpdateByLastKnownFlat().Forget();
        }

        /// <summary>
        /// Fetches the latest flats from the server, merges them with ProcessApiResponse and
        /// broadcasts the result. After the first session, a call within five minutes of
        /// LastUpdated is skipped unless ignoreTimePenalty is true. For example, with LastUpdated
        /// at 10:00, a call at 10:03 (3 minutes, less than 5) returns early, and a call at 10:06
        /// goes ahead.
        /// </summary>
        internal async Task UpdateByLastKnownFlat(bool manualInvoked = false, bool ignoreTimePenalty = false)
        {
            if (_isUpdating) return;

            _isUpdating = true;

            // The clock is shifted by SecondsOffset before it is compared with the stored
            // LastUpdated.
            var now = DateTime.UtcNow.AddSeconds(SettingsSaver.SecondsOffset);

            if (SettingsSaver.SessionsCount != 0)
            {
                if ((now - SettingsSaver.LastUpdated).TotalMinutes < 5)
                {
                    if (!_isInited && !ignoreTimePenalty) _isInited = true;

                    _isUpdating = false;

                    if (!ignoreTimePenalty) return;
                }
            }

            // Announces the start of the network call; the matching false message goes out right
            // after it returns, whatever the result.
            App.SendMessage(new IsRefreshingMessage(true), GetType());

            var apiResponse = await _api.GetFlatsAsync(false, 0, false, 0).ConfigureAwait(false);

            App.SendMessage(new IsRefreshingMessage(false), GetType());

            // A null response counts as a failed fetch: nothing is merged, but the source is
            // marked initialized so that waiting readers continue.
            if (apiResponse == null)
            {
                _isUpdating = false;

                if (!_isInited) _isInited = true;

                return;
            }

            await ProcessApiResponse(apiResponse).ConfigureAwait(false);

            if (!_isInited)
                _isInited = true;

            // The broadcast message carries at most the first 1000 archived Ids.
            if (apiResponse.ArchivedFlats.Count > 1000)
                apiResponse.ArchivedFlats = apiResponse.ArchivedFlats.Take(1000).ToList();

            App.SendMessage(new ApiUpdatesMessage
            {
                NewFlats = apiResponse.NewFlats,
                ArchivedFlats = apiResponse.ArchivedFlats,
                FixedFlats = apiResponse.FixedFlats,
                VkFlats = apiResponse.VkFlats,
                ArchivedVkFlats = apiResponse.ArchivedFlatsVk,
                SystemMessages = apiResponse.SystemMessages
            }, GetType());

            _isUpdating = false;
        }

        /// <summary>
        /// Runs the rent, sale and VK removals in that order against one snapshot of the table. The
        /// snapshot is read synchronously through .Result, and ArchiveTermLong days before local
        /// now is the cutoff for sale and VK rows.
        /// </summary>
        private static async Task ClearOldFlats()
        {
            var minAllowedDateLong = DateTime.Now.AddDays(-GlobalSettings.ArchiveTermLong);
            var allFlats = LiteDbEngine.ReadTable<FlatMobile>().Result.ToArray();

            await RemoveRentFlats(allFlats);
            await RemoveSaleFlats(allFlats, minAllowedDateLong);
            await RemoveVkFlats(minAllowedDateLong);
        }

        private static async Task RemoveVkFlats(DateTime minAllowedDateLong)
        {
            var allVkFlats = LiteDbEngine.ReadTable<FlatVk>().Result.ToArray();

            // VK rows older than the cutoff are removed whatever their state; this class has no
            // like or shown flag check for them.
            var oldVkFlats = allVkFlats.Where(item => item.DatePosted < minAllowedDateLong).ToArray();
            await App.DbInstance.RemoveMany(oldVkFlats).ConfigureAwait(false);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a sale flat is removed when it is older than the
        /// cutoff, or at any age when it is neither MustBeShown nor liked. With a 30-day term, a
        /// liked flat parsed 40 days ago is removed, and an unliked, not-shown flat parsed
        /// yesterday is removed too.
        /// </summary>
        private static async Task RemoveSaleFlats(FlatMobile[] allFlats, DateTime minAllowedDateLong)
        {
            var saleFlats = allFlats
                .Where(item => item != null && (item.DateParsed < minAllowedDateLong || !item.MustBeShown && !item.IsLiked) &&
                               item.AdType == AdType.Sale)
                .ToArray();

            await App.DbInstance.RemoveMany(saleFlats).ConfigureAwait(false);
        }

        /// <summary>
        /// Same rule as RemoveSaleFlats for rent flats, but with ArchiveTermDays as the cutoff.
        /// </summary>
        private static async Task RemoveRentFlats(FlatMobile[] allFlats)
        {
            var minAllowedDate = DateTime.Now.AddDays(-GlobalSettings.ArchiveTermDays);
            var rentFlats = allFlats.Where(item => item != null && (item.DateParsed < minAllowedDate ||
                                                                    !item.MustBeShown && !item.IsLiked) &&
                                                   item.AdType == AdType.Rent).ToArray();

            await App.DbInstance.RemoveMany(rentFlats).ConfigureAwait(false);
        }

        /// <summary>
        /// Periodic update that does nothing while ForceUpdate runs. Its broadcast leaves NewFlats
        /// unset, and any exception is logged without being rethrown.
        /// </summary>
        private async Task AutoUpdate()
        {
            try
            {
                if (_forceUpdateInProgress) return;

                var apiResponse = await _api.GetFlatsAsync(false, 0, true, 0).ConfigureAwait(false);

                if (apiResponse != null)
                {
                    await ProcessApiResponse(apiResponse);

                    App.SendMessage(new ApiUpdatesMessage
                    {
                        ArchivedFlats = apiResponse.ArchivedFlats,
                        FixedFlats = apiResponse.FixedFlats,
                        VkFlats = apiResponse.VkFlats,
                        ArchivedVkFlats = apiResponse.ArchivedFlatsVk,
                        SystemMessages = apiResponse.SystemMessages
                    }, GetType());
                }

                if (!_isInited) _isInited = true;
            }
            catch (Exception ex)
            {
                Log.E(this, ex.Message, ex);
            }
        }

        /// <summary>
        /// Drops the FlatMobile index before the bulk changes. New and fixed flats are handled
        /// under the locker before this method returns. Archived removals and index recreation run
        /// in a background task that takes the locker again, so they may finish after this method
        /// returns.
        /// </summary>
        internal async Task ProcessApiResponse(ApiFlatsResponse apiResponse)
        {
            LockLocker(GetType(), nameof(ProcessApiResponse), 345);

            App.DbInstance.DropIndex<FlatMobile>();

            App.Ad = apiResponse.Ad;

            if (apiResponse.NewFlats.Any())
            {
                foreach (var item in apiResponse.NewFlats)
                {
                    ProcessNewItem(item);
                }
            }

            if (apiResponse.FixedFlats.Any())
            {
                foreach (var item in apiResponse.FixedFlats.ToArray())
                {
                    await ProcessFixedFlat(item, true);
                }
            }

            Task.Run(async () =>
            {
                LockLocker(GetType(), nameof(ProcessApiResponse));

                if (apiResponse.ArchivedFlats.Any())
                {
                    foreach (var item in apiResponse.ArchivedFlats.ToArray())
                    {
                        await ProcessArchivedItem(item);
                    }
                }

                App.DbInstance.CreateIndex<FlatMobile>();

                ReleaseLocker(GetType(), nameof(ProcessApiResponse));
            }).Forget();

            ReleaseLocker(GetType(), nameof(ProcessApiResponse));
        }

        /// <summary>
        /// Returns true only when the Id was not yet in memory. The flat is added to memory at
        /// once, while the database insert runs on a pool thread and is skipped if a row with that
        /// Id already exists. Returns false for a known Id or when an exception is logged.
        /// </summary>
        private bool ProcessNewItem(FlatMobile newItem)
        {
            try
            {
                if (Flats.All(x => x.Id != newItem.Id))
                {
                    Task.Run(async () =>
                    {
                        // Creates the database instance when it is missing.
                        if (App.DbInstance == null) App.DbInstance = LiteDbEngine.GetInstance(true);

                        var existed = await App.DbInstance.LookupFlatById(newItem.Id);

                        if (existed == null) await App.DbInstance.SaveNewInTable(newItem);
                    }).Forget();

                    Flats.Add(newItem);

                    return true;
                }
            }
            catch (Exception e)
            {
                Log.E(this, "ProcessNewItem: " + newItem.Id, e);
            }

            return false;
        }

        /// <summary>
        /// Removes an archived flat only when its Id is both in memory and in the database. It then
        /// deletes it from both and returns true. An Id found in memory but not in the database is
        /// left in memory.
        /// </summary>
        internal async Task<bool> ProcessArchivedItem(string archivedId)
        {
            var removed = false;
            try
            {
                if (Flats.Any(x => x.Id == archivedId))
                {
                    var archivedFlat = await App.DbInstance.LookupFlatById(archivedId);

                    if (archivedFlat != null)
                    {
                        removed = true;

                        await App.DbInstance.Remove(archivedFlat);

                        Flats.Remove(Flats.FirstOrDefault(x => x.Id == archivedId));
                    }
                }
            }
            catch (Exception e)
            {
                Log.E(this, $"ProcessArchivedItem {archivedId}", e);
            }

            return removed;
        }

        /// <summary>
        /// Replaces a changed flat only when its Id exists in memory and in the database; otherwise
        /// nothing changes. For server data, user state (note, like, viewed flags, DateParsed and
        /// Mined) is carried over from the stored row. Source and SiteId are parsed from the Id
        /// split on '_': the first part must name a FlatSource member and the second must be an
        /// integer, or the parse throws to the caller.
        /// </summary>
        public async Task ProcessFixedFlat(FlatMobile fixedFlat, bool fromApiResponse = false)
        {
            if (Flats.Any(x => x.Id == fixedFlat.Id))
            {
                var existed = await App.DbInstance.LookupFlatById(fixedFlat.Id);

                if (existed != null)
                {
                    if (fromApiResponse)
                    {
                        fixedFlat.Mined = existed.DateParsed.ToRelativeTimeString() ?? "";

                        fixedFlat.UserNote = existed.UserNote;
                        var idParts = fixedFlat.Id.Split('_');
                        fixedFlat.Source = (FlatSource)Enum.Parse(typeof(FlatSource), idParts[0]);
                        fixedFlat.SiteId = Int32.Parse(idParts[1]);

                        fixedFlat.IsLiked = existed.IsLiked;
                        fixedFlat.IsAdViewed = existed.IsAdViewed;
                        fixedFlat.Viewed = existed.Viewed;
                        fixedFlat.DateParsed = existed.DateParsed;
                    }

                    // Deletes and re-inserts the row rather than updating it, and swaps the
                    // in-memory object for the new one.
                    await App.DbInstance.Remove(existed);

                    Flats.Remove(Flats.FirstOrDefault(x => x.Id == fixedFlat.Id));
                    Flats.Add(fixedFlat);
                    await App.DbInstance.SaveNewInTable(fixedFlat);
                }
                else
                {
                    Log.D(this, $"Fixed flat {fixedFlat.Id} was not found in DB, ignored");
                }
            }
        }

        /// <summary>
        /// Adds to memory only when no flat has this Id; nothing is written to the database.
        /// </summary>
        public void AddFlat(FlatMobile flat)
        {
            LockLocker(GetType(), nameof(AddFlat));


            if (Flats.All(x => x.Id != flat.Id))
                Flats.Add(flat);

            ReleaseLocker(GetType(), nameof(AddFlat));
        }

        /// <summary>
        /// Fetches synchronously through GetFlats with the given paging. Only flats that
        /// ProcessNewItem actually added go into the broadcast. Fixed and archived flats are
        /// applied only when App.IsShort is set, and the flag is cleared on both branches so that
        /// AutoUpdate can resume.
        /// </summary>
        private async Task ForceUpdate(int offset, int limit = 0, bool forMap = false)
        {
            _forceUpdateInProgress = true;

            if (App.ForceRefresh) App.ForceRefresh = false;

            var apiResponse = _api.GetFlats(true, offset, false, forMap, limit);

            if (apiResponse != null && apiResponse.NewFlats.Any())
            {
                LockLocker(GetType(), nameof(ForceUpdate));

                App.Ad = apiResponse.Ad;

                var processed = new List<FlatMobile>();

                foreach (var item in apiResponse.NewFlats)
                {
                    if (ProcessNewItem(item)) processed.Add(item);
                }

                ReleaseLocker(GetType(), nameof(ForceUpdate));

                App.SendMessage(new ApiUpdatesMessage
                {
                    NewFlats = processed,
                    VkFlats = apiResponse.VkFlats,
                    SystemMessages = apiResponse.SystemMessages
                }, GetType());

                _forceUpdateInProgress = false;
            }
            else _forceUpdateInProgress = false;

            // Fixed and archived items are processed only in IsShort mode; otherwise the method
            // ends here.
            if (!App.IsShort) return;

            if (apiResponse != null && apiResponse.FixedFlats.Any())
            {
                foreach (var item in apiResponse.FixedFlats.ToArray())
                {
                    await ProcessFixedFlat(item, true);
                }
            }

            if (apiResponse != null && apiResponse.ArchivedFlats.Any())
            {
                LockLocker(GetType(), nameof(ForceUpdate));

                if (apiResponse.ArchivedFlats.Any())
                {
                    foreach (var item in apiResponse.ArchivedFlats.ToArray())
                    {
                        await ProcessArchivedItem(item);
                    }
                }

                App.DbInstance.CreateIndex<FlatMobile>();

                ReleaseLocker(GetType(), nameof(ForceUpdate));
            }
        }

        /// <summary>
        /// Polls once a second until initialized. In normal mode it returns liked, visible flats of
        /// the current App.AdType, newest first. In IsShort mode it returns liked, visible, active
        /// flats ordered by Rank, highest first.
        /// </summary>
        public async Task<List<FlatMobile>> GetFavoritesFlatsAsync()
        {
            while (!_isInited)
                await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);

            LockLocker(GetType(), nameof(GetFavoritesFlatsAsync));

            var favorites = !App.IsShort
                ? Flats.Where(f => f.IsLiked && !f.Hidden && f.AdType == App.AdType).
                    OrderByDescending(x => x.DateParsed).ToList()
                : Flats.Where(f => f.IsLiked && !f.Hidden && f.IsActive).
                    OrderByDescending(x => x.Rank).ToList();

            // If no favorites were found but the saved Likes string is not empty, the likes are
            // restored from its '$'-separated Ids, each flat is saved, and the query runs again.
            // "a$b$" splits into "a", "b" and a trailing empty entry, and the empty entry matches
            // no flat.
            if (favorites.Count == 0 && SettingsSaver.Likes.Length > 0)
            {
                var likedIds = SettingsSaver.Likes.Split('$');

                foreach (var likedId in likedIds)
                {
                    var flat = Flats.FirstOrDefault(x => x.Id == likedId);

                    if (flat != null)
                    {
                        flat.IsLiked = true;
                        Flats.Remove(flat);
                        Flats.Add(flat);

                        await App.DbInstance.SaveChangesInTable(flat);
                    }
                }
                favorites = !App.IsShort ? Flats.Where(f => f.IsLiked && !f.Hidden && f.AdType == App.AdType).
                    OrderByDescending(x => x.DateParsed).ToList() : Flats.Where(f => f.IsLiked && !f.Hidden && f.IsActive).
                    OrderByDescending(x => x.Rank).ToList();
            }

            ReleaseLocker(GetType(), nameof(GetFavoritesFlatsAsync));

            return favorites;
        }

        /// <summary>
        /// Waits in 30 ms steps until the source is initialized and no other call holds _isBusy,
        /// then sets _isBusy so that calls run one at a time. With forceRefresh it first runs
        /// ForceUpdate; if forMap is also set, it returns an empty list.
        /// </summary>
        public async Task<IEnumerable<FlatMobile>> GetFlatsAsync(int offset, bool forceRefresh = false, int limit = 9999, bool forMap = false)
        {
            while (!_isInited || _isBusy) await Task.Delay(TimeSpan.FromMilliseconds(30)).ConfigureAwait(false);

            _isBusy = true;

            var result = new List<FlatMobile>();
            if (forceRefresh)
            {
                await ForceUpdate(offset, limit, forMap).ConfigureAwait(false);
                if (!forMap)
                    result = await GetOrderedFlats();
            }
            else
            {
                result = await GetOrderedFlats();
            }

            ReleaseLocker(GetType(), nameof(GetFlatsAsync));

            _isBusy = false;

            return result;

            // Builds one page of flats. Filtering, sorting, Skip and Take run first, and GroupBy
            // by Id runs after paging, so a page can be shorter than limit. For example, offset 20
            // with limit 20 takes sorted items 21 to 40, and then any repeated Ids among them are
            // dropped.
            async Task<List<FlatMobile>> GetOrderedFlats()
            {
                LockLocker(GetType(), nameof(GetFlatsAsync));

                var ordered = new List<FlatMobile>();

                // Recreates the list and starts loading again. The locker is released around the
                // call because InitializeAsync takes the same locker.
                if (Flats == null)
                {
                    Flats = new SynchronizedCollection<FlatMobile>();
                    ReleaseLocker(GetType(), nameof(GetFlatsAsync));
                    InitializeAsync();
                    LockLocker(GetType(), nameof(GetFlatsAsync));
                }

                // IsShort mode ignores SortType and the date and coordinate filters, and sorts by
                // Rank.
                if (App.IsShort)
                {
                    return Flats.Where(f => f.MustBeShown && f.IsActive).
                        OrderByDescending(x => x.Rank).ToList()
                        .Skip(offset).Take(limit)
                        .GroupBy(f => f.Id).Select(g => g.FirstOrDefault()).ToList();
                }

                switch (App.SortType)
                {
                    case SortType.Date:
                        ordered = Flats.ToArray().Where(f => f.MustBeShown && f.DateInFilter && f.HasCoordinates(forMap)).
                            OrderByDescending(x => x.DateParsed)
                            .Skip(offset).Take(limit)
                            .GroupBy(f => f.Id).Select(g => g.FirstOrDefault()).ToList();
                        break;
                    // The price sorts order by the sum of PriceByn and Czynsz.
                    case SortType.PriceAscending:
                        ordered = Flats.ToArray().Where(f => f.MustBeShown && f.DateInFilter && f.HasCoordinates(forMap)).
                            OrderBy(x => x.PriceByn + x.Czynsz)
                            .Skip(offset).Take(limit)
                            .GroupBy(f => f.Id).Select(g => g.FirstOrDefault()).ToList();
                        break;
                    case SortType.PriceDescending:
                        ordered = Flats.ToArray().Where(f => f.MustBeShown && f.DateInFilter && f.HasCoordinates(forMap)).
                            OrderByDescending(x => x.PriceByn + x.Czynsz)
                            .Skip(offset).Take(limit)
                            .GroupBy(f => f.Id).Select(g => g.FirstOrDefault()).ToList();
                        break;
                }

                // Premium users get the page as it is. For other users, if the page has fewer than
                // 10 items, the method fetches 40 more starting at the skipped-fresh count and
                // builds the page again. For example, a page of 4 with SkipCount 25 runs
                // ForceUpdate(25, 40). The flag set below makes the recursive call return whatever
                // it builds.
                if (App.IsPremiumUser) return ordered;

                try
                {
                    // If counting throws, the exception is swallowed and SkipCount keeps its
                    // previous value.
                    App.SkipCount = Flats.Count(x => x.IsFreshButSkipped);
                }
                catch { }

                if (_isForceReloadOnEmptyResult || ordered.Count >= 10) return ordered;

                _isForceReloadOnEmptyResult = true;

                ReleaseLocker(GetType(), nameof(GetFlatsAsync));

                await ForceUpdate(App.SkipCount, 40);

                Task.Run(async () =>
                {
                    await Task.Delay(15000);
                    _isForceReloadOnEmptyResult = false;
                }).Forget();

                return await GetOrderedFlats();
            }
        }

        /// <summary>
        /// Sets the like flag, moves the flat to the end of the list, and rewrites the saved Likes
        /// string from every liked flat, each Id followed by '$'. Liked "a" and "b" give "a$b$". An
        /// unknown Id changes nothing, and the database is not written here.
        /// </summary>
        public void ChangeLike(string flatId, bool value)
        {
            LockLocker(GetType(), nameof(ChangeLike));

            var flat = Flats.FirstOrDefault(f => f.Id == flatId);

            if (flat != null)
            {
                flat.IsLiked = value;
                Flats.Remove(flat);
                Flats.Add(flat);

                var likesBuilder = new System.Text.StringBuilder();
                foreach (var item in Flats.Where(x=>x.IsLiked))
                {
                    likesBuilder.Append(item.Id + "$");
                }

                SettingsSaver.Likes = likesBuilder.ToString();
            }

            ReleaseLocker(GetType(), nameof(ChangeLike));
        }

        /// <summary>
        /// Returns the earliest DateParsed in memory. Min over an empty sequence of DateTime throws
        /// InvalidOperationException, so the list must hold at least one flat.
        /// </summary>
        public DateTime GetFirstKnownFlatDate()
        {
            return Flats.Min(f => f.DateParsed);
        }

        /// <summary>
        /// Passes the phone straight to the API and returns its response as is.
        /// </summary>
        public async Task<ApiRelatedResponse> GetRelatedFlats(string phone)
        {
            return await _api.GetRelatedFlatsAsync(phone);
        }

        /// <summary>
        /// Passes the flat Id straight to the API and returns the price records it gives back.
        /// </summary>
        public async Task<List<PriceRecord>> GetPriceHistory(string flatId)
        {
            return await _api.GetPriceHistoryAsync(flatId);
        }

        /// <summary>
        /// Returns null when no flat in memory has this Id.
        /// </summary>
        public FlatMobile GetFlat(string flatId)
        {
            LockLocker(GetType(), nameof(GetFlat));

            var result = Flats.FirstOrDefault(x => x.Id == flatId);

            ReleaseLocker(GetType(), nameof(GetFlat));

            return result;
        }

        /// <summary>
        /// Empties only the in-memory list; database rows stay in place.
        /// </summary>
        public void ClearData()
        {
            LockLocker(GetType(), nameof(ClearData));

            Flats.Clear();

            ReleaseLocker(GetType(), nameof(ClearData));
        }

        /// <summary>
        /// Resetting _isInited makes later readers wait again. Message handlers and the
        /// connectivity handler are removed, but the in-memory list is left as it is.
        /// </summary>
        public void Dispose()
        {
            _isInited = false;
            MessagingCenter.Unsubscribe<AutoUpdateMessage>(this, AutoUpdateMessage.Key);
            MessagingCenter.Unsubscribe<ResetHiddenMessage>(this, ResetHiddenMessage.Key);
            MessagingCenter.Unsubscribe<AdOpenedMessage>(this, AdOpenedMessage.Key);
            CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;
        }
    }
}
