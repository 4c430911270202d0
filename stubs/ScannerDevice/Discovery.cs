// Stand-in network scanner (not part of the program): its WS-Discovery side (UDP 3702, directed probe, metadata).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ScannerDevice
{
    /// <summary>
    /// Answers a WS-Discovery Probe or Resolve on 127.0.0.1:3702 with a match sent back to the
    /// sender (twice, as SOAP-over-UDP repeats unicast messages), a Probe posted to the directed
    /// probe endpoint, and the WS-Transfer Get of the device metadata. An empty name leaves the
    /// model out of the vendor extension and the friendly name out of the metadata.
    /// </summary>
    public class Discovery : IService
    {
        public const int UdpPort = 3702;
        public const string ProbePath = "/StableWSDiscoveryEndpoint/schemas-xmlsoap-org_ws_2005_04_discovery";
        public const string MetadataPath = "/wsd/device";
        /// <summary>Path of the hosted ScannerServiceType endpoint (the WS-Scan service).</summary>
        public const string ScanPath = "/wsd/scan";

        static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace Wsa = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        static readonly XNamespace Wsd = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
        const string Ns = "xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:wsa=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" " +
            "xmlns:wsd=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" xmlns:wsdp=\"http://schemas.xmlsoap.org/ws/2006/02/devprof\" " +
            "xmlns:mex=\"http://schemas.xmlsoap.org/ws/2004/09/mex\" xmlns:sca=\"http://schemas.microsoft.com/windows/2006/08/wdp/scan\" " +
            "xmlns:pub=\"http://schemas.microsoft.com/windows/pub/2005/07\" " +
            "xmlns:hpd=\"http://www.imaging-vendor.example/schemas/imaging/con/discovery/2006/09/19\"";

        readonly Device device;
        UdpClient udp;

        public Discovery(Device device)
        {
            this.device = device;
        }

        public int Port => 0;

        Options O => device.Options;
        string Base => "http://" + device.HttpAddress;
        string Types => "wsdp:Device sca:ScanDeviceType" + (O.Computer ? " pub:Computer" : "");

        public void Start()
        {
            // Without ReuseAddress: a second stand-in fails to bind rather than sharing the port.
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, UdpPort));
            Task.Run(Receive);
        }

        public void Stop()
        {
            udp?.Dispose();
        }

        async Task Receive()
        {
            while (true)
            {
                UdpReceiveResult r;
                try { r = await udp.ReceiveAsync(); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { continue; }
                try
                {
                    string reply = Answer(XDocument.Parse(Encoding.UTF8.GetString(r.Buffer)), true);
                    if (reply == null) continue;
                    byte[] data = Encoding.UTF8.GetBytes(reply);
                    for (int i = 0; i < 2; i++)
                    {
                        await udp.SendAsync(data, data.Length, r.RemoteEndPoint);
                        await Task.Delay(50);
                    }
                }
                catch (Exception e) { Console.Error.WriteLine("stand-in scanner discovery: " + e.Message); }
            }
        }

        public bool Handle(HttpListenerContext ctx, string body)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.HttpMethod != "POST" || (path != ProbePath && path != MetadataPath)) return false;
            XDocument msg = XDocument.Parse(body);
            string reply = path == ProbePath ? Answer(msg, false) : Metadata(msg);
            if (reply == null) return false;
            Device.Reply(ctx, 200, "application/soap+xml; charset=utf-8", reply);
            return true;
        }

        static string Text(XDocument msg, XName name) => msg.Descendants(name).FirstOrDefault()?.Value.Trim();

        /// <summary>
        /// The match for a Probe whose types the device has (by local name), or for a Resolve of
        /// its endpoint id; null for anything else (a directed probe always gets its ProbeMatches).
        /// </summary>
        string Answer(XDocument msg, bool udpOnly)
        {
            // This stub never reads wsd:Scopes in a Probe, so any listed scopes still match here.
            // Under WS-Discovery, a target answers a Probe that lists scopes only if it matches
            // each of them.
            XElement probe = msg.Descendants(Wsd + "Probe").FirstOrDefault();
            if (probe != null)
            {
                var own = Types.Split(' ').Select(t => t.Substring(t.IndexOf(':') + 1));
                // This stub compares types by local name alone, ignoring prefix and namespace, so
                // a probe for wsdp:Device matches a Device type of any namespace. WS-Discovery
                // compares types as qualified names, namespace included.
                var asked = (Text(msg, Wsd + "Types") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(t => t.Substring(t.IndexOf(':') + 1));
                bool match = asked.All(t => own.Contains(t));
                if (!match && udpOnly) return null;
                return Envelope(msg, "http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches",
                    "<wsd:ProbeMatches>" + (match ? "<wsd:ProbeMatch>" + Match() + "</wsd:ProbeMatch>" : "") + "</wsd:ProbeMatches>");
            }
            XElement resolve = msg.Descendants(Wsd + "Resolve").FirstOrDefault();
            if (resolve != null && resolve.Descendants(Wsa + "Address").FirstOrDefault()?.Value.Trim() == O.Uuid)
            {
                return Envelope(msg, "http://schemas.xmlsoap.org/ws/2005/04/discovery/ResolveMatches",
                    "<wsd:ResolveMatches><wsd:ResolveMatch>" + Match() + "</wsd:ResolveMatch></wsd:ResolveMatches>");
            }
            return null;
        }

        string Match()
        {
            string services = string.Join(" ", new[] { O.Ledm ? "RESTScan" : null, O.WSScan ? "WSScan" : null }.Where(s => s != null));
            return "<wsa:EndpointReference><wsa:Address>" + O.Uuid + "</wsa:Address></wsa:EndpointReference>" +
                "<wsd:Types>" + Types + "</wsd:Types><wsd:XAddrs>" + Base + MetadataPath + "</wsd:XAddrs>" +
                "<wsd:MetadataVersion>1</wsd:MetadataVersion>" +
                "<hpd:VendorExtension><hpd:IPv4Address>127.0.0.1</hpd:IPv4Address>" +
                "<hpd:DeviceId>MFG:Stand-in;" + (O.Name == "" ? "" : "MDL:" + SecurityElement.Escape(O.Name) + ";") + "CLS:SCANNER;</hpd:DeviceId>" +
                "<hpd:Hostname>localhost</hpd:Hostname><hpd:Services>" + services + "</hpd:Services></hpd:VendorExtension>";
        }

        /// <summary>The WS-Transfer GetResponse: ThisDevice, and the host with its hosted scan service.</summary>
        string Metadata(XDocument msg)
        {
            if (!(Text(msg, Wsa + "Action") ?? "").EndsWith("/transfer/Get")) return null;
            string dp = "http://schemas.xmlsoap.org/ws/2006/02/devprof/";
            string hosted = !O.WSScan ? "" :
                "<wsdp:Hosted><wsa:EndpointReference><wsa:Address>" + Base + ScanPath + "</wsa:Address></wsa:EndpointReference>" +
                "<wsdp:Types>sca:ScannerServiceType</wsdp:Types><wsdp:ServiceId>urn:uuid:scan</wsdp:ServiceId></wsdp:Hosted>";
            return Envelope(msg, "http://schemas.xmlsoap.org/ws/2004/09/transfer/GetResponse",
                "<mex:Metadata><mex:MetadataSection Dialect=\"" + dp + "ThisDevice\"><wsdp:ThisDevice>" +
                (O.Name == "" ? "" : "<wsdp:FriendlyName xml:lang=\"en\">" + SecurityElement.Escape(O.Name) + "</wsdp:FriendlyName>") +
                "<wsdp:FirmwareVersion>1.0</wsdp:FirmwareVersion><wsdp:SerialNumber>SN0001</wsdp:SerialNumber></wsdp:ThisDevice></mex:MetadataSection>" +
                "<mex:MetadataSection Dialect=\"" + dp + "Relationship\"><wsdp:Relationship Type=\"" + dp + "host\">" +
                "<wsdp:Host><wsa:EndpointReference><wsa:Address>" + O.Uuid + "</wsa:Address></wsa:EndpointReference>" +
                "<wsdp:Types>wsdp:Device sca:ScanDeviceType</wsdp:Types></wsdp:Host>" + hosted +
                "</wsdp:Relationship></mex:MetadataSection></mex:Metadata>");
        }

        string Envelope(XDocument msg, string action, string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope " + Ns + "><soap:Header>" +
                "<wsa:To>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:To>" +
                "<wsa:Action>" + action + "</wsa:Action><wsa:MessageID>urn:uuid:" + Guid.NewGuid() + "</wsa:MessageID>" +
                "<wsa:RelatesTo>" + Text(msg, Wsa + "MessageID") + "</wsa:RelatesTo></soap:Header>" +
                "<soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }
    }
}
