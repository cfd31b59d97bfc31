// Replacement for BestHTTP (HTTPRequest): one HTTP request, sent by HTTPManager; also a coroutine that waits for it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        /// <summary>
        /// This stub never sets ConnectionTimedOut. A slow connect counts against the whole Timeout
        /// and ends as TimedOut, whereas BestHTTP has a separate ConnectTimeout that leads to
        /// ConnectionTimedOut.
        /// </summary>
        ConnectionTimedOut,
        TimedOut
    }

    public class HTTPRequest : IEnumerator
    {
        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public bool IsKeepAlive { get; set; }
        public bool DisableCache { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; }

        public HTTPRequestStates State { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }
        public int Downloaded { get; internal set; }

        internal readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        internal readonly CancellationTokenSource Cancel = new CancellationTokenSource();
        internal bool AbortRequested;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, true, false, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, true, false, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) : this(uri, methodType, true, false, callback) { }
        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, isKeepAlive, disableCache, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            // IsKeepAlive and DisableCache are only stored, and nothing in this stub reads them.
            // BestHTTP uses them for connection reuse and its response cache.
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
        }

        // Form fields are sent url-encoded when no RawData is set.
        public void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void SetHeader(string name, string value)
        {
            Headers[name] = value;
        }

        public HTTPRequest Send()
        {
            HTTPManager.SendRequest(this);
            return this;
        }

        public void Abort()
        {
            AbortRequested = true;
            Cancel.Cancel();
        }

        // yield return request (or StartCoroutine(request)) waits until the request is done.
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return State < HTTPRequestStates.Finished;
        }

        public void Reset()
        {
        }
    }
}
