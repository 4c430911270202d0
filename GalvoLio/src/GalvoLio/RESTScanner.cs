/*
 * Drives a network scanner through LEDM resources over HTTP. It reads the capabilities once,
 * negotiates settings, then creates a scan job, polls it page by page and saves each page's image
 * to a file. FromIPAddress builds the object and runs InitAsync, which reads ScanCaps and fills
 * _scanCaps and the gray rendering list. SetScannerParameters must succeed next, because it stores
 * the device-confirmed settings that ScanToFileAsync posts when page 1 starts a job. Later pages
 * reuse the job path in _jobId, and CancelScan shares that path and the _cancelflag the scan loop
 * checks. Most request failures are caught and returned as ScanStatus values rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using APIHelperInterface;
using System.IO;
using Windows.Storage;
using WelreVik;
using GalvoLio.Utils;


namespace GalvoLio
{
    /// <summary>
    /// Outside subclasses, instances come only from FromIPAddress, because the constructor is
    /// protected. One instance tracks a single current job through _jobId and _cancelflag.
    /// </summary>
    public class RESTScanner : LEDMHelper, IScanner
    {
        /// <summary>
        /// Filled field by field by MapLEDMCapabilities during InitAsync and exposed through
        /// ScannerCapabilities. Until then it holds default values.
        /// </summary>
        protected ScannerCaps _scanCaps;
        /// <summary>
        /// Starts as a blank ScannerParameters from the constructor. After a successful
        /// SetScannerParameters it holds the settings with the device-reported resolution, origin
        /// and size. ScanToFileAsync reads Source and AdfMode from it.
        /// </summary>
        protected ScannerParameters _settings;
        /// <summary>
        /// Request body for the job POST on page 1. It carries the device-echoed resolution, origin
        /// and size from the BufferInfo reply rather than the caller's values.
        /// </summary>
        protected LEDM.ScanSettings _finalRESTSettings;
        /// <summary>
        /// Value of the Location header from the job POST, used as the request path for every later
        /// job GET and the cancel PUT. Null or empty means no job has been created yet.
        /// </summary>
        protected string _jobId;
        /// <summary>
        /// Raw capability document from the ScanCaps GET. InitAsync returns InvalidParameter when
        /// it comes back null.
        /// </summary>
        protected LEDM.ScanCaps _ledmScanCaps;
        /// <summary>
        /// Set by CancelScan, and by ScanToFileAsync when the device reports the job Canceled.
        /// ScanToFileAsync checks it before starting, around each poll and before returning.
        /// </summary>
        protected bool _cancelflag;
        /// <summary>
        /// Gray rendering modes gathered from Gray8 color entries. ConvertScanSettingsToREST picks
        /// from this list and falls back to its first element, so a gray scan needs at least one
        /// entry.
        /// </summary>
        protected List<LEDM.GrayRendering> _grayRenderings = new List<LEDM.GrayRendering>();
        /// <summary>
        /// Passes null as the base's second argument. The three serns entries bind the xsi, ledm
        /// and scan prefixes to their namespace URIs for the LEDM documents.
        /// </summary>
        protected RESTScanner(string ipAddr, IAPIHelper apiHelper) : base(ipAddr, null, apiHelper)
        {
            using (Logging x = new Logging(this)) { 
            _settings = new ScannerParameters();
            _finalRESTSettings = new LEDM.ScanSettings();
            serns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            serns.Add("ledm", "http://www.hp.com/schemas/imaging/con/ledm/2007/09/21");
            serns.Add("scan", "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19");
            }
        }

        public bool SupportsAsyncFolderTransfer()
        {
            return false;
        }

        public async Task<ScanStatus> ScanToFolderAsync(StorageFolder folder)
        {
            return ScanStatus.OK;
        }

        /// <summary>
        /// Creates a scan device object and performs other required initialization
        /// </summary>
        /// <param name="ipAddr">IP address of the device</param>
        /// <param name="apiHelper">Appropriate IAPIHelper derived object for the host OS</param>
        /// <returns>The Scanner object and status</returns>
        public static async Task<Tuple<IScanner, ScanStatus>> FromIPAddress(string ipAddr, IAPIHelper apiHelper)
        {
            RESTScanner scanner;
            ScanStatus status;

            scanner = new RESTScanner(ipAddr, apiHelper);
            // A failed InitAsync discards the scanner and returns a null scanner paired with the
            // failure status, so callers must check the status before using the first item.
            if ((status = (await scanner.InitAsync())) != ScanStatus.OK)
            {
                return new Tuple<IScanner, ScanStatus>(null, status);
            }
            return new Tuple<IScanner, ScanStatus>(scanner, status);
        }

        /// <summary>
        /// InitAsync - initializes the scanner object by querying the device
        /// </summary>
        /// <returns>ScanStatus</returns>
        protected async Task<ScanStatus> InitAsync()
        {
            using (Logging x = new Logging(this))
            {
                try
                {
                    // A thrown exception lands in the catch and yields ScanUnreachable. A reply
                    // that deserializes to null yields InvalidParameter instead, so the two
                    // statuses tell a dead link from an unusable answer.
                    _ledmScanCaps = (LEDM.ScanCaps)await PerformLEDM("GET", typeof(LEDM.ScanCaps), null, null, "ledm:hpLedmScanJobManifest", "ScanCaps", "/Scan/ScanCaps", apiHelper_.StandardTimeout);
                    if (_ledmScanCaps == null)
                    {
                        return ScanStatus.InvalidParameter;
                    }
                    // Must run before SetScannerParameters, since ConvertScanSettingsToREST
                    // depends on the gray renderings this collects.
                    MapLEDMCapabilities();
                    return ScanStatus.OK;
                }
                catch (Exception exc)
                {
                    Logging.WriteException(exc);
                    return ScanStatus.ScanUnreachable;
                }
            }
        }

        public async Task<bool> IsAdfLoaded()
        {
            using (Logging x = new Logging(this))
            {
                bool loaded = false;

                try
                {
                    // A null status or a thrown exception both leave the result false, so false
                    // means either no paper in the feeder or no usable answer.
                    LEDM.ScanStatus status = await GetScannerStatus(apiHelper_.StandardTimeout);
                    if(status != null)
                    {
                        if(status.AdfState == LEDM.AdfState.Loaded)
                        {
                            loaded = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logging.WriteException(exc);
                }

                return loaded;
            }
        }

        public ScannerCaps ScannerCapabilities
        {
            get
            {
                return _scanCaps;
            }
        }

        /// <summary>
        /// CancelScan - sends cancel to stop the scanner
        /// </summary>
        /// <returns>ScanStatus</returns>
        public async Task<ScanStatus> CancelScan()
        {
            using (Logging x = new Logging(this))
            {
                string lastId;

                // The flag is raised before the job check, so a scan loop that is polling, or
                // about to start, stops at its next check even when no PUT is sent.
                _cancelflag = true;
                // With no job created yet there is nothing to cancel on the device, so the call
                // reports OK.
                if (String.IsNullOrEmpty(_jobId))
                {
                    return ScanStatus.OK;
                }
                lastId = _jobId;
                try
                {
                    // Cancellation is a PUT of a Job document with state Canceled and category
                    // Scan to the job's own path. No response type is requested.
                    LEDM.Job job = new LEDM.Job();
                    job.JobState = LEDM.JobJobState.Canceled;
                    job.JobCategory = LEDM.JobJobCategory.Scan;
                    await PerformLEDM("PUT", null, job, typeof(LEDM.Job), null, null, lastId, apiHelper_.StandardTimeout);
                }
                catch (Exception exc)
                {
                    _jobId = lastId;
                    Logging.WriteException(exc);
                    // A failed PUT reports ScanUnreachable, but _cancelflag stays set, so the scan
                    // loop still stops locally.
                    return ScanStatus.ScanUnreachable;
                }
            }
            return ScanStatus.OK;
        }

        /// <summary>
        /// GetScannerStatus - gets the LEDM.ScanStatus object for the current job
        /// </summary>
        /// <param name="timeout">Override default timeout for request</param>
        /// <returns>LEDM.ScanStatus</returns>
        protected async Task<LEDM.ScanStatus> GetScannerStatus(int timeout)
        {
            using (Logging x = new Logging(this))
            {
                try
                {
                    // Exceptions become a null return. IsAdfLoaded tests for it; in GetScanStatus
                    // a null status makes the state lookup throw inside its try, which then
                    // returns ScanUnreachable.
                    return (LEDM.ScanStatus)await PerformLEDM("GET", typeof(LEDM.ScanStatus), null, null, "ledm:hpLedmScanJobManifest", "Status", "/Scan/Status", timeout);
                }
                catch (Exception exc)
                {
                    Logging.WriteException(exc);
                    return null;
                }
            }
        }

        /// <summary>
        /// SetScannerParameters - sends scan settings to the device and receives the buffer parameters
        /// </summary>
        /// <param name="settings">ScannerParameters settings</param>
        /// <returns>ScanStatus</returns>
        public async Task<ScanStatus> SetScannerParameters(ScannerParameters settings)
        {
            using (Logging x = new Logging(this))
            {
                try
                {
                    if (!ValidateSettings(settings))
                    {
                        return ScanStatus.InvalidParameter;
                    }
                    // Builds the request from the caller's settings plus the gray rendering chosen
                    // from the device capabilities.
                    LEDM.ScanSettings RESTSettings = ConvertScanSettingsToREST(settings);
                    LEDM.BufferInfo bufferInfo;
                    try
                    {
                        // The device answers the PUT with a BufferInfo whose ScanSettings hold the
                        // values it will actually use.
                        bufferInfo = (LEDM.BufferInfo)await PerformLEDM("PUT", typeof(LEDM.BufferInfo), RESTSettings, typeof(LEDM.ScanSettings), "ledm:hpLedmScanJobManifest", "BufferInfo", "/Scan/BufferInfo", apiHelper_.StandardTimeout);
                    }
                    catch (Exception exc)
                    {
                        Logging.WriteException(exc);
                        return ScanStatus.ScanUnreachable;
                    }
                    // Only one retry is made, and only when a gray rendering was sent. A color
                    // request with a null reply goes straight to InvalidParameter.
                    if (bufferInfo == null && RESTSettings.GrayRenderingSpecified)
                    {
                        // Most likely the device doesn't like the chosen grayRendering so try again with NTSC
                        RESTSettings.GrayRendering = LEDM.GrayRendering.NTSC;
                        try
                        {
                            bufferInfo = (LEDM.BufferInfo)await PerformLEDM("PUT", typeof(LEDM.BufferInfo), RESTSettings, typeof(LEDM.ScanSettings), "ledm:hpLedmScanJobManifest", "BufferInfo", "/Scan/BufferInfo", apiHelper_.StandardTimeout);
                        }
                        catch (Exception exc)
                        {
                            Logging.WriteException(exc);
                            return ScanStatus.ScanUnreachable;
                        }
                    }
                    // A null reply after the optional retry means the device rejected the
                    // settings.
                    if (bufferInfo == null)
                    {
                        return ScanStatus.InvalidParameter;
                    }
                    Res resolution;
                    // TryParse leaves 0 when the device string is null or not a number, so a bad
                    // field becomes 0 rather than an error. For example, "300" gives 300 and an
                    // empty string gives 0.
                    Int32.TryParse(bufferInfo.ScanSettings.XResolution, out resolution.x);
                    Int32.TryParse(bufferInfo.ScanSettings.YResolution, out resolution.y);
                    settings.Resolution = resolution;
                    Int32 value;
                    // One scratch variable serves all four fields. Each TryParse overwrites it,
                    // even with 0 on failure, so no value carries over from the previous field.
                    Int32.TryParse(bufferInfo.ScanSettings.XStart, out value);
                    settings.XStart = value;
                    Int32.TryParse(bufferInfo.ScanSettings.YStart, out value);
                    settings.YStart = value;
                    Int32.TryParse(bufferInfo.ScanSettings.Width, out value);
                    settings.Width = value;
                    Int32.TryParse(bufferInfo.ScanSettings.Height, out value);
                    settings.Height = value;

                    // Because some printers ignore some parameters we store the original
                    // parameters and then update it with what the printer says it used.
                    // This corrects the UI.

                    RESTSettings.XResolution = bufferInfo.ScanSettings.XResolution;
                    RESTSettings.YResolution = bufferInfo.ScanSettings.YResolution;
                    RESTSettings.XStart = bufferInfo.ScanSettings.XStart;
                    RESTSettings.YStart = bufferInfo.ScanSettings.YStart;
                    RESTSettings.Width = bufferInfo.ScanSettings.Width;
                    RESTSettings.Height = bufferInfo.ScanSettings.Height;
                    // This object, not the caller's original request, is what ScanToFileAsync
                    // POSTs when a job starts. A later successful SetScannerParameters call
                    // replaces it.
                    _finalRESTSettings = RESTSettings;
                    _settings = settings;
                    return ScanStatus.OK;
                }
                catch (Exception exc)
                {
                    // Anything thrown outside the two PUT blocks, for example while converting the
                    // settings or reading BufferInfo fields, is also reported as ScanUnreachable.
                    Logging.WriteException(exc);
                    return ScanStatus.ScanUnreachable;
                }
            }
        }

        /// <summary>
        /// CalcQFactor
        /// </summary>
        /// <param name="resolution">X scan resolution</param>
        /// <param name="compression">Compression setting</param>
        /// <returns>JPEG quality factor</returns>
        internal static int CalcQFactor(int resolution, CompressionAmount compression)
        {
            // Higher compression gives a larger factor, and within each level a higher X
            // resolution raises it. Thresholds are inclusive: Medium gives 5 at 300 and 8 at 301,
            // High gives 10 at 150, Low gives 3 at 600, and any other compression value gives 5.
            switch (compression)
            {
                case CompressionAmount.Low:
                    if (resolution <= 300)
                    {
                        return 1;
                    }
                    return 3;
                case CompressionAmount.Medium:
                    if (resolution <= 200)
                    {
                        return 3;
                    }
                    if (resolution <= 300)
                    {
                        return 5;
                    }
                    return 8;
                case CompressionAmount.High:
                    if (resolution <= 100)
                    {
                        return 8;
                    }
                    if (resolution <= 200)
                    {
                        return 10;
                    }
                    return 15;
                default:
                    return 5;
            }
        }

        /// <summary>
        /// GetFinalScanParameters - gets actual parameters that will be used for the scan
        /// </summary>
        /// <returns>ScannerParameters</returns>
        public ScannerParameters GetFinalScanParameters
        {
            // Before SetScannerParameters succeeds, this returns the blank parameters created by
            // the constructor.
            get
            {
                return _settings;
            }
        }

        /// <summary>
        /// Scan - scans images based on parameters sent with prior call to SetScannerParameters
        /// </summary>
        /// <param name="outFile">StorageFile object specifying where to write the scanned image</param>
        /// <param name="pageCount">Page count to discern the first scanned image from subsequent ones</param>
        /// <returns>ScanStatus</returns>
        public async Task<ScanStatus> Scan(StorageFile outFile, int pageCount)
        {
            using (Logging x = new Logging(this))
            {
                // Only adds a logging scope around ScanToFileAsync.
                return await ScanToFileAsync(outFile, pageCount);
            }
        }

        /// <summary>
        /// ScanToFileAsync - protected helper to have the device scan an image
        /// </summary>
        /// <param name="outputFile">StorageFile where the scanned image should be written</param>
        /// <param name="pageCount">Page count to discern the first scanned image from subsequent ones</param>
        /// <returns>ScanStatus</returns>
        protected async Task<ScanStatus> ScanToFileAsync(StorageFile outputFile, int pageCount)
        {
            using (Logging x = new Logging(this))
            {
                // Set only when the job shows no pending page after the download. It decides
                // between OK and MorePagesAvailable.
                bool scanFinished = false;
                Stream stream = null;

                // A cancel requested between pages ends the call before any request is sent.
                if (_cancelflag)
                {
                    return ScanStatus.Canceled;
                }
                // Only the first page creates a device job. Later pages reuse _jobId and just poll
                // it for the next page, so pageCount must be 1 on the first call for a job.
                if (pageCount == 1)
                {
                    APIHelperInterface.IWebResponse response;
                    try
                    {
                        // The POST body is _finalRESTSettings, so SetScannerParameters must have
                        // succeeded first; otherwise the body is the empty settings object from
                        // the constructor.
                        response = (await LEDMRequest("POST", "ledm:hpLedmScanJobManifest", "ScanJob", "/Scan/Jobs", _finalRESTSettings, typeof(LEDM.ScanSettings), apiHelper_.StandardTimeout));
                        using (response)
                        {
                            // Only 201 Created counts as success; any other code, even another
                            // 2xx, fails the scan.
                            if(response.StatusCode != System.Net.HttpStatusCode.Created)
                            {
                                return ScanStatus.ScanCommunicationFailed;
                            }
                            // The job path comes from the Location header and is used unchanged as
                            // the path of every later job request.
                            _jobId = response.Headers["Location"];
                        }
                    }
                    catch (Exception exc)
                    {
                        Logging.WriteException(exc);
                        return ScanStatus.ScanCommunicationFailed;
                    }
                }
                LEDM.ScanJob scanJob = null;
                LEDM.Job job = null;
                // Polls every 200 ms with no overall limit. It ends only on cancellation, a page
                // ready to upload, a job state other than Processing, or a returned error. Each
                // pass re-reads the whole job.
                for (; ;)
                {
                    try
                    {
                        if (_cancelflag)
                        {
                            break;
                        }
                        job = (LEDM.Job)await PerformLEDM("GET", typeof(LEDM.Job), null, null, null, null, _jobId, apiHelper_.StandardTimeout);
                        // The flag is checked again after the GET because CancelScan can run while
                        // the request is awaited.
                        if (_cancelflag)
                        {
                            break;
                        }
                        if (job != null)
                        {
                            // The scan-specific part sits in the job's Any elements, and
                            // GetAnyElement extracts the ScanJob from them.
                            scanJob = (LEDM.ScanJob)GetAnyElement(job.Any, typeof(LEDM.ScanJob));
                            Logging.Write("JobState={0}, PreScanPage={1}", job.JobState.ToString(), scanJob.PreScanPage != null ? scanJob.PreScanPage.PageState.ToString() : "null");
                            // A PreScanPage in state ReadyToUpload is the signal to download.
                            // scanJob keeps that page's BinaryURL for the step after the loop.
                            if (scanJob.PreScanPage != null && scanJob.PreScanPage.PageState == LEDM.PageState.ReadyToUpload)
                            {
                                break;
                            }
                            // A job canceled on the device side may hide an ADF or device error.
                            // CheckCancelForAdforScanError turns the current scanner state into
                            // either that error or Canceled.
                            if (job.JobState == LEDM.JobJobState.Canceled)
                            {
                                return await CheckCancelForAdforScanError();
                            }
                            if (scanJob.PostScanPage != null && scanJob.PostScanPage.PageState == LEDM.PageState.CanceledByDevice)
                            {
                                return await CheckCancelForAdforScanError();
                            }
                            // Any job state other than Processing also leaves the loop. The
                            // download below then runs only if a PreScanPage is present.
                            if (job.JobState != LEDM.JobJobState.Processing)
                            {
                                break;
                            }
                            // While processing, a device that is idle or busy (ScanInUse) keeps
                            // polling; any other device status ends the scan.
                            ScanStatus deviceStatus = await GetScanStatus();
                            if(deviceStatus != ScanStatus.OK && deviceStatus != ScanStatus.MorePagesAvailable && deviceStatus != ScanStatus.ScanInUse)
                            {
                                return deviceStatus;
                            }
                        }
                        else
                        {
                            return ScanStatus.ScanCommunicationFailed;
                        }
                    }
                    catch (Exception exc)
                    {
                        Logging.WriteException(exc);
                        return ScanStatus.ScanCommunicationFailed;
                    }
                    // The delay runs only after a Processing pass that found no page ready and no
                    // error.
                    await Task.Delay(200);
                }
                // A cancel seen in the loop also sends the device cancel PUT before reporting
                // Canceled.
                if (_cancelflag)
                {
                    await CancelScan();
                    return ScanStatus.Canceled;
                }
                try
                {
                    // With no pending page, nothing is downloaded and the code goes straight to
                    // re-reading the job.
                    if (scanJob != null && scanJob.PreScanPage != null)
                    {
                        Logging.Write("Starting image download");
                        // The image is fetched from the page's BinaryURL with LongTimeout rather
                        // than the StandardTimeout used for job and status reads.
                        stream = (await PerformLEDMAsStream("GET", null, null, null, null, scanJob.PreScanPage.BinaryURL, apiHelper_.LongTimeout));
                        if (stream != null)
                        {
                            // The job is read again after the stream opens, so a cancel that
                            // arrived during the wait is honored before the output file is opened.
                            // In that case the stream is disposed and nothing is written.
                            job = (LEDM.Job)await PerformLEDM("GET", typeof(LEDM.Job), null, null, null, null, _jobId, apiHelper_.StandardTimeout);
                            if (job != null && job.JobState == LEDM.JobJobState.Canceled)
                            {
                                stream.Dispose();
                                return ScanStatus.Canceled;
                            }
                            // The reader copies 1024-byte chunks until ReadBytes returns an empty
                            // array at the end of the stream.
                            using (Stream outputStream = await outputFile.OpenStreamForWriteAsync())
                            {
                                using (stream)
                                {
                                    using (BinaryReader reader = new BinaryReader(stream))
                                    {
                                        byte[] buffer;
                                        while ((buffer = reader.ReadBytes(1024)) != null && buffer.Length > 0)
                                        {
                                            outputStream.Write(buffer, 0, buffer.Length);
                                        }
                                    }
                                }
                            }
                            Logging.Write("Finished image download");
                        }
                    }
                    // This read gives the job state after the download, which decides whether more
                    // pages follow.
                    job = (LEDM.Job)await PerformLEDM("GET", typeof(LEDM.Job), null, null, null, null, _jobId, apiHelper_.StandardTimeout);
                }
                catch (Exception exc)
                {
                    Logging.WriteException(exc);
                    return ScanStatus.ScanCommunicationFailed;
                }
                if (job != null)
                {
                    scanJob = (LEDM.ScanJob)GetAnyElement(job.Any, typeof(LEDM.ScanJob));
                    // No page left in PreScanPage after the download means the job has no further
                    // page, so the scan is complete.
                    if(scanJob.PreScanPage == null)
                    {
                        scanFinished = true;
                    }
                    // A device-side cancel seen here goes through the same flag. It both skips
                    // image post-processing and triggers the cancel PUT below.
                    if (job.JobState == LEDM.JobJobState.Canceled)
                    {
                        _cancelflag = true;
                    }
                    int totalLines = Convert.ToInt32(scanJob.PostScanPage.TotalLines);
                    // Header patching (flatbed scans only) and rotation run for scans that
                    // produced lines and were not cancelled.
                    if (totalLines > 0 && !_cancelflag)
                    {
                        if (_settings.Source == InputSource.Flatbed)
                            await ImageTools.PatchJpegHeader(outputFile);
                        // With mechanical duplex, even page counts (2, 4, ...) are rotated 180
                        // degrees and odd ones (1, 3, ...) are left as scanned.
                        if (_settings.AdfMode == AdfDuplexType.duplexMechanical && pageCount % 2 == 0)
                        {
                            await ImageTools.RotateToFile(outputFile, 180);
                        }
                    }
                }
                else
                {
                    return ScanStatus.ScanCommunicationFailed;
                }
                // This covers both a local CancelScan and a job the device marked Canceled; either
                // way the device gets the cancel PUT.
                if (_cancelflag)
                {
                    await CancelScan();
                    return ScanStatus.Canceled;
                }
                if (scanFinished)
                {
                    return ScanStatus.OK;
                }
                // The caller is expected to call Scan again with a pageCount other than 1, which
                // skips job creation and waits for the same job's next page.
                return ScanStatus.MorePagesAvailable;
            }
        }

        /// <summary>
        /// ValidateSettings - verifies scan settings are within bounds for the device
        /// </summary>
        /// <param name="settings">ScannerParameters</param>
        /// <returns>bool</returns>
        protected bool ValidateSettings(ScannerParameters settings)
        {
            return true;
        }

        /// <summary>
        /// ConvertScanSettingsToREST - converts ScannerParameters to LEDM.ScanSettings object
        /// </summary>
        /// <param name="settings">ScannerParameters</param>
        /// <returns>LEDM.ScanSettings</returns>
        protected LEDM.ScanSettings ConvertScanSettingsToREST(ScannerParameters settings)
        {
            using (Logging x = new Logging(this))
            {
                LEDM.ScanSettings RESTSettings = new LEDM.ScanSettings();
                RESTSettings.XResolution = settings.Resolution.x.ToString();
                RESTSettings.YResolution = settings.Resolution.y.ToString();
                RESTSettings.XStart = settings.XStart.ToString();
                RESTSettings.YStart = settings.YStart.ToString();
                RESTSettings.Width = settings.Width.ToString();
                RESTSettings.Height = settings.Height.ToString();
                // Bit depth is always 8 regardless of the caller's settings. Only ContentType is
                // marked as specified here; GrayRendering gets its flag further down.
                RESTSettings.BitDepth = LEDM.BitDepth.Item8;
                RESTSettings.ContentTypeSpecified = true;
                RESTSettings.ContentType = (settings.Content == ContentType.Document ? LEDM.ContentType.Document : LEDM.ContentType.Photo);
                // Any format other than JPG is sent as the device's Printer format, the one
                // MapLEDMCapabilities reports as Raw.
                RESTSettings.Format = (settings.Format == DataFormat.JPG ? LEDM.Format.Jpeg : LEDM.Format.Printer);
                // Every data type other than Gray becomes Color, and every source other than
                // Flatbed becomes the ADF.
                RESTSettings.ColorSpace = (settings.ColorGray == DataType.Gray ? LEDM.ColorSpace1.Gray : LEDM.ColorSpace1.Color);
                RESTSettings.InputSource = (settings.Source == InputSource.Flatbed ? LEDM.InputSource.Platen : LEDM.InputSource.Adf);
                // The quality factor uses only the X resolution. For example, 300 by 600 with
                // Medium compression gives 5.
                RESTSettings.CompressionQFactor = CalcQFactor(settings.Resolution.x, settings.Compression).ToString();
                // The duplex option is attached only for ADF scans with mechanical duplex;
                // otherwise AdfOptions is left unset.
                if (RESTSettings.InputSource == LEDM.InputSource.Adf)
                {
                    if (settings.AdfMode == AdfDuplexType.duplexMechanical)
                    {
                        RESTSettings.AdfOptions = new LEDM.AdfOption[1];
                        RESTSettings.AdfOptions[0] = LEDM.AdfOption.Duplex;
                    }
                }
                // Document content prefers GrayCcd, then GrayCcdEmulated, then NTSC, then whatever
                // the device listed first. Photo content prefers NTSC, then the first listed. For
                // example, a device listing NTSC and one other mode gets NTSC either way.
                if (RESTSettings.ColorSpace == LEDM.ColorSpace1.Gray)
                {
                    if (RESTSettings.ContentType == LEDM.ContentType.Document)
                    {
                        if (_grayRenderings.Contains(LEDM.GrayRendering.GrayCcd))
                        {
                            RESTSettings.GrayRendering = LEDM.GrayRendering.GrayCcd;
                        }
                        else if (_grayRenderings.Contains(LEDM.GrayRendering.GrayCcdEmulated))
                        {
                            RESTSettings.GrayRendering = LEDM.GrayRendering.GrayCcdEmulated;
                        }
                        else if (_grayRenderings.Contains(LEDM.GrayRendering.NTSC))
                        {
                            RESTSettings.GrayRendering = LEDM.GrayRendering.NTSC;
                        }
                        else
                        {
                            RESTSettings.GrayRendering = _grayRenderings[0];    // present, but not known by this code, use it.
                        }
                    }
                    else
                    {
                        RESTSettings.GrayRendering = (_grayRenderings.Contains(LEDM.GrayRendering.NTSC) ? LEDM.GrayRendering.NTSC : _grayRenderings[0]);
                    }
                    // Setting this flag is what makes SetScannerParameters eligible for its NTSC
                    // retry.
                    RESTSettings.GrayRenderingSpecified = true;
                }
                return RESTSettings;
            }
        }

        /// <summary>
        /// MapLEDMCapabilities - RESTScanner helper object method to populate ScannerCaps fromm LEDM.ScanCaps
        /// </summary>
        protected void MapLEDMCapabilities()
        {
            using (Logging x = new Logging(this))
            {
                // Color and gray are always offered, whatever the capability document lists.
                _scanCaps.dataTypes = new List<DataType>() { DataType.Color, DataType.Gray };
                _scanCaps.hasAdf = !(_ledmScanCaps.Adf == null);
                if (_ledmScanCaps.Adf != null)
                {
                    // The ADF minimums feed both the duplex and the sensor extents; only the
                    // maximums differ between them.
                    int minX = Convert.ToInt32(_ledmScanCaps.Adf.InputSourceCaps.MinWidth);
                    int minY = Convert.ToInt32(_ledmScanCaps.Adf.InputSourceCaps.MinHeight);
                    // Duplex is reported when the ADF options include Duplex. Only then are the
                    // duplexer maximums read and the duplex extents filled.
                    _scanCaps.duplexSupport = (_ledmScanCaps.Adf.AdfOptions.Contains(LEDM.AdfOption.Duplex) ? AdfDuplexType.duplexMechanical : AdfDuplexType.simplex);
                    if (_scanCaps.duplexSupport == AdfDuplexType.duplexMechanical)
                    {
                        int maxX = Convert.ToInt32(_ledmScanCaps.Adf.AdfDuplexer.AdfDuplexMaxWidth);
                        int maxY = Convert.ToInt32(_ledmScanCaps.Adf.AdfDuplexer.AdfDuplexMaxHeight);
                        _scanCaps.extAdfDuplex.minX = minX;
                        _scanCaps.extAdfDuplex.minY = minY;
                        _scanCaps.extAdfDuplex.maxX = maxX;
                        _scanCaps.extAdfDuplex.maxY = maxY;
                    }
                    // The list is rebuilt from scratch here, so only the resolutions from the
                    // latest capability document remain.
                    _scanCaps.supportedAdfResolutions = new List<Res>();
                    foreach (LEDM.Resolution RESTRes in _ledmScanCaps.Adf.InputSourceCaps.SupportedResolutions)
                    {
                        Res resolution;
                        resolution.x = Convert.ToInt32(RESTRes.XResolution);
                        resolution.y = Convert.ToInt32(RESTRes.YResolution);
                        _scanCaps.supportedAdfResolutions.Add(resolution);
                    }
                    int adfMaxX = Convert.ToInt32(_ledmScanCaps.Adf.InputSourceCaps.MaxWidth);
                    int adfMaxY = Convert.ToInt32(_ledmScanCaps.Adf.InputSourceCaps.MaxHeight);
                    _scanCaps.extAdfSensor.minX = minX;
                    _scanCaps.extAdfSensor.minY = minY;
                    _scanCaps.extAdfSensor.maxX = adfMaxX;
                    _scanCaps.extAdfSensor.maxY = adfMaxY;
                    // The input-tray extents are set equal to the sensor extents.
                    _scanCaps.extAdfInputTray = _scanCaps.extAdfSensor;
                }
                // Platen extents and resolutions are mapped the same way as the ADF ones, with no
                // duplex case.
                _scanCaps.hasFlatbed = !(_ledmScanCaps.Platen == null);
                if (_ledmScanCaps.Platen != null)
                {
                    int platenMinX = Convert.ToInt32(_ledmScanCaps.Platen.InputSourceCaps.MinWidth);
                    int platenMinY = Convert.ToInt32(_ledmScanCaps.Platen.InputSourceCaps.MinHeight);
                    int platenMaxX = Convert.ToInt32(_ledmScanCaps.Platen.InputSourceCaps.MaxWidth);
                    int platenMaxY = Convert.ToInt32(_ledmScanCaps.Platen.InputSourceCaps.MaxHeight);
                    _scanCaps.extFlatbed.minX = platenMinX;
                    _scanCaps.extFlatbed.minY = platenMinY;
                    _scanCaps.extFlatbed.maxX = platenMaxX;
                    _scanCaps.extFlatbed.maxY = platenMaxY;
                    _scanCaps.supportedFlatbedResolutions = new List<Res>();
                    foreach (LEDM.Resolution RESTRes in _ledmScanCaps.Platen.InputSourceCaps.SupportedResolutions)
                    {
                        Res resolution;
                        resolution.x = Convert.ToInt32(RESTRes.XResolution);
                        resolution.y = Convert.ToInt32(RESTRes.YResolution);
                        _scanCaps.supportedFlatbedResolutions.Add(resolution);
                    }
                }
                // Only Color8 and Gray8 entries are used: Jpeg maps to JPG, Printer maps to Raw,
                // and other formats are skipped. A later entry of the same type replaces the
                // earlier format list, while renderings from every Gray8 entry are appended to
                // _grayRenderings, duplicates included.
                foreach (LEDM.ColorEntry colorEntry in _ledmScanCaps.ColorEntries)
                {
                    if (colorEntry.ColorType == LEDM.ColorType.Color8)
                    {
                        _scanCaps.colorDataFormats = new List<DataFormat>();
                        foreach (LEDM.Format format in colorEntry.Formats)
                        {
                            if (format == LEDM.Format.Jpeg)
                            {
                                _scanCaps.colorDataFormats.Add(DataFormat.JPG);
                            }
                            else if (format == LEDM.Format.Printer)
                            {
                                _scanCaps.colorDataFormats.Add(DataFormat.Raw);
                            }
                        }
                    }
                    if (colorEntry.ColorType == LEDM.ColorType.Gray8)
                    {
                        _scanCaps.greyDataFormats = new List<DataFormat>();
                        foreach (LEDM.Format format in colorEntry.Formats)
                        {
                            if (format == LEDM.Format.Jpeg)
                            {
                                _scanCaps.greyDataFormats.Add(DataFormat.JPG);
                            }
                            else if (format == LEDM.Format.Printer)
                            {
                                _scanCaps.greyDataFormats.Add(DataFormat.Raw);
                            }
                        }
                        foreach (LEDM.GrayRendering rendering in colorEntry.GrayRenderings)
                        {
                            _grayRenderings.Add(rendering);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// WaitForIdle - polls device every 100 ms for a timeout number of milliseconds or until
        ///               the device is idle
        /// </summary>
        /// <param name="timeout">Number of milliseconds to wait for idle</param>
        /// <returns>ScanStatus</returns>
        public async Task<ScanStatus> WaitForIdle(int timeout)
        {
            using (Logging x = new Logging(this))
            {
                ScanStatus status = ScanStatus.ScanUnreachable;
                // The deadline is wall-clock time. With a timeout of 0 the loop never runs and
                // ScanUnreachable is returned without contacting the device.
                DateTime exitTime = DateTime.Now.Add(TimeSpan.FromMilliseconds(timeout));

                while (status != ScanStatus.OK && DateTime.Now < exitTime)
                {
                    // Each poll goes through TimeoutTask with the full timeout and a callback
                    // returning ScanUnreachable. The loop stops at the first OK, and the 100 ms
                    // pause also follows that final poll.
                    status = await GalvoLio.Utils.TimeoutTask<ScanStatus>.Create(GetScanStatus, timeout, null, () => ScanStatus.ScanUnreachable, "WaitForIdle");
                    await Task.Delay(100);
                }
                return status;
            }
        }

        public async Task<ScanStatus> GetScanStatus()
        {
            using (Logging x = new Logging(this))
            {
                try
                {
                    LEDM.ScanStatus status = await GetScannerStatus(apiHelper_.LongTimeout);
                    // States missing from either table, such as a Loaded ADF under AdfError, make
                    // the dictionary lookup throw KeyNotFoundException, which the catch reports as
                    // ScanUnreachable.
                    var adfRules = new Dictionary<LEDM.AdfState, Func<ScanStatus>>            // NOTE: We need to ignore transitional states since we aren't completely done scanning
                    {
                        { LEDM.AdfState.Error, () => ScanStatus.AdfPickFailure },
                        { LEDM.AdfState.NotPresent, () => ScanStatus.AdfEmpty },
                        { LEDM.AdfState.Jammed, () => ScanStatus.AdfJammed },
                        { LEDM.AdfState.Loading, () => ScanStatus.ScanInUse },
                        { LEDM.AdfState.Feeding, () => ScanStatus.ScanInUse },
                        { LEDM.AdfState.CoverOpen, () => ScanStatus.AdfCoverOpen }
                    };

                    // For example, AdfError with AdfState Jammed gives AdfJammed. ProcessingJob or
                    // any Busy state gives ScanInUse, which the scan loop in ScanToFileAsync
                    // treats as a reason to keep polling.
                    var scannerRules = new Dictionary<LEDM.ScannerState, Func<ScanStatus>>()
                    {
                        { LEDM.ScannerState.Idle, () => ScanStatus.OK },
                        { LEDM.ScannerState.AdfError, () => adfRules[status.AdfState]() },
                        { LEDM.ScannerState.ProcessingJob, () => ScanStatus.ScanInUse },
                        { LEDM.ScannerState.Stopped, () => ScanStatus.GeneralFailure },
                        { LEDM.ScannerState.Down, () => ScanStatus.GeneralFailure },
                        { LEDM.ScannerState.BusyWarming, () => ScanStatus.ScanInUse },
                        { LEDM.ScannerState.BusyCancelling, () => ScanStatus.ScanInUse },
                        { LEDM.ScannerState.BusySettingUp, () => ScanStatus.ScanInUse },
                        { LEDM.ScannerState.BusyLoading, () => ScanStatus.ScanInUse },
                        { LEDM.ScannerState.BusyFeeding, () => ScanStatus.ScanInUse }
                    };
                    // Each lambda runs only for its matching key, so the ADF table is consulted
                    // only when the scanner reports AdfError. A null status throws here and
                    // becomes ScanUnreachable.
                    ScanStatus scanStatus = scannerRules[status.ScannerState]();
                    Logging.Write("ScanStatus = {0}", scanStatus.ToString());
                    return scanStatus;
                }
                catch (Exception exc)
                {
                    Logging.WriteException(exc);
                    return ScanStatus.ScanUnreachable;
                }
            }
        }

        /// <summary>
        /// CheckCancelForAdforScanError - workaround for possibly lost error condition in scenario
        /// where ScanJob reports cancelled, but more information may be available in the scan status
        /// </summary>
        /// <returns>Equivalent GalvoLio.ScanStatus</returns>
        public async Task<ScanStatus> CheckCancelForAdforScanError()
        {
            using (Logging l = new Logging(this))
            {
                ScanStatus retStatus;

                try
                {
                    // ADF errors and GeneralFailure pass through unchanged. Anything else becomes
                    // Canceled, including OK, ScanInUse or ScanUnreachable from GetScanStatus.
                    retStatus = await GetScanStatus();
                    switch (retStatus)
                    {
                        case ScanStatus.AdfCoverOpen:
                        case ScanStatus.AdfEmpty:
                        case ScanStatus.AdfJammed:
                        case ScanStatus.AdfPickFailure:
                        case ScanStatus.GeneralFailure:
                            break;

                        // default handles cancels that are not error states, if that happens we should return cancel

                        default:
                            retStatus = ScanStatus.Canceled;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                    retStatus = ScanStatus.ScanUnreachable;
                }
                Logging.Write("Returning status of {0}", retStatus.ToString());
                return retStatus;
            }
        }
    }
}
