using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using APIHelperInterface;
using GalvoLio;
using GalvoLio.DataModel;
using GalvoLio.Utils;
using ScannerDevice;
using SkiaSharp;
using Windows.ApplicationModel.Resources;
using Xunit;

namespace Tests
{
    /// <summary>Scanning through LEDM (RESTScanner over LEDMHelper) against the stand-in's LEDM side.</summary>
    public class LEDMTests
    {
        /// <summary>
        /// pages sets how many sheets the feeder holds (default 2); the HTTP port comes from a
        /// listener bound to port 0.
        /// </summary>
        static Device Start(int pages = 2)
        {
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var device = new Device(new Options { HttpPort = port, WSScan = false, FeederPages = pages });
            device.Start();
            return device;
        }

        /// <summary>
        /// Single throws unless exactly one LedmService is registered, so a device set up wrongly
        /// fails the test at once.
        /// </summary>
        static LedmService Ledm(Device d) => d.Services.OfType<LedmService>().Single();

        /// <summary>
        /// Asserts that FromIPAddress gave the expected status, then casts the scanner to
        /// RESTScanner. A test expecting a failure calls this only for that assertion.
        /// </summary>
        static async Task<RESTScanner> Rest(ScanStatus expected = ScanStatus.OK)
        {
            var (scanner, status) = await RESTScanner.FromIPAddress("127.0.0.1", new APIHelper.APIHelper());
            Assert.Equal(expected, status);
            return (RESTScanner)scanner;
        }

        /// <summary>PerformScan on a device that discovery lists as RESTScan, as the scan page runs it.</summary>
        static async Task<(List<ScannedItem>, ScanStatus)> Scan(ScanSource source, ScanPageSize size, int dpi, ScanDataType type,
            ScanPreset preset, ScanAdfOption adf = ScanAdfOption.Simplex)
        {
            var device = new DiscoveredDevice { Name = "Stand-in Scanner", Address = "127.0.0.1" };
            device.DeviceTypes.Add(DiscoveredDevice.DeviceType.RESTScan);
            var scanner = new Scanner(WIATests.StartApp(), new StringResourceLoader(new ResourceLoader()), device, false);
            var items = new List<ScannedItem>();
            // AddItem fires once for each finished image, so the count of items is the count of
            // pages or sides.
            scanner.AddItem += (s, item) => items.Add(item);
            // The file type is always Jpg with Medium compression, so every result can be measured
            // by JpegSize.
            await scanner.PerformScan(new UserScanSettings(type, source, size, adf, dpi, ScanFileType.Jpg, ScanCompression.Medium, preset), preset);
            return (items, scanner.GetLastStatus);
        }

        [Fact]
        public async Task PhotoFromTheGlass()
        {
            using (var d = Start())
            {
                // The device is busy with the job while its page is not ready yet: the scan waits for it.
                Ledm(d).NotReadyReads = 2;
                var (items, status) = await Scan(ScanSource.Glass, ScanPageSize.FourBySix, 150, ScanDataType.Color, ScanPreset.Photo);
                Assert.Equal(ScanStatus.OK, status);
                // 4x6 in at 150 dpi; the glass sends the height at the end of the image (DNL), which the scan patches in.
                Assert.Equal((600u, 900u, 150.0), await WIATests.JpegSize(items.Single().Path));
                // The job was created through a POST to /Scan/Jobs.
                Assert.Contains("POST /Scan/Jobs", Ledm(d).Requests);
            }
        }

        [Fact]
        public async Task DocumentsFromTheFeederOneItemAPage()
        {
            using (var d = Start(pages: 3))
            {
                // Three sheets at Letter size and 100 dpi give 850 × 1100 each (8.5 in × 100 and
                // 11 in × 100).
                var (items, status) = await Scan(ScanSource.AdfIfLoaded, ScanPageSize.Letter, 100, ScanDataType.Gray, ScanPreset.Document);
                Assert.Equal(ScanStatus.OK, status);
                Assert.Equal(3, items.Count);
                foreach (var item in items)
                    Assert.Equal((850u, 1100u, 100.0), await WIATests.JpegSize(item.Path));
                // All three pages come from one POST, which is one job for the whole feeder.
                Assert.Single(Ledm(d).Requests, r => r.StartsWith("POST"));
            }
        }

