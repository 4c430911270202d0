using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using GalvoLio.Common;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Storage;
using Windows.System;
using Windows.UI.ApplicationSettings;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Core;
using APIHelperInterface;
using APIHelper;
using GalvoLio.Utils;
using GalvoLio.WSDiscovery;
using WelreVik;
using GalvoLio.DataModel;
using Windows.Networking;

namespace GalvoLio
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public sealed class App : Application, IComponentConnector, IXamlMetadataProvider
    {
        /// <summary>
        /// The one and only ApplicationState object
        /// </summary>
        public static ApplicationState _appstate;

        /// <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            this.InitializeComponent();
            this.Suspending += OnSuspending;

            Logging.logFile = "galvolio";
        }

        /// <summary>
        /// Invoked when the application is launched normally by the end user.
        /// </summary>
        protected override void OnLaunched(Windows.ApplicationModel.Activation.LaunchActivatedEventArgs args)
        {
            using (Logging log = new Logging(this, "OnLaunched")) 
            {       
                HandleAppLaunch(args.PreviousExecutionState, null);
            }
        }

        /// <summary>
        /// Invoked when application execution is being suspended.  Application state is saved
        /// without knowing whether the application will be terminated or resumed with the contents
        /// of memory still intact.
        /// </summary>
        /// <param name="sender">The source of the suspend request.</param>
        /// <param name="e">Details about the suspend request.</param>
        async private void OnSuspending(object sender, SuspendingEventArgs e)
        {
            using (Logging log = new Logging(this, "OnSuspending"))
            {
                SuspendingDeferral deferral = e.SuspendingOperation.GetDeferral();
                try
                {
                    await _appstate.SaveLocalDataAsync();
                    await SuspensionManager.SaveAsync();
                }
                catch (Exception ex)
                {
                    Logging.WriteException(ex);
                }
                deferral.Complete();
            }
        }
        
        protected override void OnFileOpenPickerActivated(FileOpenPickerActivatedEventArgs args)
        {
            using (Logging log = new Logging(this, "OnFileOpenPickerActivated"))
            {
                ApplicationState appState = _appstate ?? new ApplicationState(apiHelper, null, new DiscoveryServerFactory(apiHelper), strLoader, false, true);
                FilePickerPage filePickerPage = new FilePickerPage(appState);
                filePickerPage.Activate(args);
            }
        }

        protected override void OnActivated(IActivatedEventArgs args)
        {
            using (Logging log = new Logging(this, "OnActivated"))
            {
                Logging.Write("Activation kind {0}", args.Kind.ToString());
                if (args.Kind == ActivationKind.Protocol)
                {
                    ProtocolActivatedEventArgs protocolArgs = args as ProtocolActivatedEventArgs;
                    ApplicationExecutionState prevState = (protocolArgs != null) ? protocolArgs.PreviousExecutionState : ApplicationExecutionState.NotRunning;
                    try
                    {
                        string ipAddr = GetLiteralIPAddress(protocolArgs.Uri.Query);    // pass into HandleAppLaunch to eventually use to set default device for app if not already discovered
                        Logging.Write("IP address to use is {0}", ipAddr);
                        HandleAppLaunch(prevState, ipAddr);
                    }
                    catch (Exception)
                    {
                        Logging.Write("failed to parse ipAddr for activation launch (could be older printer control app), launching normally");
                        HandleAppLaunch(prevState, null);
                    }
                }
            }
        }

        /// <summary>
        /// Static method for obtaining app strings from resource file
        /// </summary>
        public static string LoadString(string key)
        {
            return strLoader.LoadString(key, true);
        }

        /// <summary>
        /// Allow the app state object to be publicly accessed without exposing the instance itself
        /// </summary>
        public static ApplicationState AppState { get { return _appstate; } }

        async static Task SetCurrentDevice(string ipAddr)
        {
            if (ipAddr != null)
            {

                IDiscoveryServer discoveryServer = _appstate.DiscoveryServerFactory.CreateDiscoveryServer(_appstate.AppPreferences.WSScanOnly);
                DiscoveredDevice device = await discoveryServer.SearchByAddress(ipAddr, 5000);
                if (device != null)
                {
                    _appstate.DeviceInfo.CurrentDevice = device;
                }
                else
                {
                    IMessageDialog messageDialog = _appstate.ApiHelper.CreateMessageDialog();
                    messageDialog.Content = String.Format(LoadString("Cannot Contact Device"), ipAddr);
                    messageDialog.DefaultCommandIndex = 0;
                    await messageDialog.ShowAsync();

                    Logging.Write("Failed to discover IP address from activation.. ignoring request");
                }

            }
        }

        /// <summary>
        /// Parse out the ipAddr from the ms-print-control activation
        /// supports formats:
        ///     ipaddr=123.123.123.123&webservicesscanonly=yes
        ///     ipaddr=fe80::65de:9d9e:41eb:17af%12 -> redirects to fe80::65de:9d9e:41eb:17af (IPv6 scope IDs not supported in this app)
        ///     ipaddr=dns_name&webservicesscanonly=yes
        ///     
        /// store "[" and "]" for IPv6 addresses (but can't have brackets in url)
        /// </summary>
        private string GetLiteralIPAddress(string query)
        {
            string actualAddress = null;
            
            Dictionary<string, string> queryDict = ParseUriString(query);

            if (queryDict.ContainsKey("ipaddr"))
            {
                actualAddress = queryDict["ipaddr"];
            }
            
            // the uri parsing removes brakets [] from ipv6 addresses, we'll add them back if needed
            HostName hostName = new HostName(actualAddress);
            if (hostName.Type == HostNameType.Ipv6)
            {
                if (!actualAddress.StartsWith("[") || !actualAddress.EndsWith("]"))
                {
                    actualAddress = "[" + actualAddress + "]";
                }
            }

            return actualAddress;
        }

        private Dictionary<string, string> ParseUriString(string uri)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string[] nameValuePairs = uri.Split('&');

            foreach (string s in nameValuePairs)
            {
                string[] nameAndValue = s.Split('=');
                if (nameAndValue.Length > 1)
                {

                    string name = nameAndValue[0].Trim('?', ' ');
                    string value = nameAndValue[1].Trim();

                    result.Add(name, value);
                }
            }
            return result;
        }
        async private static void HandleAppLaunch(ApplicationExecutionState prevState, string ipAddr)
        {
            using (Logging log = new Logging("HandleAppLaunch", "HandleAppLaunch"))
            {
                Logging.Write("Prev execution state: {0}", prevState.ToString());
                if ((prevState == ApplicationExecutionState.Running || prevState == ApplicationExecutionState.Suspended) && _launched)
                {
                    Window.Current.Activate();
                    await SetCurrentDevice(ipAddr);
                    return;
                }

                // workaround to get back arrow label to show
                APIHelperInterface.IPageNavigation pageNavigation = apiHelper.CreatePageNavigation(
                                                                             new Dictionary<string, Type>
                                                                             {
                                                                                  {"Main", typeof(MainPage)}, 
                                                                                  {"Scan", typeof(ScannedItemsPage)}
                                                                             });

                Windows.UI.Xaml.Controls.Frame rootFrame = pageNavigation.Frame as Windows.UI.Xaml.Controls.Frame;

                // Associate the frame with a SuspensionManager key                                
                SuspensionManager.RegisterFrame(rootFrame, "AppFrame");

                // Set the Dispatcher for the current view
                apiHelper.Dispatcher = Window.Current.Dispatcher;

                _appstate = new ApplicationState(apiHelper, pageNavigation, new DiscoveryServerFactory(apiHelper), strLoader, (!String.IsNullOrEmpty(ipAddr)));
                await _appstate.Initialize();

                // Restore the saved session state only when appropriate
                if (prevState == ApplicationExecutionState.Terminated)
                {
                    try
                    {
                        await SuspensionManager.RestoreAsync();
                    }
                    catch (Exception ex)
                    {
                        Logging.WriteException(ex);
                    }
                }
                else if (!(prevState == ApplicationExecutionState.Running && _launched))
                {
                    // Delete any escl files stored in the local folder (just in case we got terminated in the middle of a job)
                    var files = await ApplicationData.Current.LocalFolder.GetFilesAsync();
                    foreach (StorageFile file in files)
                    {
                        await file.DeleteAsync();
                    }

                    // Delete any stored temp files
                    files = await ApplicationData.Current.TemporaryFolder.GetFilesAsync();
                    foreach (StorageFile file in files)
                    {
                        await file.DeleteAsync();
                    }
                }

                _launched = true;

                if (rootFrame != null && rootFrame.Content == null)
                {
                    // workaround for settings back button not changing on first launch
                    await _appstate.ClearLocalData();

                    // When the navigation stack isn't restored navigate to the first page,
                    // configuring the new page by passing required information as a navigation
                    // parameter
                    if (!rootFrame.Navigate(typeof(MainPage)))
                    {
                        throw new Exception("Failed to create initial page");
                    }
                }

                // Place the frame in the current Window and ensure that it is active
                Window.Current.Content = rootFrame;
                Window.Current.Activate();

                await SetCurrentDevice(ipAddr);

                SettingsPane.GetForCurrentView().CommandsRequested += (SettingsPane sender, SettingsPaneCommandsRequestedEventArgs a) =>
                {
                    a.Request.ApplicationCommands.Add
                    (
                        new SettingsCommand
                        (
                            "selDevice",
                            LoadString("Select Device"),
                            new UICommandInvokedHandler
                            (
                                (IUICommand handler) =>
                                {
                                    SettingsFlyout2 flyout = new SettingsFlyout2(_appstate);
                                    flyout.FlyoutWidth = SettingsFlyout2.SettingsFlyoutWidth.Wide;
                                    flyout.Content = new SelectDeviceSettings(_appstate);
                                    flyout.HeaderText = LoadString("Select Device");
                                    flyout.IsSubtextVisible = Windows.UI.Xaml.Visibility.Visible;
                                    flyout.IsOpen = true;
                                }
                            )
                        )
                    );

                    a.Request.ApplicationCommands.Add
                    (
                        new SettingsCommand
                        (
                            "photoOptions",
                            LoadString("Photo Scan Options"),
                            new UICommandInvokedHandler
                            (
                                (IUICommand handler) =>
                                {
                                    SettingsFlyout2 flyout = new SettingsFlyout2(_appstate);
                                    flyout.Content = new PhotoScanOptions(_appstate);
                                    flyout.HeaderText = LoadString("Photo");
                                    flyout.IsOpen = true;
                                }
                            )
                        )
                    );

                    a.Request.ApplicationCommands.Add
                    (
                        new SettingsCommand
                        (
                            "docOptions",
                            LoadString("Document Scan Options"),
                            new UICommandInvokedHandler
                            (
                                (IUICommand handler) =>
                                {
                                    SettingsFlyout2 flyout = new SettingsFlyout2(_appstate);
                                    flyout.Content = new DocumentScanOptions(_appstate);
                                    flyout.HeaderText = LoadString("Document");
                                    flyout.IsOpen = true;
                                }
                            )
                        )
                    );

                    a.Request.ApplicationCommands.Add
                    (
                        new SettingsCommand
                        (
                            "appPreferences",
                            LoadString("App Preferences"),
                            new UICommandInvokedHandler
                            (
                                (IUICommand handler) =>
                                {
                                    SettingsFlyout2 flyout = new SettingsFlyout2(_appstate);
                                    flyout.Content = new AppPreferences(_appstate);
                                    flyout.HeaderText = LoadString("App Preferences");
                                    flyout.IsOpen = true;
                                }
                            )
                        )
                    );

                    a.Request.ApplicationCommands.Add
                    (
                        new SettingsCommand
                        (
                            "about",
                            LoadString("About"),
                            new UICommandInvokedHandler
                            (
                                (IUICommand handler) =>
                                {
                                    SettingsFlyout2 flyout = new SettingsFlyout2(_appstate);
                                    flyout.Content = new AboutUserControl();
                                    flyout.HeaderText = LoadString("About");
                                    flyout.IsOpen = true;
                                }
                            )
                        )
                    );

                    a.Request.ApplicationCommands.Add
                    (
                        new SettingsCommand
                        (
                            "privacyStatement",
                            LoadString("PrivacyStatement"),
                            new UICommandInvokedHandler
                            (
                                (IUICommand handler) =>
                                {
                                    Uri uri = new Uri(LoadString("PrivacyStatementURL"));
                                    Launcher.LaunchUriAsync(uri);
                                }
                            )
                        )
                    );

                };
            }
        }

        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }

        GalvoLio.GalvoLio_XamlTypeInfo.XamlTypeInfoProvider _provider;

        public IXamlType GetXamlType(Type type)
        {
            if (_provider == null)
            {
                _provider = new global::GalvoLio.GalvoLio_XamlTypeInfo.XamlTypeInfoProvider();
            }
            return _provider.GetXamlTypeByType(type);
        }
        public IXamlType GetXamlType(string fullName)
        {
            if (_provider == null)
            {
                _provider = new global::GalvoLio.GalvoLio_XamlTypeInfo.XamlTypeInfoProvider();
            }
            return _provider.GetXamlTypeByName(fullName);
        }

        public XmlnsDefinition[] GetXmlnsDefinitions()
        {
            return new XmlnsDefinition[0];
        }

        public static IAPIHelper apiHelper = new APIHelper.APIHelper();
        public static StringResourceLoader strLoader = new StringResourceLoader(new Windows.ApplicationModel.Resources.ResourceLoader());

        static bool _launched = false;

        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
        }
    }
}
