// Stand-in for Windows.Networking (HostName, EndpointPair), Windows.Networking.Sockets (DatagramSocket over System.Net.Sockets) and Windows.Networking.Connectivity (this machine's interfaces).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking.Connectivity;
using Windows.Storage.Streams;

namespace Windows.Networking
{
    public enum HostNameType { DomainName = 0, Ipv4 = 1, Ipv6 = 2, Bluetooth = 3 }

    /// <summary>A host name whose type comes from its text: dotted IPv4, IPv6 (brackets allowed), else a domain name.</summary>
    public sealed partial class HostName
    {
        internal IPAddress Address { get; }

        public HostName(string hostName)
        {
            RawName = DisplayName = hostName;
            string s = hostName.Trim();
            if (s.StartsWith("[") && s.EndsWith("]")) s = s.Substring(1, s.Length - 2);
            if (IPAddress.TryParse(s, out var a) &&
                (a.AddressFamily == AddressFamily.InterNetworkV6 ? s.Contains(':') : s.Split('.').Length == 4))
            {
                Address = a;
                Type = a.AddressFamily == AddressFamily.InterNetworkV6 ? HostNameType.Ipv6 : HostNameType.Ipv4;
                CanonicalName = a.ToString();
            }
            else
            {
                Type = HostNameType.DomainName;
                CanonicalName = s.ToLowerInvariant();
            }
        }

        internal HostName(IPAddress address) : this((address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString()) { }

        public HostNameType Type { get; }
        public string CanonicalName { get; }
        public string DisplayName { get; }
        public string RawName { get; }
        public override string ToString() => DisplayName;
    }

    public sealed partial class EndpointPair
    {
        public EndpointPair(HostName localHostName, string localServiceName, HostName remoteHostName, string remoteServiceName)
        {
            LocalHostName = localHostName; LocalServiceName = localServiceName;
            RemoteHostName = remoteHostName; RemoteServiceName = remoteServiceName;
        }

        public HostName LocalHostName { get; set; }
        public string LocalServiceName { get; set; }
        public HostName RemoteHostName { get; set; }
        public string RemoteServiceName { get; set; }
    }
}

namespace Windows.Networking.Sockets
{
    public enum SocketQualityOfService { Normal = 0, LowLatency = 1 }

    public sealed partial class DatagramSocketControl
    {
        /// <summary>
        /// The value is only stored, and the socket code here never reads it. In Windows,
        /// LowLatency changes how the socket's traffic is handled.
        /// </summary>
        public SocketQualityOfService QualityOfService { get; set; }
    }

    public sealed partial class DatagramSocketInformation
    {
        readonly DatagramSocket owner_;
        internal DatagramSocketInformation(DatagramSocket owner) { owner_ = owner; }

        IPEndPoint Local => owner_.Socket?.IsBound == true ? (IPEndPoint)owner_.Socket.LocalEndPoint : null;
        public HostName LocalAddress => Local == null ? null : new HostName(Local.Address);
        public string LocalPort => Local == null ? "" : Local.Port.ToString();
        public HostName RemoteAddress => owner_.Remote == null ? null : new HostName(owner_.Remote.Address);
        public string RemotePort => owner_.Remote == null ? "" : owner_.Remote.Port.ToString();
    }

    public sealed partial class DatagramSocketMessageReceivedEventArgs
    {
        readonly byte[] data_;

        internal DatagramSocketMessageReceivedEventArgs(byte[] data, IPAddress local, IPEndPoint remote)
        {
            data_ = data;
            LocalAddress = new HostName(local);
            RemoteAddress = new HostName(remote.Address);
            RemotePort = remote.Port.ToString();
        }

        public HostName LocalAddress { get; }
        public HostName RemoteAddress { get; }
        public string RemotePort { get; }

        /// <summary>The whole datagram is already loaded into the reader.</summary>
        public DataReader GetDataReader() => new DataReader(data_);
        public IInputStream GetDataStream() => new RandomAccessStreamOverStream(new MemoryStream(data_, false));
    }

    /// <summary>
    /// A UDP socket. Binding without an address binds every address (dual stack where IPv6 is on);
    /// after bind or connect a receive loop raises MessageReceived for each datagram.
    /// </summary>
    public sealed partial class DatagramSocket : IDisposable
    {
        internal Socket Socket { get; private set; }
        internal IPEndPoint Remote { get; private set; }
        bool disposed_;

