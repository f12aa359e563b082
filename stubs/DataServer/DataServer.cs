// Stands in for the spreadsheet service that publishes the launcher's online data and for the host of the game builds.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

// A static HTTP server on 127.0.0.1 serving a folder: GET and HEAD with Content-Length, 404 for
// anything missing, the query string ignored, empty path segments collapsed. In text files the token
// {server} becomes the server's own Url, so sample data can point at the server whatever its port.
public class DataServer : IDisposable
{
    /// <summary>
    /// The empty extension is in this list, so a sheet export address, whose last segment export
    /// has none, is served as text/plain with {server} replaced, where the Google export sends
    /// text/csv.
    /// </summary>
    static readonly string[] textExtensions = { "", ".csv", ".txt", ".html" };

    readonly string root;
    readonly int requestedPort;
    HttpListener listener;

    public string Url { get; private set; }
    public string Folder { get { return root; } }

    public DataServer(string folder, int port = 0)
    {
        root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
        requestedPort = port;
    }

    public void Start()
    {
        int port = requestedPort;
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        Task.Run(AcceptLoop);
    }

    public void Dispose()
    {
        if (listener == null)
            return;
        try
        {
            listener.Stop();
            listener.Close();
        }
        catch (ObjectDisposedException)
        {
        }
    }

    async Task AcceptLoop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return; // the listener was stopped
            }
            _ = Task.Run(() => Serve(context));
        }
    }

    async Task Serve(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        try
        {
            string file = Resolve(request.RawUrl ?? "/");
            if (request.HttpMethod != "GET" && request.HttpMethod != "HEAD")
                Fail(response, 405);
            else if (file == null || !File.Exists(file))
                Fail(response, 404);
            else
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                bool text = Array.IndexOf(textExtensions, extension) >= 0;
                response.ContentType = ContentType(extension);
                if (text)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{server}", Url));
                    response.ContentLength64 = bytes.Length;
                    if (request.HttpMethod == "GET")
                        await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                }
                else
                {
                    using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true))
                    {
                        response.ContentLength64 = stream.Length;
                        if (request.HttpMethod == "GET")
                            await stream.CopyToAsync(response.OutputStream);
                    }
                }
            }
        }
        catch (Exception e) when (e is HttpListenerException || e is IOException || e is UnauthorizedAccessException)
        {
            // the client went away, or the file could not be read
        }
        Console.Error.WriteLine(request.HttpMethod + " " + request.RawUrl + " " + response.StatusCode);
        try
        {
            response.Close();
        }
        catch (Exception)
        {
        }
    }

    static void Fail(HttpListenerResponse response, int status)
    {
        response.StatusCode = status;
        response.ContentLength64 = 0;
    }

    // The file a request path names, or null when it would leave the folder.
    string Resolve(string rawUrl)
    {
        // The query is cut off, so the gid of an export address picks nothing here and every tab
        // of one spreadsheet gets the same file, while the real export returns the tab that gid
        // names.
        int end = rawUrl.IndexOfAny(new char[] { '?', '#' });
        string path = end >= 0 ? rawUrl.Substring(0, end) : rawUrl;
        string file = root;
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            string name = Uri.UnescapeDataString(part);
            if (name == ".")
                continue;
            if (name == ".." || name.IndexOfAny(new char[] { '/', '\\', '\0' }) >= 0 || Path.IsPathRooted(name))
                return null;
            file = Path.Combine(file, name);
        }
        string full = Path.GetFullPath(file);
        return full.StartsWith(root + Path.DirectorySeparatorChar) ? full : null;
    }

    static string ContentType(string extension)
    {
        switch (extension)
        {
            case ".csv": return "text/csv; charset=utf-8";
            case ".html": return "text/html; charset=utf-8";
            case "":
            case ".txt": return "text/plain; charset=utf-8";
            case ".zip": return "application/zip";
            case ".png": return "image/png";
            case ".jpg": return "image/jpeg";
            default: return "application/octet-stream";
        }
    }

    // dotnet run --project stubs/DataServer -- [folder] [port]
    static int Main(string[] args)
    {
        string folder = args.Length > 0 && args[0] != "" ? args[0] : Path.Combine(AppContext.BaseDirectory, "sample");
        int port = 8765;
        if (args.Length > 2 || (args.Length > 1 && !int.TryParse(args[1], out port)))
        {
            Console.Error.WriteLine("usage: DataServer [folder] [port]");
            return 2;
        }
        if (!Directory.Exists(folder))
        {
            Console.Error.WriteLine("No such folder: " + folder);
            return 1;
        }
        using (DataServer server = new DataServer(folder, port))
        using (ManualResetEventSlim stop = new ManualResetEventSlim())
        using (PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
        using (PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
        {
            server.Start();
            Console.WriteLine("Serving " + server.Folder + " at " + server.Url);
            stop.Wait();
        }
        return 0;
    }
}