        [Fact]
        public async Task DuplexBacksAreTurnedUpright()
        {
            using (var d = Start(pages: 1))
            {
                var (items, status) = await Scan(ScanSource.AdfIfLoaded, ScanPageSize.Letter, 75, ScanDataType.Color, ScanPreset.Document, ScanAdfOption.Duplex);
                Assert.Equal(ScanStatus.OK, status);
                // One sheet in duplex gives two items, a front and a back.
                Assert.Equal(2, items.Count);
                // The page's block is drawn in its upper left quarter: white there means upside down.
                foreach (var item in items)
                    using (var bmp = SKBitmap.Decode(item.Path))
                        Assert.True(bmp.GetPixel(bmp.Width * 3 / 10, bmp.Height * 18 / 100).Red < 200);
            }
        }

        [Fact]
        public async Task ResourcesAreFoundThroughTheDiscoveryTreeElseAtTheDefaultPaths()
        {
            using (var d = Start())
            {
                var ledm = Ledm(d);
                // ScanBase and IOConfigPath move the resources off their default places.
                ledm.ScanBase = "/ledm/scan/";
                ledm.IOConfigPath = "/IoMgmt/IOConfigDyn.xml";
                var rest = await Rest();
                Assert.Equal(ScanStatus.OK, await rest.GetScanStatus());
                // The first three requests are the discovery tree, then the manifest and ScanCaps
                // under the moved base, which shows the tree was read and followed.
                Assert.Equal(new[] { "GET /DevMgmt/DiscoveryTree.xml", "GET /ledm/scan/ScanJobManifest.xml", "GET /ledm/scan/ScanCaps" }, ledm.Requests.Take(3));
                Assert.Contains("GET /ledm/scan/Status", ledm.Requests);
                // Calls PerformLEDM directly with an explicit path, the IO config type and a 5000
                // ms timeout, and expects the loopback address in the first IP config.
                var io = (LEDM.IOConfigDyn1)await new LEDMHelper("127.0.0.1", "8080", new APIHelper.APIHelper()).PerformLEDM("GET",
                    typeof(LEDM.IOConfigDyn1), null, null, "ledm:hpLedmIoConfigDyn", null, "/DevMgmt/IOConfigDyn.xml", 5000);
                Assert.Equal("127.0.0.1", io.IOAdaptorConfig[0].NetworkAdaptorConfig.IPVersionConfig[0].IPConfig[0].IPAddress);

                // Without a discovery tree (404) the default paths are used; they are not where this device has them.
                ledm.DiscoveryTree = false;
                // Without the tree, the default base misses the resources under /ledm/scan/, so
                // FromIPAddress reports InvalidParameter. Moving ScanBase back to /Scan/ puts them
                // where the defaults look.
                await Rest(ScanStatus.InvalidParameter);
                ledm.ScanBase = "/Scan/";
                Assert.Equal(ScanStatus.OK, await (await Rest()).GetScanStatus());
                Assert.Contains("GET /Scan/ScanCaps", ledm.Requests);
                // A discovery tree request that gets no reply in time falls back the same way.
                ledm.DiscoveryTree = true;
                // The tree now answers after 3000 ms while StandardTimeout is 1000 ms. The tree
                // request times out, and the default paths, now correct, still give OK.
                ledm.DiscoveryTreeDelay = 3000;
                Assert.Equal(ScanStatus.OK, (await RESTScanner.FromIPAddress("127.0.0.1", new APIHelper.APIHelper { StandardTimeout = 1000 })).Item2);
            }
        }

