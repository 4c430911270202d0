/*
 * Holds the app's device selection state: the currently chosen device, a most-recently-used list
 * capped at five entries, and the list of devices the user can pick from. The chosen device and
 * the MRU list are read lazily from the app's local settings on first access and written back as
 * serialized DiscoveredDeviceList data after changes. Storage errors are swallowed, so a failed
 * load leaves an empty or null state rather than throwing. The current device gets the shared
 * IAPIHelper attached whenever it is loaded or assigned, because that helper is not stored with
 * it. The constructor starts a camera check that can add a Camera entry to the available list
 * after the constructor has returned.
 */
using GalvoLio.Utils;
using GalvoLio.ViewModels;
using WelreVik;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Windows.Devices.Enumeration;
using Windows.Storage;
using GalvoLio.WSDiscovery;
using APIHelperInterface;
using Windows.UI.Core;
using HPCProtocol;
using Windows.Networking.Sockets;

namespace GalvoLio.Data  {
    public class DeviceInfo : ViewModelBase
    {
        /// <summary>
        /// apiHelper may be null. The population call is not awaited, so AvailableDevices can still
        /// be empty when the constructor returns.
        /// </summary>
        public DeviceInfo(IAPIHelper apiHelper = null) : base(null)
        {
            ApiHelper = apiHelper;
            PopulateAvailableDevices();
          
        }
        /// <summary>
        /// AddToMRU trims the list to this size only when it adds a new name, not when it moves an
        /// existing one.
        /// </summary>
        private const Int32 MaxListSize = 5;
        private DiscoveredDeviceList _mruDevices;
        private DiscoveredDevice _currentDevice;
        private bool _isManualSearchEnabled;

        public IAPIHelper ApiHelper { get; set; }

        public bool IsManualSearchEnabled
        {
            get { return _isManualSearchEnabled; }
            set
            {
                _isManualSearchEnabled = value;
                OnPropertyChanged(() => IsManualSearchEnabled);
            }
        }

