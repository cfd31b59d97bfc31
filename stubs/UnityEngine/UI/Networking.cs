// Stand-in for the Unity engine (UnityEngine.Networking, WWW): real HTTP over System.Net.Http to loopback addresses only, no rendering.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    // One HTTP exchange on a worker task; its results are read on the main thread once done.
    internal sealed class HttpFetch
    {
        static readonly HttpClient Client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task task;
        internal long status;
        internal byte[] data;
        internal string error;
        internal float progress;

        internal bool IsDone { get { return task != null && task.IsCompleted; } }

        // Exchanges not finished yet, for Host.IsLoading.
        internal static int Running;

        internal void Start(string url, string method, byte[] body, Dictionary<string, string> headers, Action onDone)
        {
            Interlocked.Increment(ref Running);
            task = Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    if (!uri.IsLoopback)
                    {
                        throw new InvalidOperationException("only loopback addresses are served here: " + uri.Host);
                    }
                    var message = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                    }
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        {
                            message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage response = await Client.SendAsync(message, cancel.Token))
                    {
                        data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        status = (long)response.StatusCode;
                        if (status >= 400)
                        {
                            error = "HTTP/1.1 " + status + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException) when (cancel.IsCancellationRequested)
                {
                    error = "Request aborted";
                }
                catch (Exception e)
                {
                    error = e.InnerException?.Message ?? e.Message;
                }
                progress = 1f;
                Interlocked.Decrement(ref Running);
                onDone?.Invoke();
            });
        }

        // Done at once with data already at hand (a cached bundle): no request is made.
        internal void Finish(byte[] cached)
        {
            data = cached;
            status = 200;
            progress = 1f;
            task = Task.CompletedTask;
        }

        internal void Abort() { cancel.Cancel(); }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }

        /// <summary>
        /// Frees nothing; Unity's Dispose releases the handler's native buffer.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;

        /// <summary>
        /// url and crc are ignored; Unity checks a nonzero CRC against the downloaded bundle and
        /// fails the request on a mismatch.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && m_Data != null)
                {
                    bundle = AssetBundle.LoadFromMemory(m_Data);
                }
                return bundle;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        HttpFetch fetch;
        Hash128 cacheHash;
        bool finished;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest GetAssetBundle(string uri, uint crc)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(uri, crc) };
        }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            UnityWebRequest r = GetAssetBundle(uri, crc);
            r.cacheHash = hash;
            return r;
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // Results reach the request (and its handler) when isDone is read on the main thread.
        public bool isDone
        {
            get
            {
                if (!finished && fetch != null && fetch.IsDone)
                {
                    finished = true;
                    // An HTTP error status sets error, so the handler gets no body here; Unity
                    // still hands a 4xx or 5xx response body to the download handler.
                    if (downloadHandler != null && fetch.error == null)
                    {
                        downloadHandler.m_Data = fetch.data;
                        downloadHandler.isDone = true;
                    }
                    if (fetch.error == null && cacheHash.isValid && !Caching.IsVersionCached(url, cacheHash))
                    {
                        Caching.Add(url, cacheHash, fetch.data);
                    }
                }
                return finished;
            }
        }

        public string error { get { return isDone ? fetch.error : null; } }
        public bool isNetworkError { get { return isDone && fetch.error != null && fetch.status == 0; } }
        public bool isHttpError { get { return isDone && fetch.status >= 400; } }
        public bool isError { get { return isNetworkError; } }
        public long responseCode { get { return isDone ? fetch.status : 0; } }
        /// <summary>
        /// Stays 0 until the exchange ends and then reads 1, unlike Unity's, which rises as body
        /// bytes arrive.
        /// </summary>
        public float downloadProgress { get { return fetch == null ? -1f : (isDone ? 1f : fetch.progress); } }

        public AsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            fetch = new HttpFetch();
            if (Caching.IsVersionCached(url, cacheHash))
            {
                fetch.Finish(System.IO.File.ReadAllBytes(Caching.FileOf(url, cacheHash)));
                op.SetDone();
                return op;
            }
            fetch.Start(url, method, null, headers, op.SetDone);
            return op;
        }

        public void Abort() { fetch?.Abort(); }

        /// <summary>
        /// Frees nothing; Unity's Dispose also disposes the download handler by default.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    // A yield target: waits until the download is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpFetch fetch = new HttpFetch();
        AssetBundle bundle;

        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            fetch.Start(url, postData == null ? "GET" : "POST", postData, headers ?? new Dictionary<string, string>(), null);
        }

        public string url { get; private set; }
        public bool isDone { get { return fetch.IsDone; } }
        public float progress { get { return isDone ? 1f : fetch.progress; } }
        public string error { get { return isDone ? fetch.error : null; } }
        public byte[] bytes { get { return isDone && fetch.data != null ? fetch.data : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && error == null)
                {
                    bundle = AssetBundle.LoadFromMemory(bytes);
                }
                return bundle;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { fetch.Abort(); }
    }
}
