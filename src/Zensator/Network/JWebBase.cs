/*
 * Shared helpers for the web clients: the base address, URL building, and reading replies. A reply
 * is expected to be a JSON array: its first element is a status string and an optional second
 * element is a payload. The untyped parser returns only the status; the generic one also returns
 * the payload and turns parse failures into a status message.
 */
using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;

namespace Zensator.Network
{
    public static class JWebBase
    {
        /// <summary>
        /// Read on every MakeUrl call by the clients, so changing it redirects all later requests.
        /// </summary>
        public static string BaseUrl { get; set; } = @"http://127.0.0.1/api";

        public class WebJsonResponse<T>
        {
            public string Result { get; set; }
            public T Data { get; set; }

        }

        static JWebBase()
        {
            // DNS lookups made through ServicePointManager are cached for this many milliseconds:
            // 600000 is ten minutes. This is set once, on first use of JWebBase.
            ServicePointManager.DnsRefreshTimeout = 600000;
        }

        /// <summary>
        /// Segments are name/value pairs joined with commas, e.g. ("a","1","b","2") gives
        /// base/m?a=1,b=2; values are not escaped, and a last segment without a value is left out.
        /// </summary>
        public static string MakeUrl(string base_url, string method_name, params string[] segments)
        {
            string url = base_url + @"/" + method_name;

            if (segments.Length > 1)
            {
                url += @"?";
                for (int i = 0; i + 1 < segments.Length; i += 2)
                {
                    if (i > 0)
                    {
                        url += @",";
                    }
                    url += string.Format("{0}={1}", segments[i], segments[i + 1]);
                }
            }
            return url;
        }

        public static string ParseWebResponse(string response)
        {
            // Empty text or a non-string first element gives null; an empty array throws.
            return JsonConvert.DeserializeObject<object[]>(response)?[0] as string;
        }

        /// <summary>
        /// Any exception becomes (exception message, default). This covers bad JSON, an empty
        /// array, and an empty reply, which deserializes to null. For example, ["ok",{"id":1}]
        /// gives ("ok", a T whose id is 1).
        /// </summary>
        public static (string,T) ParseWebResponse<T>(string response)
        {
            string result;
            T data;
            try
            {
                object[] results = JsonConvert.DeserializeObject<object[]>(response);
                result = results[0] as string;
                if (results.Length > 1)
                {
                    // An object or array element arrives as a Json.NET token whose ToString is
                    // JSON text, so it is parsed a second time into T.
                    data = JsonConvert.DeserializeObject<T>(results[1].ToString());
                }
                else
                {
                    data = default(T);
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
                data = default(T);
            }

            return (result, data);
        }
    }

}
