// Stand-in for the update server that the launcher asks for new versions: it serves the
// files of one folder, <channel>/release (the newest version as plain text) and
// <channel>/dist/<version> (that version's zip), and answers 404 for a file that isn't there.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UpdateServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 1 ? args[1] : "http://localhost:8080/";
            Start(args[0], prefix);
            Console.WriteLine("Serving " + args[0] + " at " + prefix + " until stopped");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string folder, string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => Serve(listener, folder)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener, string folder)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                string file = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                if (File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}
