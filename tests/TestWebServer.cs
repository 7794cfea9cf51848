/*
 * Serves canned pages over HTTP on a free loopback port. Page stores a status and body per path. A
 * background thread answers each request from that table and records the path and query asked for.
 * Dispose closes the listener, which ends the thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests; each path answers with its status and body.
    /// </summary>
    public sealed class TestWebServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Tuple<int, byte[]>> pages = new Dictionary<string, Tuple<int, byte[]>>();
        public readonly List<string> Requests = new List<string>();
        public string BaseUrl { get; }

        public TestWebServer()
        {
            // Port zero lets the system choose a free port. The probe listener is stopped again so
            // that HttpListener can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // A background thread does not keep the test process alive if a server is never
            // disposed.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Page(string path, string body, int status = 200)
        {
            // A later call for the same path replaces its page.
            lock (pages) pages[path] = Tuple.Create(status, Encoding.UTF8.GetBytes(body));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose has closed the listener, and that exception ends
                // the loop.
                try { context = listener.GetContext(); } catch (Exception) { return; }
                Tuple<int, byte[]> page;
                lock (pages)
                {
                    // The record keeps the query string, but lookup uses the path alone, so
                    // /check?product=x is served the /check page.
                    Requests.Add(context.Request.Url.PathAndQuery);
                    if (!pages.TryGetValue(context.Request.Url.AbsolutePath, out page))
                        page = Tuple.Create(404, new byte[0]);
                }
                context.Response.StatusCode = page.Item1;
                context.Response.ContentLength64 = page.Item2.Length;
                // HEAD requests get the status and length but no body.
                if (context.Request.HttpMethod != "HEAD")
                    context.Response.OutputStream.Write(page.Item2, 0, page.Item2.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
