using GalvoLio.DataModel;
using GalvoLio.Utils;
using WelreVik;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

namespace GalvoLio
{
    /// <summary>
    /// HPScanServices Scanning Client
    /// </summary>
    public sealed class Scanner
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="resLoader"><see cref="StringResourceLoader"/>String Resource Loader</param>
        /// <param name="device">An instance of a <see cref="DiscoveredDevice"/> that represents the device to be scanned on</param>
        public Scanner(APIHelperInterface.IAPIHelper apiHelper, StringResourceLoader resLoader, DiscoveredDevice device, bool wsScanOnly = false)
        {
            _device = device;
            _apiHelper = apiHelper;
            _resLoader = resLoader;
            _wsScanOnly = wsScanOnly;
        }

        /// <summary>
        /// Client Event to update Status as Scanner sets it
        /// </summary>
        public event StatusChangedEventHandler StatusChanged;

        /// <summary>
        /// Delegate to allow scanning clients to event handle adding items to the staging area
        /// </summary>
        public delegate void ItemAddedEventHandler(object sender, ScannedItem item);
        /// <summary>
        /// Client Event to add scanned items to the staging area
        /// </summary>
        public event ItemAddedEventHandler AddItem;

        /// <summary>
        /// Handler to Update the Client Status via Event 
        /// </summary>
        /// <param name="status"></param>
        private void StatusUpdate(string status)
        {
            if (StatusChanged != null)
                StatusChanged(this, status);
        }

        /// <summary>
        /// Field Member Declaration of the Working Scanner
        /// </summary>
        private IScanner _scan;
        /// <summary>
        /// Field Member Declaration of the Selected Device
        /// </summary>
        private DiscoveredDevice _device;

        public async Task ScanInit()
        {
            await GetScannerInterface();
        }

        #region Parameter Properties
        /// <summary>
        /// Folder where Scanned images are dropped
        /// </summary>
        public StorageFolder DestinationFolder
        {
            set { _destinationFolder = value; }    
        }
        /// <summary>
        /// Page numbers are 1-based. The count holds the number of the next page to scan.
        /// </summary>
        private int _pageCount = 1;             
        private APIHelperInterface.IAPIHelper _apiHelper;
        /// <summary>
        /// Folder where Scanned images are dropped
        /// </summary>
        private StorageFolder _destinationFolder = ApplicationData.Current.LocalFolder;
        /// <summary>
        /// Field member containin String Resource Loader
        /// </summary>
        private StringResourceLoader _resLoader;
        /// <summary>
        /// Member containing last scanning status
        /// </summary>
        private ScanStatus _scanstatus;
        /// <summary>
        /// Flag indicating if scan should convert to grayscale.  Artifact of IXVEVO hardware which may return color 
        /// when asked for grayscale depending on settings determined from scanner tray
        /// </summary>
        private bool _convertToGray;
        /// <summary>
        /// Read only property indicating last status of scanner
        /// </summary>
        public ScanStatus GetLastStatus { get { return _scanstatus; } }
        #endregion

        /// <summary>
        /// This function will determine the method by which scanning will be performed.
        /// </summary>
        async private Task GetScannerInterface()
        {
            using (new Logging(this))
            {
                // The tuple starts from the current interface and status, so an interface that
                // already exists is kept and no factory is called.
                var tuple = new Tuple<IScanner, ScanStatus>(_scan, _scanstatus);
                // With _wsScanOnly set, WS-Scan is tried first. The later protocol checks still
                // run if it returns no interface.
                if(tuple.Item1 == null && _wsScanOnly && _device.DeviceTypes.Contains(DiscoveredDevice.DeviceType.WSScan))
                    tuple = await ScannerFactory.CreateWSScanner(_device, _apiHelper);
                if(tuple.Item1 == null && _device.DeviceTypes.Contains(DiscoveredDevice.DeviceType.LJSoapScan))
                    tuple = await ScannerFactory.CreateLJSoapScanner(_device, _apiHelper);
                if (tuple.Item1 == null && _device.DeviceTypes.Contains(DiscoveredDevice.DeviceType.RESTScan))
                    tuple = await ScannerFactory.CreateRESTScanner(_device, _apiHelper);
                if (tuple.Item1 == null && _device.DeviceTypes.Contains(DiscoveredDevice.DeviceType.WSScan))
                    tuple = await ScannerFactory.CreateWSScanner(_device, _apiHelper);
                //Note: Keep order of scanner attempts to test of WIA last, as WIA cannot be gracefully cancelled!
                if (tuple.Item1 == null && _device.DeviceTypes.Contains(DiscoveredDevice.DeviceType.WIA))
                    tuple = await ScannerFactory.CreateWIAScanner(_device, _apiHelper);

                // If every factory fails, or the device lists none of these types, _scan is null
                // and PerformScan skips scanning.
                _scan = tuple.Item1;
                _scanstatus = tuple.Item2;
            }
        }
        /// <summary>
        /// Perform cancelling of Scanning function
        /// </summary>
        public async Task CancelScan()
        {
            // _cancelSet is set even when there is no active interface, so that a scan which has
            // not started yet also stops.
            if (_scan != null)
               _scanstatus = await _scan.CancelScan();
            _cancelSet = true;
        }
        private bool _cancelSet = false;
        /// <summary>
        /// Member encapsulates boolean indicating if scanner should only use WS Scan interface
        /// </summary>
        private bool _wsScanOnly;

