/*
 * Sends HTTP requests through UnityWebRequest and hands back either the raw reply text or the
 * reply parsed by JWebBase. Each call builds its URL with JWebBase.MakeUrl, picks a request by
 * method type, awaits it through SendWebRequest, and reads the downloaded text. One family of
 * overloads puts string parameters in the query string. The other family takes body objects whose
 * runtime types choose the upload form. A connection error is logged and becomes empty text rather
 * than an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.Networking;
using UnityEngine;

namespace Zensator.Network
{    
    public class JUnityWebRequest
    {
        /// <summary>
        /// Only ConnectionError yields null; other failures, such as protocol or data-processing
        /// errors, still return the download handler, so callers read whatever body arrived.
        /// </summary>
        public async static Task<DownloadHandler> SendWebRequest(UnityWebRequest req)
        {
            await req.SendWebRequest();
            if (req.result == UnityWebRequest.Result.ConnectionError)
            {
                JLogger.WriteError(req.error);
                return null;
            }
            return req.downloadHandler;
        }
        public static async Task<string> SendWebMessageText(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);
            UnityWebRequest req = null;

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    req = UnityWebRequest.Get(url); break;
                case eWebRequestMethod.Post:
                    // The parameters go into the query string through MakeUrl, and the first one
                    // is also sent as the POST body; with no parameters the body is empty.
                    req = UnityWebRequest.Post(url, parameters.Length > 0 ? parameters[0] : ""); break;
                default:
                    return ""; // Wrong Use
            }
            // The handler's text is read inside the using block, before the request is disposed.
            using (req)
            {
                var result = await SendWebRequest(req);
                // Empty text flows on to parsing, which yields null in the untyped form.
                return result != null ? result.text : "";
            }
        }

        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            return JWebBase.ParseWebResponse(await SendWebMessageText(method_type, method_name, parameters));
        }
        public static async Task<(string,T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            return JWebBase.ParseWebResponse<T>(await SendWebMessageText(method_type, method_name, parameters));
        }

        /// <summary>
        /// Nothing goes in the query string here; the runtime type of data1 (and data2 for
        /// multipart) decides the body.
        /// </summary>
        public static async Task<string> SendWebMessageText(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, new string[0]);
            UnityWebRequest req = null;

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    req = UnityWebRequest.Get(url);
                    break;
                case eWebRequestMethod.Post:
                    // Each `as` cast gives null on a mismatch, so the chain below tests which one
                    // matched. A dictionary is posted as a form and wins over a section list. A
                    // section list goes multipart, with data2 as the boundary when it is a byte
                    // array.
                    var data = data1 as Dictionary<string, string>;
                    var sections = data1 as List<IMultipartFormSection>;
                    var boundary = data2 as byte[];
                    if (data != null)
                    {
                        req = UnityWebRequest.Post(url, data);
                    }
                    else if (sections != null && boundary != null)
                    {
                        req = UnityWebRequest.Post(url, sections, boundary);
                    }
                    else if (sections != null)
                    {
                        req = UnityWebRequest.Post(url, sections);
                    }
                    break;
                case eWebRequestMethod.Put:
                    var bytes = data1 as byte[];
                    var text = data1 as string;
                    // A string body is checked before a byte array; either is sent as the raw PUT
                    // body.
                    if (text != null)
                    {
                        req = UnityWebRequest.Put(url, text);
                    }
                    else if (bytes != null)
                    {
                        req = UnityWebRequest.Put(url, bytes);
                    }
                    break;
                default:
                    return ""; //Use Missed Web Request Case Logic
            }
            using (req)
            {
                var result = await SendWebRequest(req);
                return result != null ? result.text : "";
            }
        }

        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            return JWebBase.ParseWebResponse(await SendWebMessageText(method_type, method_name, data1, data2));
        }
        /// <summary>
        /// Returns the reply's status string together with its second element read as T, or
        /// default(T) if there is none.
        /// </summary>
        public static async Task<(string, T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            return JWebBase.ParseWebResponse<T>(await SendWebMessageText(method_type, method_name, data1, data2));
        }

    }

}
