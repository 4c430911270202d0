/*
 * Tests the local WIA scanner from discovery or enumeration through Scanner.PerformScan, and calls
 * WIAScanner directly for capabilities, duplex page counts and error mapping. The
 * GALVOLIO_LOCAL_SCANNER_FEEDER environment variable sets what the device's feeder does: cleared,
 * it gives two sheets; "0" empties it; "jam" makes it jam. Tests that set it clear it again in
 * finally, so later tests get the default. StartApp must run before Scan, because Scan starts
 * PerformScan through api.RunAsync, and the helper gets the window's dispatcher only when the app
 * launches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using APIHelperInterface;
using GalvoLio;
using GalvoLio.DataModel;
using GalvoLio.Utils;
using GalvoLio.WSDiscovery;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Resources;
using Windows.Devices.Enumeration;
using Windows.Devices.Scanners;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.UI.Xaml;
using Xunit;

namespace Tests
{
    /// <summary>The local scanner (WIA) through WIAScanner, against the stand-in local scanner.</summary>
    public class WIATests
    {
        /// <summary>
        /// Environment variable that sets the local device's feeder; each test clears it first or
        /// resets it afterwards.
        /// </summary>
        const string Feeder = "GALVOLIO_LOCAL_SCANNER_FEEDER";

        /// <summary>As App does at launch: the helper runs work through the window's dispatcher.</summary>
        internal class ScanApp : Application
        {
            readonly IAPIHelper api;
            public ScanApp(IAPIHelper api) { this.api = api; }
            /// <summary>
            /// This is the one place the helper receives the dispatcher that RunAsync in Scan works
            /// through.
            /// </summary>
            protected override void OnLaunched(LaunchActivatedEventArgs args) { api.Dispatcher = Window.Current.Dispatcher; }
        }

        /// <summary>
        /// Makes one APIHelper and starts the XAML application around it, then returns that same
        /// helper, so the test and the app share it.
        /// </summary>
        internal static IAPIHelper StartApp()
        {
            var api = new APIHelper.APIHelper();
            Application.Start(p => new ScanApp(api), new string[0]);
            return api;
        }

        /// <summary>
        /// Runs PerformScan on the UI thread, as the scan page does, and gives the items it added
        /// and the last status.
        /// </summary>
        internal static async Task<(List<ScannedItem>, ScanStatus)> Scan(IAPIHelper api, DiscoveredDevice device, ScanSource source, int dpi)
        {
            // AddItem fires once per saved page, so the list gathers the job's pages in the order
            // the Scanner reports them.
            var scanner = new Scanner(api, new StringResourceLoader(new ResourceLoader()), device);
            var items = new List<ScannedItem>();
            scanner.AddItem += (s, item) => items.Add(item);
            var settings = new UserScanSettings(ScanDataType.Color, source, ScanPageSize.Letter, ScanAdfOption.Simplex, dpi,
                ScanFileType.Jpg, ScanCompression.Medium, ScanPreset.Document);
            // Awaiting RunAsync waits only for the lambda that starts the scan and stores its task
            // in scan; the next await then waits for the whole job.
            Task<bool> scan = null;
            await api.RunAsync(() => scan = scanner.PerformScan(settings, ScanPreset.Document));
            await scan;
            // The status is read after the job has ended, so it is the job's final status.
            return (items, scanner.GetLastStatus);
        }

        /// <summary>
        /// Fails unless the file begins with the JPEG start-of-image bytes FF D8, then decodes it
        /// and returns (pixel width, pixel height, horizontal DPI).
        /// </summary>
        internal static async Task<(uint, uint, double)> JpegSize(string path)
        {
            StorageFile file = await StorageFile.GetFileFromPathAsync(path);
            byte[] head = System.IO.File.ReadAllBytes(path).Take(2).ToArray();
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, head);
            using (var stream = await file.OpenReadAsync())
            {
                var decoder = await BitmapDecoder.CreateAsync(stream);
                return (decoder.PixelWidth, decoder.PixelHeight, decoder.DpiX);
            }
        }

        /// <summary>
        /// Single() throws unless exactly one device matches the scanner selector, so these tests
        /// need exactly one local scanner present.
        /// </summary>
        static async Task<string> LocalScannerId()
        {
            var found = await DeviceInformation.FindAllAsync(ImageScanner.GetDeviceSelector());
            return found.Single().Id;
        }

        [Fact]
        public async Task LocalScannerIsListedAndScansEachFeederPageAsJpeg()
        {
            // Clearing the variable gives the default two-sheet feeder, even if an earlier test
            // left it set.
            Environment.SetEnvironmentVariable(Feeder, null);
            var api = StartApp();
            var info = new DeviceInfo(new StringResourceLoader(new ResourceLoader()), new DiscoveryServerFactory(api), false, api);
            await info.DiscoverDevices();
            // Exactly one discovered device may carry the WIA type, and it must be a
            // WIADiscoveredDevice.
            DiscoveredDevice device = info.AvailableDevices.Single(d => d.DeviceTypes.Contains(DiscoveredDevice.DeviceType.WIA));
            Assert.IsType<WIADiscoveredDevice>(device);

            var (items, status) = await Scan(api, device, ScanSource.AdfIfLoaded, 200);

            // The feeder holds two sheets and gives bitmaps, each converted to a JPEG page of
            // letter size at 200 dpi.
            Assert.Equal(ScanStatus.OK, status);
            Assert.Equal(2, items.Count);
            foreach (var item in items)
            {
                var (w, h, dpi) = await JpegSize(item.Path);
                // Letter is 8.5 by 11 inches, so at 200 dpi the page is 8.5 × 200 = 1700 by 11 ×
                // 200 = 2200 pixels.
                Assert.Equal((1700u, 2200u, 200.0), (w, h, dpi));
            }
            // Two distinct paths show that each page went to its own file, with neither
            // overwriting the other.
            Assert.Equal(2, items.Select(i => i.Path).Distinct().Count());
        }

        [Fact]
        public async Task EmptyFeederFallsBackToTheGlass()
        {
            // With an empty feeder, AdfIfLoaded has to scan from the glass.
            Environment.SetEnvironmentVariable(Feeder, "0");
            try
            {
                var api = StartApp();
                // Discovery is skipped here: the id comes from LocalScannerId and the WIA type is
                // added by hand.
                var device = new WIADiscoveredDevice { ID = await LocalScannerId(), Name = "local" };
                device.DeviceTypes.Add(DiscoveredDevice.DeviceType.WIA);

                var (items, status) = await Scan(api, device, ScanSource.AdfIfLoaded, 200);

                // The glass gives a JPEG at its resolution nearest to the 200 dpi asked: 150.
                Assert.Equal(ScanStatus.OK, status);
                var (w, h, dpi) = await JpegSize(items.Single().Path);
                // At 150 dpi letter is 8.5 × 150 = 1275 by 11 × 150 = 1650 pixels.
                Assert.Equal((1275u, 1650u, 150.0), (w, h, dpi));
            }
            finally
            {
                Environment.SetEnvironmentVariable(Feeder, null);
            }
        }

        [Fact]
        public async Task AJobAfterAnotherStartsAfresh()
        {
            Environment.SetEnvironmentVariable(Feeder, null);
            var api = StartApp();
            var device = new WIADiscoveredDevice { ID = await LocalScannerId(), Name = "local" };
            device.DeviceTypes.Add(DiscoveredDevice.DeviceType.WIA);

            // The same Scanner counts each job's pages on their own: two sheets each time.
            var scanner = new Scanner(api, new StringResourceLoader(new ResourceLoader()), device);
            // Holds only the most recent StatusChanged text, which is checked after each job.
            string last = null;
            scanner.StatusChanged += (s, status) => last = status;
            var settings = new UserScanSettings(ScanDataType.Color, ScanSource.AdfIfLoaded, ScanPageSize.Letter, ScanAdfOption.Simplex, 200,
                ScanFileType.Jpg, ScanCompression.Medium, ScanPreset.Document);
            // Two jobs on one Scanner; if the page count carried over between jobs, the second
            // would report 4 pages.
            for (int job = 0; job < 2; job++)
            {
                Task<bool> scan = null;
                await api.RunAsync(() => scan = scanner.PerformScan(settings, ScanPreset.Document));
                Assert.True(await scan);
                Assert.Equal("Scan complete. Pages scanned: 2.", last);
            }

            // The same local scanner scans both sides of the two sheets, then one side once
            // simplex is asked for.
            var wia = (IWIAScanner)(await WIAScanner.FromID(device.ID, api)).Item1;
            // FromID returns the scanner and a status; the cast reaches PageAdded and the direct
            // scan calls, and pages counts PageAdded events.
            int pages = 0;
            wia.PageAdded += (s, file) => pages++;
            // Two sheets scanned on both sides give 2 × 2 = 4 pages; simplex gives one page per
            // sheet.
            foreach (var (mode, expected) in new[] { (AdfDuplexType.duplexMechanical, 4), (AdfDuplexType.simplex, 2) })
            {
                // The one handler serves both modes, so the count restarts before each mode.
                pages = 0;
                // 2550 and 3300 are 8.5 × 300 and 11 × 300; 2550 also matches the flatbed maxX
                // checked in the capabilities test.
                var parameters = new ScannerParameters { Source = InputSource.Adf, Width = 2550, Height = 3300, AdfMode = mode };
                parameters.Resolution = new Res { x = 200, y = 200 };
                Assert.Equal(ScanStatus.OK, await wia.SetScannerParameters(parameters));
                Assert.Equal(ScanStatus.OK, await wia.ScanToFolderAsync(ApplicationData.Current.TemporaryFolder));
                Assert.Equal(expected, pages);
            }
        }

        [Fact]
        public async Task CapabilitiesListTheResolutionsTheDeviceAccepts()
        {
            // No StartApp here; the capabilities come straight from FromID on a fresh helper.
            var (scanner, status) = await WIAScanner.FromID(await LocalScannerId(), new APIHelper.APIHelper());
            Assert.Equal(ScanStatus.OK, status);
            ScannerCaps caps = scanner.ScannerCapabilities;

            // The glass turns 100 and 200 into 75 and 150 (kept once) and refuses 1200; the
            // feeder refuses 75 and 100.
            Assert.Equal(new[] { 75, 150, 300, 600 }, caps.supportedFlatbedResolutions.Select(r => r.x));
            // Each list holds what the device accepted, in ascending order.
            Assert.Equal(new[] { 150, 200, 300 }, caps.supportedAdfResolutions.Select(r => r.x));
            Assert.True(caps.hasFlatbed && caps.hasAdf);
            // Mechanical duplex matches the four pages two sheets give in the duplex run above.
            Assert.Equal(AdfDuplexType.duplexMechanical, caps.duplexSupport);
            Assert.Equal(2550, caps.extFlatbed.maxX);
        }

        [Fact]
        public async Task DeviceErrorsMapToScanStatus()
        {
            var api = new APIHelper.APIHelper();
            // An id that names no device: "element not found" is no WIA error, so GeneralFailure.
            var missing = await WIAScanner.FromID("no-such-device", api);
            // FromID reports failure through a null scanner and a status rather than by throwing.
            Assert.Null(missing.Item1);
            Assert.Equal(ScanStatus.GeneralFailure, missing.Item2);

            // With "jam", setting the parameters still succeeds; the jam shows only when the scan
            // runs.
            Environment.SetEnvironmentVariable(Feeder, "jam");
            try
            {
                var wia = (IWIAScanner)(await WIAScanner.FromID(await LocalScannerId(), api)).Item1;
                var settings = new ScannerParameters { Source = InputSource.Adf, Width = 2550, Height = 3300 };
                settings.Resolution = new Res { x = 200, y = 200 };
                Assert.Equal(ScanStatus.OK, await wia.SetScannerParameters(settings));
                Assert.Equal(ScanStatus.AdfJammed, await wia.ScanToFolderAsync(ApplicationData.Current.TemporaryFolder));
            }
            finally
            {
                // Reset, so the jam does not reach later tests.
                Environment.SetEnvironmentVariable(Feeder, null);
            }
        }
    }
}
