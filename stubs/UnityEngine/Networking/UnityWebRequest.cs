// Part of the Unity engine stand-in: UnityEngine.Networking.UnityWebRequest with its
// UnityWebRequestAsyncOperation, DownloadHandler and DownloadHandlerFile. Real HTTP through
// StandInHttp's client (WWW.cs), or a local file when the URL has no scheme, run as a Task while
// the game's frames run; the body goes to the download handler's file.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly string method;
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        Task request;
        long received, length = -1;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>The request failed without an HTTP answer (no connection, no such local file, timeout, abort).</summary>
        public bool isNetworkError { get; private set; }

        /// <summary>The server answered with a status of 400 or above.</summary>
        public bool isHttpError { get; private set; }

        public string error { get; private set; }

        /// <summary>The HTTP status; 0 when there was none.</summary>
        public long responseCode { get; private set; }

        internal bool isDone => request.IsCompleted;

        /// <summary>0..1 while the body arrives (when its length is known), 1 once done.</summary>
        internal float progress => isDone ? 1f : length > 0 ? (float)received / length : 0f;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            HttpClient http = StandInHttp.Client;
            request = Task.Run(() => Run(http));
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>Aborts a request still running.</summary>
        public void Dispose() { abort.Cancel(); }

        async Task Run(HttpClient http)
        {
            try
            {
                if (StandInHttp.IsLocal(url))
                {
                    using (Stream body = File.OpenRead(url)) await Receive(body, body.Length);
                    return;
                }
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                using (HttpResponseMessage response = await http.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, abort.Token))
                {
                    responseCode = (long)response.StatusCode;
                    using (Stream body = await response.Content.ReadAsStreamAsync(abort.Token))
                        await Receive(body, response.Content.Headers.ContentLength ?? -1);
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/" + response.Version.ToString(2) + " " + StandInHttp.StatusLine(response);
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>Copies the body to the handler's file (closed before the request counts as done), counting progress.</summary>
        async Task Receive(Stream body, long bodyLength)
        {
            length = bodyLength;
            using (Stream to = downloadHandler != null ? downloadHandler.Open() : Stream.Null)
            {
                var buffer = new byte[81920];
                int read;
                while ((read = await body.ReadAsync(buffer, abort.Token)) > 0)
                {
                    await to.WriteAsync(buffer, 0, read, abort.Token);
                    received += read;
                }
            }
        }
    }

    /// <summary>What SendWebRequest returns: done when the request is.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest owner;

        internal UnityWebRequestAsyncOperation(UnityWebRequest owner) { this.owner = owner; }

        public override bool isDone => owner.isDone;

        public override float progress => owner.progress;
    }

    /// <summary>Where a request's body goes.</summary>
    public abstract class DownloadHandler
    {
        internal abstract Stream Open();
    }

    /// <summary>Writes the body to a file, created (or overwritten) when the answer starts.</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;

        public DownloadHandlerFile(string path) { this.path = path; }

        internal override Stream Open() { return File.Create(path); }
    }
}
