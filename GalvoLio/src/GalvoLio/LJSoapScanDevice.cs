/*
 * Drives a scan over SOAP at one endpoint built from the device address. IsValid fetches the
 * scanner elements and keeps them. ScannerCapabilities and SetScannerParameters read that cached
 * copy, so IsValid must succeed first, while IsAdfLoaded and GetScanStatus fetch fresh elements
 * each time. SetScannerParameters stores a CreateScanJobRequest as the ticket, CreateScanJob posts
 * it and records the job id, RetrieveImage is repeated to fetch pages into img until the device
 * faults, and CancelScan ends the job; the job id and the cancel flag are the state these steps
 * share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using APIHelperInterface;
using SoapScan;
using WelreVik;

namespace GalvoLio
{
    /// <summary>
    /// The LJ SOAP scan service (wscn.xsd messages) that a LaserJet serves on a port of its own:
    /// GetScannerElements gives state, feeder and sources, CreateScanJob starts a job, each
    /// RetrieveImage answers with one page's JPEG, CancelJob ends the job.
    /// </summary>
    public class LJSoapScanDevice : SoapScanDevice
    {
        private const int LJ_SOAP_PORT = 8289;
        private const string LJ_SOAP_PATH = "/wscn";
        private const string WSCN = "http://tempuri.org/wscn.xsd";
        private const int MIN_JPEG_QUALITY = 1;
        private const int MAX_JPEG_QUALITY = 100;

        /// <summary>
        /// Cached by IsValid. It is null before that call or after a failed fetch, and then
        /// capabilities report no sources and every parameter set is rejected.
        /// </summary>
        private ScanElements _elements;
        /// <summary>0 means there is no job.</summary>
        private int jobId_ = 0;

        public LJSoapScanDevice(string address, IAPIHelper apiHelper) : base(apiHelper)
        {
            using (new Logging(this))
            {
                this.url_ = "http://" + address + ":" + LJ_SOAP_PORT + LJ_SOAP_PATH;
                // The serializer in SoapBase.SerializeEnvelope uses these prefixes, so the
                // envelope's elements carry soap, wsa and wscn prefixes.
                this.serns.Add("soap", "http://www.w3.org/2003/05/soap-envelope");
                this.serns.Add("wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                this.serns.Add("wscn", WSCN);
            }
        }

        /// <summary>
        /// Each message gets a fresh random MessageID and an Action made of the wscn namespace, a
        /// slash and the operation name, addressed To the endpoint URL.
        /// </summary>
        private Envelope CreateEnvelope(string action)
        {
            return new Envelope
            {
                body = new Body(),
                header = new Header { To = url_, Action = WSCN + "/" + action, MessageID = "urn:uuid:" + Guid.NewGuid() }
            };
        }

        private async Task<ScanElements> GetScannerElements()
        {
            using (new Logging(this))
            {
                try
                {
                    Envelope env = CreateEnvelope("GetScannerElements");
                    env.body.GetScannerElements = new GetScannerElements();
                    using (IWebResponse response = await SoapPost(env, apiHelper_.StandardTimeout))
                    {
                        // A reply that is not OK, no answer (null) or an exception all end in
                        // null, which callers read as an invalid or unreachable scanner.
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                            return DeserializeResponseEnvelope(response).body.ScanElements;
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }
                return null;
            }
        }

        /// <summary>
        /// Reads and keeps the scan elements; the capabilities and the job settings come from them.
        /// </summary>
        public override async Task<bool> IsValid()
        {
            _elements = await GetScannerElements();
            return _elements != null;
        }

        public override async Task<bool> IsAdfLoaded()
        {
            ScanElements elements = await GetScannerElements();
            // The feeder counts as loaded only when the device lists a feeder and reports it
            // loaded; a failed fetch gives false.
            return elements != null && elements.Adf != null && elements.AdfLoaded;
        }

        public override ScannerCaps ScannerCapabilities
        {
            get
            {
                // Without cached elements the result is simplex with no sources, formats or data
                // types.
                ScannerCaps caps = new ScannerCaps { duplexSupport = AdfDuplexType.simplex };
                if (_elements == null)
                    return caps;

                caps.colorDataFormats = new List<DataFormat> { DataFormat.JPG };
                caps.greyDataFormats = new List<DataFormat> { DataFormat.JPG };
                caps.dataTypes = new List<DataType>();
                // The colour modes of both sources are merged without duplicates, and any mode
                // other than Color counts as Gray. For example, a feeder listing Color and Gray
                // with a platen listing Gray yields Color and Gray once each.
                foreach (InputSourceCaps source in new[] { _elements.Adf, _elements.Platen }.Where(s => s != null))
                {
                    foreach (ColorModeType mode in source.ColorModes ?? new ColorModeType[0])
                    {
                        DataType type = mode == ColorModeType.Color ? DataType.Color : DataType.Gray;
                        if (!caps.dataTypes.Contains(type))
                            caps.dataTypes.Add(type);
                    }
                }

                if (_elements.Adf != null)
                {
                    caps.hasAdf = true;
                    caps.supportedAdfResolutions = Resolutions(_elements.Adf);
                    // The feeder's sensor and input tray share one Extent, and a duplex feeder
                    // reuses it for duplex as well, so all three refer to the same object.
                    caps.extAdfSensor = caps.extAdfInputTray = ToExtent(_elements.Adf);
                    if (_elements.Adf.Duplex)
                    {
                        caps.duplexSupport = AdfDuplexType.duplexMechanical;
                        caps.extAdfDuplex = caps.extAdfSensor;
                    }
                }
                if (_elements.Platen != null)
                {
                    caps.hasFlatbed = true;
                    caps.supportedFlatbedResolutions = Resolutions(_elements.Platen);
                    caps.extFlatbed = ToExtent(_elements.Platen);
                }
                return caps;
            }
        }

        private static List<Res> Resolutions(InputSourceCaps source)
        {
            // Each listed resolution becomes a square Res, so 300 becomes 300 x 300; a missing
            // list gives an empty one.
            return (source.Resolutions ?? new int[0]).Select(r => new Res { x = r, y = r }).ToList();
        }

        /// <summary>Thousandths of an inch to the 300 dpi units of ScannerCaps.</summary>
        private static Extent ToExtent(InputSourceCaps source)
        {
            // Integer division truncates: a maximum width of 8500 thousandths becomes 8500 * 300 /
            // 1000 = 2550 units, and 8501 also gives 2550.
            return new Extent
            {
                minX = source.MinWidth * 300 / 1000,
                minY = source.MinHeight * 300 / 1000,
                maxX = source.MaxWidth * 300 / 1000,
                maxY = source.MaxHeight * 300 / 1000
            };
        }

        /// <summary>
        /// Builds the job request from the settings (sizes at 300 dpi become thousandths of an
        /// inch, clipped to the source's maximum). A source the device lacks, or an empty region,
        /// is InvalidParameter.
        /// </summary>
        public override Task<ScanStatus> SetScannerParameters(ScannerParameters settings)
        {
            using (new Logging(this))
            {
                // The settings are kept even when they are rejected. The previous ticket is
                // cleared first, so a failed call leaves no job request for CreateScanJob.
                this.scansettings_ = settings;
                this.scanTicket_ = null;
                // Any source other than Adf is looked up as the platen; null elements or a missing
                // source reject the settings.
                InputSourceCaps source = settings.Source == InputSource.Adf ? _elements?.Adf : _elements?.Platen;
                if (source == null)
                    return Task.FromResult(ScanStatus.InvalidParameter);

                // Flatbed maps to Platen; otherwise a simplex feeder mode gives Adf and any other
                // mode gives AdfDuplex. Only the x resolution is sent. Offsets and sizes go from
                // 300 dpi units to thousandths, so width 2550 becomes 8500, and the width is
                // clipped to what fits right of the offset: with MaxWidth 8500 and XStart 300
                // (1000 thousandths) it becomes min(8500, 7500) = 7500.
                CreateScanJobRequest request = new CreateScanJobRequest
                {
                    InputSource = settings.Source == InputSource.Flatbed ? InputSourceType.Platen
                        : settings.AdfMode == AdfDuplexType.simplex ? InputSourceType.Adf : InputSourceType.AdfDuplex,
                    ColorMode = settings.ColorGray == DataType.Gray ? ColorModeType.Gray : ColorModeType.Color,
                    Resolution = settings.Resolution.x,
                    XOffset = settings.XStart * 1000 / 300,
                    YOffset = settings.YStart * 1000 / 300,
                    Width = Math.Min(settings.Width * 1000 / 300, source.MaxWidth - settings.XStart * 1000 / 300),
                    Height = Math.Min(settings.Height * 1000 / 300, source.MaxHeight - settings.YStart * 1000 / 300),
                    JpegQuality = CalculateQFactor(settings.Compression, MIN_JPEG_QUALITY, MAX_JPEG_QUALITY)
                };
                // Reached when the offset is at or beyond the source's maximum, or the requested
                // size rounds to zero. For example, XStart 2550 on a source 8500 wide gives 8500 -
                // 8500 = 0.
                if (request.Width <= 0 || request.Height <= 0)
                    return Task.FromResult(ScanStatus.InvalidParameter);

                this.scanTicket_ = request;
                return Task.FromResult(ScanStatus.OK);
            }
        }

        public override async Task<ScanStatus> GetScanStatus()
        {
            using (new Logging(this))
            {
                ScanElements elements = await GetScannerElements();
                if (elements == null)
                    return ScanStatus.ScanUnreachable;
                switch (elements.ScannerState)
                {
                    case ScannerStateType.Idle:
                        return ScanStatus.OK;
                    case ScannerStateType.Processing:
                        return ScanStatus.ScanInUse;
                    default:
                        // Any state other than Idle or Processing is a failure, reported as a jam
                        // only when the last settings chose the feeder.
                        return scansettings_ != null && scansettings_.Source == InputSource.Adf ? ScanStatus.AdfJammed : ScanStatus.GeneralFailure;
                }
            }
        }

        protected override async Task<ScanStatus> CreateScanJob()
        {
            using (new Logging(this))
            {
                // A ticket is needed from a successful SetScannerParameters, and a cancel already
                // requested stops the call before anything is sent.
                if (this.scanTicket_ == null)
                    return ScanStatus.InvalidParameter;
                if (this._cancelflag)
                    return ScanStatus.Canceled;
                try
                {
                    Envelope env = CreateEnvelope("CreateScanJob");
                    env.body.CreateScanJobRequest = this.scanTicket_ as CreateScanJobRequest;
                    // SoapPost sets lastError only when a fault subcode parses, so it is cleared
                    // here to keep a value from an earlier call from choosing the status.
                    this.lastError = SoapError.Ok;
                    using (IWebResponse response = await SoapPost(env, apiHelper_.LongTimeout))
                    {
                        if (response == null)
                            return ScanStatus.ScanUnreachable;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // A reply that is OK but has no job response counts as a communication
                            // failure, and no job id is stored.
                            CreateScanJobResponseType job = DeserializeResponseEnvelope(response).body.CreateScanJobResponseType;
                            if (job == null)
                                return ScanStatus.ScanCommunicationFailed;
                            this.jobId_ = job.JobId;
                            // A cancel asked for while the job was being created finds its id only now.
                            if (this._cancelflag)
                            {
                                await this.CancelScan();
                                return ScanStatus.Canceled;
                            }
                            return ScanStatus.OK;
                        }
                        // A feeder with no paper does not take a job.
                        if (this.scansettings_.Source == InputSource.Adf &&
                            (this.lastError == SoapError.ClientErrorNoImagesAvailable || this.lastError == SoapError.ServerErrorNotAcceptingJobs))
                            return ScanStatus.AdfEmpty;
                        return ScanStatus.ScanCommunicationFailed;
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }
                // Exceptions, including a reply that does not deserialize, fall through to
                // ScanUnreachable.
                return ScanStatus.ScanUnreachable;
            }
        }

        /// <summary>
        /// Gets the job's next page into img. Once the job has given its last page the device
        /// answers with a Fault, which on the feeder means it is empty.
        /// </summary>
        protected override async Task<ScanStatus> RetrieveImage()
        {
            using (new Logging(this))
            {
                try
                {
                    Envelope env = CreateEnvelope("RetrieveImage");
                    env.body.RetrieveImageRequest = new RetrieveImageRequest { JobId = this.jobId_ };
                    this.lastError = SoapError.Ok;
                    using (IWebResponse response = await SoapPost(env, apiHelper_.LongTimeout))
                    {
                        if (response == null)
                            return ScanStatus.ScanUnreachable;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (Stream stream = response.GetResponseStream())
                            using (MemoryStream image = new MemoryStream())
                            {
                                await stream.CopyToAsync(image);
                                // An empty body leaves img null and gives a communication failure
                                // rather than an empty page.
                                this.img = image.Length > 0 ? image.ToArray() : null;
                            }
                            return this.img != null ? ScanStatus.OK : ScanStatus.ScanCommunicationFailed;
                        }
                        // The job is over on the device.
                        this.jobId_ = 0;
                        // On the feeder either subcode means there are no more pages, so a
                        // ClientErrorJobIdNotFound fault after the last page gives AdfEmpty. On
                        // the platen any fault is a communication failure.
                        if (this.scansettings_.Source == InputSource.Adf &&
                            (this.lastError == SoapError.ClientErrorJobIdNotFound || this.lastError == SoapError.ClientErrorNoImagesAvailable))
                            return ScanStatus.AdfEmpty;
                        return ScanStatus.ScanCommunicationFailed;
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }
                return ScanStatus.ScanUnreachable;
            }
        }

        public override async Task<ScanStatus> CancelScan()
        {
            using (new Logging(this))
            {
                // The flag is set before the job check, so a cancel during CreateScanJob, before
                // any id exists, takes effect once the id arrives.
                this._cancelflag = true;
                int jobId = this.jobId_;
                if (jobId == 0)
                    return ScanStatus.OK;
                // Cleared before the request, so a second cancel at the same time sends nothing;
                // put back on failure so that a retry can still cancel the job.
                this.jobId_ = 0;
                try
                {
                    Envelope env = CreateEnvelope("CancelJob");
                    env.body.CancelJobRequest = new CancelJobRequest { JobId = jobId };
                    using (IWebResponse response = await SoapPost(env, apiHelper_.StandardTimeout))
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                            return ScanStatus.OK;
                        this.jobId_ = jobId;
                        // A reply that is not OK also puts the id back. Null means no answer, and
                        // any other status is a failed exchange.
                        return response == null ? ScanStatus.ScanUnreachable : ScanStatus.ScanCommunicationFailed;
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }
                // An exception restores the id in the same way.
                this.jobId_ = jobId;
                return ScanStatus.ScanUnreachable;
            }
        }
    }
}