        public DatagramSocket()
        {
            Control = new DatagramSocketControl();
            Information = new DatagramSocketInformation(this);
        }

        public DatagramSocketControl Control { get; }
        public DatagramSocketInformation Information { get; }
        public event TypedEventHandler<DatagramSocket, DatagramSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>Sends to the connected remote; valid after ConnectAsync.</summary>
        public IOutputStream OutputStream => new DatagramOutputStream(this, null);

        void Create(AddressFamily family)
        {
            if (Socket != null) return;
            if (disposed_) throw new ObjectDisposedException(nameof(DatagramSocket));
            Socket = new Socket(family, SocketType.Dgram, ProtocolType.Udp);
            if (family == AddressFamily.InterNetworkV6) Socket.DualMode = true;
        }

        static AddressFamily AnyFamily => Socket.OSSupportsIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;

        /// <summary>
        /// Windows also accepts a service name in place of a port number. Here a non-numeric name
        /// makes int.Parse throw FormatException, which the AsyncInfo.Now wrappers return as a
        /// failed operation. Null or empty gives port 0.
        /// </summary>
        static int Port(string serviceName) => string.IsNullOrEmpty(serviceName) ? 0 : int.Parse(serviceName);

        static IPAddress Resolve(HostName host)
        {
            if (host.Address != null) return host.Address;
            var all = Dns.GetHostAddresses(host.CanonicalName);
            return all.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? all.First();
        }

        void Bind(IPAddress address, string serviceName)
        {
            Create(address?.AddressFamily ?? AnyFamily);
            var any = Socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
            Socket.Bind(new IPEndPoint(address ?? any, Port(serviceName)));
            ReceiveLoop();
        }

        /// <summary>Before a send or connect on an unbound socket, binds every address as Windows does.</summary>
        void EnsureBound(IPAddress remote)
        {
            Create(remote.AddressFamily == AddressFamily.InterNetwork ? AnyFamily : remote.AddressFamily);
            if (!Socket.IsBound) Bind(null, "");
        }

        internal IPEndPoint Target(IPEndPoint remote)
        {
            if (Socket.AddressFamily == AddressFamily.InterNetworkV6 && remote.AddressFamily == AddressFamily.InterNetwork)
                return new IPEndPoint(remote.Address.MapToIPv6(), remote.Port);
            return remote;
        }

        async void ReceiveLoop()
        {
            var socket = Socket;
            var buffer = new byte[65536];
            EndPoint any = new IPEndPoint(socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
            while (!disposed_)
            {
                SocketReceiveMessageFromResult r;
                try { r = await socket.ReceiveMessageFromAsync(buffer, SocketFlags.None, any); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (disposed_) return; continue; }
                var data = new byte[r.ReceivedBytes];
                Array.Copy(buffer, data, data.Length);
                MessageReceived?.Invoke(this, new DatagramSocketMessageReceivedEventArgs(data, r.PacketInformation.Address, (IPEndPoint)r.RemoteEndPoint));
            }
        }

        /// <summary>
        /// The bind runs synchronously on the caller's thread, so the returned action is already
        /// completed or failed; the same holds for ConnectAsync and GetOutputStreamAsync. In
        /// Windows these operations complete asynchronously.
        /// </summary>
        public IAsyncAction BindEndpointAsync(HostName localHostName, string localServiceName) =>
            AsyncInfo.Now(() => Bind(localHostName == null ? null : Resolve(localHostName), localServiceName));

        public IAsyncAction BindServiceNameAsync(string localServiceName) => AsyncInfo.Now(() => Bind(null, localServiceName));

        /// <summary>Binds every address, not only the adapter's, so that replies from 127.0.0.1 arrive over loopback.</summary>
        public IAsyncAction BindServiceNameAsync(string localServiceName, NetworkAdapter adapter) => BindServiceNameAsync(localServiceName);

        public IAsyncAction ConnectAsync(HostName remoteHostName, string remoteServiceName) => AsyncInfo.Now(() =>
        {
            var remote = new IPEndPoint(Resolve(remoteHostName), Port(remoteServiceName));
            EnsureBound(remote.Address);
            Socket.Connect(Target(remote));
            Remote = remote;
        });

        public IAsyncAction ConnectAsync(EndpointPair endpointPair) => AsyncInfo.Now(() =>
        {
            if (endpointPair.LocalHostName != null || !string.IsNullOrEmpty(endpointPair.LocalServiceName))
                Bind(endpointPair.LocalHostName == null ? null : Resolve(endpointPair.LocalHostName), endpointPair.LocalServiceName);
            ConnectAsync(endpointPair.RemoteHostName, endpointPair.RemoteServiceName).GetResults();
        });

        public IAsyncOperation<IOutputStream> GetOutputStreamAsync(HostName remoteHostName, string remoteServiceName) => AsyncInfo.Now<IOutputStream>(() =>
        {
            var remote = new IPEndPoint(Resolve(remoteHostName), Port(remoteServiceName));
            EnsureBound(remote.Address);
            return new DatagramOutputStream(this, remote);
        });

        public IAsyncOperation<IOutputStream> GetOutputStreamAsync(EndpointPair endpointPair) =>
            GetOutputStreamAsync(endpointPair.RemoteHostName, endpointPair.RemoteServiceName);

        /// <summary>Joins only a multicast group; for any other address there is nothing to join.</summary>
        public void JoinMulticastGroup(HostName host)
        {
            var group = Resolve(host);
            bool v6 = group.AddressFamily == AddressFamily.InterNetworkV6;
            if (!(v6 ? group.IsIPv6Multicast : (group.GetAddressBytes()[0] & 0xF0) == 0xE0)) return;
            EnsureBound(group);
            if (v6) Socket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership, new IPv6MulticastOption(group));
            else Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(group));
        }

