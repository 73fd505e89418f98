// Stand-in for Unity's web requests (UnityEngine.Networking): real HTTP through HttpClient on the thread pool.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// The shared client keeps HttpClient's default timeout of 100 seconds, unlike Unity, whose
        /// default timeout of 0 means no limit.
        /// </summary>
        static readonly HttpClient SharedClient = new HttpClient();

        HttpContent _content;
        volatile bool _isDone;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// Here every request starts with a download handler, even one made with the constructor,
        /// unlike Unity, where the constructor attaches none and only helpers such as Get, Post and
        /// Put add one.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public CertificateHandler certificateHandler { get; set; }
        public bool isDone => _isDone;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        // The string is URL-escaped and sent as a form body, as Unity does.
        public static UnityWebRequest Post(string uri, string postData) =>
            WithContent(uri, "POST", new StringContent(WebUtility.UrlEncode(postData ?? ""), Encoding.UTF8, "application/x-www-form-urlencoded"));

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) =>
            WithContent(uri, "POST", new FormUrlEncodedContent(formFields));

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections) =>
            WithContent(uri, "POST", Multipart(new MultipartFormDataContent(), multipartFormSections));

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary) =>
            WithContent(uri, "POST", Multipart(new MultipartFormDataContent(Encoding.ASCII.GetString(boundary)), multipartFormSections));

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            var content = new ByteArrayContent(bodyData ?? Array.Empty<byte>());
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return WithContent(uri, "PUT", content);
        }

        static UnityWebRequest WithContent(string uri, string method, HttpContent content) => new UnityWebRequest(uri, method) { _content = content };

        static HttpContent Multipart(MultipartFormDataContent content, List<IMultipartFormSection> sections)
        {
            foreach (var section in sections)
            {
                var part = new ByteArrayContent(section.sectionData ?? Array.Empty<byte>());
                if (section.contentType != null)
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(section.contentType);
                content.Add(part, section.sectionName);
            }
            return content;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            Task.Run(async () =>
            {
                await Send();
                _isDone = true;
                operation.SetDone();
            });
            return operation;
        }

        async Task Send()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = _content };
                // A request with a certificateHandler gets a client of its own, since a shared client would reuse
                // a connection that another request's handler had accepted; the handler decides every time.
                var certificates = certificateHandler;
                using var ownClient = certificates == null ? null : new HttpClient(new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (_, certificate, _, _) => certificates.ValidateCertificate(certificate?.RawData)
                });
                var client = ownClient ?? SharedClient;
                using var response = await client.SendAsync(message);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                responseCode = (long)response.StatusCode;
                if (downloadHandler != null)
                    downloadHandler.data = body;
                if (response.IsSuccessStatusCode)
                {
                    result = Result.Success;
                }
                else
                {
                    error = $"HTTP/{response.Version} {responseCode} {response.ReasonPhrase ?? response.StatusCode.ToString()}";
                    result = Result.ProtocolError;
                }
            }
            catch (Exception e)
            {
                responseCode = 0;
                error = e.Message;
                result = Result.ConnectionError;
            }
        }

        public void Dispose()
        {
            // Only the request body is released in this stub, unlike Unity, where Dispose also
            // disposes the download handler by default.
            _content?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class CertificateHandler
    {
        /// <summary>
        /// This stub accepts every server certificate unless a subclass overrides it, unlike Unity,
        /// whose base handler rejects them.
        /// </summary>
        protected internal virtual bool ValidateCertificate(byte[] certificateData) => true;
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = Encoding.UTF8.GetBytes(data ?? "");
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string contentType => "text/plain; charset=utf-8";
    }
}
