// Stand-in for the game's online file server: an HTTP server on loopback serving stubs/server/, 404 when missing, with Last-Modified.
using System;
using System.IO;
using System.Net;
using System.Threading;

public static class GameServer
{
    static readonly object gate = new object();
    static HttpListener listener;

    /// <summary>Listens on the host and port of GAME_SERVER_URL (default http://127.0.0.1:8780/); does nothing when already started.</summary>
    public static void Start()
    {
        lock (gate)
        {
            if (listener != null)
                return;
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
                url = "http://127.0.0.1:8780/";
            Uri uri = new Uri(url);
            string root = Path.Combine(UnityEngine.EngineHost.ProjectRoot, "stubs", "server");
            HttpListener http = new HttpListener();
            http.Prefixes.Add(uri.Scheme + "://" + uri.Host + ":" + uri.Port + "/");
            http.Start();
            listener = http;
            Thread thread = new Thread(() => Serve(http, root));
            thread.IsBackground = true;
            thread.Start();
        }
    }

    public static void Stop()
    {
        lock (gate)
        {
            if (listener == null)
                return;
            listener.Close();
            listener = null;
        }
    }

    static void Serve(HttpListener http, string root)
    {
        while (http.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = http.GetContext();
            }
            catch (Exception)
            {
                return; // stopped
            }
            try
            {
                Answer(context, root);
            }
            catch (Exception)
            {
                // the client went away
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    static void Answer(HttpListenerContext context, string root)
    {
        string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
        string fullRoot = Path.GetFullPath(root) + Path.DirectorySeparatorChar;
        string path = Path.GetFullPath(Path.Combine(fullRoot, relative));
        HttpListenerResponse response = context.Response;
        if (!path.StartsWith(fullRoot, StringComparison.Ordinal) || !File.Exists(path))
        {
            response.StatusCode = 404;
            return;
        }
        byte[] bytes = File.ReadAllBytes(path);
        response.StatusCode = 200;
        response.ContentType = "application/octet-stream";
        response.Headers.Set("Last-Modified", File.GetLastWriteTimeUtc(path).ToString("R"));
        response.ContentLength64 = bytes.Length;
        if (context.Request.HttpMethod != "HEAD")
            response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}
