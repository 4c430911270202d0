/*
 * Lists devices found by WS-Discovery in a list box, remembers the chosen device by name in local
 * settings, and restores that choice before the control is shown. The constructor starts a
 * DiscoveryServer. Received events are accepted only from the server whose guid was recorded, and
 * they add devices on the UI thread. PreShowInit selects the cached device, or else the current
 * one. A selection change writes the device back to ICurrentDevice and caches its name.
 */
using System;
using System.Linq;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using GalvoLio.Data;
using GalvoLio.WSDiscovery;
using APIHelperInterface;
using WelreVik;
using Windows.Storage;

namespace GalvoLio {

    public sealed partial class SelectDevice : UserControl {
        /// <summary>
        /// Guards curDiscoID, which the constructor writes and the Received handler reads on a
        /// discovery thread.
        /// </summary>
        private readonly object guidlock = new object();
        private readonly string deviceNameKey;
        private readonly ICurrentDevice currentDevice;
        private readonly DeviceInfo devinfo;
        private readonly Guid curDiscoID;
        private readonly Action disableDiscovery;

        public SelectDevice(ICurrentDevice dev, string settingsId, bool wsScanOnly) {
            this.InitializeComponent();
            this.deviceNameKey = settingsId + "-deviceName";
            this.currentDevice = dev;
            devinfo = new DeviceInfo(null);
            // The list box shows the same collection that discovery adds to and PreShowInit
            // removes from.
            DeviceView.ItemsSource = devinfo.AvailableDevices;

            // Start WS-Discovery and update the list of devices accordingly
            var _wsDisco = new DiscoveryServer(App.apiHelper, wsScanOnly) { wsSearchType = "wsdp:Device" };
            lock (guidlock) {
                curDiscoID = _wsDisco.guid;
            }
            _wsDisco.Received += wsdisco_Received;
            // Captures the local server so DisableDiscovery can unsubscribe later; no field keeps
            // the server.
            disableDiscovery = () => {
                _wsDisco.Received -= wsdisco_Received;
            };
            // Started only after the handler is attached, so early responses reach
            // wsdisco_Received.
            _wsDisco.Start();
        }

        public ListBox DeviceViewListBox {
            get {
                return this.DeviceView;
            }
        }

        public void DisableDiscovery() {
            if (disableDiscovery != null) { disableDiscovery(); }
        }

        public void PreShowInit() {
            // Remove an injected camera entry from the top of the list
            if (devinfo.AvailableDevices.Count > 0) {
                var firstdev = devinfo.AvailableDevices[0];
                if (firstdev.Name == "Camera") {
                    devinfo.AvailableDevices.RemoveAt(0);
                }
            }
            // The cached name is resolved against the current list. If that device has not been
            // discovered yet, this gives null and the current device is used instead.
            var TempStorageLocDevice = GetCachedDevice() ?? currentDevice.CurrentDevice;
            if (TempStorageLocDevice == null) {
                this.DeviceViewListBox.SelectedIndex = -1;
                return;
            }
            currentDevice.CurrentDevice = TempStorageLocDevice;
            // The device is matched by name; if it is not in the list the index is -1 and nothing
            // is selected.
            this.DeviceViewListBox.SelectedIndex = GetDeviceIndex(TempStorageLocDevice);
        }

        private DiscoveredDevice GetDeviceFromName(string devname) {
            return devinfo.AvailableDevices.FirstOrDefault(dev => dev.Name == devname);
        }

        private int GetDeviceIndex(DiscoveredDevice dev) {
            for (var x = 0; x < DeviceView.Items.Count; x++) {
                var check = DeviceView.Items[x] as DiscoveredDevice;
                // Compares by Name rather than by reference, so a device object discovered again
                // with the same name still matches.
                if (check != null && check.Name == dev.Name) {
                    return x;
                }
            }
            return -1;
        }

        // Get cached device (if any)
        private DiscoveredDevice GetCachedDevice() {
            DiscoveredDevice cacheddev = null;
            // A missing or non-string value gives null, which is treated as nothing cached.
            var ds = ApplicationData.Current.LocalSettings.Values[deviceNameKey] as string;
            if (!String.IsNullOrEmpty(ds)) {
                cacheddev = this.GetDeviceFromName(ds);
            }
            return cacheddev;
        }

        // Given a device that the user has chosen, cache it
        private void CacheDevice(DiscoveredDevice dev) {
            // Only the name is stored, so restoring works only if a device with that name is
            // discovered again.
            ApplicationData.Current.LocalSettings.Values[deviceNameKey] = dev.Name;
        }

        // Be sure to use Dispatcher here to deal with weird threads...
        private void wsdisco_Received(object sender, DiscoveryReceivedEventArgs e) {
            using (Logging log = new Logging(this, "wsdisco_Received")) {
                var _wsDisco = sender as DiscoveryServer;
                lock (guidlock) {
                    // Events from any other server instance, or from a sender that is not a
                    // DiscoveryServer, are ignored.
                    if (_wsDisco == null || !_wsDisco.guid.Equals(curDiscoID)) {
                        return;
                    }
                }
                if (e.device.Name != null && e.device.Name != "Camera") {
                    // The add is sent to the UI thread because the collection is the list box's
                    // ItemsSource. NoWarning drops the returned task.
                    Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => {
                        devinfo.AvailableDevices.Add(e.device);
                    }).NoWarning();
                }
            }
        }
        
        private void DeviceView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0 && currentDevice != null) {
                // Assumes every list item is a DiscoveredDevice; the name is cached on every
                // selection.
                currentDevice.CurrentDevice = (DiscoveredDevice)e.AddedItems[0];
                CacheDevice(currentDevice.CurrentDevice);
            }
        }
    }
}