        /// <summary>
        /// Manages the currently selected DiscoveredDevice
        /// </summary>
        public DiscoveredDevice CurrentDevice
        {
            get
            {
                // A missing key or any read or deserialize failure leaves the field null, so the
                // next read tries the store again.
                if (_currentDevice == null)
                {
                    try
                    {
                        var _localSettings = ApplicationData.Current.LocalSettings;

                        if (_localSettings.Values.ContainsKey("CurrentDevice"))
                        {
                            var stream = (byte[])_localSettings.Values["CurrentDevice"];

                            var list = DataSerializer<DiscoveredDeviceList>.Deserialize(stream);

                            // The stored list holds a single device, in the one-element form the
                            // setter writes.
                            _currentDevice = list.Items[0];

                            // The helper is not part of the stored data, so it is reattached after
                            // each load.
                            _currentDevice.SetAPIHelper(ApiHelper);

                        }
                    }
                    catch
                    {

                    }
                }
                return _currentDevice;
            }
            set
            {
                _currentDevice = value;
                OnPropertyChanged(() => CurrentDevice);

                if(_currentDevice != null)
                {
                    _currentDevice.SetAPIHelper(ApiHelper);
                }

                try
                {
                    ApplicationDataContainer _localSettings = ApplicationData.Current.LocalSettings;

                    // Wraps the device in a one-element list so the stored format matches what the
                    // getter reads back.
                    DiscoveredDeviceList list = new DiscoveredDeviceList { Items = new DiscoveredDevice[] { CurrentDevice } };

                    _localSettings.Values["CurrentDevice"] = DataSerializer<DiscoveredDeviceList>.Serialize(list);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Manages the most recently used devices.  Supports a maximum of 5.
        /// </summary>
        public ObservableCollection<DiscoveredDevice> MRUDevices
        {
            get
            {
                // If the key is missing or loading fails, an empty list is created, so this getter
                // never returns null.
                if (_mruDevices == null)
                {
                    try
                    {
                        var _localSettings = ApplicationData.Current.LocalSettings;

                        if (_localSettings.Values.ContainsKey("MRUDevices"))
                        {
                            var stream = (byte[])_localSettings.Values["MRUDevices"];

                            _mruDevices = DataSerializer<DiscoveredDeviceList>.Deserialize(stream);
                        }
                    }
                    catch
                    {

                    }
                    if (_mruDevices == null)
                    {
                        _mruDevices = new DiscoveredDeviceList();
                    }
                }
                // Returns the backing collection itself, so edits made through it change the list
                // that PersistMRU writes.
                return _mruDevices.ItemList;
            }
            set
            {
                if (value != null)
                {
                    // The incoming collection is copied into the existing list, created here when
                    // the getter has not run yet.
                    _mruDevices = _mruDevices ?? new DiscoveredDeviceList();
                    _mruDevices.Items = value.ToArray();
                    PersistMRU();
                }
            }
        }

        ObservableCollection<DiscoveredDevice> _availableDevices = new ObservableCollection<DiscoveredDevice>();

        public ObservableCollection<DiscoveredDevice> AvailableDevices
        {
            get
            {
                return _availableDevices;
            }
        }

        /// <summary>
        /// Writes the whole list under the key the getter reads. Edits made through MRUDevices do
        /// not persist on their own, so call this after them.
        /// </summary>
        public void PersistMRU()
        {
            try
            {
                var _localSettings = ApplicationData.Current.LocalSettings;

                _localSettings.Values["MRUDevices"] = DataSerializer<DiscoveredDeviceList>.Serialize(_mruDevices);
            }
            catch
            {
            }
        }

        public void AddToMRU()
        {
            // Reads the field, not the getter, so a device stored in settings but never read
            // through CurrentDevice is not added.
            if (_currentDevice == null)
            {
                return;
            }

            // Entries match by Name only, so a different device with the same name counts as
            // already present.
            var dev = MRUDevices.FirstOrDefault(s => { return _currentDevice.Name == s.Name; });

            // A known name moves to the front and the stored entry is replaced by the current
            // object. The count is unchanged, so no trimming is needed.
            if (dev != null)
            {
                MRUDevices.RemoveAt(_mruDevices.ItemList.IndexOf(dev));
                MRUDevices.Insert(0, _currentDevice);
                PersistMRU();
                return;
            }

            MRUDevices.Insert(0, _currentDevice);

            // Example: with five entries, inserting a new one makes six, and one pass removes the
            // oldest at index 5, leaving five.
            while (MRUDevices.Count > MaxListSize)
            {
                MRUDevices.RemoveAt(MRUDevices.Count - 1);
            }

            PersistMRU();
        }

        public DiscoveredDevice AddToAvailable(DiscoveredDevice dev, Boolean toTop = false)
        {
            // Matches by Name. The existing entry is returned instead of dev, so callers should
            // use the return value.
            var existing = AvailableDevices.FirstOrDefault(s => { return dev.Name == s.Name; });
            if (existing != null)
            {
                AvailableDevices.Move(AvailableDevices.IndexOf(existing), 0);
                return existing;
            }
            AvailableDevices.Insert(0, dev);
            return dev;
        }


        private async void PopulateAvailableDevices()
        {
            // Only video capture hardware is enumerated here.
            DeviceInformationCollection hpDevices = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(Windows.Devices.Enumeration.DeviceClass.VideoCapture);

            if (hpDevices.Count > 0)
            {

                // Skipped when an MRU entry is already named Camera. This uses Add rather than
                // AddToAvailable, so running it twice without clearing adds two Camera entries.
                if (MRUDevices.All(s => { return s.Name != "Camera"; }))
                {
                    DiscoveredDevice cam = new DiscoveredDevice { Name = "Camera" };
                    cam.deviceTypes.Add(DiscoveredDevice.DeviceType.Camera);
                    _availableDevices.Add(cam);
                }
            }
        }

        public void ResetAvailableDevices()
        {
            // Clears the same collection, so bindings to it see the change.
            _availableDevices.Clear();
            // Runs again without waiting, so the list can be briefly empty after this returns.
            PopulateAvailableDevices();
        }
    }
}
