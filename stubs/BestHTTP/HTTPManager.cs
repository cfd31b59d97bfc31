// Replacement for BestHTTP (HTTPManager): sends requests over System.Net.Http and calls back on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        // When set, every request goes in plain HTTP to this address with its own path and query, and its own Host header.
        public static Uri Proxy;

        /// <summary>
        /// Cookies are never stored or sent here, unlike BestHTTP, which keeps cookies in its own
        /// cookie jar by default.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        private static HTTPUpdateDelegator runner;

        // Requests sent and not yet called back.
        public static int PendingRequests
        {
            get { return runner == null ? 0 : runner.Pending; }
        }

        internal static void SendRequest(HTTPRequest request)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("HTTPUpdateDelegator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<HTTPUpdateDelegator>();
            }

            HTTPUpdateDelegator target = runner;
            target.Pending++;
            request.State = HTTPRequestStates.Processing;
            HttpRequestMessage message = BuildMessage(request);
            // Each request goes to the thread pool at once. There is no per-server connection
            // limit like BestHTTP's MaxConnectionPerServer, and no queue, so many sends run side
            // by side and the Queued state is never set.
            Task.Run(async () => target.Done.Enqueue(await Run(request, message)));
        }

        private static HttpRequestMessage BuildMessage(HTTPRequest request)
        {
            Uri uri = Proxy != null ? new Uri(Proxy, request.Uri.PathAndQuery) : request.Uri;
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.MethodType.ToString().ToUpperInvariant()), uri);
            message.Headers.Host = request.Uri.Authority;
            if (request.RawData != null)
            {
                message.Content = new ByteArrayContent(request.RawData);
            }
            else if (request.Fields.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(request.Fields);
            }
            foreach (KeyValuePair<string, string> header in request.Headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        // Runs off the main thread; the returned action applies the result on the main thread.
        private static async Task<Action> Run(HTTPRequest request, HttpRequestMessage message)
        {
            try
            {
                request.Cancel.CancelAfter(request.Timeout);
                using (HttpResponseMessage answer = await client.SendAsync(message, request.Cancel.Token))
                {
                    HTTPResponse response = new HTTPResponse
                    {
                        StatusCode = (int)answer.StatusCode,
                        Message = answer.ReasonPhrase,
                        Data = await answer.Content.ReadAsByteArrayAsync(request.Cancel.Token),
                        Headers = new Dictionary<string, List<string>>()
                    };
                    foreach (var header in answer.Headers.Concat(answer.Content.Headers))
                    {
                        response.Headers[header.Key.ToLowerInvariant()] = new List<string>(header.Value);
                    }
                    return () => Finish(request, HTTPRequestStates.Finished, response, null);
                }
            }
            catch (OperationCanceledException)
            {
                return () => Finish(request, request.AbortRequested ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut, null, null);
            }
            catch (Exception e)
            {
                return () => Finish(request, HTTPRequestStates.Error, null, e);
            }
        }

        private static void Finish(HTTPRequest request, HTTPRequestStates state, HTTPResponse response, Exception exception)
        {
            request.Response = response;
            request.Exception = exception;
            request.Downloaded = response != null ? response.Data.Length : 0;
            request.State = state;
            if (request.Callback != null)
            {
                request.Callback(request, response);
            }
        }
    }

    // Hidden runner kept across scenes: delivers finished requests in its Update, so callbacks run in frame order.
    internal class HTTPUpdateDelegator : MonoBehaviour
    {
        internal readonly ConcurrentQueue<Action> Done = new ConcurrentQueue<Action>();
        internal int Pending;

        private void Update()
        {
            Action finish;
            while (Done.TryDequeue(out finish))
            {
                Pending--;
                finish();
            }
        }
    }
}
