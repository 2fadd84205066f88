// Stand-in for the Unity engine's UnityWebRequest (not Unity itself), sent with HttpClient.
// The setting UNITY_WEBREQUEST_REDIRECT (environment), e.g. http://127.0.0.1:5080, replaces the
// scheme and host of every request; path and query are kept.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        public override bool isDone
        {
            get { return task.IsCompleted; }
        }
    }

    public sealed class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private readonly string url;
        private readonly string method;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Each call starts another Send on the thread pool, while Unity's SendWebRequest
            // throws InvalidOperationException when the request has already been sent.
            return new UnityWebRequestAsyncOperation { task = Task.Run(Send) };
        }

        private static string Redirect(string original)
        {
            string target = Environment.GetEnvironmentVariable("UNITY_WEBREQUEST_REDIRECT");
            return string.IsNullOrEmpty(target) ? original : target.TrimEnd('/') + new Uri(original).PathAndQuery;
        }

        private async Task Send()
        {
            using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), Redirect(url)))
            using (CancellationTokenSource cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
            {
                message.Content = new ByteArrayContent(uploadHandler != null ? uploadHandler.data : new byte[0]);
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        if (downloadHandler != null)
                        {
                            downloadHandler.data = body;
                        }
                        responseCode = (long)response.StatusCode;
                        if (response.IsSuccessStatusCode)
                        {
                            result = Result.Success;
                        }
                        else
                        {
                            error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                            result = Result.ProtocolError;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    error = "Request timeout";
                    result = Result.ConnectionError;
                }
                catch (HttpRequestException e)
                {
                    error = "Cannot connect to destination host: " + e.Message;
                    result = Result.ConnectionError;
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub, while Unity's Dispose releases the request's native resources
        /// and, by default, its upload and download handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
