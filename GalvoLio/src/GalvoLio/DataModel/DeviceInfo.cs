/*
 * Keeps the app's device lists: the current device and a most-recently-used list, both stored in
 * app local settings, plus an available list rebuilt from cameras, locally installed WIA scanners
 * and WS-Discovery. DiscoverDevices clears the available list and adds installed devices first. It
 * then starts the discovery server only if no WIA scanner was found or a refresh is asked for;
 * otherwise it replays the devices found by an earlier discovery. Discovery results come in
 * through the server's Received event and are added to both lists through ApiHelper.RunAsync, so
 * ApiHelper must be set before discovery runs. The current device and the MRU list load from
 * settings on first read and are saved again when changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Windows.Storage;
using GalvoLio.Utils;
using GalvoLio.WSDiscovery;
using Windows.Storage.Search;
using Windows.Devices.Enumeration;
using Windows.Storage.AccessCache;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using Windows.Storage.Pickers;
using APIHelperInterface;
using Windows.Devices.Scanners;
using GalvoLio.ViewModels;
using WelreVik;

namespace GalvoLio.DataModel
{
	public class DeviceInfo : ViewModelBase
	{
		/// <summary>
		/// Upper bound on the MRU list, applied only when AddToMRU inserts a device not already in
		/// it.
		/// </summary>
		const int MaxListSize = 5;

		/// <summary>
		/// DiscoveryStarted fires just before the discovery server starts; DiscoveryComplete fires
		/// when the server raises Stopped.
		/// </summary>
		public delegate void DiscoveryCompleteEventHandler( );
		public event DiscoveryCompleteEventHandler DiscoveryStarted;
		public event DiscoveryCompleteEventHandler DiscoveryComplete;

		/// <summary>
		/// Backing store for MRUDevices, loaded on first read of that property; its ItemList is the
		/// collection callers see.
		/// </summary>
		DiscoveredDeviceList _mruDevices;

		ObservableCollection<DiscoveredDevice> _availableDevices = new ObservableCollection<DiscoveredDevice>();
		/// <summary>
		/// Cache of WS-Discovery results kept across DiscoverDevices calls, so a call that does not
		/// start discovery can copy them into the available list.
		/// </summary>
		ObservableCollection<DiscoveredDevice> _discoveredDevices = new ObservableCollection<DiscoveredDevice>( );
		DiscoveredDevice _currentDevice = null;
        /// <summary>
        /// When true, DiscoverInstalledDevices skips looking for video capture devices.
        /// </summary>
        public bool BlockCamera { get; set; } = false;
        IDiscoveryServer _wsDisco;

        public IAPIHelper ApiHelper { get; set; }
        StringResourceLoader _resLoader;
        
        private bool _alwaysRefreshAvailableDevices = false;

        public DeviceInfo(StringResourceLoader resLoader, IDiscoveryServerFactory discoFactory, bool wsScanOnly = false, IAPIHelper apiHelper=null) : base(null)
        {
            ApiHelper = apiHelper;
            _resLoader = resLoader;

            // The wsScanOnly flag goes to the factory; the server is then set to search for the
            // wsdp:Device type and its events are wired to this instance.
            _wsDisco = discoFactory.CreateDiscoveryServer( wsScanOnly);
            _wsDisco.wsSearchType = "wsdp:Device";
            _wsDisco.Received += wsdisco_Received;
            _wsDisco.Stopped += delegate ( object o, System.EventArgs args)
            {
                if( DiscoveryComplete != null)
                    DiscoveryComplete( );
            };
        }

        public bool AlwaysRefreshAvailableDevices
        {
            get
            {
                return _alwaysRefreshAvailableDevices;
            }
            set
            {
                _alwaysRefreshAvailableDevices = value;
            }
        }

        public DiscoveredDevice CurrentDevice
        {
            get
            {
                // On first read the device is restored from the "CurrentDevice" setting, stored as
                // a one-item DiscoveredDeviceList. Any failure is swallowed and leaves the field
                // null, so the next read tries to load it again.
                if (null == _currentDevice)
                {
                    try
                    {
                        var localSettings = ApplicationData.Current.LocalSettings;
                        if (localSettings.Values.ContainsKey("CurrentDevice"))
                        {
                            byte[] bytes = (byte[])localSettings.Values["CurrentDevice"];
                            DiscoveredDeviceList list = Utils.DataSerializer<DiscoveredDeviceList>.Deserialize(bytes);
                            _currentDevice = list.Items[0];
                            bool wia = _currentDevice.DeviceTypes.Contains(DiscoveredDevice.DeviceType.WIA);

                            // A device restored from settings gets the current ApiHelper attached
                            // before it is returned.
                            _currentDevice.SetAPIHelper(ApiHelper);
                        }
                    }
                    catch { }
                }

                return _currentDevice;
            }
            set
            {
                // Assigning null still stores a one-item list holding null; on a later load,
                // reading DeviceTypes on that null entry throws, which is swallowed, so
                // CurrentDevice reads as null.
                _currentDevice = value;
                OnPropChanged("CurrentDevice");
                
                if( null != _currentDevice)
                    _currentDevice.SetAPIHelper(ApiHelper);

                try
                {
                    var localSettings = ApplicationData.Current.LocalSettings;
                    DiscoveredDeviceList list = new DiscoveredDeviceList { Items = new DiscoveredDevice[1] { _currentDevice } };
                    localSettings.Values["CurrentDevice"] = Utils.DataSerializer<DiscoveredDeviceList>.Serialize(list);

                }
                catch { }
            }

        }

        public ObservableCollection<DiscoveredDevice> MRUDevices
        {
            get
            {
                // A missing key or a failed deserialize leaves an empty list, so this getter never
                // returns null.
                if (null == _mruDevices)
                {
                    try
                    {
                        var localSettings = ApplicationData.Current.LocalSettings;
                        if (localSettings.Values.ContainsKey("MRUDevices"))
                        {
                            byte[] bytes = (byte[])localSettings.Values["MRUDevices"];

                            _mruDevices = Utils.DataSerializer<DiscoveredDeviceList>.Deserialize(bytes);
                        }
                    }
                    catch { }

                    if (null == _mruDevices)
                    {
                        _mruDevices = new DiscoveredDeviceList();
                    }
                   
                }

                // Callers change this collection in place with Insert and RemoveAt; nothing is
                // saved until PersistMRU runs.
                return _mruDevices.ItemList;
            }

            set
            {
                if (value != null)
                {
                    // The setter replaces the items in place, in a list created here when the
                    // getter has not been read yet.
                    _mruDevices = _mruDevices ?? new DiscoveredDeviceList();
                    // The list's items are replaced with a copy of the given collection, and the
                    // result is saved straight away.
                    _mruDevices.Items = value.ToArray();

                    PersistMRU();
                }
            }
        }

        public ObservableCollection<DiscoveredDevice> AvailableDevices
        {
            get
            {
                return _availableDevices;
            }
        }

        /// <summary>
        /// Writes the whole MRU list to the "MRUDevices" setting; any failure while saving is
        /// ignored.
        /// </summary>
        public void PersistMRU()
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings;
                localSettings.Values["MRUDevices"] = Utils.DataSerializer<DiscoveredDeviceList>.Serialize(_mruDevices);
            }
            catch { }
        }

        public void AddToMRU()
        {
            if (null == _currentDevice)
            {
                return;
            }

            // Entries match by Name, and this first read of MRUDevices also makes sure _mruDevices
            // is loaded before it is used on the next line.
            DiscoveredDevice device = MRUDevices.FirstOrDefault(s => _currentDevice.Name == s.Name);

            if (null != device)
            {
                // An existing match moves to the front and is replaced by the current device
                // object; the count does not change, so no trimming is needed.
                MRUDevices.RemoveAt(_mruDevices.ItemList.IndexOf(device));
                MRUDevices.Insert(0, _currentDevice);
                PersistMRU();
                return;
            }

            MRUDevices.Insert(0, _currentDevice);

            // A new entry can make the list one too long; for example, five entries plus a new
            // device give six, and the last one is dropped.
            while (MRUDevices.Count > MaxListSize)
            {
                MRUDevices.RemoveAt(MRUDevices.Count - 1);
            }
            PersistMRU();
        }

        public async Task DiscoverDevices(bool forceRefresh = false)
        {
            _availableDevices.Clear();

            bool addWsDesc = await DiscoverInstalledDevices();
            // addWsDesc is true only when at least one WIA scanner was found; a camera entry does
            // not count.
            if (!addWsDesc || _alwaysRefreshAvailableDevices || forceRefresh)
            {
                _discoveredDevices.Clear();

                if (null != DiscoveryStarted)
                    DiscoveryStarted();

                // Start returns without waiting for results, which arrive later through
                // wsdisco_Received.
                _wsDisco.Start();
            }
            else
            {
                // Copies the cached discovery results; if no discovery has run yet, only the
                // installed devices are listed.
                foreach (var d in _discoveredDevices)
                {
                    _availableDevices.Add(d);
                }
            }
        }

        public async Task<bool> ManualSearchDevice(string address)
        {
            Logging log = new Logging(this, "ManualSearchDevice");
            using (log)
            {
                // Searches one address with a limit of 5000, in whatever unit SearchByAddress
                // uses; a null result makes the method return false.
                var dev = await _wsDisco.SearchByAddress(address, 5000);
                if (null != dev)
                {
                    var existing = _availableDevices.FirstOrDefault(s => dev.Name == s.Name);

                    if (null != existing)
                    {
                        // A device with the same Name is removed first, so the new result sits at
                        // the top with no duplicate.
                        _availableDevices.RemoveAt(_availableDevices.IndexOf(existing));
                    }

                    _availableDevices.Insert(0, dev);
                    // Going through the CurrentDevice setter attaches ApiHelper and saves the
                    // device to settings.
                    CurrentDevice = dev;
                    return true;
                }
            }
            return false;
        }

        async Task<bool> DiscoverInstalledDevices( )
        {
            if (!BlockCamera)
            {
                DeviceInformationCollection cameraDevices = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(Windows.Devices.Enumeration.DeviceClass.VideoCapture);
                // However many capture devices there are, the list gets a single "Camera" entry
                // with an empty address.
                if (cameraDevices.Count > 0)
                {
                    DiscoveredDevice cameraDevice = new DiscoveredDevice
                    {
                        Name = "Camera",
                        Address = ""
                    };

                    cameraDevice.DeviceTypes.Add(DiscoveredDevice.DeviceType.Camera);

                    _availableDevices.Add(cameraDevice);
                }
            }

            var list = await EnumerateWIAScanners();
            // The result depends only on the scanners; the camera added above does not change it.
            bool added = list.Count > 0;
            foreach (var l in list)
                _availableDevices.Add(l);

            return added;
        }

        async Task<List<DiscoveredDevice>> EnumerateWIAScanners()
        {
            List<DiscoveredDevice> wiaList = new List<DiscoveredDevice>();
            DeviceInformationCollection scanners = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync( ImageScanner.GetDeviceSelector());
            if (scanners.Count > 0)
            {
                foreach(var d in scanners)
                {
                    var wia = new WIADiscoveredDevice();

                    // The enumeration Id is kept on the device; its Address holds a localized
                    // "LocallyInstalled" string rather than a network address.
                    wia.ID = d.Id;

                    wia.DeviceTypes.Add( DiscoveredDevice.DeviceType.WIA);

                    wia.Name = d.Name;
                    wia.Address = _resLoader.LoadString("LocallyInstalled", true);
                    wia.IsOnline = true; // default to true since we can't see if it is in the sidechannel just yet.

                    wiaList.Add(wia);
                }
            }

            return wiaList;
        }

        void wsdisco_Received(object sender, DiscoveryReceivedEventArgs e)
        {
            IDiscoveryServer disco = sender as IDiscoveryServer;

            // Events from a sender that is not an IDiscoveryServer are ignored.
            if (disco == null)
                return;

            // Both collections are changed inside ApiHelper.RunAsync rather than on the thread
            // that raised the event.
            ApiHelper.RunAsync(() =>
            {
                this._availableDevices.Add(e.device);
                this._discoveredDevices.Add(e.device); // save this ourselves so we don't have to discover it again later if we don't need to
            });

            return;
        }
    }
}
