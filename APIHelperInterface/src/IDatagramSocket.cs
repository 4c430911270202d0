/*
 * Declares an abstract datagram-socket contract built on Windows Runtime networking types,
 * covering binding, connecting, per-endpoint output streams, multicast joining and a
 * message-received event, all supplied by concrete subclasses. Disposal follows the standard
 * pattern: the public Dispose calls Dispose(true) and then suppresses finalization, while the base
 * Dispose(bool) does nothing.
 */
namespace APIHelperInterface
{
    using System;
    using Windows.Foundation;
    using Windows.Networking;
    using Windows.Networking.Connectivity;
    using Windows.Storage.Streams;

    public abstract class IDatagramSocket : System.IDisposable
    {
        public abstract IDatagramSocketControl Control { get; set; }
        public abstract IDatagramSocketInformation Information { get; set; }
        public abstract IOutputStream OutputStream { get; set; }

        public abstract event IDatagramSocketMessageReceivedEventHandler MessageReceived;


        public abstract IAsyncAction BindEndpointAsync(HostName localHostName, string localServiceName);
        public abstract IAsyncAction BindServiceNameAsync(string localServiceName);
        public abstract IAsyncAction BindServiceNameAsync(string localServiceName, NetworkAdapter adapter);
        public abstract IAsyncAction ConnectAsync(EndpointPair endpointPair);
        public abstract IAsyncAction ConnectAsync(HostName remoteHostName, string remoteServiceName);
        public abstract IAsyncOperation<IOutputStream> GetOutputStreamAsync(EndpointPair endpointPair);
        public abstract IAsyncOperation<IOutputStream> GetOutputStreamAsync(HostName remoteHostName, string remoteServiceName);
        public abstract void JoinMulticastGroup(HostName host);

        /// <summary>
        /// Empty by default; a subclass that holds resources overrides this to release them and
        /// should call the base version.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because cleanup has already run; this class declares no
            // finalizer of its own.
            GC.SuppressFinalize(this);
        }
    }
}
