using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GalvoLio;
using GalvoLio.DataModel;
using GalvoLio.WSDiscovery;
using Xunit;

namespace Tests
{
    /// <summary>Scanning through the LJ SOAP service of a LaserJet found by discovery (the stand-in's LJ side).</summary>
    public class LJSoapTests
    {
        static int FreeTcpPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// A LaserJet that lists no services in its probe match, so discovery reads its metadata
        /// and probes the LJ SOAP service.
        /// </summary>
        static ScannerDevice.Device LaserJet(int pages)
        {
            var device = new ScannerDevice.Device(new ScannerDevice.Options
            {
                HttpPort = FreeTcpPort(), Name = "LaserJet Stand-in", Ledm = false, FeederLoaded = pages > 0, FeederPages = pages
            });
            device.Start();
            return device;
        }

        [Fact]
        public async Task LaserJetFoundByDiscoveryScansTheGlassPage()
        {
            using (var lj = LaserJet(0))
            {
                var api = WIATests.StartApp();
                DiscoveredDevice device = await new DiscoveryServer(api).SearchByAddress(lj.HttpAddress, 5000);
                Assert.Contains(DiscoveredDevice.DeviceType.LJSoapScan, device.DeviceTypes);

                var (items, status) = await WIATests.Scan(api, device, ScanSource.AdfIfLoaded, 300);

                // The feeder is empty, so the glass: letter size at 300 dpi.
                Assert.Equal(ScanStatus.OK, status);
                var (w, h, dpi) = await WIATests.JpegSize(items.Single().Path);
                Assert.Equal((2550u, 3300u, 300.0), (w, h, dpi));
            }
        }

        [Fact]
        public async Task FeederPagesComeOneByOneUntilItIsEmpty()
        {
            using (var lj = LaserJet(3))
            {
                var api = WIATests.StartApp();
                DiscoveredDevice device = await new DiscoveryServer(api).SearchByAddress(lj.HttpAddress, 5000);

                var (items, status) = await WIATests.Scan(api, device, ScanSource.AdfIfLoaded, 200);
                Assert.Equal(ScanStatus.OK, status);
                Assert.Equal(3, items.Count);
                Assert.Equal((1700u, 2200u, 200.0), await WIATests.JpegSize(items[2].Path));
            }
        }
    }
}
