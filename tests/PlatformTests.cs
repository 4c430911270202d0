/*
 * Tests the APIHelper platform helpers through their interfaces: UDP datagram sockets, HTTP
 * requests, a timer, and running work on the UI thread. Each test creates its own APIHelper and
 * works over loopback, with real peers answering: a second datagram socket or an HttpListener.
 * Events are awaited through TaskCompletionSource objects bounded by the shared Wait, so a lost
 * message fails the test instead of hanging it. In the dispatcher test, an Application whose
 * OnLaunched hands the window's dispatcher to the helper must run before RunAsync gives a task.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using APIHelperInterface;
using Windows.ApplicationModel.Activation;
using Windows.Networking;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Xunit;

namespace Tests
{
    /// <summary>The platform helpers of 001 (APIHelper) behind the 002 abstractions.</summary>
    public class PlatformTests
    {
        /// <summary>
        /// Upper bound for every await on an event or on the server loop.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Binding to port 0 lets the system pick a free port. The listener is stopped at once so
        /// the HttpListener can take that port.
        /// </summary>
        static int FreeTcpPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Gets an output stream for the host and port, writes the UTF-8 bytes, and StoreAsync
        /// sends them as one datagram.
        /// </summary>
        static async Task Send(IDatagramSocket socket, HostName host, string port, string text)
        {
            var stream = await socket.GetOutputStreamAsync(host, port);
            var writer = new DataWriter(stream);
            writer.WriteBytes(Encoding.UTF8.GetBytes(text));
            await writer.StoreAsync();
        }

        [Fact]
        public async Task DatagramSocketsExchangeMessagesOnLoopback()
        {
            var api = new APIHelper.APIHelper();
            using (var server = api.CreateDatagramSocket())
            using (var client = api.CreateDatagramSocket())
            {
                var atServer = new TaskCompletionSource<string>();
                var atClient = new TaskCompletionSource<IDatagramSocketMessageReceivedEventArgs>();
                // The server reads the whole datagram, reports its text, and answers to the
                // sender's address and port, so the reply reaches the client socket.
                server.MessageReceived += async (s, e) =>
                {
                    DataReader reader = e.GetDataReader();
                    // UnconsumedBufferLength is the size of the received datagram, so a single
                    // ReadBytes takes all of it.
                    var bytes = new byte[reader.UnconsumedBufferLength];
                    reader.ReadBytes(bytes);
                    // TrySetResult rather than SetResult: a second datagram would not throw inside
                    // the handler.
                    atServer.TrySetResult(Encoding.UTF8.GetString(bytes));
                    await Send(server, e.RemoteAddress, e.RemotePort, "pong");
                };
                client.MessageReceived += (s, e) => atClient.TrySetResult(e);

                // An empty service name binds to a port the system chooses; LocalPort then reads
                // that port.
                await server.BindEndpointAsync(new HostName("127.0.0.1"), "");
                string port = server.Information.LocalPort;
                await Send(client, new HostName("127.0.0.1"), port, "ping");

                Assert.Equal("ping", await atServer.Task.WaitAsync(Wait));
                var reply = await atClient.Task.WaitAsync(Wait);
                Assert.Equal("127.0.0.1", reply.RemoteAddress.CanonicalName);
                // The reply comes from the server socket, so its port is the one the client sent
                // to.
                Assert.Equal(port, reply.RemotePort);
                using (var body = new StreamReader(reply.GetDataStream().AsStreamForRead()))
                    Assert.Equal("pong", body.ReadToEnd());
            }
        }

        [Fact]
        public async Task HttpRequestGetsResponseAnd404BecomesWebExceptionWithResponse()
        {
            int port = FreeTcpPort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // Answers exactly two requests, one for each request below. "/found" gets 200 and
                // a greeting that echoes the X-Test header; any other path gets 404.
                var serving = Task.Run(async () =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        var ctx = await listener.GetContextAsync();
                        bool found = ctx.Request.Url.AbsolutePath == "/found";
                        ctx.Response.StatusCode = found ? 200 : 404;
                        ctx.Response.ContentType = "text/plain";
                        var body = Encoding.UTF8.GetBytes(found ? "hello " + ctx.Request.Headers["X-Test"] : "nothing here");
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        // Close ends the response, so the client sees the whole body.
                        ctx.Response.Close();
                    }
                });

                var api = new APIHelper.APIHelper();
                var request = api.CreateHttpWebRequest("http://127.0.0.1:" + port + "/found");
                request.Method = "GET";
                request.Headers["X-Test"] = "there";
                using (IWebResponse response = await request.GetResponseAsync())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    Assert.Equal("text/plain", response.ContentType);
                    Assert.Equal("hello there", reader.ReadToEnd());
                }

                var missing = api.CreateHttpWebRequest("http://127.0.0.1:" + port + "/missing");
                // A 404 surfaces as a WebExceptionImpl that wraps the WebException and still
                // exposes the error response with its body.
                var error = await Assert.ThrowsAsync<APIHelper.WebExceptionImpl>(() => missing.GetResponseAsync());
                Assert.IsType<WebException>(error.BaseWebException);
                using (IWebResponse response = error.Response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                    Assert.Equal("nothing here", reader.ReadToEnd());
                }
                // An exception built from a message alone has no response.
                Assert.Null(new APIHelper.WebExceptionImpl("no response").Response);
                // Awaiting the server loop confirms that both requests reached it.
                await serving.WaitAsync(Wait);
            }
        }

        [Fact]
        public async Task TimerTicksUntilStopped()
        {
            APIHelperInterface.ITimer timer = new APIHelper.APIHelper().CreateTimer();
            timer.Interval = TimeSpan.FromMilliseconds(30);
            Assert.Equal(TimeSpan.FromMilliseconds(30), timer.Interval);
            int ticks = 0;
            var twice = new TaskCompletionSource<object>();
            timer.Tick += (s, e) =>
            {
                Assert.Same(timer, s);
                // Interlocked because ticks may arrive on another thread. The second tick stops
                // the timer from inside its own handler.
                if (Interlocked.Increment(ref ticks) == 2) { timer.Stop(); twice.TrySetResult(null); }
            };
            timer.Start();
            Assert.True(timer.IsEnabled);
            await twice.Task.WaitAsync(Wait);
            Assert.False(timer.IsEnabled);
            // 150 ms is five intervals, so any tick after Stop would push the count above 2.
            await Task.Delay(150);
            Assert.Equal(2, Volatile.Read(ref ticks));
        }

        /// <summary>
        /// Application that sets the helper's dispatcher at launch and records the UI thread's id
        /// for comparison.
        /// </summary>
        class DispatcherApp : Application
        {
            public readonly IAPIHelper Api;
            public int UiThread;
            public DispatcherApp(IAPIHelper api) { Api = api; }

            protected override void OnLaunched(LaunchActivatedEventArgs args)
            {
                // As App does: the helper runs work through the window's dispatcher.
                Api.Dispatcher = Window.Current.Dispatcher;
                UiThread = Environment.CurrentManagedThreadId;
            }
        }

        [Fact]
        public async Task RunAsyncRunsOnTheWindowsDispatcherOnlyOnceSet()
        {
            var api = new APIHelper.APIHelper();
            // With no dispatcher set yet, RunAsync gives null instead of a task.
            Assert.Null(api.RunAsync(() => { }));

            DispatcherApp app = null;
            // The callback builds the app; its OnLaunched sets the dispatcher that the next
            // RunAsync uses.
            Application.Start(p => app = new DispatcherApp(api), new string[0]);
            int ranOn = 0;
            await api.RunAsync(() => ranOn = Environment.CurrentManagedThreadId).WaitAsync(Wait);
            // A nonzero id shows that OnLaunched ran; the equality below shows the action ran on
            // that thread.
            Assert.NotEqual(0, app.UiThread);
            Assert.Equal(app.UiThread, ranOn);
        }
    }
}
