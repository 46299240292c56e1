// Stand-in for Unity's WWW, WWWForm and UnityWebRequest over real HTTP. A request starts when it is
// made, as Unity's do, and a coroutine that yields it waits for the answer. With GAME_SERVER_URL set,
// every http(s) URL is sent to that origin with its path and query kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Every request gives up after 15 seconds, a limit Unity's WWW does not set by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        internal static int pending;
        /// <summary>Requests still waiting for their answer.</summary>
        public static int Pending => pending;
        /// <summary>Every request sent, as "METHOD url", in order.</summary>
        public static readonly List<string> Sent = new List<string>();

        readonly Task task;
        byte[] body = new byte[0];
        string failure;
        long status;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Target(url));
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            task = Send(request);
        }

        internal static Uri Target(string url)
        {
            var uri = new Uri(url);
            var origin = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            return string.IsNullOrEmpty(origin) || !uri.Scheme.StartsWith("http") ? uri : new Uri(new Uri(origin), uri.PathAndQuery);
        }

        async Task Send(HttpRequestMessage request)
        {
            Interlocked.Increment(ref pending);
            var line = request.Method + " " + request.RequestUri;
            lock (Sent) Sent.Add(line);
            Console.WriteLine("[request] " + line);
            try
            {
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                status = (long)response.StatusCode;
                body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception ex) { failure = ex.InnerException?.Message ?? ex.Message; }
            finally { Interlocked.Decrement(ref pending); }
        }

        public string url { get; }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public long responseCode { get { task.Wait(); return status; } }
        public string error { get { task.Wait(); return failure; } }
        public byte[] bytes { get { task.Wait(); return body; } }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8) { name = Path.GetFileName(url) };
                tex.LoadImage(bytes);
                return tex;
            }
        }
        /// <summary>Bundles hold no art here: a fetched URL yields a bundle of blank placeholders.</summary>
        public AssetBundle assetBundle => error == null ? new AssetBundle { name = url } : null;
        /// <summary>
        /// The version is ignored and nothing is cached, so every call downloads anew.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        /// <summary>
        /// Does nothing, so a request still running is not aborted.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly MultipartFormDataContent content = new MultipartFormDataContent();
        public void AddField(string fieldName, string value) => content.Add(new StringContent(value), fieldName);
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var part = new ByteArrayContent(contents);
            part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            content.Add(part, fieldName, fileName);
        }
        public byte[] data => content.ReadAsByteArrayAsync().Result;
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = content.Headers.ContentType.ToString() };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly WWWForm form;
        WWW www;
        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);
        /// <summary>
        /// Stored but never read, so it does not change how the request is sent.
        /// </summary>
        public bool chunkedTransfer { get; set; } = true;
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            www = form == null ? new WWW(url) : new WWW(url, form);
            var request = www;
            return new UnityWebRequestAsyncOperation { doneWhen = () => request.isDone };
        }
        public string error => www?.error;
        public long responseCode => www?.responseCode ?? 0;
        public void Dispose() { }
    }
}
