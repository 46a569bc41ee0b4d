/*
 * Keeps an in-memory set of VK flat listings that is filled once from the local LiteDb table in
 * the background and then topped up from the server through the DataProvider. Readers poll
 * _isInited until that first load ends, then read the set under the per-type lock taken by
 * LockLocker and released by ReleaseLocker. Pages for the current region come from the cache,
 * newest first, and fall back to the server when the cache has nothing for the requested page. New
 * server listings go into the database and the set through ProcessVkItemAsync. Dispose clears
 * _isInited, so later readers wait again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.Web;

namespace ZenreMex.DataSource
{
    public class FlatVkDataSource : DataSourceCommon, IDisposable
    {
        /// <summary>
        /// ProcessVkItemAsync adds a listing only when no cached one shares its Id.
        /// </summary>
        private HashSet<FlatVk> FlatsVk { get; } = new HashSet<FlatVk>();

        #region Инициализация доступных сервисов к DataProvider-у.

        public FlatVkDataSource(DataProvider api) : base(api)
        {
            // Loading is started without being awaited, so the constructor returns before the
            // table is read; callers rely on polling _isInited instead.
            InitializeAsync().Forget();
        }

        #endregion

        #region Реализация.

        private async Task InitializeAsync()
        {
            try
            {
                LockLocker(GetType());
                foreach(var item in await DataBase.LiteDbEngine.ReadTable<FlatVk>())
                {
                    // The relative date text is computed once at load, and a null result becomes
                    // an empty string.
                    item.DatePostedRelative = item.DatePosted.ToRelativeTimeString() ?? "";
                    FlatsVk.Add(item);
                }

                if(!_isInited)
                {
                    _isInited = true;
                }
            }
            catch(Exception ex)
            {
                // A table that cannot be read still ends loading, so reads do not wait for ever and
                // go to the server for what is not cached.
                Log.E(this, nameof(InitializeAsync), ex);
                _isInited = true;
            }
            finally
            {
                ReleaseLocker(GetType());
            }
        }

        public async Task<List<FlatVk>> GetVkFlatsAsync(int offset, int maxCount)
        {
            // Polls every 20 ms until the first load has finished, whether it succeeded or not.
            while (!_isInited)
                await Task.Delay(TimeSpan.FromMilliseconds(20)).ConfigureAwait(false);

            LockLocker(GetType());
            // Takes cached listings of App.Region, newest first, and keeps the first maxCount;
            // offset is not applied yet. With offset 0 and maxCount 20 this is the whole first
            // page.
            var resultList = FlatsVk.Where(x => x.Region == App.Region).OrderByDescending(x => x.DatePosted).Take(maxCount).ToList();
            ReleaseLocker(GetType());
            if (resultList.Count == 0)
            {
                // When the region has nothing cached, the first server page is fetched.
                // ProcessVkItemAsync takes no lock of its own, so each listing is processed while
                // the lock is held here. Every returned listing is appended, with no maxCount cut.
                var apiResponse = await _api.GetVkFlatsAsync(0).ConfigureAwait(false);
                if (apiResponse != null && apiResponse.VkFlats.Any())
                {
                    LockLocker(GetType());
                    foreach(var item in apiResponse.VkFlats)
                        await ProcessVkItemAsync(item);
                    ReleaseLocker(GetType());
                    resultList.AddRange(apiResponse.VkFlats);
                }
            }

            // For later pages the first-page result is discarded, and the page is cut from the
            // cache with Skip(offset). With offset 20 and maxCount 20, cached items 21 to 40 are
            // returned.
            if (offset > 0)
            {
                LockLocker(GetType());
                resultList = FlatsVk.Where(x => x.Region == App.Region).OrderByDescending(x => x.DatePosted).Skip(offset).Take(maxCount).ToList();
                ReleaseLocker(GetType());
                // The server is asked when the cached page is empty or when offset reaches the
                // size of the whole set across all regions. With 30 cached listings and offset 30,
                // the server is called; if it returns nothing, the empty cached page is returned.
                if (!resultList.Any() || offset >= FlatsVk.Count)
                {
                    var apiResponse = await _api.GetVkFlatsAsync(offset).ConfigureAwait(false);
                    if (apiResponse != null && apiResponse.VkFlats.Any())
                    {
                        LockLocker(GetType());
                        foreach(var vkItem in apiResponse.VkFlats)
                            await ProcessVkItemAsync(vkItem);
                        ReleaseLocker(GetType());
                        return apiResponse.VkFlats;
                    }
                }
            }

            return resultList;
        }

        public async Task<List<FlatVk>> GetVkFlatsAsync(string search)
        {
            // Search goes straight to the server, and nothing found is cached or saved. The result
            // is null, not an empty list, when there is no response or no hit.
            var apiResponse = await _api.GetVkFlatsAsync(search);
            if (apiResponse != null && apiResponse.VkFlats.Any())
            {
                apiResponse.VkFlats.ForEach(flatVk => { flatVk.DatePostedRelative = flatVk.DatePosted.ToRelativeTimeString() ?? ""; });
                return apiResponse.VkFlats;
            }
            return null;
        }

        public FlatVk GetVkFlat(int ownerId)
        {
            LockLocker(GetType());
            // Returns the first cached listing with that owner id, or null; other listings by the
            // same owner are not returned.
            var result = FlatsVk.FirstOrDefault(x => x.OwnerId == ownerId);
            ReleaseLocker(GetType());
            return result;
        }

        public void ClearData()
        {
            LockLocker(GetType());
            FlatsVk.Clear();
            ReleaseLocker(GetType());
        }

        #endregion

        #region Вспомогательные.

        internal async Task ProcessVkItemAsync(FlatVk flatVk)
        {
            // Waits for the first load by polling every 100 ms.
            while (!_isInited)
                await Task.Delay(TimeSpan.FromMilliseconds(100)).ConfigureAwait(true);

            try
            {
                // True when the listing is new to the cache; only new listings
                // are saved and added.
                var isNew = FlatsVk.All(x => x.Id != flatVk.Id);
                if (isNew)
                {
                    flatVk.DatePostedRelative = flatVk.DatePosted.ToRelativeTimeString() ?? "";

                    // The database is checked separately, so a listing already stored but missing
                    // from the set is added to the set without being saved again.
                    var dbItem = await App.DbInstance.LookupVkFlatById(flatVk.Id);
                    if (dbItem == null)
                        await App.DbInstance.SaveNewInTable(flatVk);

                    FlatsVk.Add(flatVk);
                }
            }
            catch (Exception ex)
            {
                // A failure for one listing is logged with its id and swallowed, so the caller's
                // loop goes on with the next item.
                Log.E(this, "ProcessVkItem " + flatVk.Id, ex);
            }
        }

        /// <summary>
        /// Acts only when the cache holds a listing with that id; an unknown id changes nothing.
        /// </summary>
        public async Task ProcessArchivedVkItemAsync(string flatId)
        {
            while (!_isInited)
                await Task.Delay(TimeSpan.FromMilliseconds(100)).ConfigureAwait(false);

            LockLocker(GetType());
            try
            {
                var exists = FlatsVk.Any(x => x.Id == flatId);
                if (exists)
                {
                    var dbItem = await App.DbInstance.LookupVkFlatById(flatId);
                    if (dbItem != null)
                    {
                        await App.DbInstance.Remove(dbItem);
                    }

                    FlatsVk.Remove(dbItem);
                }
            }
            catch (Exception ex)
            {
                Log.E(this, "ProcessArchivedVkItem: " + flatId, ex);
            }
            finally
            {
                ReleaseLocker(GetType());
            }
        }

        /// <summary>
        /// Resetting the flag makes every later reader wait in its polling loop; only
        /// InitializeAsync, started from the constructor, sets it again.
        /// </summary>
        public void Dispose()
        {
            _isInited = false;
        }
        #endregion
    }
}
