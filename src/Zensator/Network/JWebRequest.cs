/*
 * Same send-and-parse calls as the Unity version, but the HTTP work goes through the JWebClient
 * helpers. Overloads taking string parameters are for GET and DELETE and encode the parameters in
 * the query string. Overloads taking an object turn it into JSON content for POST, PUT or PATCH.
 * Any other method returns "WrongUse" without sending. Replies go to JWebBase for parsing, untyped
 * or as a (status, T) pair.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Zensator.Network
{
    public static class JWebRequest
    {

        /// <summary>
        /// For Get and Delete only; parameters are name/value pairs, and MakeUrl leaves out an
        /// unpaired last one.
        /// </summary>
        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);
            string result = "";
            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    result = await JWebClient.GetStringAsync(url);
                    break;
                case eWebRequestMethod.Delete:
                    result = await JWebClient.DeleteStringAsync(url);
                    break;
                default:
                    // The literal is returned unparsed, so callers see "WrongUse" in place of a
                    // server status.
                    return "WrongUse";

            }
            // Throws if the reply is not a JSON array or is an empty one; only the generic overloads
            // catch parse errors.
            return JWebBase.ParseWebResponse(result);
        }

        /// <summary>
        /// The URL carries no query here; the object travels only as JSON content in the body.
        /// </summary>
        public static async Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, object data)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, new string[0]);
            string result = "";
            // The content is built before the method check, so data is converted even when the
            // call ends in "WrongUse".
            var post_data = JWebClient.MakeJsonContent(data);
            switch (method_type)
            {
                case eWebRequestMethod.Post:
                    result = await JWebClient.PostStringAsync(url, post_data);
                    break;
                case eWebRequestMethod.Put:
                    result = await JWebClient.PutStringAsync(url, post_data);
                    break;
                case eWebRequestMethod.Patch:
                    result = await JWebClient.PatchStringAsync(url, post_data);
                    break;
                default:
                    return "WrongUse";
            }
            // As in the overload above, a reply that is not a JSON array, or is an empty one,
            // makes this throw.
            return JWebBase.ParseWebResponse(result);
        }
        /// <summary>
        /// Unlike the untyped overloads, a reply that fails to parse comes back as (exception
        /// message, default(T)) instead of throwing.
        /// </summary>
        public static async Task<(string, T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);
            string result = "";
            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    result =  await JWebClient.GetStringAsync(url);
                    break;
                case eWebRequestMethod.Delete:
                    result = await JWebClient.DeleteStringAsync(url);
                    break;
                default:
                    // Misuse is reported in the status slot with default data, the same shape as a
                    // parse failure.
                    return ("WrongUse", default(T));
            }

            return JWebBase.ParseWebResponse<T>(result);
        }

        public static async Task<(string, T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, object data)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, new string[0]);
            // The body is made from data whatever the method; the switch only chooses the verb
            // used to send it.
            var post_data = JWebClient.MakeJsonContent(data);
            string result = ""; 
            switch (method_type)
            {
                case eWebRequestMethod.Post:
                    result = await JWebClient.PostStringAsync(url, post_data);                    
                    break;
                case eWebRequestMethod.Put:
                    result = await JWebClient.PutStringAsync(url, post_data);
                    break;
                case eWebRequestMethod.Patch:
                    result = await JWebClient.PatchStringAsync(url, post_data);
                    break;
                default:
                    return ("WrongUse", default(T));
            }

            // The status string and the payload read as T both come from the one reply array.
            return JWebBase.ParseWebResponse<T>(result);
        }

    }
}
