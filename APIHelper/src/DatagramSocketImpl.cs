/*
 * Wraps one Windows Runtime DatagramSocket behind the shared IDatagramSocket contract. The
 * constructor creates the socket and two nested view objects that read its Control and Information
 * live. It then hooks the socket's MessageReceived, so each arriving datagram is rewrapped in
 * DatagramSocketMessageReceivedEventArgsImpl and passed to handlers registered through the custom
 * MessageReceived event. Bind, connect, output stream and multicast calls forward straight to the
 * same socket, and Dispose releases it.
 */
using APIHelperInterface;
using System;
using System.Collections.Generic;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace APIHelper
{
    public class DatagramSocketImpl : IDatagramSocket
    {
        /// <summary>
        /// Created once in the constructor and shared by reference with both nested views; every
        /// forwarding member goes through it.
        /// </summary>
        DatagramSocket backingField;
        DatagramSocketControlImpl socketcontrol;
        DatagramSocketInformationImpl socketinfo;

        #region IDispose
        bool disposed = false;
        /// <summary>
        /// The disposed flag makes repeated calls release the socket only once, and only when
        /// called with disposing true; the base Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed) {
                if (disposing) {
                    if (backingField != null) {
                        backingField.Dispose();
                    }
                }
                disposed = true;
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Reads and writes QualityOfService on the shared socket's Control each time, so nothing
        /// is cached and a change is visible both here and on the socket.
        /// </summary>
        protected class DatagramSocketControlImpl : IDatagramSocketControl {
            DatagramSocket socketRef;

            public DatagramSocketControlImpl(DatagramSocket socket) {
                socketRef = socket;
            }

            override public SocketQualityOfService QualityOfService {
                get { return socketRef.Control.QualityOfService; }
                set { socketRef.Control.QualityOfService = value; }
            }
        }

        /// <summary>
        /// Each getter reads the shared socket's Information at call time, so addresses and ports
        /// reflect the latest bind or connect.
        /// </summary>
        protected class DatagramSocketInformationImpl : IDatagramSocketInformation
        {
            DatagramSocket socketRef;

            public DatagramSocketInformationImpl(DatagramSocket socket)
            {
                socketRef = socket;
            }

            override public HostName LocalAddress
            {
                get { return socketRef.Information.LocalAddress; }
            }

            override public String LocalPort {
                get { return socketRef.Information.LocalPort; }
            }

            override public HostName RemoteAddress {
                get { return socketRef.Information.RemoteAddress; }
            }

            override public String RemotePort {
                get { return socketRef.Information.RemotePort; }
            }
        }

        public DatagramSocketImpl() {
            backingField = new DatagramSocket();
            socketcontrol = new DatagramSocketControlImpl(this.backingField);
            socketinfo = new DatagramSocketInformationImpl(this.backingField);
            // Hooked once here and never unhooked. Each arrival is forwarded to whatever handlers
            // are registered at that moment, possibly none.
            backingField.MessageReceived += DatagramSocketMessageReceivedCallback;
        }

        override public IDatagramSocketControl Control {
            get { return socketcontrol; }
            // Setters on Control, Information and OutputStream discard the assigned value, so
            // these always report the objects tied to the constructor's socket.
            set { /* intentionally blank */ }
        }
        override public IDatagramSocketInformation Information {
            get { return socketinfo; }
            set { /* intentionally blank */ }
        }
        override public IOutputStream OutputStream {
            get { return backingField.OutputStream; }
            set { /* intentionally blank */ }
        }

        private void DatagramSocketMessageReceivedCallback(DatagramSocket socket, DatagramSocketMessageReceivedEventArgs args) {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between check and call cannot cause a null invocation. With no
            // handlers the datagram is dropped without building event args.
            var handler = MessageReceivedHandler;
            if (handler != null) {
                DatagramSocketMessageReceivedEventArgsImpl nargs = new DatagramSocketMessageReceivedEventArgsImpl(args);
                handler(this, nargs);
            }
        }

        /// <summary>
        /// Holds the combined multicast delegate behind the event; null means no subscribers.
        /// </summary>
        protected IDatagramSocketMessageReceivedEventHandler MessageReceivedHandler { get; set; }

        public override event IDatagramSocketMessageReceivedEventHandler MessageReceived
        {
            add
            {
                // Delegate.Combine treats a null first argument as empty, so the first add simply
                // stores value; adding the same handler twice makes it run twice per datagram.
                MessageReceivedHandler = (IDatagramSocketMessageReceivedEventHandler)Delegate.Combine(MessageReceivedHandler, value);
            }
            remove
            {
                // Delegate.Remove drops the last matching occurrence, so a handler added twice
                // needs two removes; removing the final handler sets the field back to null.
                if (MessageReceivedHandler != null)
                    MessageReceivedHandler = (IDatagramSocketMessageReceivedEventHandler)Delegate.Remove(MessageReceivedHandler, value);
            }
        }

        public override Windows.Foundation.IAsyncAction BindEndpointAsync(Windows.Networking.HostName localHostName, string localServiceName) {
            return backingField.BindEndpointAsync(localHostName, localServiceName);
        }

        public override Windows.Foundation.IAsyncAction BindServiceNameAsync(string localServiceName) {
            return backingField.BindServiceNameAsync(localServiceName);
        }

        public override Windows.Foundation.IAsyncAction BindServiceNameAsync(string localServiceName, NetworkAdapter networkAdapter) {
            return backingField.BindServiceNameAsync(localServiceName, networkAdapter);
        }

        public override Windows.Foundation.IAsyncAction ConnectAsync(EndpointPair endpointPair) {
            return backingField.ConnectAsync(endpointPair);
        }

        public override Windows.Foundation.IAsyncAction ConnectAsync(HostName remoteHostName, string remoteServiceName) {
            return backingField.ConnectAsync(remoteHostName, remoteServiceName);
        }

        /// <summary>
        /// Returns a separate output stream for the given remote endpoint, unlike OutputStream,
        /// which belongs to a prior ConnectAsync.
        /// </summary>
        public override Windows.Foundation.IAsyncOperation<Windows.Storage.Streams.IOutputStream> GetOutputStreamAsync(EndpointPair endpointPair) {
            return backingField.GetOutputStreamAsync(endpointPair);
        }

        public override Windows.Foundation.IAsyncOperation<Windows.Storage.Streams.IOutputStream> GetOutputStreamAsync(HostName remoteHostName, string remoteServiceName) {
            return backingField.GetOutputStreamAsync(remoteHostName, remoteServiceName);
        }

        public override void JoinMulticastGroup(HostName host) {
            backingField.JoinMulticastGroup(host);
        }
    }

    /// <summary>
    /// Wraps a single received message around the platform args passed in; a fresh wrapper is
    /// created for every datagram.
    /// </summary>
    public class DatagramSocketMessageReceivedEventArgsImpl: IDatagramSocketMessageReceivedEventArgs {
        DatagramSocketMessageReceivedEventArgs backingField;
        public DatagramSocketMessageReceivedEventArgsImpl(DatagramSocketMessageReceivedEventArgs args) {
            backingField = args;
        }

        public override Windows.Storage.Streams.DataReader GetDataReader() {
            return backingField.GetDataReader();
        }

        public override Windows.Storage.Streams.IInputStream GetDataStream() {
            return backingField.GetDataStream();
        }

        public override HostName LocalAddress {
            get {
                return backingField.LocalAddress;
            }
        }

        public override HostName RemoteAddress
        {
            get {
                return backingField.RemoteAddress;
            }
        }

        override public string RemotePort {
            get {
                return backingField.RemotePort;
            }
        }
    }
}
