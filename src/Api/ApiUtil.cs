using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MimeTor.Api
{
    /// <summary>
    /// HTTP calls to the church API and the content storage, with JSON bodies.
    /// </summary>
    public static class ApiUtil
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The reply read as T; a reply that is not a success gives default(T).
        /// </summary>
        public static async Task<T> CallApiGET<T>(string url)
        {
            var response = await client.GetAsync(url);
            if (!response.IsSuccessStatusCode)
                return default(T);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A file of the content storage read as T; the access signature follows the address.
        /// </summary>
        public static async Task<T> GetBlobFile<T>(string url, string sas)
        {
            var json = await client.GetStringAsync(url + sas);
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Posts data as JSON and gives the reply's text, or "" when returnReply is false.
        /// </summary>
        public static async Task<string> PostData(string baseUrl, string url, object data, bool returnReply)
        {
            var response = await client.PostAsync(baseUrl + url, Json(data));
            return returnReply ? await response.Content.ReadAsStringAsync() : "";
        }

        public static async Task<bool> DeleteData(string baseUrl, string url, object data)
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, baseUrl + url) { Content = Json(data) };
            var response = await client.SendAsync(request);
            return response.IsSuccessStatusCode;
        }

        static StringContent Json(object data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }
    }
}
