/*
 * Sends HTTP requests through one static HttpClient and gives back each reply body as a string.
 * The five verb methods only pick an HttpMethod and pass the url and body to send, which builds
 * the request, awaits the response and reads its content. MakeJsonContent builds the body for the
 * Post, Put and Patch calls. A request that cannot complete faults the returned task instead of
 * giving a string.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Zensator.Network
{
    public enum eWebRequestMethod { Get, Post, Put, Delete, Patch }

    /// <summary>
    /// Plain HTTP over one shared HttpClient. Each call returns the reply body as text, whatever
    /// the status code.
    /// </summary>
    public static class JWebClient
    {
        private static readonly HttpClient _client = new HttpClient();

        public static Task<string> GetStringAsync(string url)
        {
            return send(HttpMethod.Get, url, null);
        }

        public static Task<string> DeleteStringAsync(string url)
        {
            return send(HttpMethod.Delete, url, null);
        }

        public static Task<string> PostStringAsync(string url, HttpContent content)
        {
            return send(HttpMethod.Post, url, content);
        }

        public static Task<string> PutStringAsync(string url, HttpContent content)
        {
            return send(HttpMethod.Put, url, content);
        }

        public static Task<string> PatchStringAsync(string url, HttpContent content)
        {
            return send(HttpMethod.Patch, url, content);
        }

        /// <summary>
        /// The data as a UTF-8 JSON body (application/json).
        /// </summary>
        public static StringContent MakeJsonContent(object data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }

        private static async Task<string> send(HttpMethod method, string url, HttpContent content)
        {
            // Disposing the request also disposes its Content, so a StringContent from
            // MakeJsonContent serves one call only.
            using (var request = new HttpRequestMessage(method, url) { Content = content })
            using (var response = await _client.SendAsync(request).ConfigureAwait(false))
            {
                // With ConfigureAwait(false) this read may resume on a pool thread rather than the
                // calling context.
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
