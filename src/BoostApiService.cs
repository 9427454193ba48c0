/*
 * Sends authenticated HTTP requests to the configured plug-in endpoint and turns the JSON replies
 * into result objects. Settings are loaded on first use into a static field that every call
 * shares, and they stay cached until Reset clears them; one static HttpClient carries all
 * requests. CallPluginAsync builds the URL and the Basic and Culture headers, returns the body on
 * success and throws with it otherwise. Verify, the two searches and the worksheet send all go
 * through it, and the searches serialize their queries to JSON first. UploadAttachment repeats the
 * same URL and header setup but sends a multipart file body instead.
 */
using TalraVan.BoostApi;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace TalraVan
{
    class BoostApiService
    {
        static HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Null means the settings are not loaded yet; the first request fills this from
        /// Settings.Load.
        /// </summary>
        static SettingsData _settings = null;

        /// <summary>
        /// Resets the service to force reload of the settings.
        /// </summary>
        public static void Reset()
        {
            // The next request reloads the settings from disk, so values saved since the last load
            // take effect.
            _settings = null;
        }

        public static async Task<PlugInInfo> VerifyAsync()
        {
            var response = await CallPluginAsync(HttpMethod.Get, "plugin/verify");
            return JsonConvert.DeserializeObject<PlugInInfo>(response);
        }

        public static async Task<string> CallPluginAsync(HttpMethod method, string action, string payload = null, string encoding = "application/json")
        {
            if (_settings == null)
                _settings = Settings.Load();
            var url = _settings.Endpoint;
            var apiId = _settings.ApiID;
            var userId = _settings.UserID;

            if (!url.EndsWith("/"))
                url += "/";

            var request = new HttpRequestMessage(method, url + action);

            // Basic credentials are "UserID:ApiID" in UTF-8, then base64; user "u" and key "k"
            // give "u:k", which encodes to "dTpr".
            var authToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(userId + ":" + apiId));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", authToken);

            request.Headers.Add("Culture", "en");

            // Without a payload the request has no body, as with the GET to plugin/verify.
            if (payload != null)
                request.Content = new StringContent(payload, Encoding.UTF8, encoding);

            try
            {
                var response = await _httpClient.SendAsync(request);
                // The body is read before the status check so that a failed call can use the
                // server's text as the exception message.
                var result = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                    return result;

                // A 404 gets a fixed message instead of the response body.
                if (response.StatusCode == HttpStatusCode.NotFound)
                    throw new Exception("Plug-in does not support this feature");

                throw new Exception(result);
            }
            catch (HttpRequestException x)
            {
                // Transport failures are rethrown as a plain Exception with the original kept as
                // the inner exception.
                throw new Exception(x.Message, x);
            }
        }

        internal static async Task<CustomerSearchResults> CustomerSearch(string searchText, int searchPage)
        {
            CustomerSearchQuery query = new CustomerSearchQuery
            {
                searchValue = searchText,
                pageIndex = searchPage
            };
            string response = await CallPluginAsync(HttpMethod.Post, "desktop/customers", JsonConvert.SerializeObject(query), "application/json");
            return JsonConvert.DeserializeObject<CustomerSearchResults>(response);
        }

        internal static async Task<ProductSearchResults> ProductSearch(string searchText, string searchType, int searchPage)
        {
            ProductSearchQuery query = new ProductSearchQuery
            {
                text = searchText,
                productSubtype = searchType,
                pageIndex = searchPage
            };
            string response = await CallPluginAsync(HttpMethod.Post, "desktop/products", JsonConvert.SerializeObject(query), "application/json");
            return JsonConvert.DeserializeObject<ProductSearchResults>(response);
        }

        internal static async Task<bool> SendWorksheet(string worksheetData)
        {
            // The reply body is ignored; this returns true whenever no exception is thrown, and
            // any failure surfaces as an exception rather than false.
            await CallPluginAsync(HttpMethod.Post, "desktop/worksheet", worksheetData, "application/xml");
            return true;
        }

        internal static async Task<AttachmentUploadResult> UploadAttachment(string filePath)
        {
            // Same lazy settings load as CallPluginAsync, sharing the same cached field.
            if (_settings == null)
                _settings = Settings.Load();
            var url = _settings.Endpoint;
            var userId = _settings.UserID;
            var apiId = _settings.ApiID;

            if (!url.EndsWith("/"))
                url += "/";

            var request = new HttpRequestMessage(HttpMethod.Post, url + "desktop/attachment");

            var authToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(userId + ":" + apiId));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", authToken);
            request.Headers.Add("Culture", "en");

            // The file stream stays open until the response is read, because the content is
            // streamed from it during SendAsync.
            using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                var content = new MultipartFormDataContent();
                var streamContent = new StreamContent(fileStream);
                streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The form field is named "file" and carries only the file name, without its
                // directory.
                content.Add(streamContent, "file", System.IO.Path.GetFileName(filePath));
                request.Content = content;

                var response = await _httpClient.SendAsync(request);
                var result = await response.Content.ReadAsStringAsync();
                // Unlike CallPluginAsync, a 404 is not given a special message and transport
                // errors are not rewrapped.
                if (!response.IsSuccessStatusCode)
                    throw new Exception(result);

                return JsonConvert.DeserializeObject<AttachmentUploadResult>(result);
            }
        }
    }
}
