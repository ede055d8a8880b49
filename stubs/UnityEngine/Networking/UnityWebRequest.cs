// Stand-in for Unity's UnityEngine.Networking web requests (UnityWebRequest, WWWForm, DownloadHandler): real HTTP over HttpClient, which honours http_proxy.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static HttpClient client;
        static IWebProxy clientproxy;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Every request starts with a download handler here, even from the constructor, where
        /// Unity leaves downloadHandler null.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        volatile int arrived = -1; // the frame during which the answer came
        public bool isDone => arrived >= 0 && Time.frameCount > arrived;
        WWWForm form;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST") { form = form };

        // a test may set HttpClient.DefaultProxy to point the fixed hosts at its server: a new client follows it
        static HttpClient Client()
        {
            lock (typeof(UnityWebRequest))
            {
                if (client == null || clientproxy != HttpClient.DefaultProxy)
                {
                    clientproxy = HttpClient.DefaultProxy;
                    client = new HttpClient(new SocketsHttpHandler { Proxy = clientproxy, UseProxy = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                }
                return client;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var http = Client();
            Task.Run(async () =>
            {
                try
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    if (form != null) msg.Content = form.Content();
                    // A timeout of zero means 100 seconds here, while in Unity it means no
                    // timeout.
                    using var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100));
                    using var resp = await http.SendAsync(msg, cts.Token);
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.data = await resp.Content.ReadAsByteArrayAsync();
                    result = resp.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    if (!resp.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e)
                {
                    // The error text is the .NET exception message, not Unity's own wording.
                    result = Result.ConnectionError;
                    error = e.Message;
                }
                arrived = Time.frameCount;
            });
            // the request runs while the frames go on: done from the first frame after the answer came
            return new UnityWebRequestAsyncOperation { webRequest = this, doneCheck = () => isDone };
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        /// <summary>
        /// Always decoded as UTF-8 here, while Unity uses the charset from the Content-Type header
        /// when one is given.
        /// </summary>
        public string text => Encoding.UTF8.GetString(data);
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string type)> fields = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null, null));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => fields.Add((fieldName, contents, fileName, mimeType));

        // as Unity does: url-encoded for plain fields, multipart as soon as binary data is added
        internal HttpContent Content()
        {
            if (fields.TrueForAll(f => f.file == null))
                return new FormUrlEncodedContent(fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, Encoding.UTF8.GetString(f.data))));
            var m = new MultipartFormDataContent();
            foreach (var f in fields)
            {
                var c = new ByteArrayContent(f.data);
                if (f.file == null) m.Add(c, f.name);
                else
                {
                    c.Headers.TryAddWithoutValidation("Content-Type", f.type ?? "application/octet-stream");
                    m.Add(c, f.name, f.file);
                }
            }
            return m;
        }
    }
}
