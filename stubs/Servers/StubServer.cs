// Stand-in for the outside servers the program calls: one loopback HTTP listener that answers
// under STUBS_SERVER, where the WWW stand-in sends a request for https://<host><path> as
// STUBS_SERVER/<host><path>. Each service is a small class beside this one.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Stubs.Servers
{
    public class StubServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; private set; }

        public static StubServer Start()
        {
            return new StubServer();
        }

        private StubServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            // The hosts point STUBS_SERVER here; .NET keeps its own copy of the environment, so the
            // native urlmon.dll stand-in, which reads it with getenv, is told here.
            setenv("STUBS_SERVER", Url, 1);
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        Answer(context);
                    }
                    catch (Exception)
                    {
                        // A request it can't answer (a late one for a folder already gone) drops
                        // its connection, as a failing server would, and the program goes on.
                        context.Response.Abort();
                    }
                });
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/file.io") || path.StartsWith("/api.vidello.com/"))
            {
                // Its own status and the upload's raw bytes.
                VidelloServer.Answer(context, new BinaryReader(context.Request.InputStream).ReadBytes((int)context.Request.ContentLength64));
                return;
            }

            if (path.StartsWith("/pixabay.com/"))
            {
                // Its own status (400 for a bad key) and image bytes.
                PixabayServer.Answer(context);
                return;
            }

            string answer = string.Empty;
            if (path.Contains("/softsale/api/"))
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    answer = LicenceServer.Answer(path, reader.ReadToEnd());
                }
            }
            else if (path.Contains("/api/check-access/"))
            {
                answer = AmemberServer.Answer(context.Request.QueryString);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
