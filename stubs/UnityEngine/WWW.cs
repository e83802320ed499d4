// Part of the Unity engine stand-in: UnityEngine.WWW, the old download class, doing real HTTP
// through the shared HttpClient of the current proxy setting (or reading a local file when the URL
// has no scheme) while the game's frames run; a coroutine waits on it through keepWaiting.
using System;
using System.Collections.Generic;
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
        private static readonly byte[] NoBytes = new byte[0];

        private readonly CancellationTokenSource abort = new CancellationTokenSource();
        private readonly Task request;
        // Written only by the request task before it finishes; read once isDone is true.
        private byte[] result;
        private string failure;
        private bool disposed;

        public WWW(string url)
        {
            request = Task.Run(() => Run(url, null, null, abort.Token));
        }

        /// <summary>POSTs the form's fields to the URL.</summary>
        public WWW(string url, WWWForm form)
        {
            byte[] body = form != null ? form.data : NoBytes;
            Dictionary<string, string> headers = form != null ? form.headers : null;
            request = Task.Run(() => Run(url, body, headers, abort.Token));
        }

        public bool isDone => request.IsCompleted;

        public override bool keepWaiting => !isDone;

        /// <summary>The body received; empty until the download is done.</summary>
        public byte[] bytes => isDone ? (result ?? NoBytes) : NoBytes;

        /// <summary>The body as UTF-8 text; empty until the download is done.</summary>
        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>Null on success (and while running); "404 Not Found" style text for an HTTP
        /// error status; the failure's message otherwise.</summary>
        public string error => isDone ? failure : null;

        /// <summary>Aborts a download still running.</summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (!request.IsCompleted) abort.Cancel();
        }

        private async Task Run(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                if (StandInHttp.IsLocal(url))
                {
                    result = await File.ReadAllBytesAsync(StandInHttp.LocalPath(url), token).ConfigureAwait(false);
                    return;
                }
                using (var message = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    if (postData != null)
                    {
                        message.Content = new ByteArrayContent(postData);
                    }
                    if (headers != null)
                    {
                        foreach (var header in headers)
                        {
                            if (message.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            {
                                message.Content.Headers.Remove(header.Key);
                                message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                            else
                            {
                                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                    }
                    timeout.CancelAfter(StandInHttp.Timeout);
                    using (HttpResponseMessage response = await StandInHttp.Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, timeout.Token).ConfigureAwait(false))
                    {
                        result = await response.Content.ReadAsByteArrayAsync(timeout.Token).ConfigureAwait(false);
                        int status = (int)response.StatusCode;
                        if (status >= 400)
                        {
                            failure = StandInHttp.StatusLine(response);
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                failure = "Request aborted";
            }
            catch (OperationCanceledException)
            {
                failure = "Request timeout";
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }
    }

    /// <summary>
    /// The HTTP client WWW and UnityWebRequest share, one per proxy setting: its proxy comes from
    /// the standard http_proxy / https_proxy / all_proxy / no_proxy variables as they are at the
    /// request (HttpClient.DefaultProxy reads them only once a process, and tests change them).
    /// </summary>
    internal static class StandInHttp
    {
        /// <summary>How long a server may stay silent (before its answer, or between parts of the
        /// body) before the request fails.</summary>
        internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private static readonly object gate = new object();
        private static string clientSetting;
        private static HttpClient client;

        internal static HttpClient Client
        {
            get
            {
                // The standard http_proxy setting, read at each request (.NET reads it once per process).
                string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
                lock (gate)
                {
                    if (client == null || clientSetting != proxy)
                    {
                        // A client of an earlier setting is left to the requests still using it.
                        var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), AllowAutoRedirect = true };
                        if (handler.UseProxy) handler.Proxy = new System.Net.WebProxy(proxy.Contains("://") ? proxy : "http://" + proxy);
                        // Timeouts are applied per request (see Timeout), so the client itself never gives up.
                        client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                        clientSetting = proxy;
                    }
                    return client;
                }
            }
        }

        /// <summary>A URL without a scheme is a local file path, as is a file:// URL.</summary>
        internal static bool IsLocal(string url)
        {
            return !url.Contains("://") || url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
        }

        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(url).LocalPath;
            }
            return url;
        }

        /// <summary>"404 Not Found" from a response.</summary>
        internal static string StatusLine(HttpResponseMessage response)
        {
            int status = (int)response.StatusCode;
            string reason = response.ReasonPhrase;
            if (string.IsNullOrEmpty(reason))
            {
                reason = Enum.IsDefined(typeof(HttpStatusCode), response.StatusCode) ? response.StatusCode.ToString() : "Error";
            }
            return status + " " + reason;
        }
    }
}