        /// <summary>
        /// Method to determines what scanning parameters are available by the device by evaluating preset values 
        /// and current settings
        /// </summary>
        private async Task<ScannerParameters> DetermineScanParameters(UserScanSettings currentSettings, ScanPreset scanPreset)
        {
            using (new Logging(this))
            {
                var device = new ScannerParameters();           // Device Parameters
                var caps = _scan.ScannerCapabilities;           // Device Capabilities
                Res res = new Res();                            // Requested Resolution
                //
                // Set Source of Scanner, adf or flatbed
                device.Source = InputSource.Flatbed;
                // The ADF is used when the device has no flatbed, or when the user did not ask for
                // the flatbed and the feeder reports paper loaded. Otherwise the flatbed stays
                // selected.
                if (!caps.hasFlatbed
                    || (currentSettings.Source != ScanSource.Glass
                        && await _scan.IsAdfLoaded()))
                {
                    device.Source = InputSource.Adf;
                    // Duplex is kept only if the device reports mechanical or eDuplex support; any
                    // other value falls back to simplex. Without a duplex request, AdfMode keeps
                    // its default.
                    if (currentSettings.AdfOption == ScanAdfOption.Duplex)
                    {
                        switch (caps.duplexSupport)
                        {
                            case AdfDuplexType.duplexMechanical:
                            case AdfDuplexType.eDuplex:
                                device.AdfMode = caps.duplexSupport;
                                break;
                            default:
                                device.AdfMode = AdfDuplexType.simplex;
                                break;
                        }
                    }
                }

                res.x = res.y = FindNearestResolution(caps, device.Source, currentSettings.Resolution);
                Logging.Write("Requested Res {0}, closest match is {1}", currentSettings.Resolution, res.x);
                device.Resolution = res;

                device.XStart = device.YStart = 0;
                // Sizes are pixel counts at 300 dpi, for example Letter 8.5 x 11 in gives 2550 x
                // 3300 and 4x6 gives 1200 x 1800. An unlisted page size leaves Width and Height at
                // their defaults.
                switch (currentSettings.PageSize)
                {
                    case ScanPageSize.Letter:
                        device.Width = 2550;
                        device.Height = 3300;
                        break;
                    case ScanPageSize.Legal:
                        device.Width = 2550;
                        device.Height = 4200;
                        break;
                    case ScanPageSize.A4:
                        device.Width = 2480;
                        device.Height = 3508;
                        break;
                    case ScanPageSize.EntireAvailable:
                        if (device.Source == InputSource.Adf)
                        {
                            // Mechanical duplex uses the duplex extent; eDuplex and simplex use
                            // the input tray extent.
                            if (device.AdfMode == AdfDuplexType.duplexMechanical)
                            {
                                device.Width = caps.extAdfDuplex.maxX;
                                device.Height = caps.extAdfDuplex.maxY;
                            }
                            else
                            {
                                device.Width = caps.extAdfInputTray.maxX;
                                device.Height = caps.extAdfInputTray.maxY;
                            }
                        }
                        else
                        {
                            device.Width = caps.extFlatbed.maxX;
                            device.Height = caps.extFlatbed.maxY;
                        }
                        break;

                    case ScanPageSize.FourBySix:
                        device.Width = 1200;
                        device.Height = 1800;
                        break;
                    case ScanPageSize.FiveBySeven:
                        device.Width = 1500;
                        device.Height = 2100;
                        break;
                }
                device.Format = DataFormat.JPG;             // Always JPG
                device.Compression = currentSettings.Compression == ScanCompression.Low ? CompressionAmount.Low
                    : currentSettings.Compression == ScanCompression.High ? CompressionAmount.High : CompressionAmount.Medium;
                device.Content = (scanPreset == ScanPreset.Document) ? ContentType.Document : ContentType.Photo;
                if (currentSettings.DataType == ScanDataType.Color)
                {
                    device.ColorGray = DataType.Color;
                }
                else if (currentSettings.DataType == ScanDataType.Gray)
                {
                    device.ColorGray = DataType.Gray;
                }
                // When colour is requested but unsupported, the first data type the device reports
                // is used instead. This assumes caps.dataTypes is non-empty.
                if (device.ColorGray == DataType.Color
                    && !caps.dataTypes.Contains(DataType.Color))
                {
                    device.ColorGray = caps.dataTypes[0];
                }
                _convertToGray = false;
                // special case, for worthless hardware
                if (device.ColorGray == DataType.Gray
                    && !caps.dataTypes.Contains(DataType.Gray))
                {
                    device.ColorGray = DataType.Color;
                    _convertToGray = true;
                }
                return device;
            }
        }
        /// <summary>
        /// Helper utility for finding the nearest resolution of the Scanner Device given one that isn't supported
        /// </summary>
        /// <param name="caps">Device Capabilities</param>
        /// <param name="source">Input Source to consider resolutions from</param>
        /// <param name="r">resolution to search for</param>
        /// <returns>the resolution that is nearer to the provide resolution</returns>
        private static int FindNearestResolution(ScannerCaps caps, InputSource source, int r)
        {
            Res res = new Res{ x = r, y = r};
            List<Res> resList = source == InputSource.Adf
                ? caps.supportedAdfResolutions
                : caps.supportedFlatbedResolutions;
            // trim resolution to nearest supported resolution
            if (resList.Contains(res))
                return r;
            // special case, if outside of range, return min or max
            if (r < resList.First().x)
                return resList.First().x;
            if (r > resList.Last().x)
                return resList.Last().x;
            // brute force all supported resolutions (no assumption of ordered set)
            for (int i = 0; i < (resList.Count - 1); i++)
            {
                if (resList[i].x < r
                    && resList[i + 1].x > r)
                    return (r - resList[i].x < resList[i + 1].x - r) ? resList[i].x : resList[i + 1].x;
            }
            return r;
        }