        [Fact]
        public void ScanRegionsAreRead()
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(LEDM.ScanRegions));
            // Extra is not a known attribute, so it is expected to be kept in AnyAttr; Height and
            // Width are read from the PWG namespace.
            var regions = (LEDM.ScanRegions)serializer.Deserialize(new System.IO.StringReader("<ScanRegions xmlns='http://www.pwg.org/schemas/2010/12/sm'>" +
                "<ScanRegion Extra='1'><Height>3300</Height><Width>2550</Width></ScanRegion></ScanRegions>"));
            Assert.Equal((3300, 2550, "Extra"), (regions.ScanRegion[0].Height, regions.ScanRegion[0].Width, regions.ScanRegion[0].AnyAttr[0].Name));
        }

        [Fact]
        public async Task BufferInfoAnswerChangesTheSettings()
        {
            using (var d = Start())
            {
                var rest = await Rest();
                // 280 dpi falls between the offered values, and a width of 4000 is wider than the
                // glass. SetScannerParameters rewrites this same object in place.
                var settings = new ScannerParameters { Resolution = new Res { x = 280, y = 280 }, Width = 4000, Height = 1000 };
                Assert.Equal(ScanStatus.OK, await rest.SetScannerParameters(settings));
                // The nearest resolution the glass has, and the width clipped to the glass.
                Assert.Equal((300, 300, 2550, 1000), (settings.Resolution.x, settings.Resolution.y, settings.Width, settings.Height));
                Assert.Same(settings, rest.GetFinalScanParameters);

                // Settings the device cannot do at all.
                settings.Format = DataFormat.Raw;
                Assert.Equal(ScanStatus.InvalidParameter, await rest.SetScannerParameters(settings));
            }
        }

        [Fact]
        public async Task GzipImageIsUnpacked()
        {
            using (var d = Start())
            {
                // With Gzip on, the image body arrives compressed; 5 × 7 in at 100 dpi should
                // still decode to 500 × 700.
                Ledm(d).Gzip = true;
                var (items, status) = await Scan(ScanSource.Glass, ScanPageSize.FiveBySeven, 100, ScanDataType.Color, ScanPreset.Photo);
                Assert.Equal(ScanStatus.OK, status);
                Assert.Equal((500u, 700u, 100.0), await WIATests.JpegSize(items.Single().Path));
            }
        }

        [Fact]
        public async Task DeviceStatesMapToScanStatus()
        {
            using (var d = Start())
            {
                var ledm = Ledm(d);
                var rest = await Rest();
                // Each row sets the scanner state and the feeder state, which is null in some
                // rows, and names the status GetScanStatus must return.
                foreach (var (scanner, adf, expected) in new[] {
                    ("Idle", "Loaded", ScanStatus.OK), ("BusyWarming", null, ScanStatus.ScanInUse), ("Down", null, ScanStatus.GeneralFailure),
                    ("AdfError", "Jammed", ScanStatus.AdfJammed), ("AdfError", "NotPresent", ScanStatus.AdfEmpty),
                    ("AdfError", "CoverOpen", ScanStatus.AdfCoverOpen), ("AdfError", "Error", ScanStatus.AdfPickFailure),
                    ("AdfError", "Feeding", ScanStatus.ScanInUse), ("AdfError", "Loaded", ScanStatus.ScanUnreachable) })
                {
                    ledm.ScannerState = scanner;
                    ledm.AdfState = adf;
                    Assert.Equal(expected, await rest.GetScanStatus());
                }
                // Of the two feeder states tried, only Loaded makes IsAdfLoaded true.
                ledm.AdfState = "NotPresent";
                Assert.False(await rest.IsAdfLoaded());
                ledm.AdfState = "Loaded";
                Assert.True(await rest.IsAdfLoaded());
            }

            // A sheet that jams: the device cancels the job, and the scan tells why.
            using (var d = Start())
            {
                // Jamming the first sheet leaves no finished page, so no item is produced and the
                // status reports the jam.
                Ledm(d).JamAtPage = 1;
                var (items, status) = await Scan(ScanSource.AdfIfLoaded, ScanPageSize.Letter, 100, ScanDataType.Gray, ScanPreset.Document);
                Assert.Equal(ScanStatus.AdfJammed, status);
                Assert.Empty(items);
            }
        }
    }
}
