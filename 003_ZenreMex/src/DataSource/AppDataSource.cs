using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Messages;
using ZenreMex.Web;

namespace ZenreMex.DataSource
{
    /// <summary>
    /// The one data source the app holds (App.AppDataSource): flats, VK flats and news messages,
    /// each from its own source over the same server client. VK flats and news that arrive with
    /// a feed update (ApiUpdatesMessage) are passed on to their sources here.
    /// </summary>
    public class AppDataSource
    {
        private readonly FlatDataSource _flats;
        private readonly FlatVkDataSource _vkFlats;
        private readonly SystemMessagesDataSource _systemMessages;
        private readonly DataProvider _api;

        public AppDataSource(DataProvider api)
        {
            _api = api;
            _flats = new FlatDataSource(api);
            _vkFlats = new FlatVkDataSource(api);
            _systemMessages = new SystemMessagesDataSource(api);

            MessagingCenter.Subscribe<ApiUpdatesMessage>(this, nameof(ApiUpdatesMessage), async message =>
            {
                if (message.VkFlats != null && message.VkFlats.Count > 0)
                {
                    _vkFlats.LockExt();
                    foreach (var item in message.VkFlats)
                        await _vkFlats.ProcessVkItemAsync(item);
                    _vkFlats.ReleaseExt();
                }

                foreach (var id in message.ArchivedVkFlats ?? new List<string>())
                    await _vkFlats.ProcessArchivedVkItemAsync(id);

                foreach (var item in message.SystemMessages ?? new List<SystemMessage>())
                    await _systemMessages.ProcessSystemMessage(item);
            });
        }

        /// <summary>
        /// The update since the last one; one the user asked for (pull to refresh) runs also
        /// within five minutes of the last.
        /// </summary>
        public Task UpdateByLastKnownFlat(bool manualInvoked) => _flats.UpdateByLastKnownFlat(manualInvoked, manualInvoked);

        public Task ClearAllExceptFavorites() => _flats.ClearAllExceptFavorites();

        public Task<IEnumerable<FlatMobile>> GetFlatsAsync(int offset, bool forceRefresh = false, int limit = 9999, bool forMap = false) =>
            _flats.GetFlatsAsync(offset, forceRefresh, limit, forMap);

        public Task<List<FlatMobile>> GetFavoritesFlatsAsync() => _flats.GetFavoritesFlatsAsync();

        public FlatMobile GetFlat(string flatId) => _flats.GetFlat(flatId);

        public void ChangeLike(string flatId, bool value) => _flats.ChangeLike(flatId, value);

        public Task<FlatDetailsMobile> GetFlatDetailsAsync(string flatId) => _api.GetFlatDetailsAsync(flatId);

        public Task<ApiRelatedResponse> GetRelatedFlats(string phone) => _flats.GetRelatedFlats(phone);

        public Task<List<PriceRecord>> GetPriceHistory(string flatId) => _flats.GetPriceHistory(flatId);

        public FlatVk GetVkFlat(int ownerId) => _vkFlats.GetVkFlat(ownerId);

        public Task<List<FlatVk>> GetVkFlatsAsync(int offset, int maxCount) => _vkFlats.GetVkFlatsAsync(offset, maxCount);

        public Task<List<FlatVk>> GetVkFlatsAsync(string search) => _vkFlats.GetVkFlatsAsync(search);

        public Task<List<SystemMessage>> GetSystemMessagesAsync() => _systemMessages.GetSystemMessagesAsync();

        public void ClearData()
        {
            _flats.ClearData();
            _vkFlats.ClearData();
            _systemMessages.ClearData();
        }
    }
}
