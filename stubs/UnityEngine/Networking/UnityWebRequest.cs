// Part of the Unity engine stand-in: UnityEngine.Networking.UnityWebRequest with its
// UnityWebRequestAsyncOperation, DownloadHandler and DownloadHandlerFile. Real HTTP through the
// shared HttpClient (StandInHttp in WWW.cs), or a local file when the URL has no scheme; the
// request runs as a Task while the game's frames run.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private const int BufferSize = 81920;

        private readonly string requestUrl;
        private readonly string requestMethod;
        private readonly CancellationTokenSource abort = new CancellationTokenSource();
        private DownloadHandler handler;
        private Task request;
        private bool disposed;

        // Written by the request task; the results are read once isDone is true.
        private long received;
        private long expected = -1;
        private long status;
        private bool networkError;
        private bool httpError;
        private string failure;

        public UnityWebRequest(string url, string method)
        {
            requestUrl = url;
            requestMethod = string.IsNullOrEmpty(method) ? "GET" : method;
        }

        /// <summary>Where the body goes; none by default (the body is then dropped).</summary>
        public DownloadHandler downloadHandler
        {
            get => handler;
            set
            {
                if (request != null)
                {
                    throw new InvalidOperationException("UnityWebRequest has already been sent; its download handler cannot be changed");
                }
                handler = value;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (request != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again");
            }
            DownloadHandler target = handler;
            CancellationToken token = abort.Token;
            request = Task.Run(() => Run(target, token));
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone => request != null && request.IsCompleted;

        /// <summary>True when the request failed without an HTTP answer (no connection, no such
        /// local file, timeout, abort).</summary>
        public bool isNetworkError => isDone && networkError;

        /// <summary>True when the server answered with a status of 400 or above.</summary>
        public bool isHttpError => isDone && httpError;

        /// <summary>Null unless the request failed.</summary>
        public string error => isDone ? failure : null;

        /// <summary>The HTTP status (200 for a local file read); 0 when there was no answer.</summary>
        public long responseCode => Interlocked.Read(ref status);

        /// <summary>0..1 while the body arrives (when its length is known), 1 once done.</summary>
        internal float Progress
        {
            get
            {
                if (isDone) return 1f;
                long total = Interlocked.Read(ref expected);
                if (total <= 0) return 0f;
                return Math.Min(1f, (float)((double)Interlocked.Read(ref received) / total));
            }
        }

        /// <summary>Aborts a request still running and releases its file.</summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (request != null && !request.IsCompleted)
            {
                abort.Cancel();
                try { request.Wait(TimeSpan.FromSeconds(2)); } catch (AggregateException) { }
            }
        }

        private async Task Run(DownloadHandler target, CancellationToken token)
        {
            bool complete = false;
            try
            {
                if (StandInHttp.IsLocal(requestUrl))
                {
                    await ReadLocal(target, StandInHttp.LocalPath(requestUrl), token).ConfigureAwait(false);
                }
                else
                {
                    await ReadHttp(target, token).ConfigureAwait(false);
                }
                complete = true;
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                Fail("Request aborted");
            }
            catch (OperationCanceledException)
            {
                Fail("Request timeout");
            }
            catch (HttpRequestException e)
            {
                switch (e.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError:
                        Fail("Cannot resolve destination host");
                        break;
                    case HttpRequestError.ConnectionError:
                        Fail("Cannot connect to destination host");
                        break;
                    default:
                        Fail(e.Message);
                        break;
                }
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                // The handler's file is complete and closed before the task (and so isDone) ends.
                if (target != null)
                {
                    try { target.Finish(complete); } catch (Exception e) { if (failure == null) Fail(e.Message); }
                }
            }
        }

        private void Fail(string message)
        {
            networkError = true;
            httpError = false;
            failure = message;
        }

        private async Task ReadLocal(DownloadHandler target, string path, CancellationToken token)
        {
            if (!File.Exists(path))
            {
                networkError = true;
                failure = "Cannot connect to destination host: no such file " + path;
                return;
            }
            using (var source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, BufferSize, true))
            {
                Interlocked.Exchange(ref expected, source.Length);
                target?.Begin(source.Length);
                var buffer = new byte[BufferSize];
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                {
                    target?.Receive(buffer, read);
                    Interlocked.Add(ref received, read);
                }
            }
            Interlocked.Exchange(ref status, 200);
        }

        private async Task ReadHttp(DownloadHandler target, CancellationToken token)
        {
            using (var message = new HttpRequestMessage(new HttpMethod(requestMethod), requestUrl))
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                timeout.CancelAfter(StandInHttp.Timeout);
                using (HttpResponseMessage response = await StandInHttp.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token).ConfigureAwait(false))
                {
                    Interlocked.Exchange(ref status, (long)response.StatusCode);
                    long length = response.Content.Headers.ContentLength ?? -1;
                    Interlocked.Exchange(ref expected, length);
                    target?.Begin(length);
                    using (Stream body = await response.Content.ReadAsStreamAsync(timeout.Token).ConfigureAwait(false))
                    {
                        var buffer = new byte[BufferSize];
                        while (true)
                        {
                            // The timeout counts silence: it starts again before each read.
                            timeout.CancelAfter(StandInHttp.Timeout);
                            int read = await body.ReadAsync(buffer, 0, buffer.Length, timeout.Token).ConfigureAwait(false);
                            if (read <= 0) break;
                            target?.Receive(buffer, read);
                            Interlocked.Add(ref received, read);
                        }
                    }
                    if (status >= 400)
                    {
                        httpError = true;
                        failure = "HTTP/" + response.Version.ToString(2) + " " + StandInHttp.StatusLine(response);
                    }
                }
            }
        }
    }

    /// <summary>What SendWebRequest returns: done when the request is.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest owner;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            owner = request;
        }

        public override bool isDone => owner.isDone;

        public override float progress => owner.Progress;
    }

    /// <summary>
    /// Receives a request's body. This base class keeps it in memory (data, text); subclasses
    /// send it elsewhere.
    /// </summary>
    public class DownloadHandler
    {
        private readonly object gate = new object();
        private MemoryStream buffer = new MemoryStream();

        /// <summary>The body received so far.</summary>
        public byte[] data => GetData();

        /// <summary>The body as UTF-8 text.</summary>
        public string text
        {
            get
            {
                byte[] bytes = GetData();
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }

        internal virtual byte[] GetData()
        {
            lock (gate) return buffer.ToArray();
        }

        /// <summary>The answer starts; length is -1 when unknown. Called on the request's task.</summary>
        internal virtual void Begin(long length)
        {
            lock (gate) buffer = new MemoryStream();
        }

        internal virtual void Receive(byte[] bytes, int count)
        {
            lock (gate) buffer.Write(bytes, 0, count);
        }

        /// <summary>The request has ended (complete tells whether the body arrived whole).
        /// Always called, before the request counts as done.</summary>
        internal virtual void Finish(bool complete)
        {
        }
    }

    /// <summary>Writes the body to a file, creating or overwriting it when the answer starts.</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        private readonly string path;
        private FileStream file;

        public DownloadHandlerFile(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Path cannot be null or empty", nameof(path));
            this.path = path;
        }

        /// <summary>As in Unity, the body is only in the file.</summary>
        internal override byte[] GetData()
        {
            throw new NotSupportedException("Raw data access is not supported");
        }

        internal override void Begin(long length)
        {
            file?.Dispose();
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        internal override void Receive(byte[] bytes, int count)
        {
            file.Write(bytes, 0, count);
        }

        internal override void Finish(bool complete)
        {
            if (file != null)
            {
                file.Flush();
                file.Dispose();
                file = null;
            }
        }
    }
}
