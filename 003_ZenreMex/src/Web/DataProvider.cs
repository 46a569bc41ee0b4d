using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Bravetec.Common.Core.Entities.Enums;
using Newtonsoft.Json;
using ZenreMex.Entities;
using ZenreMex.Entities.Base;
using ZenreMex.Utils;

namespace ZenreMex.Web
{
    /// <summary>
    /// Client of the app's server. Feed requests carry the region, deal type and, unless a full
    /// page is asked, the server time of the last update; the answer's X-Server-Time header then
    /// gives SettingsSaver.SecondsOffset and becomes SettingsSaver.LastUpdated (for a full page
    /// only when there was none). Failed requests return null (0 for the course).
    /// </summary>
    public class DataProvider
    {
        /// <summary>
        /// The server: the ZENREMEX_SERVER environment variable, else http://127.0.0.1:5080/.
        /// Always ends with "/".
        /// </summary>
        public static string BaseAddress { get; set; } =
            (Environment.GetEnvironmentVariable("ZENREMEX_SERVER") is string server && server.Length > 0
                ? server
                : "http://127.0.0.1:5080/").TrimEnd('/') + "/";

        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// fullPage asks every listing rather than those since the last update; autoUpdate marks
        /// the periodic call and changes nothing in the request.
        /// </summary>
        public Task<ApiFlatsResponse> GetFlatsAsync(bool fullPage, int offset, bool autoUpdate, int limit) =>
            GetFeedAsync(fullPage, offset, false, limit);

        public ApiFlatsResponse GetFlats(bool fullPage, int offset, bool autoUpdate, bool forMap, int limit) =>
            Task.Run(() => GetFeedAsync(fullPage, offset, forMap, limit)).GetAwaiter().GetResult();

        private async Task<ApiFlatsResponse> GetFeedAsync(bool fullPage, int offset, bool forMap, int limit)
        {
            var since = SettingsSaver.LastUpdated;
            var query = $"api/flats?region={SettingsSaver.Region}&adType={SettingsSaver.AdType}&offset={offset}&limit={limit}&forMap={forMap}";
            if (!fullPage && since != DateTime.MinValue)
                query += "&since=" + Uri.EscapeDataString(since.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));

            try
            {
                using (var response = await Client.GetAsync(BaseAddress + query).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var result = JsonConvert.DeserializeObject<ApiFlatsResponse>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                    if (response.Headers.TryGetValues("X-Server-Time", out var values)
                        && DateTime.TryParse(values.First(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var serverTime))
                    {
                        SettingsSaver.SecondsOffset = (int)Math.Round((serverTime - DateTime.UtcNow).TotalSeconds);
                        // A full page after the first skips the archived and changed listings a
                        // request "since" brings, so it keeps the time of the last such request.
                        if (!fullPage || since == DateTime.MinValue)
                            SettingsSaver.LastUpdated = serverTime;
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                Log.E(this, "GetFlats", e);
                return null;
            }
        }

        public Task<ApiFlatsResponse> GetVkFlatsAsync(int offset) =>
            GetAsync<ApiFlatsResponse>($"api/vk?region={SettingsSaver.Region}&offset={offset}");

        public Task<ApiFlatsResponse> GetVkFlatsAsync(string search) =>
            GetAsync<ApiFlatsResponse>($"api/vk?region={SettingsSaver.Region}&limit=0&search={Uri.EscapeDataString(search ?? "")}");

        /// <summary>
        /// The listing's details, with its phones and photos.
        /// </summary>
        public Task<FlatDetailsMobile> GetFlatDetailsAsync(string flatId) =>
            GetAsync<FlatDetailsMobile>($"api/flats/{Uri.EscapeDataString(flatId)}");

        public Task<ApiRelatedResponse> GetRelatedFlatsAsync(string phone) =>
            GetAsync<ApiRelatedResponse>("api/related?phone=" + Uri.EscapeDataString(phone ?? ""));

        public Task<List<PriceRecord>> GetPriceHistoryAsync(string flatId) =>
            GetAsync<List<PriceRecord>>($"api/flats/{Uri.EscapeDataString(flatId)}/prices");

        public async Task<float> GetDollarCourse()
        {
            var text = await GetAsync<string>("api/course").ConfigureAwait(false);
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var course) ? course : 0;
        }

        public async Task SendFlatStat(string flatId, StatsContext context)
        {
            try
            {
                using (var response = await Client.PostAsync($"{BaseAddress}api/flats/{Uri.EscapeDataString(flatId)}/stats/{context}", null).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (Exception e)
            {
                Log.E(this, "SendFlatStat " + flatId, e);
            }
        }

        /// <summary>
        /// Posts a complaint about a listing; false when the server did not take it.
        /// </summary>
        public async Task<bool> SendAbuseAsync(Abuse abuse)
        {
            try
            {
                var body = new StringContent(JsonConvert.SerializeObject(abuse), System.Text.Encoding.UTF8, "application/json");
                using (var response = await Client.PostAsync(BaseAddress + "api/abuse", body).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                Log.E(this, "SendAbuse " + abuse.FlatId, e);
                return false;
            }
        }

        /// <summary>
        /// The answer as T from JSON, or as the raw text when T is string; null on failure.
        /// </summary>
        private async Task<T> GetAsync<T>(string query) where T : class
        {
            try
            {
                var text = await Client.GetStringAsync(BaseAddress + query).ConfigureAwait(false);
                return typeof(T) == typeof(string) ? text as T : JsonConvert.DeserializeObject<T>(text);
            }
            catch (Exception e)
            {
                Log.E(this, query, e);
                return null;
            }
        }
    }
}
