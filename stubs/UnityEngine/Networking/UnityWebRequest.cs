// Stands in for Unity's UnityWebRequest: http(s) fetched with the framework's HTTP client, file:// read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(30) })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        readonly object gate = new object();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task worker;
        volatile bool done;
        long code;
        Result outcome = Result.InProgress;
        string message;
        string reason;
        Dictionary<string, string> headers;
        long received;
        long expected = -1;

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone => done;
        public long responseCode { get { lock (gate) return code; } }
        public Result result { get { lock (gate) return outcome; } }
        public string error { get { lock (gate) return message; } }
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);

        public float downloadProgress
        {
            get
            {
                if (done && result != Result.ConnectionError)
                    return 1f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / total) : 0f;
            }
        }

        public string GetResponseHeader(string name)
        {
            lock (gate)
                return headers != null && headers.TryGetValue(name, out string value) ? value : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (worker != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its requests cannot be retried or modified");
            if (!done)
                worker = Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Abort()
        {
            if (done)
                return;
            Task running = worker;
            if (running != null)
            {
                cancel.Cancel();
                try { running.Wait(TimeSpan.FromSeconds(10)); }
                catch (AggregateException) { }
            }
            Finish(Result.ConnectionError, "Request aborted");
        }

        public void Dispose()
        {
            // The download handler is always disposed here, unlike Unity, where
            // disposeDownloadHandlerOnDispose can turn this off.
            Abort();
            downloadHandler?.Dispose();
        }

        async Task Run()
        {
            DownloadHandler handler = downloadHandler;
            Result end = Result.Success;
            string text = null;
            try
            {
                long status = await Fetch(handler, cancel.Token);
                if (status >= 400)
                {
                    end = Result.ProtocolError;
                    text = "HTTP/1.1 " + status + " " + reason;
                }
            }
            catch (Exception e)
            {
                Failure failure = e as Failure;
                end = failure != null && !cancel.IsCancellationRequested ? failure.result : Result.ConnectionError;
                text = cancel.IsCancellationRequested ? "Request aborted" : failure != null ? e.Message : Describe(e);
            }
            finally
            {
                try { handler?.Close(); }
                catch (Exception) { }
            }
            Finish(end, text);
        }

        async Task<long> Fetch(DownloadHandler handler, CancellationToken token)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                throw new Failure(Result.ConnectionError, "Malformed URL");
            bool head = string.Equals(method, "HEAD", StringComparison.OrdinalIgnoreCase);
            if (uri.IsFile)
            {
                string local = uri.LocalPath;
                if (!File.Exists(local))
                    return Publish(404, "Not Found", new Dictionary<string, string>(), -1);
                using (FileStream stream = new FileStream(local, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, 1, true))
                {
                    Publish(200, "OK", new Dictionary<string, string> { ["Content-Length"] = stream.Length.ToString() }, stream.Length);
                    if (!head)
                        await Pump(stream, handler, token);
                    return 200;
                }
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new Failure(Result.ConnectionError, "Unsupported Protocol");

            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method ?? "GET"), uri))
            using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
            {
                Dictionary<string, string> found = new Dictionary<string, string>();
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    found[header.Key] = string.Join(", ", header.Value);
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                    found[header.Key] = string.Join(", ", header.Value);
                long status = Publish((long)response.StatusCode, response.ReasonPhrase, found, response.Content.Headers.ContentLength ?? -1);
                if (!head)
                    using (Stream body = await response.Content.ReadAsStreamAsync(token))
                        await Pump(body, handler, token);
                return status;
            }
        }

        long Publish(long status, string phrase, Dictionary<string, string> found, long length)
        {
            lock (gate)
            {
                code = status;
                reason = phrase;
                headers = new Dictionary<string, string>(found, StringComparer.OrdinalIgnoreCase);
            }
            Interlocked.Exchange(ref expected, length);
            return status;
        }

        async Task Pump(Stream body, DownloadHandler handler, CancellationToken token)
        {
            Deliver(() => handler?.Begin());
            byte[] buffer = new byte[81920];
            int count;
            while ((count = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                Deliver(() => handler?.Receive(buffer, count));
                Interlocked.Add(ref received, count);
            }
        }

        static void Deliver(Action write)
        {
            try { write(); }
            catch (Exception e) { throw new Failure(Result.DataProcessingError, "Failed to write data: " + e.Message); }
        }

        void Finish(Result end, string text)
        {
            lock (gate)
            {
                if (done)
                    return;
                outcome = end;
                message = text;
                done = true;
            }
        }

        string Describe(Exception e)
        {
            if (e is HttpRequestException request && request.HttpRequestError == HttpRequestError.NameResolutionError)
                return "Cannot resolve destination host";
            if (e is OperationCanceledException || e is TimeoutException)
                return "Request timeout";
            if (e is HttpRequestException || e is IOException)
                return responseCode == 0 ? "Cannot connect to destination host" : "Failed to receive data";
            return e.Message;
        }

        sealed class Failure : Exception
        {
            public readonly Result result;
            public Failure(Result result, string text) : base(text) { this.result = result; }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public abstract class DownloadHandler : IDisposable
    {
        readonly MemoryStream memory = new MemoryStream();

        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData()
        {
            lock (memory)
                return memory.ToArray();
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        }

        internal virtual void Begin() { }

        internal virtual void Receive(byte[] buffer, int count)
        {
            lock (memory)
                memory.Write(buffer, 0, count);
        }

        internal virtual void Close() { }

        public virtual void Dispose() { Close(); }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D made;

        public Texture2D texture
        {
            get
            {
                byte[] bytes = GetData();
                if (made == null && bytes.Length > 0)
                {
                    Texture2D candidate = new Texture2D(2, 2);
                    made = candidate.LoadImage(bytes) ? candidate : null;
                }
                return made;
            }
        }
    }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        FileStream file;

        public DownloadHandlerFile(string path) { this.path = path; }

        protected override byte[] GetData() => null;

        internal override void Begin()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        internal override void Receive(byte[] buffer, int count) => file.Write(buffer, 0, count);

        internal override void Close() => Interlocked.Exchange(ref file, null)?.Dispose();
    }
}
