/*
 * Tests Scanner over WS-Scan against an in-process ScannerDevice.Device that serves WS-Scan only,
 * on a free loopback port, and is found with DiscoveryServer.SearchByAddress. Each test calls
 * Start, which can change the WsScan service before the device starts. It then runs one or more
 * Scan calls and checks three things: the saved JPEGs (pixel size, density, orientation, colour),
 * the last ticket the device received, and the status texts the Scanner raised. Run holds one
 * test's device, service, helper, Scanner and collected events, and using(run.Device) disposes the
 * device when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using APIHelperInterface;
using GalvoLio;
using GalvoLio.DataModel;
using GalvoLio.Utils;
using GalvoLio.WSDiscovery;
using SkiaSharp;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Resources;
using Windows.UI.Xaml;
using Xunit;

namespace Tests
{
    /// <summary>Scanning through WS-Scan, with a Scanner made as the scan page makes it, for a
    /// device found by discovery (the stand-in's WS-Scan side).</summary>
    public class WSScanTests
    {
        /// <summary>
        /// XML namespace of the WS-Scan ticket elements that Ticket and the tests look up.
        /// </summary>
        static readonly XNamespace Sca = "http://schemas.microsoft.com/windows/2006/08/wdp/scan";
        /// <summary>
        /// The Scanner gets this same loader, so expected texts come from the same resources as the
        /// real ones.
        /// </summary>
        static readonly StringResourceLoader Loader = new StringResourceLoader(new ResourceLoader());

        /// <summary>
        /// Like ScanApp in the WIA tests: on launch it gives the helper the window's dispatcher.
        /// </summary>
        class App : Application
        {
            readonly IAPIHelper api;
            public App(IAPIHelper api) { this.api = api; }
            protected override void OnLaunched(LaunchActivatedEventArgs args) { api.Dispatcher = Window.Current.Dispatcher; }
        }

        /// <summary>
        /// Everything one test needs, with Items and Status filled by the Scanner's events in the
        /// order they fire.
        /// </summary>
        class Run
        {
            public ScannerDevice.Device Device;
            public ScannerDevice.WsScan Ws;
            public IAPIHelper Api;
            public Scanner Scanner;
            public readonly List<ScannedItem> Items = new List<ScannedItem>();
            public readonly List<string> Status = new List<string>();
            /// <summary>
            /// Walks from the last ticket's DocumentParameters down the named children, e.g.
            /// Ticket("MediaSides", "MediaFront"). A missing step gives null, and the next Element
            /// call on it throws; with no tickets yet, Last() throws.
            /// </summary>
            public XElement Ticket(params string[] path) =>
                path.Aggregate(Ws.Tickets.Last().Element(Sca + "DocumentParameters"), (e, p) => e.Element(Sca + p));
        }

        /// <summary>Starts a WS-Scan-only stand-in, finds it by address and makes the Scanner.</summary>
        static async Task<Run> Start(bool feeder = true, int pages = 2, Action<ScannerDevice.WsScan> setup = null)
        {
            // Port 0 lets the OS pick a free port, which is read back before the listener stops so
            // the device can bind to it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var run = new Run { Device = new ScannerDevice.Device(new ScannerDevice.Options { HttpPort = port, Ledm = false, FeederLoaded = feeder, FeederPages = pages }) };
            run.Ws = run.Device.Services.OfType<ScannerDevice.WsScan>().Single();
            // Setup runs before the device starts, so its changes hold from the first request.
            setup?.Invoke(run.Ws);
            run.Device.Start();
            run.Api = new APIHelper.APIHelper();
            Application.Start(p => new App(run.Api), new string[0]);
            // The device must answer at its HTTP address and report the WSScan type, or the test
            // stops here.
            DiscoveredDevice found = await new DiscoveryServer(run.Api, true).SearchByAddress(run.Device.HttpAddress, 5000);
            Assert.Contains(DiscoveredDevice.DeviceType.WSScan, found.DeviceTypes);
            run.Scanner = new Scanner(run.Api, Loader, found, true);
            // Items and Status accumulate over every scan in the test, so later checks use Last or
            // the total count.
            run.Scanner.AddItem += (s, item) => run.Items.Add(item);
            run.Scanner.StatusChanged += (s, text) => run.Status.Add(text);
            return run;
        }

        /// <summary>
        /// PerformScan runs on a pool thread; Task.Run unwraps its task, so awaiting Scan waits for
        /// the whole job. The file type is always Jpg.
        /// </summary>
        static Task Scan(Run run, ScanDataType type, ScanSource source, ScanPageSize size, ScanAdfOption adf, int dpi,
            ScanPreset preset, ScanCompression compression = ScanCompression.Medium) =>
            Task.Run(() => run.Scanner.PerformScan(new UserScanSettings(type, source, size, adf, dpi, ScanFileType.Jpg, compression, preset), preset));

        /// <summary>
        /// Builds the final status text the way the Scanner does, from the status's resource name
        /// and the page count, e.g. Done(ScanStatus.OK, 4).
        /// </summary>
        static string Done(ScanStatus status, int pages) =>
            string.Format(Loader.LoadString("ScanStatusAndPagesScanned"), Loader.LoadString("ScanStatus" + status), pages);

        /// <summary>Pixel size and JFIF dots per inch of a scanned item's file.</summary>
        static (int, int, int) JpegSize(ScannedItem item)
        {
            byte[] jpeg = System.IO.File.ReadAllBytes(item.Path);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            using (var bmp = SKBitmap.Decode(jpeg))
                return (bmp.Width, bmp.Height, jpeg[14] << 8 | jpeg[15]);
        }

        /// <summary>The page's mark (top left) where an upright page has it, and its colour.</summary>
        static (bool upright, bool color) Look(ScannedItem item)
        {
            using (var bmp = SKBitmap.Decode(item.Path))
            {
                // Samples 30% across and 20% down, where an upright page's mark is, and 70% across
                // and 80% down, where it should be blank; a page turned 180 degrees swaps the two.
                SKColor mark = bmp.GetPixel(bmp.Width * 3 / 10, bmp.Height / 5), other = bmp.GetPixel(bmp.Width * 7 / 10, bmp.Height * 4 / 5);
                // Upright means a dark mark with near-white opposite it. Colour means red and blue
                // differ by more than 40, so a grey pixel such as (120, 120, 120) counts as not
                // colour.
                return (mark.Red < 200 && other.Red > 240, Math.Abs(mark.Red - mark.Blue) > 40);
            }
        }

        [Fact]
        public async Task PhotoFromTheGlassIsOneJpegOfTheAreaAtTheResolution()
        {
            var run = await Start();
            using (run.Device)
            {
                await Scan(run, ScanDataType.Color, ScanSource.Glass, ScanPageSize.FourBySix, ScanAdfOption.Simplex, 200, ScanPreset.Photo);

                // 4 x 6 inches at 200 dpi, in colour.
                Assert.Equal(ScanStatus.OK, run.Scanner.GetLastStatus);
                // 4 × 6 inches at 200 dpi is 800 by 1200 pixels.
                Assert.Equal((800, 1200, 200), JpegSize(run.Items.Single()));
                Assert.Equal((true, true), Look(run.Items.Single()));
                Assert.Equal("Platen", (string)run.Ticket("InputSource"));
                Assert.Equal("Photo", (string)run.Ticket("ContentType"));
                // The per-page status names page "1" and the flatbed.
                Assert.Contains(string.Format(Loader.LoadString("ScanningPage"), "1", Loader.LoadString("Flatbed")), run.Status);
                Assert.Equal(Done(ScanStatus.OK, 1), run.Status.Last());

                // The image reply's boundary may come unquoted.
                run.Ws.QuotedBoundary = false;
                await Scan(run, ScanDataType.Color, ScanSource.Glass, ScanPageSize.FourBySix, ScanAdfOption.Simplex, 200, ScanPreset.Photo);
                // The count grows to 2 because Items keeps the first scan's page.
                Assert.Equal(2, run.Items.Count);
                Assert.Equal((800, 1200, 200), JpegSize(run.Items.Last()));

                // A destination folder that is gone fails the scan.
                string gone = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "galvolio-" + Guid.NewGuid().ToString("N"))).FullName;
                // The folder is made and assigned, then deleted, so the StorageFolder points at a
                // path that no longer exists when the scan runs.
                run.Scanner.DestinationFolder = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(gone);
                System.IO.Directory.Delete(gone);
                await Scan(run, ScanDataType.Color, ScanSource.Glass, ScanPageSize.FourBySix, ScanAdfOption.Simplex, 200, ScanPreset.Photo);
                Assert.Equal(ScanStatus.GeneralFailure, run.Scanner.GetLastStatus);
                // The failed scan adds no item, so the count stays at 2.
                Assert.Equal(2, run.Items.Count);
            }
        }

        [Fact]
        public async Task FeederDocumentsArePagesUntilNoneWithBackPagesTurned()
        {
            var run = await Start(pages: 2);
            using (run.Device)
            {
                // Duplex from the feeder asks the device for ADFDuplex.
                await Scan(run, ScanDataType.Gray, ScanSource.AdfIfLoaded, ScanPageSize.Letter, ScanAdfOption.Duplex, 150, ScanPreset.Document);

                // Two sheets, both sides, each a grey letter page at 150 dpi the right way up.
                Assert.Equal("ADFDuplex", (string)run.Ticket("InputSource"));
                Assert.Equal("Grayscale8", (string)run.Ticket("MediaSides", "MediaFront", "ColorProcessing"));
                // Two sheets, two sides each: 2 × 2 = 4 items.
                Assert.Equal(4, run.Items.Count);
                foreach (var item in run.Items)
                {
                    Assert.Equal(DataType.Gray, item.DataType);
                    Assert.Equal((1275, 1650, 150), JpegSize(item));
                    // Every item, the back sides included, must come out upright and grey.
                    Assert.Equal((true, false), Look(item));
                }
                Assert.Equal(Done(ScanStatus.OK, 4), run.Status.Last());
            }
        }

        [Fact]
        public async Task EmptyFeederFallsBackToTheGlass()
        {
            // The device reports no paper in its feeder, so AdfIfLoaded should choose the glass.
            var run = await Start(feeder: false);
            using (run.Device)
            {
                await Scan(run, ScanDataType.Color, ScanSource.AdfIfLoaded, ScanPageSize.Letter, ScanAdfOption.Simplex, 150, ScanPreset.Document);

                Assert.Equal(ScanStatus.OK, run.Scanner.GetLastStatus);
                Assert.Equal("Platen", (string)run.Ticket("InputSource"));
                // Letter at 150 dpi is 8.5 × 150 = 1275 by 11 × 150 = 1650.
                Assert.Equal((1275, 1650, 150), JpegSize(run.Items.Single()));
            }
        }

        [Fact]
        public async Task TicketTakesUnitsNearestResolutionFormatCompressionAndColourLadder()
        {
            // No grey entry and no jfif: grey is scanned in colour and made grey here, and exif
            // is the JPEG format.
            var run = await Start(setup: ws => { ws.Formats = "png exif"; ws.Colors = "BlackAndWhite1 RGB24"; });
            using (run.Device)
            {
                // Asks for grey at 250 dpi on 5 × 7 inches with Low compression, none of which the
                // device offers exactly.
                await Scan(run, ScanDataType.Gray, ScanSource.Glass, ScanPageSize.FiveBySeven, ScanAdfOption.Simplex, 250, ScanPreset.Photo, ScanCompression.Low);

                var front = run.Ticket("MediaSides", "MediaFront");
                Assert.Equal("exif", (string)run.Ticket("Format"));
                Assert.Equal("RGB24", (string)front.Element(Sca + "ColorProcessing"));
                // 250 dpi goes up to the next the glass has; the region is in 1/1000 inch.
                Assert.Equal(300, (int)front.Element(Sca + "Resolution").Element(Sca + "Width"));
                // 5 inches × 1000 = 5000 and 7 inches × 1000 = 7000.
                Assert.Equal(5000, (int)front.Element(Sca + "ScanRegion").Element(Sca + "ScanRegionWidth"));
                Assert.Equal(7000, (int)front.Element(Sca + "ScanRegion").Element(Sca + "ScanRegionHeight"));
                // Low compression is the top of the device's quality range (10 to 90).
                Assert.Equal(90, (int)run.Ticket("CompressionQualityFactor"));
                // The file follows the resolution sent: 5 × 300 = 1500 and 7 × 300 = 2100 pixels.
                Assert.Equal((1500, 2100, 300), JpegSize(run.Items.Single()));
                // The device scanned in RGB24, so the grey look comes from the local conversion.
                Assert.False(Look(run.Items.Single()).color);

                // A colour scan after it stays in colour.
                await Scan(run, ScanDataType.Color, ScanSource.Glass, ScanPageSize.FiveBySeven, ScanAdfOption.Simplex, 300, ScanPreset.Photo);
                // The earlier grey conversion does not carry over into this job.
                Assert.True(Look(run.Items.Last()).color);
            }
        }

        [Fact]
        public async Task DeviceThatCorrectsTheTicketScansWhatItCorrectedTo()
        {
            // Colour only up to 300 dpi: the 600 dpi ticket comes back at 300.
            var run = await Start(setup: ws => ws.ColorMaxDpi = 300);
            using (run.Device)
            {
                await Scan(run, ScanDataType.Color, ScanSource.Glass, ScanPageSize.FourBySix, ScanAdfOption.Simplex, 600, ScanPreset.Photo);

                Assert.Equal(ScanStatus.OK, run.Scanner.GetLastStatus);
                // The file follows the device's corrected 300 dpi, 4 × 300 = 1200 by 6 × 300 =
                // 1800, not 2400 by 3600 for the 600 asked.
                Assert.Equal((1200, 1800, 300), JpegSize(run.Items.Single()));
            }
        }

        [Theory]
        [InlineData("Busy", ScanStatus.ScanInUse)]
        [InlineData("Jammed", ScanStatus.AdfJammed)]
        public async Task BusyOrJammedDeviceIsReportedAsItsStatusSays(string state, ScanStatus expected)
        {
            // The device state is set before it starts, so its first status reply already has it.
            var run = await Start(setup: ws => ws.State = state);
            using (run.Device)
            {
                run.Api.StandardTimeout = 1500;
                await Scan(run, ScanDataType.Color, ScanSource.AdfIfLoaded, ScanPageSize.Letter, ScanAdfOption.Simplex, 150, ScanPreset.Document);

                Assert.Equal(expected, run.Scanner.GetLastStatus);
                Assert.Empty(run.Items);
                // No items and no ticket: the device state stops the job before any ticket is
                // sent.
                Assert.Empty(run.Ws.Tickets);
                // Contains, because the final text holds the status name inside a longer message.
                Assert.Contains(Loader.LoadString("ScanStatus" + expected), run.Status.Last());
            }
        }

        [Fact]
        public async Task CancelScanEndsTheFeederJobAfterThePageInHand()
        {
            var run = await Start(pages: 3);
            using (run.Device)
            {
                // Cancels as soon as the first page arrives; this handler is added after the one
                // in Start, so that page is already in Items.
                run.Scanner.AddItem += (s, item) => run.Scanner.CancelScan().Wait();
                await Scan(run, ScanDataType.Color, ScanSource.AdfIfLoaded, ScanPageSize.Letter, ScanAdfOption.Simplex, 100, ScanPreset.Document);

                Assert.Equal(ScanStatus.Canceled, run.Scanner.GetLastStatus);
                // One page saved even though three were loaded.
                Assert.Single(run.Items);
                Assert.Equal(new[] { 1 }, run.Ws.Canceled);
                // The final text reports Canceled with one page scanned.
                Assert.Equal(Done(ScanStatus.Canceled, 1), run.Status.Last());
            }
        }
    }
}
