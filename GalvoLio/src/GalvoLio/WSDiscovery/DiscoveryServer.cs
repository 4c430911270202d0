/*
 * Runs WS-Discovery on the local network. For each IPv4 host name it opens a datagram socket,
 * joins the multicast group, sends a SOAP Probe or Resolve envelope and collects the replies into
 * a shared device list. Start and SearchByID both clear that list, replace the socket for each
 * address and arm a 10-second timer per socket whose tick calls Stop; Stopped fires when the last
 * socket is removed. server_MessageReceived parses each datagram, fetches metadata when needed,
 * drops duplicates and raises Received. SearchByAddress instead probes one host over HTTP, and
 * SearchByID polls the list for a matching ID until its timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using System.Xml.Serialization;
using WelreVik;
using GalvoLio.DataModel;
using Windows.Storage.Streams;
using Windows.Networking.Connectivity;
using APIHelperInterface;
using Windows.Networking;

namespace GalvoLio.WSDiscovery
{
    public class DiscoveryServer : SoapBase, IDiscoveryServer
    {
        public event EventHandler Started;
        public event DiscoveryReceivedEventHandler Received;
        public event EventHandler Stopped;

        /// <summary>
        /// Default Types value for probes built by the parameterless Start; it seeds wsSearchType_
        /// below.
        /// </summary>
        public const string wsdiscoDefaultSearchType = "sca:ScanDeviceType";
        /// <summary>
        /// Each call to Start(name, env) that reaches the bind overwrites this, so after a
        /// multi-address run it holds the local port of the last socket bound.
        /// </summary>
        protected string wsdiscoPort;

        /// <summary>
        /// One socket per local address, keyed by the HostName from GetHostNames. Entries are added
        /// by Start(name, env) and removed and disposed only by Stop; guarded by serverListLock.
        /// </summary>
        protected Dictionary<HostName, IDatagramSocket> serverList = new Dictionary<HostName, IDatagramSocket>();
        protected string wsSearchType_ = wsdiscoDefaultSearchType;
        protected object serverListLock = new object();
        /// <summary>
        /// Shared between receive handlers, which add, and SearchByID's polling loop, which removes
        /// from the front; guarded by deviceListLock.
        /// </summary>
        protected DiscoveredDeviceList deviceList_ = new DiscoveredDeviceList();
        protected object deviceListLock = new object();
        /// <summary>
        /// True if this is the WSScan Service or typically used for internal testing
        /// </summary>
        protected bool _isWSScanOnly;

        // isWSScanOnly supports WSD discovery of WiFi direct devices
        public DiscoveryServer(IAPIHelper apiHelper, bool isWSScanOnly = false)
            : base(apiHelper)
        {
            // Passed on to every WSDiscoveredDevice built from a reply or a probe match.
            _isWSScanOnly = isWSScanOnly;

            // Construct namespace mappings (used on post and deserialize operations (responses))
            serns.Add("soap", "http://www.w3.org/2003/05/soap-envelope");
            serns.Add("wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
            serns.Add("wsd", "http://schemas.xmlsoap.org/ws/2005/04/discovery");
            serns.Add("hpd", "http://www.imaging-vendor.example/schemas/imaging/con/discovery/2006/09/19");
            serns.Add("sca", "http://schemas.microsoft.com/windows/2006/08/wdp/scan");
            serns.Add("wsdp", "http://schemas.xmlsoap.org/ws/2006/02/devprof");
        }

        /// <summary>
        /// Read only by the parameterless Start when it fills each probe, so a change takes effect
        /// on the next Start; SearchByID's Resolve does not use it.
        /// </summary>
        public string wsSearchType
        {
            get { return wsSearchType_; }
            set { wsSearchType_ = value; }
        }

        /// <summary>
        /// Result is ANDed across addresses, so it is true only when every IPv4 address started;
        /// with no IPv4 host names it stays true. Started is raised whatever the result.
        /// </summary>
        public async Task<bool> Start()
        {
            bool result = true;

            using (Logging logger = new Logging(this, "Start"))
            {
                lock (deviceListLock)
                {
                    // Clearing lets devices found in an earlier run pass the duplicate check again
                    // and be reported through Received once more.
                    deviceList_.ItemList.Clear();
                }

                var names = apiHelper_.GetHostNames();

                foreach (var name in names)
                {
                    if (name.Type == HostNameType.Ipv4)
                    {
                        // Stop first unhooks and disposes any socket still open for this address;
                        // otherwise Start(name, env) would overwrite the dictionary entry and lose
                        // the old socket while its handler stayed attached.
                        Stop(name);
                        Envelope env = CreateProbe();
                        env.body.ProbeType.Types = wsSearchType_;
                        // Awaited in turn, so addresses are bound and probed one after another,
                        // not in parallel.
                        bool started = await Start(name, env);
                        result = started && result;
                    }
                }

                if (Started != null)
                {
                    Started(this, EventArgs.Empty);
                }

                return result;
            }
        }

        /// <summary>
        /// Sends one envelope from one new socket and returns true only if the bind and
        /// SoapMulticast both succeed. Callers are expected to Stop the address first, because the
        /// map entry is overwritten without disposing what was there.
        /// </summary>
        protected async Task<bool> Start(HostName localNetworkAddress, Envelope env)
        {
            bool result = false;

            using (Logging logger = new Logging(this, "Start"))
            {
                IDatagramSocket datagramSocket = apiHelper_.CreateDatagramSocket();

                lock (serverListLock)
                {
                    // Registered before binding so that the failure path below can find, unhook
                    // and dispose the socket through Stop.
                    serverList[localNetworkAddress] = datagramSocket;
                }

                datagramSocket.Control.QualityOfService = Windows.Networking.Sockets.SocketQualityOfService.Normal;
                // Attached before the probe is sent, so replies that arrive right after
                // SoapMulticast are not missed.
                datagramSocket.MessageReceived += server_MessageReceived;

                try
                {
                    var connectionProfile = NetworkInformation.GetInternetConnectionProfile();

                    // An empty service name lets the system choose the local port. The adapter
                    // comes from the internet connection profile, not from localNetworkAddress.
                    await datagramSocket.BindServiceNameAsync("", connectionProfile.NetworkAdapter);
                    datagramSocket.JoinMulticastGroup(new HostName(wsdiscoHostName));

                    wsdiscoPort = datagramSocket.Information.LocalPort;

                    result = await SoapMulticast(env, datagramSocket);
                }
                catch (Exception e)
                {
                    // No connection profile, or a bind that fails, ends this address like a failed
                    // send below.
                    Logging.WriteException(e);
                }

                if (result)
                {
                    Logging.Write("multicast started successfull on {0}", localNetworkAddress.DisplayName);
                    ITimer timer = apiHelper_.CreateTimer();
                    // Each socket listens for 10 seconds after its probe is sent. timer_Tick then
                    // closes only the socket stored in Tag, if its address still holds it.
                    timer.Interval = new TimeSpan(0, 0, 10);
                    timer.Tick += timer_Tick;
                    timer.Tag = datagramSocket;
                    timer.Start();
                }
                else
                {
                    // Disposes the socket registered above and, if no others remain, raises
                    // Stopped.
                    Stop(localNetworkAddress);
                }
            }

            return result;
        }

        /// <summary>
        /// Fires once per socket, 10 seconds after its probe was sent.
        /// </summary>
        void timer_Tick(object sender, object e)
        {
            using (Logging logger = new Logging(this, "timer_Tick"))
            {
                ITimer timer = (ITimer)sender;
                // Stops the timer so the tick does not repeat. A socket that is already gone, or
                // that a later run replaced, is left alone.
                timer.Stop();
                lock (serverListLock)
                {
                    // Matches by reference on the socket stored in Tag. When nothing matches,
                    // FirstOrDefault yields a default pair whose Key is null, so Stop is skipped.
                    var entry = serverList.FirstOrDefault(s => s.Value == timer.Tag);
                    if (entry.Key != null)
                    {
                        // Stop takes serverListLock again; the lock is reentrant on the same
                        // thread, so this nested call does not block.
                        Stop(entry.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for an address with no socket. Stopped is raised inside the lock and only
        /// when a removal empties the map, so calling Stop on an already empty map raises nothing.
        /// </summary>
        protected void Stop(HostName localNetworkAddress)
        {
            using (Logging logger = new Logging(this, "Stop"))
            {
                lock (serverListLock)
                {
                    if (serverList.ContainsKey(localNetworkAddress))
                    {
                        serverList[localNetworkAddress].MessageReceived -= server_MessageReceived;
                        serverList[localNetworkAddress].Dispose();
                        serverList.Remove(localNetworkAddress);

                        if (serverList.Count == 0)
                        {
                            if (Stopped != null)
                            {
                                Stopped(this, EventArgs.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An async void handler: no caller can observe its exceptions, so every failure must be
        /// caught inside, including those from parsing and GetMetadata.
        /// </summary>
        protected async void server_MessageReceived(object sender, IDatagramSocketMessageReceivedEventArgs args)
        {
            using (Logging logger = new Logging(this, "server_MessageReceived"))
            {
                try
                {
                    DataReader reader = args.GetDataReader();
                    reader.InputStreamOptions = Windows.Storage.Streams.InputStreamOptions.Partial;
                    // Partial mode plus a buffer sized to UnconsumedBufferLength copies the whole
                    // datagram that is already loaded.
                    byte[] rsp = new byte[reader.UnconsumedBufferLength];
                    reader.ReadBytes(rsp);
                    using (MemoryStream mem = new MemoryStream(rsp))
                    {
                        // IsFixedIP false marks devices found by multicast; SearchByAddress sets
                        // true for devices probed directly.
                        WSDiscoveredDevice dev = new WSDiscoveredDevice(mem, apiHelper_, _isWSScanOnly); dev.IsFixedIP = false;

                        if (dev.DeviceTypes.Count == 0)
                        {
                            // Metadata is fetched before taking deviceListLock because an await
                            // cannot appear inside a lock block.
                            await dev.GetMetadata();
                        }

                        lock (deviceListLock)
                        {
                            // With an Address, duplicates match on Address; without one, they
                            // match on ServiceEndpoint. If both are null the predicate is true for
                            // any entry, so such a reply is added only when the list is empty:
                            // with one device already listed, it is dropped.
                            var d = deviceList_.ItemList.FirstOrDefault(s => (dev.Address == null ? (dev.ServiceEndpoint == null || s.ServiceEndpoint == dev.ServiceEndpoint) : s.Address == dev.Address));

                            if (d == null)
                            {
                                // Added even when its types are invalid, so later replies from it
                                // are treated as duplicates and SearchByID can still see its ID.
                                deviceList_.ItemList.Add(dev);

                                Logging.Write("Found {0}", dev.Name);

                                if (Received != null)
                                {
                                    DiscoveryReceivedEventArgs receivedEventArgs = new DiscoveryReceivedEventArgs();
                                    receivedEventArgs.device = dev;
                                    // Send discovery notifications for only devices supporting valid scan capabilities
                                    if ((dev.DeviceTypes.Count > 0) && (!dev.DeviceTypes.Contains(DiscoveredDevice.DeviceType.Invalid)))
                                    {
                                        // Raised while deviceListLock is held, so subscribers run
                                        // with the list locked.
                                        Received(this, receivedEventArgs);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Bonjour and other protocols will fail frequently, absorb the exception and continue on
                    Logging.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Each call gets a fresh MessageID. ProbeType is left empty; Start fills Types, while
        /// SearchByAddress sends it with no Types.
        /// </summary>
        protected Envelope CreateProbe()
        {
            using (Logging logger = new Logging(this, "CreateProbe"))
            {
                return new Envelope
                {
                    header = new Header
                    {
                        To = "urn:schemas-xmlsoap-org:ws:2005:04:discovery",
                        Action = "http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe",
                        MessageID = "urn:uuid:" + Guid.NewGuid().ToString(),
                    },
                    body = new Body
                    {
                        ProbeType = new ProbeType(),
                    },
                };
            }
        }

        /// <summary>
        /// Asks the device whose endpoint address equals struuid to answer with its details.
        /// </summary>
        protected Envelope CreateResolve(string struuid)
        {
            using (Logging logger = new Logging(this, "CreateResolve"))
            {
                return new Envelope
                {
                    header = new Header
                    {
                        To = "urn:schemas-xmlsoap-org:ws:2005:04:discovery",
                        Action = "http://schemas.xmlsoap.org/ws/2005/04/discovery/Resolve",
                        MessageID = "urn:uuid:" + Guid.NewGuid().ToString(),
                    },
                    body = new Body
                    {
                        ResolveType = new ResolveType { EndpointReference = new EndpointReferenceType { Address = new AttributedURI { Value = struuid } } },
                    },
                };
            }
        }

        /// <summary>
        /// Probes a single host over HTTP, using the target URL set in url_ before SoapPost.
        /// Returns null on any failure, on a status other than OK or Accepted, or when the device
        /// has no types even after metadata.
        /// </summary>
        public async Task<DiscoveredDevice> SearchByAddress(string address, int timeout = 5000)
        {
            DiscoveredDevice result = null;

            using (Logging logger = new Logging(this, "SearchByAddress"))
            {
                try
                {
                    url_ = "http://" + address + "/StableWSDiscoveryEndpoint/schemas-xmlsoap-org_ws_2005_04_discovery";
                    Envelope env = CreateProbe();

                    using (IWebResponse rsp = await SoapPost(env, timeout))
                    {
                        if ((rsp != null) && ((rsp.StatusCode == System.Net.HttpStatusCode.OK) || (rsp.StatusCode == System.Net.HttpStatusCode.Accepted)))
                        {
                            Envelope rspenv = null;

                            try
                            {
                                rspenv = DeserializeResponseEnvelope(rsp);
                            }
                            catch (Exception e)
                            {
                                Logging.WriteException(e);
                            }

                            // Fallback when the reply gave no usable envelope. For a non-IPv4
                            // address, it reads the device's IO configuration over LEDM on port
                            // 8080 and retries with each IPv4 address reported there. The
                            // recursion stops after one level because the inner call gets an IPv4
                            // address and skips this branch.
                            if (rspenv == null)
                            {
                                HostName hn  = new HostName(address);
                                if(hn.Type != HostNameType.Ipv4)
                                {
                                    LEDMHelper helper = new LEDMHelper(address, "8080", apiHelper_);
                                
                                    var ioConfig = (LEDM.IOConfigDyn1)await helper.PerformLEDM("GET", typeof(LEDM.IOConfigDyn1), null, null, 
                                        "ledm:hpLedmIoConfigDyn", null, "/DevMgmt/IOConfigDyn.xml", apiHelper_.StandardTimeout);
                            
                                    if((ioConfig != null) && (ioConfig.IOAdaptorConfig != null) && (ioConfig.IOAdaptorConfig.Length > 0))
                                    {
                                        try
                                        {
                                            foreach(var a in ioConfig.IOAdaptorConfig)
                                            {
                                                if((a.NetworkAdaptorConfig != null) && (a.NetworkAdaptorConfig.IPVersionConfig != null))
                                                {
                                                    foreach(var v in a.NetworkAdaptorConfig.IPVersionConfig)
                                                    {
                                                        // Only the first IPConfig entry of each IPv4 version
                                                        // config is tried.
                                                        if(v.IPVersionSupport == LEDM.IPVersion.IPv4 && 
                                                           v.IPConfig != null && v.IPConfig.Length > 0 && 
                                                           !String.IsNullOrEmpty(v.IPConfig[0].IPAddress))
                                                        {
                                                            DiscoveredDevice d = await SearchByAddress(v.IPConfig[0].IPAddress, timeout);
                                                            
                                                            if(d != null)
                                                            {
                                                                // Returns the first device found; leaving here still
                                                                // disposes rsp and the logger through their using
                                                                // blocks.
                                                                return d;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch(Exception ex)
                                        {
                                            Logging.WriteException(ex);
                                        }
                                        
                                    }
                                }
                            }
                            else if (rspenv.body.ProbeMatchesType != null)
                            {
                                var matches = rspenv.body.ProbeMatchesType.ProbeMatch;

                                if ((matches != null) && (matches.Length > 0))
                                {
                                    // Only the first ProbeMatch is used. IsFixedIP is true because
                                    // the device was reached at a given address.
                                    WSDiscoveredDevice dev = new WSDiscoveredDevice(matches[0], apiHelper_, _isWSScanOnly); dev.IsFixedIP = true;

                                    if (dev.DeviceTypes.Count == 0)
                                    {
                                        await dev.GetMetadata();
                                    }

                                    // A device with no types after GetMetadata is not returned, so
                                    // result stays null.
                                    if (dev.DeviceTypes.Count > 0)
                                    {
                                        result = dev;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }
            }
                
            return result;
        }

        /// <summary>
        /// Clears the list and multicasts a Resolve for struuid from every IPv4 address, ignoring
        /// whether each Start succeeded, then polls the list until a matching device appears or
        /// timeout milliseconds pass. Devices found this way are also reported through Received.
        /// </summary>
        public async Task<DiscoveredDevice> SearchByID(string struuid, int timeout = 10000)
        {
            DiscoveredDevice result = null;

            using (Logging logger = new Logging(this, "SearchByID"))
            {
                DiscoveredDevice dev = null;
                lock (deviceListLock)
                {
                    deviceList_.ItemList.Clear();
                }

                var names = apiHelper_.GetHostNames();

                foreach (var name in names)
                {
                    if (name.Type == HostNameType.Ipv4)
                    {
                        Stop(name);
                        Envelope env = CreateResolve(struuid);
                        await Start(name, env);
                    }
                }

                if (Started != null)
                {
                    Started(this, EventArgs.Empty);
                }

                // Polling runs on a pool thread. Non-matching entries are taken off the front one
                // at a time. For example, with the list [A, B] and B matching, the first pass
                // removes A and the next pass returns B.
                await Task.Run(() =>
                    {
                        using (Logging logger2 = new Logging(this, "Anonymous task in SearchByID"))
                        {
                            bool done = false;
                            // The deadline is fixed once here and checked only when the list is
                            // empty, so a stream of non-matching replies is drained before the
                            // timeout is tested.
                            DateTimeOffset ts = DateTime.Now + TimeSpan.FromMilliseconds(timeout);
                            long timeoutTicks = ts.Ticks;

                            while (!done)
                            {
                                // Receive handlers may be adding to the list, so it is read and
                                // changed under deviceListLock. Only this loop removes from it,
                                // so a count above 0 still holds there.
                                if (deviceList_.ItemList.Count > 0)
                                {
                                    lock (deviceListLock)
                                    {
                                        if (deviceList_.ItemList[0].ID == struuid)
                                        {
                                            done = true;
                                            dev = deviceList_.ItemList[0];
                                            Logging.Write("Found {0}", dev.Name);
                                        }
                                        else
                                        {
                                            deviceList_.ItemList.RemoveAt(0);
                                        }
                                    }
                                }
                                else
                                {
                                    if (DateTime.Now.Ticks > timeoutTicks)
                                    {
                                        done = true;
                                        Logging.Write("Wait time of {0}ms exceeded", timeout);
                                    }
                                    else
                                    {
                                        Logging.Write("Waiting...");
                                        Task.Yield();
                                        // Blocks the pool thread for 100 ms between empty checks;
                                        // a 10000 ms timeout gives roughly 100 waits.
                                        Task.Delay(100).Wait();
                                    }
                                }
                            }
                        }
                    });
                
                // Stays null when the deadline passed without a matching ID.
                result = dev;
            }

            return result;
        }
    }
}
