/*
 * Wraps a Windows Runtime ImageScanner for one device id: it reports the device's capabilities,
 * applies scan settings, and runs scans that put each page into the app's local folder and raise
 * PageAdded for it. FromID builds the object and calls InitAsync, which loads the device under a
 * timeout and fills _scanCaps through GetCapabilities. SetScannerParameters then writes settings
 * into the flatbed and feeder configurations, and ScanToFolderAsync tries the feeder before the
 * flatbed. ScanAsync starts the device operation, whose progress callback ScanProgress hands new
 * files to AddFiles. _pageCount and _processedPageCount both start at 1; ScanProgress raises the
 * first, AddFiles the second, and ScanAsync polls until they are equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelreVik;
using GalvoLio.Utils;
using Windows.Devices.Scanners;
using Windows.Graphics.Printing;
using Windows.Storage;
using APIHelperInterface;

namespace GalvoLio
{
    /// <summary>
    /// Every device call here goes through _imageScanner, which only InitAsync loads.
    /// SetScannerParameters and ScanToFolderAsync use it without a null check.
    /// </summary>
    public class WIAScanner : IWIAScanner
    {

        #region declarations
        /// <summary>
        /// Supplies the StandardTimeout that InitAsync uses as the limit for loading the device.
        /// </summary>
        private IAPIHelper _apiHelper;
        /// <summary>
        /// AddFiles raises this with the local copy of each finished page. ScanProgress skips
        /// counting and copying files when no handler is attached.
        /// </summary>
        public event NewPageAddedEventHandler PageAdded;
        /// <summary>
        /// Filled by GetCapabilities after a successful load and returned unchanged by
        /// ScannerCapabilities and IsAdfLoaded.
        /// </summary>
        protected ScannerCaps _scanCaps;
        protected ScannerParameters _settings;
        protected bool _cancelflag = false;
        private string _deviceId;
        /// <summary>
        /// Pages expected: ScanProgress adds the number of files each progress report delivers, and
        /// AddFiles lowers it for pages it drops.
        /// </summary>
        private int _pageCount = 1;
        /// <summary>
        /// Pages finished. AddFiles raises it after each page is delivered and its source file
        /// deleted, and ScanAsync waits until it catches up with _pageCount.
        /// </summary>
        private int _processedPageCount = 1;
        /// <summary>
        /// Stays null until LoadImageScannerAsync succeeds inside InitAsync.
        /// </summary>
        private ImageScanner _imageScanner ;
        /// <summary>
        /// Replaced at the start of every ScanAsync, so CancelScan always reaches the scan
        /// currently running.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set by AddFiles once any page has been delivered. ScanToFolderAsync reads it to decide
        /// whether an empty feeder ends the job successfully or falls back to the flatbed.
        /// </summary>
        private bool _pageScanned;
        /// <summary>
        /// Written by ScanToFolderAsync, ScanAsync and AddFiles during a scan and returned by
        /// GetScanStatus. AddFiles can change it while ScanAsync is still awaiting the device.
        /// </summary>
        private ScanStatus _status;
        #endregion


        #region Constructor, Destructor



        /// <summary>
        /// Only stores the id and helper and creates default parameters, with no device access.
        /// Device loading happens in InitAsync, which FromID calls.
        /// </summary>
        protected WIAScanner(string id, IAPIHelper apiHelper)
        {
            _apiHelper = apiHelper;
            _deviceId = id;
            using (new Logging(this))
            {
                _settings = new ScannerParameters();
            }
        }

        /// <summary>
        /// Always returns a tuple, so callers get the failure status even when loading fails. The
        /// scanner slot is null whenever the status is not OK.
        /// </summary>
        public static async Task<Tuple<IScanner, ScanStatus>> FromID(string id, IAPIHelper apiHelper)
        {
            IScanner scanner = new WIAScanner(id, apiHelper);
            ScanStatus status = await ((WIAScanner) scanner).InitAsync();

            return status == ScanStatus.OK ? new Tuple<IScanner, ScanStatus>(scanner, status) : new Tuple<IScanner, ScanStatus>(null, status);
        }

        /// <summary>
        /// Runs LoadImageScannerAsync through TimeoutTask. The callback that receives an exception
        /// maps its HResult to a status, and the callback without an exception sets
        /// ScanUnreachable. Both return null, so the null check below also catches these cases.
        /// </summary>
        protected async Task<ScanStatus> InitAsync()
        {
            ScanStatus status = ScanStatus.OK;
            using (new Logging(this))
            {
                try
                {
                    // status is a local captured by both lambdas, so whatever they assign is
                    // visible after the await completes.
                    _imageScanner = await TimeoutTask<ImageScanner>.Create(LoadImageScannerAsync, _apiHelper.StandardTimeout, ex =>
                    {
                        Logging.WriteException(ex);
                        status = MapWIAHRESULT(ex.HResult);
                        return null;
                    }, () =>
                    {
                        status = ScanStatus.ScanUnreachable;
                        return null;
                    }, "InitAsync");

                    // Capabilities are read only when a device was actually loaded, so _scanCaps
                    // stays at its defaults otherwise. A lookup that finds no device is unreachable.
                    if (_imageScanner != null)
                    {
                        GetCapabilities();
                    }
                    else if (status == ScanStatus.OK)
                    {
                        status = ScanStatus.ScanUnreachable;
                    }
                    return status;
                }
                catch (Exception ex)
                {
                    // Reached for exceptions that escape TimeoutTask itself or GetCapabilities.
                    // They are mapped the same way as load errors.
                    Logging.WriteException(ex);
                    status = MapWIAHRESULT(ex.HResult);
                    return status;
                }
            }
        }
        #endregion

        public ScannerCaps ScannerCapabilities => _scanCaps;

        /// <summary>
        /// Reports only whether GetCapabilities found a feeder source, not whether paper is in it.
        /// </summary>
        public Task<bool> IsAdfLoaded()
        {
            if (_scanCaps.hasAdf == true)
            {
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        public Task<ScanStatus> CancelScan()
        {
            using (new Logging(this))
            {
                // Cancelling the token makes the awaited scan task throw
                // OperationCanceledException, which ScanToFolderAsync maps to Canceled. Before any
                // scan has started, the token source is null and nothing happens.
                _cancellationTokenSource?.Cancel();

                return Task.FromResult(ScanStatus.OK);
            }
        }

        public Task<ScanStatus> WaitForIdle(int time)
        {
            return Task.FromResult(ScanStatus.OK);
        }

        public Task<ScanStatus> GetScanStatus()
        {
            return Task.FromResult(_status);
        }


        public Task<ScanStatus> Scan(StorageFile file, int pagecount)
        {
            return Task.FromResult(ScanStatus.OK);
        }

        /// <summary>
        /// Holds the last settings given to SetScannerParameters, or the defaults created in the
        /// constructor.
        /// </summary>
        public ScannerParameters GetFinalScanParameters => _settings;

        /// <summary>
        /// Configures the flatbed whenever the device has one, whatever the chosen source. The
        /// feeder is configured only when it exists and Source is Adf. Exceptions from the device
        /// setters are not caught here. The method always returns OK.
        /// </summary>
        public Task<ScanStatus> SetScannerParameters(ScannerParameters settings)
        {
            using (new Logging(this))
            {
                if (_imageScanner.IsScanSourceSupported(ImageScannerScanSource.Flatbed) == true)
                {
                    // Any value other than Color selects grayscale.
                    _imageScanner.FlatbedConfiguration.ColorMode = settings.ColorGray == DataType.Color ? ImageScannerColorMode.Color : ImageScannerColorMode.Grayscale;

                    var resolution = new ImageScannerResolution
                    {
                        DpiX = settings.Resolution.x,
                        DpiY = settings.Resolution.y
                    };
                    _imageScanner.FlatbedConfiguration.DesiredResolution = resolution;

                    // JPEG is preferred. Otherwise bitmap output is requested, and AddFiles
                    // converts files of type .bmp to JPEG.
                    if (_imageScanner.FlatbedConfiguration.IsFormatSupported(ImageScannerFormat.Jpeg))
                    {
                        _imageScanner.FlatbedConfiguration.Format = ImageScannerFormat.Jpeg;
                    }
                    else
                    {
                        _imageScanner.FlatbedConfiguration.Format = ImageScannerFormat.DeviceIndependentBitmap;
                    }

                    Windows.Foundation.Rect rect = new Windows.Foundation.Rect();
                    rect.X = 0;
                    rect.Y = 0;
                    // Width and Height are divided by 300 to give scan-area units, the inverse of
                    // GetCapabilities multiplying MaxScanArea by 300. For example, 2550 by 3300
                    // becomes 8.5 by 11, and a Width of 3000 becomes 10, which is then cut to a
                    // maximum width of 8.5.
                    rect.Width = settings.Width / 300.0;
                    rect.Height = settings.Height / 300.0;
                    if (rect.Width > _imageScanner.FlatbedConfiguration.MaxScanArea.Width)
                    {
                        rect.Width = _imageScanner.FlatbedConfiguration.MaxScanArea.Width;
                    }
                    if (rect.Height > _imageScanner.FlatbedConfiguration.MaxScanArea.Height)
                    {
                        rect.Height = _imageScanner.FlatbedConfiguration.MaxScanArea.Height;
                    }
                    _imageScanner.FlatbedConfiguration.SelectedScanRegion = rect;
                }

                if ((_imageScanner.IsScanSourceSupported(ImageScannerScanSource.Feeder) == true) && (settings.Source == InputSource.Adf))
                {
                    _imageScanner.FeederConfiguration.ColorMode = settings.ColorGray == DataType.Color ? ImageScannerColorMode.Color : ImageScannerColorMode.Grayscale;

                    var resolution = new ImageScannerResolution
                    {
                        DpiX = settings.Resolution.x,
                        DpiY = settings.Resolution.y
                    };
                    _imageScanner.FeederConfiguration.DesiredResolution = resolution;

                    if (_imageScanner.FeederConfiguration.IsFormatSupported(ImageScannerFormat.Jpeg))
                    {
                        _imageScanner.FeederConfiguration.Format = ImageScannerFormat.Jpeg;
                    }
                    else
                    {
                        _imageScanner.FeederConfiguration.Format = ImageScannerFormat.DeviceIndependentBitmap;
                    }
                    Windows.Foundation.Rect rect = new Windows.Foundation.Rect();
                    rect.X = 0;
                    rect.Y = 0;
                    // Uses the same conversion and clamping as the flatbed branch, but with the
                    // feeder's maximum area.
                    rect.Width = settings.Width / 300.0;
                    rect.Height = settings.Height / 300.0;
                    if (rect.Width > _imageScanner.FeederConfiguration.MaxScanArea.Width)
                    {
                        rect.Width = _imageScanner.FeederConfiguration.MaxScanArea.Width;
                    }
                    if (rect.Height > _imageScanner.FeederConfiguration.MaxScanArea.Height)
                    {
                        rect.Height = _imageScanner.FeederConfiguration.MaxScanArea.Height;
                    }
                    // Centers the feeder region horizontally, while the flatbed region stays at
                    // the origin. For example, a maximum width of 8.5 and a width of 6 give X =
                    // 4.25 - 3 = 1.25.
                    rect.X = (_imageScanner.FeederConfiguration.MaxScanArea.Width / 2.0) - (rect.Width / 2.0);
                    _imageScanner.FeederConfiguration.PageSize = PrintMediaSize.PrinterCustom;

                    _imageScanner.FeederConfiguration.SelectedScanRegion = rect;
                    // Both duplex modes turn duplex on; every other mode turns it off.
                    if (settings.AdfMode == AdfDuplexType.duplexMechanical || settings.AdfMode == AdfDuplexType.eDuplex)
                    {
                        _imageScanner.FeederConfiguration.Duplex = true;
                    }
                    else
                    {
                        _imageScanner.FeederConfiguration.Duplex = false;
                    }
                }
                // Stored even when neither source was configured. ScanToFolderAsync reads Source
                // from it, and AddFiles reads Compression.
                _settings = settings;

                return Task.FromResult(ScanStatus.OK);
            }
        }

        /// <summary>
        /// Casting to uint inside unchecked lets negative HRESULTs match the hex constants. For
        /// example, -2145320958 becomes 0x80210002 and maps to AdfJammed. Zero stays OK, two codes
        /// map to ScanCommunicationFailed, and any unlisted code maps to GeneralFailure.
        /// </summary>
        private ScanStatus MapWIAHRESULT(int hr)
        {
            var ret = ScanStatus.OK;

            using (new Logging(this))
            {
                unchecked
                {
                    var uret = (uint) hr;

                    if (uret != 0)
                    {
                        switch (uret)
                        {
                            case 0x80210001:
                                ret = ScanStatus.GeneralFailure;
                                break;
                            case 0x80210002:
                                ret = ScanStatus.AdfJammed;
                                break;
                            case 0x80210003:
                                ret = ScanStatus.AdfEmpty;
                                break;
                            case 0x80210004:
                                ret = ScanStatus.AdfPickFailure;
                                break;
                            case 0x80210005:
                                ret = ScanStatus.ScanCommunicationFailed;
                                break;
                            case 0x80210006:
                                ret = ScanStatus.ScanInUse;
                                break;
                            case 0x8021000A:
                                ret = ScanStatus.ScanCommunicationFailed;
                                break;
                            case 0x80210010:
                                ret = ScanStatus.AdfCoverOpen;
                                break;
                            default:
                                ret = ScanStatus.GeneralFailure;
                                break;
                        }
                    }
                    // Logs the original value as hex, right-aligned in ten characters, including
                    // when it is zero.
                    Logging.Write($"WIA error of {hr,10:X} mapped to {ret}");
                }
            }

            return ret;
        }

        /// <summary>
        /// Starts from GeneralFailure; ScanAsync resets _status to OK on each pass. Cancellation
        /// and device errors thrown from the awaited scan are turned into a status by the catch
        /// blocks, not rethrown.
        /// </summary>
        public async Task<ScanStatus> ScanToFolderAsync(StorageFolder folder)
        {
            _status = ScanStatus.GeneralFailure;
            using (new Logging(this))
            {
                try
                {
                    bool isFeederAvailable = _imageScanner.IsScanSourceSupported(ImageScannerScanSource.Feeder);
                    bool isFlatbedAvailable = _imageScanner.IsScanSourceSupported(ImageScannerScanSource.Flatbed);
                    if ((_settings.Source == InputSource.Adf) && isFeederAvailable)
                    {
                        // Zero tells the feeder to scan every page it holds, with no fixed page
                        // limit.
                        _imageScanner.FeederConfiguration.MaxNumberOfPages = 0;
                        _status = await ScanAsync(folder, ImageScannerScanSource.Feeder);

                        // && binds before ||. Any result other than AdfEmpty is returned at once,
                        // and AdfEmpty is returned when no page was scanned and there is no
                        // flatbed. What remains is AdfEmpty with either pages delivered or a
                        // flatbed available.
                        if (_status == ScanStatus.AdfEmpty && !_pageScanned && !isFlatbedAvailable || _status != ScanStatus.AdfEmpty)
                        {
                            return _status;
                        }
                        
                        // An empty feeder after at least one delivered page counts as a finished
                        // job. _pageScanned is cleared for the next call.
                        if (_pageScanned)
                        {
                            _pageScanned = false;
                            _status = ScanStatus.OK;
                            return _status;
                        }
                    }

                    // Reached when the source is not Adf, when there is no feeder, or when the
                    // feeder was empty with nothing scanned and a flatbed exists.
                    if (isFlatbedAvailable)
                    {
                        return await ScanAsync(folder, ImageScannerScanSource.Flatbed);
                    }

                    Logging.Write("Error:  neither feeder or flatbed supported??");
                    // This return does not change _status, so it keeps the GeneralFailure set at
                    // the start.
                    return ScanStatus.GeneralFailure;
                }
                catch (OperationCanceledException)
                {
                    // Thrown when CancelScan cancels the token that ScanAsync passes to AsTask.
                    _status = ScanStatus.Canceled;

                }
                catch (Exception ex)
                {
                    Logging.WriteException(ex);
                    _status = MapWIAHRESULT(ex.HResult);
                }
            }

            return _status;
        }

        /// <summary>
        /// Each call gets a fresh token and a cleared _pageScanned. The result is _status, which
        /// AddFiles may have changed during the scan, for example to OutOfMemoryError.
        /// </summary>
        private async Task<ScanStatus> ScanAsync(StorageFolder folder, ImageScannerScanSource src)
        {
            _status = ScanStatus.OK;
            using (new Logging(this))
            {
                _cancellationTokenSource = new System.Threading.CancellationTokenSource();
                _pageScanned = false;
                var operation = _imageScanner.ScanFilesToFolderAsync(src, folder);

                // ScanProgress receives each progress report and passes new files to AddFiles.
                operation.Progress = ScanProgress;

                // When the token is cancelled this throws OperationCanceledException, which leaves
                // this method and is caught in ScanToFolderAsync.
                var result = await operation.AsTask(_cancellationTokenSource.Token);

                // Returns at once if AddFiles set an error during the scan, without waiting for
                // pages that are still outstanding.
                if (_status != ScanStatus.OK)
                {
                    return _status;
                }

                // A feeder run that completes with no files in its final result is reported as
                // AdfEmpty. ScanToFolderAsync then uses _pageScanned to decide between success and
                // the flatbed.
                if ((src == ImageScannerScanSource.Feeder) && (operation.Status == Windows.Foundation.AsyncStatus.Completed) && (result.ScannedFiles.Count == 0))
                {
                    while (_processedPageCount < _pageCount)
                    {
                        await System.Threading.Tasks.Task.Delay(10);
                    }

                    _status = ScanStatus.AdfEmpty;
                    return _status;
                }

                // Polls every 10 ms until all counted pages are handled. For example, a progress
                // report of 2 files raises _pageCount from 1 to 3, and after AddFiles finishes
                // both pages _processedPageCount is also 3.
                while (_processedPageCount < _pageCount)
                {
                    await System.Threading.Tasks.Task.Delay(10);
                }

                return _status;
            }
        }

        /// <summary>
        /// Reads the operation's current result. If that read is cancelled, the result stays null
        /// and no files are handled.
        /// </summary>
        private void ScanProgress(Windows.Foundation.IAsyncOperationWithProgress<ImageScannerScanResult, uint> operation, uint numberOfScannedFiles)
        {
            using (new Logging(this))
            {
                ImageScannerScanResult result = null;
                try
                {
                    result = operation.GetResults();
                }
                catch (OperationCanceledException)
                {
                    Logging.Write("Scan Cancelled in ScanProgress handler");
                }

                if ((result != null) && (result.ScannedFiles.Count > 0) )
                {
                    if (PageAdded != null)
                    {
                        // The count is raised before AddFiles runs because AddFiles is async void
                        // and returns to this handler at its first await. The wait loops in
                        // ScanAsync depend on the count already being raised.
                        _pageCount += result.ScannedFiles.Count;
                        Logging.Write("Scan Progress {0} files to process", result.ScannedFiles.Count);
                        AddFiles(result.ScannedFiles);
                        Logging.Write("Status {0}", operation.Status.ToString());
                    }
                }
                Logging.Write("Done with ScanProgress handler");
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. Progress is seen only through the two page
        /// counters, _pageScanned and _status. Each source file is deleted once it has been
        /// handled.
        /// </summary>
        private async void AddFiles(IReadOnlyList<StorageFile> files)
        {
            using (new Logging(this))
            {
                for (var lp = 0; lp < files.Count; lp++)
                {
                    // Creates the destination under a random image name in the local folder, with
                    // a unique name generated on collision.
                    StorageFile tempFile =
                        await
                            ApplicationData.Current.LocalFolder.CreateFileAsync(ImageTools.GetRandomImageFilename(),
                                CreationCollisionOption.GenerateUniqueName);

                    // Only an exact ".bmp" file type is converted. Every other type is copied as
                    // it is.
                    if (files[lp].FileType == ".bmp")
                    {
                        var status = await ImageTools.ConvertToJpeg(files[lp], tempFile, _settings.Compression);
                        if (status != ImageTools.ImageConvertStatus.Success)
                        {
                            // On a failed conversion, both the empty destination and the source
                            // are removed, so nothing is left for that page.
                            await tempFile.DeleteAsync();
                            await files[lp].DeleteAsync();
                            Logging.Write(
                                "Failed to process file from WIA... either invalid file from paper issues, or out of memory.");
                            if (status == ImageTools.ImageConvertStatus.OutOfMemory)
                            {
                                _status = ScanStatus.OutOfMemoryError;
                                // Lowering the expected count by this page and the ones left
                                // unprocessed keeps the wait loops in ScanAsync from spinning
                                // forever.
                                _pageCount -= files.Count - lp;
                                return;
                            }
                            // The failed page is dropped from the expected count and the loop
                            // continues. For example, if the second of three files fails this way,
                            // two pages are delivered and both counters still end up equal.
                            _pageCount--;
                            continue;
                        }
                        Logging.Write("Converted page {0}", lp);
                    }
                    else
                    {
                        // Overwrites the empty destination file with the source contents.
                        await files[lp].CopyAndReplaceAsync(tempFile);
                    }

                    // Invoked without a null check. ScanProgress only calls AddFiles when a
                    // handler was attached at that moment.
                    PageAdded(this, tempFile);
                    Logging.Write("Added page {0}", lp);
                    await files[lp].DeleteAsync();

                    _processedPageCount++;
                    _pageScanned = true;
                }
            }
        }

        /// <summary>
        /// Fills _scanCaps for the flatbed and then the feeder. The color and grey format lists are
        /// always the same two entries. When both sources exist, the feeder branch replaces
        /// dataTypes, so the feeder's color modes are the ones kept.
        /// </summary>
        protected void GetCapabilities()
        {
            using (new Logging(this))
            {
                _scanCaps.colorDataFormats = new List<DataFormat> {DataFormat.Raw, DataFormat.JPG};
                _scanCaps.greyDataFormats = new List<DataFormat> {DataFormat.Raw, DataFormat.JPG};

                if (_imageScanner.IsScanSourceSupported(ImageScannerScanSource.Flatbed) == true)
                {
                    _scanCaps.hasFlatbed = true;
                    _scanCaps.dataTypes = new List<DataType>();
                    if (_imageScanner.FlatbedConfiguration.IsColorModeSupported(ImageScannerColorMode.Color) == true)
                    {
                        _scanCaps.dataTypes.Add(DataType.Color);
                    }
                    if (_imageScanner.FlatbedConfiguration.IsColorModeSupported(ImageScannerColorMode.Grayscale) == true)
                    {
                        _scanCaps.dataTypes.Add(DataType.Gray);
                    }
                    // Converts the device's scan area to extents by multiplying by 300 and
                    // truncating. For example, 8.5 by 11.69 gives 2550 by 3507.
                    _scanCaps.extFlatbed = new Extent
                    {
                        minX = (int) (_imageScanner.FlatbedConfiguration.MinScanArea.Width*300),
                        minY = (int) (_imageScanner.FlatbedConfiguration.MinScanArea.Height*300),
                        maxX = (int) (_imageScanner.FlatbedConfiguration.MaxScanArea.Width*300),
                        maxY = (int) (_imageScanner.FlatbedConfiguration.MaxScanArea.Height*300)
                    };

                    // The flatbed is left in color mode after probing. SetScannerParameters sets
                    // its own color mode later.
                    _imageScanner.FlatbedConfiguration.ColorMode = ImageScannerColorMode.Color;
                    _scanCaps.supportedFlatbedResolutions = new List<Res>();
                    // Probes each candidate resolution by setting it and reading back the
                    // resolution the device actually uses. Only distinct actual pairs are
                    // recorded, as judged by Res equality, so a value the device rounds to one
                    // already listed adds nothing. A rejected value is logged and skipped.
                    foreach (var resval in DataModel.ScanSettingsModel.GlassResolutionCollection)
                    {
                        try
                        {
                            var resolution = new ImageScannerResolution
                            {
                                DpiX = resval,
                                DpiY = resval
                            };
                            _imageScanner.FlatbedConfiguration.DesiredResolution = resolution;

                            var tmpres = _imageScanner.FlatbedConfiguration.ActualResolution;

                            var supportedRes = new Res
                            {
                                x = (int) tmpres.DpiX,
                                y = (int) tmpres.DpiY
                            };

                            if (!_scanCaps.supportedFlatbedResolutions.Contains(supportedRes))
                            {
                                _scanCaps.supportedFlatbedResolutions.Add(supportedRes);
                            }

                        }
                        catch (Exception)
                        {
                            Logging.Write($"Flatbed resolution {resval} not supported");
                        }
                    }
                }
                if (_imageScanner.IsScanSourceSupported(ImageScannerScanSource.Feeder) == true)
                {
                    _scanCaps.hasAdf = true;
                    _scanCaps.dataTypes = new List<DataType>();
                    if (_imageScanner.FeederConfiguration.IsColorModeSupported(ImageScannerColorMode.Color) == true)
                    {
                        _scanCaps.dataTypes.Add(DataType.Color);
                    }
                    if (_imageScanner.FeederConfiguration.IsColorModeSupported(ImageScannerColorMode.Grayscale) == true)
                    {
                        _scanCaps.dataTypes.Add(DataType.Gray);
                    }

                    _scanCaps.extAdfSensor = new Extent
                    {
                        minX = (int) (_imageScanner.FeederConfiguration.MinScanArea.Width*300),
                        minY = (int) (_imageScanner.FeederConfiguration.MinScanArea.Height*300),
                        maxX = (int) (_imageScanner.FeederConfiguration.MaxScanArea.Width*300),
                        maxY = (int) (_imageScanner.FeederConfiguration.MaxScanArea.Height*300)
                    };
                    // The input tray extent is copied from the sensor extent.
                    _scanCaps.extAdfInputTray = _scanCaps.extAdfSensor;
                    // When the feeder cannot scan duplex, duplexSupport is left unchanged.
                    if (_imageScanner.FeederConfiguration.CanScanDuplex)
                    {
                        _scanCaps.duplexSupport = AdfDuplexType.duplexMechanical;
                    }

                    _scanCaps.supportedAdfResolutions = new List<Res>();
                    // Uses the same probe as the flatbed loop, but with the feeder's candidate
                    // list and configuration.
                    foreach (var resval in DataModel.ScanSettingsModel.AdfResolutionCollection)
                    {
                        try
                        {
                            var resolution = new ImageScannerResolution
                            {
                                DpiX = resval,
                                DpiY = resval
                            };

                            _imageScanner.FeederConfiguration.DesiredResolution = resolution;

                            var tmpres = _imageScanner.FeederConfiguration.ActualResolution;

                            var supportedRes = new Res
                            {
                                x = (int) tmpres.DpiX,
                                y = (int) tmpres.DpiY
                            };

                            if (!_scanCaps.supportedAdfResolutions.Contains(supportedRes))
                            {
                                _scanCaps.supportedAdfResolutions.Add(supportedRes);
                            }
                        }
                        catch (Exception)
                        {
                            Logging.Write($"Feeder resolution {resval} not supported");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the device lookup to a Task so that InitAsync can run it through TimeoutTask.
        /// </summary>
        private Task<ImageScanner> LoadImageScannerAsync()
        {
            return ImageScanner.FromIdAsync(_deviceId).AsTask();
        }
    }
}
