using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZenreMex.Web
{
    /// <summary>
    /// Plain HTTP calls for the translation helpers; each returns the response body as text.
    /// </summary>
    public static class WebRequestsProcessor
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Posts the fields as a form; authorizationHeader is sent as the Authorization header.
        /// </summary>
        public static async Task<string> MakePostRequestAsync(string url, Dictionary<string, string> formFields, string authorizationHeader)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(formFields) })
            {
                if (!string.IsNullOrEmpty(authorizationHeader))
                    request.Headers.TryAddWithoutValidation("Authorization", authorizationHeader);

                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
        }

        public static async Task<string> MakeGetRequest(string url)
        {
            using (var response = await Client.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
