using GalvoLio.DataModel;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// View model for the main page; constructs object to respond to main page UI
    /// events.
    /// </summary>
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Container for main menu options (Photo and Document scan)
        /// </summary>
        public class MainPageItem
        {
            /// <summary>
            /// Image source for main menu option
            /// </summary>
            private Windows.UI.Xaml.Media.ImageSource _image;
            /// <summary>
            /// URI to main menu image asset.
            /// </summary>
            private string _imagePath;
            /// <summary>
            /// Content type of main menu option.
            /// </summary>
            private readonly ContentType _contentType;

            /// <summary>
            /// Constructor.
            /// </summary>
            public MainPageItem( string path, String title, String text, ContentType type)
            {
                Title = title;
                Subtitle = text;
                _imagePath = path;
                _contentType = type;
            }
            /// <summary>
            /// Get main menu item content type.
            /// </summary>
            public ContentType Content
            {
                get { return _contentType; }
            }
            /// <summary>
            /// Get main menu item image.
            /// </summary>
            public Windows.UI.Xaml.Media.ImageSource Image
            {
                get
                {
                    // The bitmap is created once on first read and cached; later reads return the
                    // same instance.
                    if (_image == null && _imagePath != null)
                    {
                        _image = new BitmapImage(_baseUri != null ?
                            new Uri(_baseUri, _imagePath) : new Uri(_imagePath, UriKind.Relative));
                    }
                    return _image;
                }

                // The assigned value is discarded; setting only clears the path, so a
                // not-yet-loaded image stays null while an already cached one is still returned.
                set
                {
                    _imagePath = null;
                }
            }
            /// <summary>
            /// Set/get the item title
            /// </summary>
            public String Title { get; set; }
            /// <summary>
            /// Set/get the main menu item subtitle
            /// </summary>
            public String Subtitle { get; set; }
            /// <summary>
            /// Stores base URI for main menu asset reference.
            /// </summary>
            private static readonly Uri _baseUri = new Uri("ms-appx://");
        }
        /// <summary>
        /// Get collection of main menu items.
        /// </summary>
        public ObservableCollection<MainPageItem> Items { get; set; }

        /// <summary>
        /// Bindable method to trigger a scan.
        /// </summary>
        public Command<MainPageItem> ScanCommand { get; set; }


        /// <summary>
        /// Get title of app in app bar.
        /// </summary>
        public string AppTitle { get; set; }
        /// <summary>
        /// Get currently selected device.
        /// </summary>
        public DiscoveredDevice CurrentDevice
        {
            get
            {
                // Throws if DeviceInfo is null; a null CurrentDevice means no scanner is selected.
                return _appstate.DeviceInfo.CurrentDevice;
            }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public MainPageViewModel(ApplicationState appstate) : base(appstate)
        {
            // Item order fixes menu order: Photo first, then Document.
            Items = new ObservableCollection<MainPageItem>();
            Items.Add(new MainPageItem(
                "/Assets/PhotoImage.scale-100.png",
                appstate.ResLoader.LoadString("Capture Photos", true),
                appstate.ResLoader.LoadString("Capture Photos Detail", true),
                ContentType.Photo
            ));
            Items.Add(new MainPageItem("/Assets/DocImage.scale-100.png",
                appstate.ResLoader.LoadString("Capture Document", true),
                appstate.ResLoader.LoadString("Capture Document Detail", true),
                ContentType.Document
            ));
            // Assigned before the property declaration appears, but it is an ordinary
            // auto-property so order does not matter.
            SettingsCommand = new Command(() => { _appstate.PageNavigator.ShowSettingsPane(); });

            ScanCommand = new Command<MainPageItem>(OnScan);
            AppTitle = _appstate.ResLoader.LoadString("AppTitle", true);

            // Forwards every DeviceInfo property name unchanged, so bindings on this view model to
            // a same-named property such as CurrentDevice refresh when the device changes.
            appstate.DeviceInfo.PropertyChanged +=
                (o, e) =>
                {
                    OnPropertyChanged(e.PropertyName);
                };
        }

        /// <summary>
        /// Asynchronously makes a fully loaded app capabilities object for scanning.
        /// </summary>
        public async Task Initialize()
        {
            //if there is a current device, make sure it's loaded with relevant device info...
            if (CurrentDevice != null)
            {
                // Existing device: refresh its info instead of prompting.
                await _appstate.RefreshCurrentDevice();
            }
            //otherwise, prompt user to select a device...
            else if( !_appstate.ActivatedWithDevice )
            {
                // Waits until the dialog closes; the returned string is not used.
                await PromptSelectDevice();
            }
        }
        /// <summary>
        /// Prompts user to select a new device through the settings menu.
        /// Called when no device is currently selected on page load or 
        /// when the user attempts to scan without a current device.
        /// </summary>
        private async Task<String> PromptSelectDevice()
        {
            var md = _appstate.ApiHelper.CreateMessageDialog();

            md.Content = _appstate.ResLoader.LoadString("No device selected", true);

            // Index 0 is the only added command, so Enter picks the settings option.
            md.DefaultCommandIndex = 0;
            md.AddCommand(_appstate.ResLoader.LoadString("Settings Menu", true),
                () =>
                {
                    _appstate.PageNavigator.ShowSettingsPane();
                });
            // Completes when the user dismisses the dialog, after the chosen command's action has
            // run.
            return await md.ShowAsync();
        }
        /// <summary>
        /// Wires in the settings button with its command.
        /// </summary>
        public Command SettingsCommand { get; set; }
        /// <summary>
        /// Initiates scan based on when there's a current device and if there is
        /// navigates to scan page.
        /// </summary>
        public void OnScan(MainPageItem obj)
        {
            // Without a device, the user is sent toward settings and no preset or navigation
            // happens.
            if (CurrentDevice == null)
            {
                // Not awaited: OnScan returns while the dialog is still open, and exceptions from
                // the dialog task are not observed here.
                PromptSelectDevice();
                return;
            }
            // Any content type other than Photo maps to the Document preset; obj must not be null.
            _appstate.SelectedPreset = (obj.Content == ContentType.Photo)?
                    ScanPreset.Photo : ScanPreset.Document;
            // The preset must be set before navigating so the scan page reads the chosen value.
            if( !_appstate.PageNavigator.Navigate("Scan"))
            {
                throw new InvalidOperationException("Unexpected error. Navigation page not found");
            }
        }
    }
}