        public void Dispose()
        {
            disposed_ = true;
            Socket?.Dispose();
        }

        /// <summary>Each WriteAsync sends one datagram, to the given remote or else the connected one.</summary>
        sealed partial class DatagramOutputStream : IOutputStream
        {
            readonly DatagramSocket owner_;
            readonly IPEndPoint remote_;
            internal DatagramOutputStream(DatagramSocket owner, IPEndPoint remote) { owner_ = owner; remote_ = remote; }

            public IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer) => AsyncInfo.Run<uint, uint>(async (token, progress) =>
            {
                var data = buffer.ToArray();
                if (remote_ == null) await owner_.Socket.SendAsync(data, SocketFlags.None);
                else await owner_.Socket.SendToAsync(data, SocketFlags.None, owner_.Target(remote_));
                return (uint)data.Length;
            });

            public IAsyncOperation<bool> FlushAsync() => Task.FromResult(true).AsAsyncOperation();
            public void Dispose() { }
        }
    }
}

namespace Windows.Networking.Connectivity
{
    public sealed partial class NetworkAdapter
    {
        internal NetworkAdapter(NetworkInterface nic) { Interface = nic; }
        internal NetworkInterface Interface { get; }
    }

    public sealed partial class ConnectionProfile
    {
        internal ConnectionProfile(NetworkAdapter adapter) { NetworkAdapter = adapter; }
        public NetworkAdapter NetworkAdapter { get; }
    }

    public static partial class NetworkInformation
    {
        static IEnumerable<NetworkInterface> Up =>
            NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up);

        /// <summary>This machine's unicast addresses, loopback left out as Windows does.</summary>
        public static IReadOnlyList<HostName> GetHostNames() =>
            Up.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
              .SelectMany(n => n.GetIPProperties().UnicastAddresses)
              .Select(u => new HostName(u.Address)).ToList();

        /// <summary>The profile of the interface that has a gateway, else of the first interface that is up (loopback last).</summary>
        public static ConnectionProfile GetInternetConnectionProfile()
        {
            // Windows returns null when there is no internet connection. This returns a profile
            // whenever any interface is up, even when only loopback is, and null only when none is
            // up.
            var nic = Up.OrderBy(n => n.GetIPProperties().GatewayAddresses.Count > 0 ? 0 : n.NetworkInterfaceType != NetworkInterfaceType.Loopback ? 1 : 2).FirstOrDefault();
            return nic == null ? null : new ConnectionProfile(new NetworkAdapter(nic));
        }
    }
}
