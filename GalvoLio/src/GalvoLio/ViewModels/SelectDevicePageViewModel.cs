/*
 * Backs a device-selection page, exposing the discovered and most-recently-used device lists kept
 * in shared application state, plus commands the page binds to for selecting, deleting, refreshing
 * and searching for a device by address. DeviceInfo discovery events drive AnimationFlag, and
 * ManualSearchProgressFlag drives the same single RefreshState string the view reads as a state
 * name. A manual search runs in order: the text-changed command stores the address, then Enter or
 * the start command calls ManualSearchStart. That method sets panel flags, awaits DeviceInfo and
 * raises HighlightManualSearch with the result. Selecting a device writes CurrentDevice into
 * shared state and may open the settings pane.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using GalvoLio.DataModel;
using Windows.System;
using Windows.UI.Xaml.Input;

namespace GalvoLio.ViewModels
{
    public class SelectDevicePageViewModel : ViewModelBase
    {
        #region Events

        /// <summary>
        /// Handler for HighlightManualSearch, which is raised only after a search with a non-empty
        /// address; the argument is true when the device was found.
        /// </summary>
        public delegate void HighlightManualSearchEvent(bool found);

        public event HighlightManualSearchEvent HighlightManualSearch;

        #endregion

        #region Public properties

        public ObservableCollection<DiscoveredDevice> AvailableDevices 
        {
            // Returns the shared collection held by DeviceInfo, so changes made there reach the
            // view through the collection's own notifications.
            get { return _appstate.DeviceInfo.AvailableDevices; } 
        }
        public Command<DiscoveredDevice> SelectCommand { get; set; }
        bool _supportMessageShowing = false;
        public bool SupportMessageShowing
        {
            get { return _supportMessageShowing; }
            set { 
                _supportMessageShowing = value;
                OnPropertyChanged(() => SupportMessageShowing);
            }
        }
        public ObservableCollection<DiscoveredDevice> MRUDevices 
        { 
            get { return _appstate.DeviceInfo.MRUDevices; } 

        }

        public string RefreshState { get; set; }
        /// <summary>
        /// Static, so every instance of this view model reads and writes the same animation state.
        /// </summary>
        static bool _animationFlag;
        public bool AnimationFlag
        {
            get { return _animationFlag; }
            set
            {
                _animationFlag = value;
                // RefreshState is shared with ManualSearchProgressFlag and the last setter run
                // wins. For example, if discovery starts during a manual search, RefreshState
                // becomes "RefreshRotate", and clearing the progress flag afterwards sets it to
                // "Normal" while discovery is still running.
                RefreshState = AnimationFlag ? "RefreshRotate" : "Normal";
                // RefreshState is a plain auto-property, so its change notice is raised here
                // instead of in its own setter.
                OnPropertyChanged(() => RefreshState);
            }
        }

        private bool _manualSearchProgressFlag;
        public bool ManualSearchProgressFlag
        {
            get { return _manualSearchProgressFlag; }
            set
            {
                _manualSearchProgressFlag = value;
                RefreshState = ManualSearchProgressFlag ? "ProgressRingRotate" : "Normal";
                OnPropertyChanged(() => RefreshState);
            }
        }

        private bool _manualAddressFocused;
        public bool ManualAddressFocused
        {
            get { return _manualAddressFocused; }
            set { _manualAddressFocused = value; OnPropChanged("ManualAddressFocused"); }
        }

        private bool _manualSearchFocused;
        public bool ManualSearchFocused
        {
            get { return _manualSearchFocused; }
            set { _manualSearchFocused = value; OnPropChanged("ManualSearchFocused"); }
        }
        /// <summary>
        /// Loaded from resources on every read rather than cached.
        /// </summary>
        public string SpecifiedDeviceNotFound { get { return _appstate.ResLoader.LoadString("SpecifiedDeviceNotFound.Text", true); } }
        public Command<object> DeleteMRUDeviceCommand { get; set; }
        public Command RefreshAvailableCommand { get; set; }

        public string ManualSearchAddress { get; set; }
        public Command ManualSearchOpenCommand { get; set; }
        public Command ManualSearchCloseCommand { get; set; }
        public Command ManualSearchStartCommand { get; set; }
        public Command<bool> PageLoadedCommand { get; set; }
        public Command<KeyRoutedEventArgs> ManualAddress_KeyUpDown_Command { get; set; }
        public Command<string> ManualAddressChangedCommand { get; set; }
        public Command<bool> ManualAddressOnFocusEventCommand { get; set; }
        
        public Command<TappedRoutedEventArgs> ManualSearchTitle_Tapped_Command { get; set; }
        public string ToolTip_Search { get; set; }
        public string ToolTip_Refresh { get; set; }
        public string ToolTip_Select { get; set; }
        private bool _isNotFoundEnabled;
        public bool IsNotFoundEnabled 
        {
            get { return _isNotFoundEnabled; }
            set
            {
                _isNotFoundEnabled = value;
                OnPropChanged("IsNotFoundEnabled");
            }
        }
        
        public DiscoveredDevice CurrentDevice
        {
            get { return _appstate.DeviceInfo.CurrentDevice; }
            set { _appstate.DeviceInfo.CurrentDevice = value; }
        }


        private bool _isManualSearchEnabled;
        public bool IsManualSearchEnabled
        {
            get { return _isManualSearchEnabled; }
            set { _isManualSearchEnabled = value; OnPropChanged("IsManualSearchEnabled"); }
        }

        #endregion

        #region Constructors

        public SelectDevicePageViewModel(ApplicationState appstate)
            : base(appstate)
        {
            DeleteMRUDeviceCommand = new Command<object>((tag) =>
            {
                // The tag is cast to string and matched against Address; only the first match is
                // removed, and nothing happens if none matches.
                var toRemove = MRUDevices.FirstOrDefault(d => d.Address == (string)tag);
                if (toRemove != null)
                {
                    MRUDevices.Remove(toRemove);
                    // Saves the list right after removal so the stored MRU list matches the
                    // collection.
                    _appstate.DeviceInfo.PersistMRU();
                    OnPropertyChanged(() => MRUDevices);
                }
            });


            RefreshAvailableCommand = new Command(OnRefreshAvailable);

            ManualSearchOpenCommand = new Command(() =>
            {
                IsManualSearchEnabled = true;
                IsNotFoundEnabled = false;
                ManualAddressFocused = true;
            });

            ManualSearchCloseCommand = new Command(() =>
            {
                IsManualSearchEnabled = false;
                IsNotFoundEnabled = false;
                ManualAddressFocused = false;
            });

            ManualSearchStartCommand = new Command(async () =>
            {
                await ManualSearchStart();
            });

            // True when the page loads, false when it unloads; IsShowingSettingsPage mirrors this,
            // and only a load starts discovery.
            PageLoadedCommand = new Command<bool>(async (bLoaded) =>
            {
                _appstate.IsShowingSettingsPage = bLoaded;
                if (bLoaded)
                {
                    await appstate.DeviceInfo.DiscoverDevices(false);
                }
            });

            // Key events arrive on both press and release; requiring Enter with IsKeyReleased
            // starts only one search per keystroke.
            ManualAddress_KeyUpDown_Command = new Command<KeyRoutedEventArgs>(async (args) =>
            {
                // When user hits return key, start manual search
                if (args.Key == VirtualKey.Enter && args.KeyStatus.IsKeyReleased)
                {
                    await ManualSearchStart();
                }
            });

            ManualAddressChangedCommand = new Command<string>((txt) =>
            {
                // Stored without a change notice; ManualSearchStart reads it when a search begins.
                ManualSearchAddress = txt;
            });

            // Gaining focus hides the not-found message; losing focus leaves it unchanged.
            ManualAddressOnFocusEventCommand = new Command<bool>((bFocused) =>
            {
                if (bFocused)
                {
                    IsNotFoundEnabled = false;
                }
            });
            SelectCommand = new Command<DiscoveredDevice>(OnDeviceSelectionChanged);
            ManualSearchTitle_Tapped_Command = new Command<TappedRoutedEventArgs>((args) =>
            {
                // Tapping the title toggles the panel, and focus follows the new open state, so
                // closing also removes focus from the address box.
                IsManualSearchEnabled = !IsManualSearchEnabled;
                IsNotFoundEnabled = false;
                ManualAddressFocused = IsManualSearchEnabled;
            });

            ToolTip_Search = _appstate.ResLoader.LoadString("Search", true);
            ToolTip_Refresh = _appstate.ResLoader.LoadString("SearchForAdditionalDevices", true);
            ToolTip_Select = _appstate.ResLoader.LoadString("Select", true);

            // Discovery start turns AnimationFlag on and completion turns it off, switching
            // RefreshState between "RefreshRotate" and "Normal"; both events use the
            // DiscoveryCompleteEventHandler delegate type.
            appstate.DeviceInfo.DiscoveryStarted += new DeviceInfo.DiscoveryCompleteEventHandler(()=>AnimationFlag = true);
            appstate.DeviceInfo.DiscoveryComplete += new DeviceInfo.DiscoveryCompleteEventHandler(()=>AnimationFlag = false);

        }

        void OnDeviceSelectionChanged(DiscoveredDevice dev)
        {
            if (dev != null)
            {
                CurrentDevice = dev;

                // Navigation happens only when a navigator exists and the app is not acting as a
                // file picker; otherwise only CurrentDevice changes.
                if (_appstate.PageNavigator != null && !_appstate.IsFilePicker)
                {
                    _appstate.PageNavigator.ShowSettingsPane();
                }
            }
        }

        #endregion

        /// <summary>
        /// Declared async void so it fits the parameterless Command; it passes true to
        /// DiscoverDevices, whereas page load passes false.
        /// </summary>
        async void OnRefreshAvailable()
        {
            await _appstate.DeviceInfo.DiscoverDevices(true);
        }
        
        /// <summary>
        /// Starts the Manual Search
        /// </summary>
        public async Task<bool> ManualSearchStart()
        {
            // Set even when the address is empty, in which case the method returns false without
            // touching the other flags.
            ManualSearchFocused = true;
            bool bIsFound = false;
            if (!string.IsNullOrEmpty(ManualSearchAddress))
            {
                IsNotFoundEnabled = false;
                IsManualSearchEnabled = true;
                // The progress flag stays set across the await and the event, and is cleared only
                // after HighlightManualSearch has run.
                ManualSearchProgressFlag = true;
                bIsFound = await _appstate.DeviceInfo.ManualSearchDevice(ManualSearchAddress);
                if (!bIsFound)
                {

                    IsNotFoundEnabled = true;
                }

                // Checked for null because raising an event with no subscribers would throw.
                if (HighlightManualSearch != null)
                {
                    HighlightManualSearch(bIsFound);
                }
                ManualSearchProgressFlag = false;
                return bIsFound;
            }
            return false;
        }
    }
}
