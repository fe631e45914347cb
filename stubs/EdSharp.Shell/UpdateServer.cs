// Stand-in for the editor's update server (Elevate Version) and for any web server a command
// reaches: serves the files of one folder over HTTP on 127.0.0.1 and records each path asked for
// (Requests, StandIns.log). A missing file gets 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace EdSharp.Shell
{
public class UpdateServer : IDisposable
{
    public static readonly List<string> Requests = new List<string>();
    public readonly string Url;
    private readonly HttpListener listener = new HttpListener();

    public UpdateServer(string sFolder, int iPort)
    {
        Url = "http://127.0.0.1:" + iPort + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                var sPath = context.Request.Url.AbsolutePath;
                lock (Requests) DesktopShell.Record(Requests, "get " + sPath);
                var sFile = Path.Combine(sFolder, sPath.TrimStart('/'));
                if (sPath == "/") sFile = Path.Combine(sFolder, "index.html");
                if (File.Exists(sFile))
                {
                    var bytes = File.ReadAllBytes(sFile);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }
}
}