        /// <summary>
        /// This helper function uses the action that was taken on the scanner to inform the Client what just happened
        /// </summary>
        /// <param name="status">The status code of the device</param>
        private void ScanStatusUpdate(ScanStatus status, int pageCount)
        {
            string strStatus = _resLoader.LoadString("ScanStatus" + status.ToString());
            switch(status)
            {
                // Connection and setup failures show only the status text, without a page count.
                case ScanStatus.InvalidParameter:
                case ScanStatus.ScanUnreachable:
                case ScanStatus.ScanInUse:
                case ScanStatus.GeneralFailure:
                case ScanStatus.OutOfMemoryError:
                    StatusUpdate(strStatus);
                        break;
                default:
                    // pageCount is one past the last page scanned at this point, hence the minus
                    // one. For example, after two pages the count is 3 and 2 is reported.
                    StatusUpdate(String.Format(_resLoader.LoadString("ScanStatusAndPagesScanned"), strStatus, pageCount - 1));
                        break;
            }
        }

        /// <summary>
        /// Method to perform the scanning... This method stores the resultant scanned images into the destination folder
        /// and hands each scanned image to the client through the AddItem event
        /// </summary>
        /// <param name="userScanSettings"><see cref="UserScanSettings"/></param>
        /// <param name="scanPreset"><see cref="ScanPreset"/>Name</param>
        public async Task<bool> PerformScan(UserScanSettings userScanSettings, ScanPreset scanPreset)
        {
            using (new Logging(this))
            {
                var successfulScan = false;
                _pageCount = 1;
                StatusUpdate(String.Format(_resLoader.LoadString("ConnectingTo"), _device.Name, _device.Address));
                try
                {
                    await GetScannerInterface();
                    if (_scan != null
                        && !_cancelSet)
                    {
                        var settings = await DetermineScanParameters(userScanSettings, scanPreset);
                        // The scanner must be idle before parameters are sent. A timeout or other
                        // non-OK status skips both the parameter call and the scan.
                        _scanstatus = await _scan.WaitForIdle(_apiHelper.StandardTimeout);
                        if (_scanstatus == ScanStatus.OK)
                        {
                            _scanstatus = await _scan.SetScannerParameters(settings);
                        }
                        if (_scanstatus == ScanStatus.OK
                            && !_cancelSet)
                        {
                            // The device may adjust the requested settings, so the values it
                            // reports back are used for conversion and for the items handed out.
                            var finalParameters = _scan.GetFinalScanParameters;
                            if (_scan is IWIAScanner)
                            {
                                // WIA scanners can support multi-page without user intervention (except flipping
                                // from current input source to the alternate)
                                var wia = _scan as IWIAScanner;
                                // WIA raises PageAdded for each page it scans. The work is
                                // marshalled through RunAsync so that the page count, the AddItem
                                // event and the status updates happen there rather than on the
                                // calling thread. The handler is attached before ScanToFolderAsync
                                // so the first page is not missed.
                                wia.PageAdded += async delegate(object s, StorageFile file)
                                {
                                    await _apiHelper.RunAsync(() =>
                                    {
                                        successfulScan = true;
                                        _pageCount++;
                                        if (AddItem != null)
                                            AddItem(this,
                                                new ScannedItem(file, settings.ColorGray));
                                        StatusUpdate(_resLoader.LoadString("ScanningNextPage"));
                                    });
                                };
                                StatusUpdate(_resLoader.LoadString("Scanning"));
                                _scanstatus = await wia.ScanToFolderAsync(_destinationFolder);
                            }
                            else
                            {
                                do
                                {
                                    StatusUpdate(String.Format(_resLoader.LoadString("ScanningPage"),
                                        _pageCount.ToString(CultureInfo.InvariantCulture),
                                        _resLoader.LoadString(settings.Source.ToString())));
                                    StorageFile file = await _destinationFolder.CreateFileAsync(ImageTools.GetRandomImageFilename(),
                                                                                                CreationCollisionOption.GenerateUniqueName);
                                    _scanstatus = await _scan.Scan(file, _pageCount);
                                    // Any status other than OK or MorePagesAvailable ends this
                                    // page. The file was already created for it, so it is deleted
                                    // to keep empty images out of the destination folder.
                                    if (_scanstatus != ScanStatus.OK 
                                        && _scanstatus != ScanStatus.MorePagesAvailable)
                                    {
                                        // scan aborted; lets remove file and return
                                        await file.DeleteAsync();
                                        // A first ADF page that fails with InvalidParameter or
                                        // AdfEmpty is retried on the flatbed. The page count is
                                        // decremented so that the increment at the bottom of the
                                        // loop leaves it at 1, and the status is forced to
                                        // MorePagesAvailable so that the loop runs again.
                                        if ((_scanstatus == ScanStatus.InvalidParameter
                                            || _scanstatus == ScanStatus.AdfEmpty)
                                            && finalParameters.Source == InputSource.Adf
                                            && _pageCount == 1)
                                        {
                                            Logging.Write("ADF has no media.  Switching to Flatbed");
                                            settings.Source = InputSource.Flatbed;
                                            await _scan.SetScannerParameters(settings);
                                            finalParameters = _scan.GetFinalScanParameters;
                                            _scanstatus = ScanStatus.MorePagesAvailable;
                                            --_pageCount;
                                            // This waits up to 20 seconds for the device to become
                                            // idle after switching source, before the flatbed scan
                                            // starts.
                                            await _scan.WaitForIdle(20000); // wait for input tray flip
                                        }
                                        else
                                        {
                                            // AdfEmpty after at least one page has been scanned
                                            // means the feeder ran out, so it is treated as a
                                            // normal end of a multi-page job rather than a
                                            // failure.
                                            if (_scanstatus == ScanStatus.AdfEmpty)
                                            { // check for multi-page interrupt
                                                _scanstatus = ScanStatus.OK;
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (_convertToGray)
                                        {
                                            await ImageTools.PseudoGrayscaleConvert(file, finalParameters.Content);
                                        }
                                        if (AddItem != null)
                                            AddItem(this,
                                                new ScannedItem(file, finalParameters.ColorGray));
                                        successfulScan = true;
                                    }
                                    _pageCount++;
                                } while (_scanstatus == ScanStatus.MorePagesAvailable);
                            }
                        }
                        // The interface is dropped after each job, so the next PerformScan call
                        // runs the protocol selection again.
                        _scan = null;
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                    _scanstatus = ScanStatus.GeneralFailure;
                    _scan = null;
                }
                // A cancel that arrives after the device already reported OK is still shown to the
                // client as Canceled.
                if (_scanstatus == ScanStatus.OK
                    && _cancelSet)
                    _scanstatus = ScanStatus.Canceled;

                ScanStatusUpdate(_scanstatus, _pageCount);
                // The cancel flag is cleared only here, so a CancelScan issued between jobs stops
                // the next PerformScan before it scans.
                _cancelSet = false;
                return successfulScan;
            }
        }
    }
}
