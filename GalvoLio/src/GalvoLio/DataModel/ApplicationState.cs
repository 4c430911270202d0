/*
 * Holds the app's shared state: the scanned items and current item, photo and document scan
 * settings, preferences, device info, and the helpers passed to the constructor. Scanned-item
 * metadata is stored as a JSON array in a local text file. SaveLocalDataAsync writes that file,
 * and LoadLocalDataAsync (run by Initialize) reads it back, rebuilds the items whose image files
 * still exist, and then deletes it. Page view models are created on first request, cached, and
 * given this instance. RefreshCurrentDevice refreshes the selected device and, if it is offline
 * while the settings page is not showing, offers the settings pane or a retry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using GalvoLio.Utils;
using GalvoLio.ViewModels;
using GalvoLio.WSDiscovery;
using APIHelperInterface;
using WelreVik;


namespace GalvoLio.DataModel
{
    public class ApplicationState : ViewModelBase
    {
        private ObservableCollection<ScannedItem> _scannedItems = new ObservableCollection<ScannedItem>();
        private readonly DeviceInfo _deviceInfo;
        private readonly PhotoScanSettings _pss;
        private readonly DocumentScanSettings _dss;
        private readonly AppPreferences _pref;

        /// <summary>
        /// The setter swaps the whole collection without raising a property change, while
        /// ClearLocalData empties the existing collection in place.
        /// </summary>
        public ObservableCollection<ScannedItem> ScannedItems 
        { 
            get { return _scannedItems; }
            set { _scannedItems = value; } 
        }

        public ScannedItem CurrentItem { get; set; }

        public async Task ClearLocalData()
        {
            ScannedItems.Clear();
            // With no items left, saving truncates the file and writes nothing, so the next load
            // restores nothing.
            await SaveLocalDataAsync();
        }

        public async Task<ApplicationState> LoadLocalDataAsync()
        {
            try
            {
                // OpenIfExists creates an empty file on first run, so the read that follows still
                // succeeds and the Length check skips parsing.
                var file = await ApplicationData.Current.LocalFolder.CreateFileAsync("ScannedItems.txt",
                                                                   CreationCollisionOption.OpenIfExists);
                string data = await FileIO.ReadTextAsync(file);
                if (data.Length > 0)
                {
                    var array = JsonArray.Parse(data);
                    await RestoreItems(array);
                }
                // The file is removed once it has been read, so the items survive only in memory
                // until the next SaveLocalDataAsync. Any exception, such as bad JSON or a missing
                // key, ends the load there and skips this delete. Items added before the failure
                // stay in the list.
                await file.DeleteAsync();
            }
            catch (Exception) { }
            // Returns the same instance so the call can be chained.
            return this;
        }


        /// <summary>
        /// Nothing is produced; the task always completes with null.
        /// </summary>
        public async Task<object> SaveLocalDataAsync()
        {
            var jarray = new JsonArray();

            foreach (ScannedItem item in ScannedItems)
            {
                var jitem = new JsonObject();
                jitem.SetNamedValue("name", JsonValue.CreateStringValue(item.Name));
                // Colour is stored as a flag, so on restore every DataType other than Color comes
                // back as Gray.
                jitem.Add("iscolor", JsonValue.CreateBooleanValue(item.DataType == DataType.Color));
                jitem.Add("renderHeight", JsonValue.CreateNumberValue(item.RenderHeight));
                jitem.Add("guid", JsonValue.CreateStringValue(item.Guid.ToString()));
                // Marks each item that equals CurrentItem. RestoreItems makes the last marked item
                // current again.
                jitem.Add("current", JsonValue.CreateBooleanValue(item == CurrentItem));
                jitem.Add("dpi", JsonValue.CreateNumberValue(item.Dpi));
                jitem.Add("pixelWidth", JsonValue.CreateNumberValue(item.PixelWidth));
                jitem.Add("pixelHeight", JsonValue.CreateNumberValue(item.PixelHeight));
                jarray.Add(jitem);
            }

            var file = await ApplicationData.Current.LocalFolder.CreateFileAsync("ScannedItems.txt",
                                                                   CreationCollisionOption.ReplaceExisting);
            // When the list is empty, the file stays empty after ReplaceExisting and is not
            // written to.
            if (jarray.Count > 0)
                await FileIO.WriteTextAsync(file, jarray.Stringify());
            return null;
        }

        async Task RestoreItems(IEnumerable<IJsonValue> array)
        {
            foreach (var jitem in array)
            {
                var jobject = jitem.GetObject();
                var name = jobject.GetNamedString("name");
                var iscolor = jobject.GetNamedBoolean("iscolor");
                // JSON numbers are read back as doubles and the int cast truncates them: a stored
                // 412.9 becomes 412.
                var hgt = (int)jobject.GetNamedNumber("renderHeight");
                var current = jobject.GetNamedBoolean("current");
                var guid = jobject.GetNamedString("guid");
                var dpi = (int)jobject.GetNamedNumber("dpi");
                var pixWidth = (int)jobject.GetNamedNumber("pixelWidth");
                var pixHeight = (int)jobject.GetNamedNumber("pixelHeight");
                // GetFileAsync throws when the image is gone rather than returning null; that
                // entry alone is skipped.
                StorageFile file = null;
                try
                {
                    file = await ApplicationData.Current.LocalFolder.GetFileAsync(name);
                }
                catch (System.IO.FileNotFoundException) { }

                if (file != null)
                {
                    // Only entries whose image file was found become items; the stored guid string
                    // is passed through as read.
                    var item = new ScannedItem(file, iscolor ? DataType.Color : DataType.Gray, hgt, 0, guid, dpi, pixWidth, pixHeight);
                    ScannedItems.Add(item);
                    if (current)
                        CurrentItem = item;
                }
            }
        }

        public ScannedItem GetItem(string guid)
        {
            // Compares against Guid.ToString(), so the argument must use the default lowercase
            // hyphenated form. Returns null when nothing matches and throws if two items share the
            // guid.
            return ScannedItems.SingleOrDefault(item => item.Guid.ToString() == guid);
        }

        public DeviceInfo DeviceInfo { get { return _deviceInfo; } }
        public PhotoScanSettings PhotoScanSettings { get { return _pss; } }
        public DocumentScanSettings DocumentScanSettings { get { return _dss; } }
        public AppPreferences AppPreferences { get { return _pref; } }
        public bool IsFilePicker { get; private set; }

        public ScanPreset SelectedPreset
        {
            get { return _pss.Preset.Item1; }
            set 
            { 
                // Each preset entry is a tuple whose Item1 is the ScanPreset. First throws if no
                // entry equals the value, leaving the preset unchanged.
                var found = _pss.PresetCollection.Where(t => t.Item1.Equals(value));
                _pss.Preset = found.First();
                OnPropChanged("SelectedPreset");
            } 
        }

        public bool ActivatedWithDevice { get; set; }

        public IAPIHelper ApiHelper { get; set; }

        public IDiscoveryServerFactory DiscoveryServerFactory { get; set; }
        
        public IPageNavigation PageNavigator { get; set; }
        
        public StringResourceLoader ResLoader { get; set; }
        


        /// <summary>
        /// Every argument is optional. The scan settings objects share resLoader and
        /// settingsContextId, and _pref is created before _deviceInfo because DeviceInfo is given
        /// AppPreferences.WSScanOnly.
        /// </summary>
        public ApplicationState(IAPIHelper apiHelper = null, IPageNavigation pageNavigator = null, IDiscoveryServerFactory discoveryServerFactory = null,
                                StringResourceLoader resLoader = null, bool activatedwithDevice = false, bool isFilePicker = false, 
                                string settingsContextId = "")
            : base(null)
        {
            ApiHelper = apiHelper;
            PageNavigator = pageNavigator;
            DiscoveryServerFactory = discoveryServerFactory;
            ResLoader = resLoader;
            _pss = new PhotoScanSettings(resLoader, settingsContextId);
            _dss = new DocumentScanSettings(resLoader, settingsContextId);
            _pref = new AppPreferences(resLoader);
            _deviceInfo = new DeviceInfo(resLoader, discoveryServerFactory, AppPreferences.WSScanOnly);
            _deviceInfo.ApiHelper = apiHelper;
            ActivatedWithDevice = activatedwithDevice;
            IsFilePicker = isFilePicker;
        }

        /// <summary>
        /// This is a public delegate field, not an event, so any holder can replace or invoke it
        /// directly.
        /// </summary>
        public EventHandler<ApplicationState> StateChanged;
        
        /// <summary>
        /// Raises StateChanged with the caller as sender and this state as the argument, and does
        /// nothing when no handler is attached.
        /// </summary>
        public void BroadcastChange(object sender)
        {
            if (StateChanged != null)
            {
                StateChanged(sender, this);
            }
        }

        public bool IsShowingSettingsPage { get; set; }

        MainPageViewModel _mainPageViewModel = null;
        SelectDevicePageViewModel _settingsPageViewModel = null;
        ScanPageViewModel _scanPageViewModel = null;

        #region Get ViewModels

        public MainPageViewModel GetMainPageViewModel()
        {
            // Creates the view model on the first call and returns the same instance afterwards;
            // the other two getters work the same way.
            _mainPageViewModel = _mainPageViewModel ?? new MainPageViewModel(this);
            return _mainPageViewModel;
        }

        public SelectDevicePageViewModel GetSettingsPageViewModel()
        {
            _settingsPageViewModel = _settingsPageViewModel ?? new SelectDevicePageViewModel(this);
            return _settingsPageViewModel;
        }

        public ScanPageViewModel GetScanPageViewModel()
        {
            _scanPageViewModel = _scanPageViewModel ?? new ScanPageViewModel(this);
            return _scanPageViewModel;
        }

        #endregion

        public async Task Initialize()
        {
            await LoadLocalDataAsync();
        }

        public async Task RefreshCurrentDevice()
        {
            await DeviceInfo.CurrentDevice.Refresh();
            // The dialog is suppressed while the settings page is showing, where the user can
            // already pick another device.
            if (!DeviceInfo.CurrentDevice.IsOnline && !IsShowingSettingsPage)
            {
                // The command callbacks only record which action to take. The action runs after
                // ShowAsync returns, so navigation or the retry starts once the dialog has closed.
                Action cmdAction = null;
                var dlg = ApiHelper.CreateMessageDialog();
                dlg.Content = ResLoader.LoadString("Selected device is offline");
                // Index 0 is the first command added, so Settings Menu is the default.
                dlg.DefaultCommandIndex = 0;
                dlg.AddCommand(ResLoader.LoadString("Settings Menu"),
                    () => { cmdAction = () => { PageNavigator.ShowSettingsPane(); }; });
                dlg.AddCommand(ResLoader.LoadString("Refresh"),
                    () =>
                    {
                        // This is an async lambda assigned to Action, so the try block below does
                        // not observe its exceptions; it logs them itself. Choosing Refresh
                        // repeatedly recurses through another dialog until the device is online.
                        cmdAction = async () =>
                        {
                            try
                            {
                                await RefreshCurrentDevice();
                            }
                            catch (Exception ex)
                            {
                                Logging.WriteException(ex);
                            }
                        };
                    });
                try
                {
                    await dlg.ShowAsync();
                    // Runs the action recorded by whichever command was chosen. Exceptions from
                    // the dialog or from the synchronous part of the action are logged here.
                    cmdAction();
                }
                catch (Exception ex)
                {
                    Logging.WriteException(ex);
                }
            }
        }
    }
}
