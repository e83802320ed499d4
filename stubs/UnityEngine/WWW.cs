// Part of the Unity engine stand-in: UnityEngine.WWW, the old download class: real HTTP (GET, or
// POST of a WWWForm) through StandInHttp's client, or a local file when the URL has no scheme,
// run as a Task while the game's frames run; a coroutine waits on it through keepWaiting.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        readonly Task<byte[]> request;

        public WWW(string url) : this(url, (HttpContent)null) { }

        /// <summary>POSTs the form's fields, url-encoded.</summary>
        public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.fields)) { }

        WWW(string url, HttpContent post)
        {
            HttpClient http = StandInHttp.Client;
            request = Task.Run(() => Run(http, url, post));
        }

        public override bool keepWaiting => !request.IsCompleted;

        /// <summary>The body received (read once done).</summary>
        public byte[] bytes => request.Result;

        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>Null on success; "404 Not Found" for an HTTP error status; the failure's message otherwise.</summary>
        public string error { get; private set; }

        /// <summary>Aborts a download still running.</summary>
        public void Dispose() { abort.Cancel(); }

        async Task<byte[]> Run(HttpClient http, string url, HttpContent post)
        {
            try
            {
                if (StandInHttp.IsLocal(url)) return await File.ReadAllBytesAsync(url, abort.Token);
                var message = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = post };
                using (HttpResponseMessage response = await http.SendAsync(message, abort.Token))
                {
                    if ((int)response.StatusCode >= 400) error = StandInHttp.StatusLine(response);
                    return await response.Content.ReadAsByteArrayAsync(abort.Token);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                return new byte[0];
            }
        }
    }

    /// <summary>What WWW and UnityWebRequest share: the HTTP client and the local-file rule.</summary>
    internal static class StandInHttp
    {
        static string clientProxy;
        static HttpClient client;

        /// <summary>
        /// A client through the proxy the http_proxy variable names (none when unset), made again
        /// when the variable changes: .NET reads it only once a process, and tests change it.
        /// Called on the game's thread.
        /// </summary>
        internal static HttpClient Client
        {
            get
            {
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                if (client == null || proxy != clientProxy)
                {
                    var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
                    if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
                    client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                    clientProxy = proxy;
                }
                return client;
            }
        }

        /// <summary>A URL without a scheme is a local file path.</summary>
        internal static bool IsLocal(string url) { return !url.Contains("://"); }

        /// <summary>"404 Not Found".</summary>
        internal static string StatusLine(HttpResponseMessage response) { return (int)response.StatusCode + " " + response.ReasonPhrase; }
    }
}
