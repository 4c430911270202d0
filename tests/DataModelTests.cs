/*
 * Drives the app's data model and view models end to end through ApplicationState, with each test
 * in its own per-user folder chosen by GALVOLIO_HOME. Home points that variable at a new temp
 * folder. Each Launch starts a new Application whose OnLaunched builds an ApplicationState, so a
 * second Launch in the same Home reads back whatever the first one kept. The tests change device
 * choices, scan settings and preferences, relaunch, and compare what comes back. One test also
 * starts a ScannerDevice.Device on a free TCP port, so the settings page can find it by refresh
 * and by address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GalvoLio.DataModel;
using GalvoLio.Utils;
using GalvoLio.ViewModels;
using GalvoLio.WSDiscovery;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A per-user folder of its own (GALVOLIO_HOME) for one test; each Launch starts the app anew
    /// and makes its ApplicationState as App does, so it reads what the last one kept.
    /// </summary>
    sealed class Home : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put back whatever value the process had before this Home, including
        /// null when the variable was unset.
        /// </summary>
        readonly string _old = Environment.GetEnvironmentVariable("GALVOLIO_HOME");
        /// <summary>
        /// A fresh GUID in N format (32 hex digits, no dashes) gives each Home a folder no other
        /// test shares; the folder is not created here.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "galvolio-data-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Set in the constructor, before any Launch, so every ApplicationState built for this Home
        /// uses this folder.
        /// </summary>
        public Home() { Environment.SetEnvironmentVariable("GALVOLIO_HOME", Path); }

        /// <summary>
        /// Restores the variable first, then deletes the folder recursively.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GALVOLIO_HOME", _old);
            // An IOException during the delete is swallowed, so cleanup does not fail a test that
            // already passed or failed on its own.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }

        /// <summary>
        /// A minimal Application that wires an ApplicationState from a helper, a one-page
        /// navigation map, the current window's dispatcher, a discovery server factory and a string
        /// loader.
        /// </summary>
        sealed class HostApp : Application
        {
            public ApplicationState State;

            protected override void OnLaunched(LaunchActivatedEventArgs args)
            {
                var apiHelper = new APIHelper.APIHelper();
                var navigation = apiHelper.CreatePageNavigation(new Dictionary<string, Type> { { "Main", typeof(Page) } });
                apiHelper.Dispatcher = Window.Current.Dispatcher;
                State = new ApplicationState(apiHelper, navigation, new DiscoveryServerFactory(apiHelper), new StringResourceLoader(new ResourceLoader()));
            }
        }

        /// <summary>
        /// Application.Start calls the factory, which captures the new HostApp. Launch then reads
        /// its State, so the code relies on OnLaunched having run before Start returns.
        /// </summary>
        public ApplicationState Launch()
        {
            HostApp app = null;
            Application.Start(p => app = new HostApp(), new string[0]);
            return app.State;
        }
    }

    /// <summary>The data model and view models of 004 through ApplicationState.</summary>
    public class DataModelTests
    {
        /// <summary>
        /// The upper bound for polling network discovery and for waiting on a manual search's
        /// result.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Returns the option tuple whose Item1 equals value. For example,
        /// Pick(photo.DataTypeCollection, ScanDataType.Gray) gives the Gray entry with its display
        /// text; First throws if the option is missing, which fails the test.
        /// </summary>
        static Tuple<T, string> Pick<T>(IList<Tuple<T, string>> list, T value) => list.First(t => t.Item1.Equals(value));

        /// <summary>
        /// Binding to port 0 lets the OS pick a free loopback port, and the port number is read
        /// back before the listener is stopped so the port is released for the device or the
        /// search.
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
        /// Selecting A and then B, with AddToMRU after each, records both devices. After a
        /// relaunch, B is current and the list is newest first. Deleting by address removes A, and
        /// a third launch shows that the removal was kept.
        /// </summary>
        [Fact]
        public void ChosenDeviceAndRecentDevicesSurviveARestart()
        {
            using (var home = new Home())
            {
                var state = home.Launch();
                var vm = state.GetSettingsPageViewModel();
                var a = new DiscoveredDevice { Name = "Scanner A", Address = "127.0.0.1:5001" };
                vm.SelectCommand.Execute(a);
                Assert.Same(a, state.DeviceInfo.CurrentDevice);
                state.DeviceInfo.AddToMRU();
                vm.SelectCommand.Execute(new DiscoveredDevice { Name = "Scanner B", Address = "127.0.0.1:5002" });
                state.DeviceInfo.AddToMRU();

                state = home.Launch();
                Assert.Equal(("Scanner B", "127.0.0.1:5002"), (state.DeviceInfo.CurrentDevice.Name, state.DeviceInfo.CurrentDevice.Address));
                vm = state.GetSettingsPageViewModel();
                Assert.Equal(new[] { "Scanner B", "Scanner A" }, vm.MRUDevices.Select(d => d.Name));
                // The delete command takes the device's address, not its name.
                vm.DeleteMRUDeviceCommand.Execute("127.0.0.1:5001");
                Assert.Equal(new[] { "Scanner B" }, home.Launch().DeviceInfo.MRUDevices.Select(d => d.Name));
            }
        }

        [Fact]
        public async Task SettingsPageFindsLocalAndNetworkScannersAndSearchesByAddress()
        {
            // Ledm is off and the HTTP port is free, so the device is reached only through its WS
            // side on a port no other test uses.
            var options = new ScannerDevice.Options { HttpPort = FreeTcpPort(), Name = "Data Test Scanner", Ledm = false };
            using (var home = new Home())
            using (var device = new ScannerDevice.Device(options))
            {
                device.Start();
                var state = home.Launch();
                var vm = state.GetSettingsPageViewModel();
                // A local scanner is enough for a page load; the network is searched on refresh.
                vm.PageLoadedCommand.Execute(true);
                // Only the local device is listed right after the page loads.
                Assert.Equal(new[] { "Stand-in Local Scanner" }, vm.AvailableDevices.Select(d => d.Name));
                vm.RefreshAvailableCommand.Execute(null);
                // Polls every 100 ms until a device whose name starts with options.Name appears or
                // Wait runs out. ToList takes a fresh snapshot of the collection for each check.
                var until = DateTime.Now + Wait;
                while (!vm.AvailableDevices.ToList().Any(d => d.Name.StartsWith(options.Name)) && DateTime.Now < until)
                    await Task.Delay(100);
                // StartsWith is used because the listed name can carry more text after the
                // device's own name.
                Assert.Contains(vm.AvailableDevices.ToList(), d => d.Name.StartsWith(options.Name));
                Assert.Contains(vm.AvailableDevices.ToList(), d => d.Name == "Stand-in Local Scanner");

                // Subscribes to HighlightManualSearch, sets the address and starts the search,
                // then returns the flag the event passes. WaitAsync throws a TimeoutException
                // after Wait if no event arrives. The handler is removed in finally, so each
                // search sees only its own event; TrySetResult ignores any repeat.
                async Task<bool> Search(string address)
                {
                    var found = new TaskCompletionSource<bool>();
                    SelectDevicePageViewModel.HighlightManualSearchEvent handler = f => found.TrySetResult(f);
                    vm.HighlightManualSearch += handler;
                    vm.ManualSearchAddress = address;
                    vm.ManualSearchStartCommand.Execute(null);
                    try { return await found.Task.WaitAsync(Wait); }
                    finally { vm.HighlightManualSearch -= handler; }
                }

                // A hit makes the device current, puts that same object first in AvailableDevices,
                // and keeps the not-found message hidden.
                Assert.True(await Search(device.HttpAddress));
                Assert.StartsWith(options.Name, state.DeviceInfo.CurrentDevice.Name);
                Assert.Same(state.DeviceInfo.CurrentDevice, vm.AvailableDevices[0]);
                Assert.False(vm.IsNotFoundEnabled);

                // A freshly freed port has nothing listening. The search reports false and shows
                // not found, but the earlier current device stays selected.
                Assert.False(await Search("127.0.0.1:" + FreeTcpPort()));
                Assert.True(vm.IsNotFoundEnabled);
                Assert.StartsWith(options.Name, state.DeviceInfo.CurrentDevice.Name);
            }
        }

        /// <summary>
        /// Photo settings start at their defaults. Changing them makes them custom, and after a
        /// relaunch every photo value, the preset and the document values come back.
        /// </summary>
        [Fact]
        public void ScanSettingsSurviveARestartAndFollowTheSource()
        {
            using (var home = new Home())
            {
                var state = home.Launch();
                PhotoScanSettings photo = state.PhotoScanSettings;
                DocumentScanSettings doc = state.DocumentScanSettings;
                Assert.Equal("Default settings", photo.CustomOrDefault);
                photo.Resolution = 600;
                photo.DataType = Pick(photo.DataTypeCollection, ScanDataType.Gray);
                photo.FileType = Pick(photo.FileTypeCollection, ScanFileType.PdfMultiPage);
                photo.PageSize = Pick(photo.PageSizeCollection, ScanPageSize.A4);
                state.SelectedPreset = ScanPreset.Document;
                Assert.Equal("Custom settings", photo.CustomOrDefault);
                doc.Source = Pick(doc.SourceCollection, ScanSource.Glass);
                doc.Resolution = 1200;
                doc.DataType = Pick(doc.DataTypeCollection, ScanDataType.Color);
                doc.FileType = Pick(doc.FileTypeCollection, ScanFileType.Jpg);
                doc.PageSize = Pick(doc.PageSizeCollection, ScanPageSize.Legal);
                doc.Compression = Pick(doc.CompressionCollection, ScanCompression.High);

                state = home.Launch();
                photo = state.PhotoScanSettings;
                doc = state.DocumentScanSettings;
                // The photo source was never changed, so it is expected to read back as Glass.
                Assert.Equal((ScanSource.Glass, 600, ScanDataType.Gray, ScanFileType.PdfMultiPage, ScanPageSize.A4),
                    (photo.Source.Item1, photo.Resolution, photo.DataType.Item1, photo.FileType.Item1, photo.PageSize.Item1));
                Assert.Equal(ScanPreset.Document, state.SelectedPreset);
                Assert.Equal((ScanSource.Glass, 1200, ScanDataType.Color, ScanFileType.Jpg, ScanPageSize.Legal, ScanCompression.High),
                    (doc.Source.Item1, doc.Resolution, doc.DataType.Item1, doc.FileType.Item1, doc.PageSize.Item1, doc.Compression.Item1));
                // On the glass, the document resolutions run from 75 to 1200.
                Assert.Equal(new[] { 75, 100, 150, 200, 300, 600, 1200 }, doc.ResolutionCollection);

                // Switching to the feeder cuts the list off at 300 and lowers the chosen 1200 to
                // 300, the largest value that remains.
                doc.Source = Pick(doc.SourceCollection, ScanSource.AdfIfLoaded);
                Assert.Equal(new[] { 75, 100, 150, 200, 300 }, doc.ResolutionCollection);
                Assert.Equal(300, doc.Resolution);
                Assert.Equal("Custom settings", doc.CustomOrDefault);
                // RestoreDefaults returns each settings object to its defaults; for photo these
                // are Glass, 200 dpi and Color.
                doc.RestoreDefaults();
                Assert.Equal("Default settings", doc.CustomOrDefault);
                photo.RestoreDefaults();
                Assert.Equal("Default settings", photo.CustomOrDefault);
                Assert.Equal((ScanSource.Glass, 200, ScanDataType.Color), (photo.Source.Item1, photo.Resolution, photo.DataType.Item1));

                // The resolution that the feeder clamped stays after a restart, back on the glass.
                doc.Source = Pick(doc.SourceCollection, ScanSource.Glass);
                Assert.Equal(300, home.Launch().DocumentScanSettings.Resolution);
            }
        }

        /// <summary>
        /// Preferences start as DocScan, PhotoScan and remove-after-save. The changed values,
        /// including two real folders, come back after a relaunch.
        /// </summary>
        [Fact]
        public async Task AppPreferencesSurviveARestart()
        {
            using (var home = new Home())
            {
                var pref = home.Launch().AppPreferences;
                Assert.Equal(("DocScan", "PhotoScan", true), (pref.DocBaseFilename, pref.PhotoBaseFilename, pref.RemoveAfterSave));
                // The folders are made under home.Path, so Dispose removes them along with the
                // rest.
                string docs = Directory.CreateDirectory(Path.Combine(home.Path, "Scans", "Docs")).FullName;
                string photos = Directory.CreateDirectory(Path.Combine(home.Path, "Scans", "Photos")).FullName;
                pref.DocBaseFilename = "Invoice";
                pref.PhotoBaseFilename = "Holiday";
                pref.DefaultDocFolder = await StorageFolder.GetFolderFromPathAsync(docs);
                pref.DefaultPhotoFolder = await StorageFolder.GetFolderFromPathAsync(photos);
                pref.RemoveAfterSave = false;
                pref.ShowUnsavedItemsPrompt = false;
                pref.AlwaysPromptOnFileSave = false;
                pref.WSScanOnly = true;
                // Validity changes only the label text, checked here both ways. It is not expected
                // to be kept after a relaunch.
                pref.SetDocFilenameValid(false);
                Assert.Equal("The file name has characters that are not allowed", pref.DocBaseFilenameText);
                pref.SetDocFilenameValid(true);
                Assert.Equal("Document file name", pref.DocBaseFilenameText);

                pref = home.Launch().AppPreferences;
                Assert.Equal(("Invoice", "Holiday", docs, photos), (pref.DocBaseFilename, pref.PhotoBaseFilename, pref.DefaultDocFolder.Path, pref.DefaultPhotoFolder.Path));
                Assert.Equal((false, false, false, true), (pref.RemoveAfterSave, pref.ShowUnsavedItemsPrompt, pref.AlwaysPromptOnFileSave, pref.WSScanOnly));

                // A saved folder that is gone leaves that folder unset; the app still starts.
                Directory.Delete(docs);
                pref = home.Launch().AppPreferences;
                Assert.Null(pref.DefaultDocFolder);
                // The photo folder still exists, so only the document folder is dropped.
                Assert.Equal(photos, pref.DefaultPhotoFolder.Path);
            }
        }
    }
}
