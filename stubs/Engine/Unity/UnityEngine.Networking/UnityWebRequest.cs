// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP through System.Net.Http; file:// URLs are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        // Cookies are left to the caller's own headers, as Unity does.
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        private Task sending;
        private readonly CancellationTokenSource aborting = new CancellationTokenSource();

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        /// <summary>
        /// Held but never read: the body always goes as one ByteArrayContent, whereas Unity sends
        /// it chunked when this is set.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        // True once the request has finished, with or without an error; every other result is set before.
        public bool isDone
        {
            get { return sending != null && sending.IsCompleted; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAssetBundle() };
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return responseHeaders;
        }

        // Starts the request on the thread pool and returns at once; the operation is done when the request is.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call starts no new send and returns another operation on the same one;
            // Unity throws when a request is sent twice.
            if (sending == null)
            {
                sending = Task.Run(Send);
            }
            var operation = new UnityWebRequestAsyncOperation(this);
            sending.ContinueWith(t => operation.isDone = true);
            return operation;
        }

        private async Task Send()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    Received(await File.ReadAllBytesAsync(uri.LocalPath));
                    return;
                }

                using (var request = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (uploadHandler != null)
                    {
                        request.Content = new ByteArrayContent(uploadHandler.data);
                    }
                    foreach (var header in requestHeaders)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }

                    using (var response = await client.SendAsync(request, aborting.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        var headers = new Dictionary<string, string>();
                        foreach (var header in response.Headers)
                        {
                            headers[header.Key] = string.Join(", ", header.Value);
                        }
                        foreach (var header in response.Content.Headers)
                        {
                            headers[header.Key] = string.Join(", ", header.Value);
                        }
                        responseHeaders = headers;
                        Received(await response.Content.ReadAsByteArrayAsync());
                        if (responseCode >= 400)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                isNetworkError = true;
                error = ex.Message;
            }
        }

        // Cancels the request, which ends at once as a network error.
        public void Abort()
        {
            aborting.Cancel();
            isNetworkError = true;
            error = "Request aborted";
        }

        private void Received(byte[] bytes)
        {
            if (downloadHandler != null)
            {
                downloadHandler.data = bytes;
            }
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
