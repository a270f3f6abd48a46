// Stand-in for Unity's networking module: UnityWebRequest over HttpClient, asynchronous, with Unity's error texts.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        readonly string url, method;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // Holds nothing native here: the HTTP response is released in Send.
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                await Send();
                operation.done = true;
            });
            return operation;
        }

        async Task Send()
        {
            using (var cancel = new CancellationTokenSource())
            {
                if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data);
                    foreach (var header in headers)
                    {
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (message.Content != null) message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (var response = await client.SendAsync(message, cancel.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        var body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        if (downloadHandler != null) downloadHandler.data = body;
                        if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
                catch (OperationCanceledException) when (cancel.IsCancellationRequested)
                {
                    error = "Request timeout";
                }
                catch (HttpRequestException e)
                {
                    error = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message;
                }
            }
        }

    }
}
