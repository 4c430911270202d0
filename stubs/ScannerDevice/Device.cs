// Stand-in network scanner (not part of the program): it listens on 127.0.0.1 only and answers
// as a network scanner would, writing its own XML. Each protocol side is a service of its own
// file, registered in the constructor below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ScannerDevice
{
    /// <summary>What the stand-in scanner serves, set by the switches of the program.</summary>
    public class Options
    {
        public int HttpPort = 5357;
        public string Name = "Stand-in Scanner";
        public bool WSScan = true;
        public bool Ledm = true;
        public bool FeederLoaded = true;
        public int FeederPages = 2;
        public string Uuid = "urn:uuid:" + Guid.NewGuid();
        /// <summary>The discovery reply's types also mark a computer (pub:Computer).</summary>
        public bool Computer = false;
    }

    /// <summary>One protocol side of the device: answers the HTTP requests it knows.</summary>
    public interface IService
    {
        /// <summary>Port the service listens on (0: the device's HTTP port).</summary>
        int Port { get; }
        /// <summary>Writes the reply and returns true when the request is for this service.</summary>
        bool Handle(HttpListenerContext ctx, string body);
        void Start();
        void Stop();
    }

    public class Device : IDisposable
    {
        public readonly Options Options;
        public readonly List<IService> Services = new List<IService>();
        readonly List<HttpListener> listeners = new List<HttpListener>();

        public Device(Options options)
        {
            Options = options;
            Services.Add(new Discovery(this));
            if (options.WSScan) Services.Add(new WsScan(options));
            if (options.Ledm) Services.Add(new LedmService(options));
            if (options.Name.ToLower().Contains("laserjet")) Services.Add(new LjSoap(options));
        }

        public string HttpAddress => "127.0.0.1:" + Options.HttpPort;

        public void Start()
        {
            var ports = new SortedSet<int> { Options.HttpPort };
            foreach (var s in Services) { if (s.Port != 0) ports.Add(s.Port); }
            foreach (int port in ports)
            {
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                l.Start();
                listeners.Add(l);
                int p = port;
                Task.Run(() => Serve(l, p));
            }
            foreach (var s in Services) s.Start();
        }

        async Task Serve(HttpListener l, int port)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Dispatch(ctx, port));
            }
        }

        void Dispatch(HttpListenerContext ctx, int port)
        {
            try
            {
                string body;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                foreach (var s in Services)
                {
                    int sp = s.Port == 0 ? Options.HttpPort : s.Port;
                    if (sp == port && s.Handle(ctx, body)) return;
                }
                ctx.Response.StatusCode = 404;
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("stand-in scanner: " + e.Message);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>Writes a reply with the given status, content type and bytes.</summary>
        public static void Reply(HttpListenerContext ctx, int status, string contentType, byte[] data)
        {
            ctx.Response.StatusCode = status;
            if (contentType != null) ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        public static void Reply(HttpListenerContext ctx, int status, string contentType, string text)
        {
            Reply(ctx, status, contentType, Encoding.UTF8.GetBytes(text));
        }

        public void Dispose()
        {
            foreach (var s in Services) s.Stop();
            foreach (var l in listeners) { try { l.Stop(); l.Close(); } catch (Exception) { } }
        }
    }
}
