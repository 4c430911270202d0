/*
 * Drives a network scanner through SOAP requests. It fetches the device configuration, turns
 * caller scan settings into a scan ticket and has the device validate it. It then creates a job,
 * pulls the image out of a multipart response and maps device state to ScanStatus values. IsValid
 * must run first, because it stores the configuration in _scanConfig, which ScannerCapabilities,
 * SetScannerParameters and InitScanTicket read. SetScannerParameters stores the ticket in
 * scanTicket_ and the settings in scansettings_. CreateScanJob sends that ticket and saves jobId_
 * and jobToken_, which RetrieveImage and CancelScan then put in their requests, while _cancelflag
 * lets CancelScan stop CreateScanJob between its steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using WelreVik;
using System.Xml;
using WdpScan;
using System.IO;
using APIHelperInterface;

namespace GalvoLio
{
    /// <summary>
    /// Holds one job at a time: jobId_ and jobToken_ are single fields, so a second CreateScanJob
    /// overwrites the ids that RetrieveImage and CancelScan would otherwise use. Every request is
    /// built by CreateEnvelope and sent through the base SoapPost.
    /// </summary>
    class WSScanDevice : SoapScanDevice
    {
        private const string DONT_CARE = "";
        private const string DONT_CARE_ABOUT_DESTINATION_TOKEN = "";
        private const int NO_SOAP_ACTION = 0;
        private const int EXIT = 0x8001;
        private const int NOT_USED = 0;
        /// <summary>
        /// These letter-page limits share units with the platen maximum sizes, since InitScanTicket
        /// compares them directly.
        /// </summary>
        private const int MILLI_INCH_WIDTH_OF_LETTER_PAGE = 8500;
        private const int MILLI_INCH_HEIGHT_OF_LETTER_PAGE = 11000;
        private const int MAX_CANCEL_RETRIES = 10;
        private const int CANCEL_RETRY_SLEEP_IN_MILLISECONDS = 1000;
        private const string NO_SOAP_FAULT = "No SOAP Fault";
        private const bool DONT_CANCEL = false;
        private const int MAX_POLL_FOR_IDLE_RETRIES = 15;
        private const int POLL_FOR_IDLE_SLEEP_IN_MILLISECONDS = 1000;
        private const int SOAP_OK = 0;

        /// <summary>
        /// Set only by IsValid, and null until then or after a failed configuration request.
        /// ScannerCapabilities tolerates null, while SetScannerParameters and InitScanTicket
        /// dereference it directly.
        /// </summary>
        private ScannerConfigurationType _scanConfig;

        /// <summary>
        /// Generated once per instance and sent as the WS-Addressing From address of every
        /// envelope, so all requests from this object share one sender id.
        /// </summary>
        private readonly string from_;
        /// <summary>
        /// CancelScan sends a cancel request only while this is above zero, and sets it back to 0
        /// once the device acknowledges the cancel.
        /// </summary>
        private uint jobId_ = 0;  // 0 means invalid
        /// <summary>
        /// Replaced by the token from the CreateScanJob response and echoed in each RetrieveImage
        /// request.
        /// </summary>
        private string jobToken_ = DONT_CARE;

        /// <summary>
        /// Stores the device address, later used as the To header of each envelope. Also registers
        /// the prefixes soap, wsa and sca for the SOAP envelope, WS-Addressing and scan-service
        /// namespaces.
        /// </summary>
        public WSScanDevice(string server, IAPIHelper apiHelper) : base(apiHelper)
        {
            using (Logging log = new Logging(this))
            {
                this.url_ = server;
                this.from_ = "urn:uuid:" + Guid.NewGuid().ToString();
                this.serns.Add("soap", "http://www.w3.org/2003/05/soap-envelope");
                this.serns.Add("wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");
                this.serns.Add("sca", "http://schemas.microsoft.com/windows/2006/08/wdp/scan");
            }
        }

        /// <summary>
        /// Builds a fresh ScannerCaps on each read from the cached configuration, without
        /// contacting the device.
        /// </summary>
        public override ScannerCaps ScannerCapabilities
        {
            get
            {
                using (new Logging(this))
                {
                    ScannerCaps scannerCaps = new ScannerCaps();

                    // Everything below needs a loaded configuration. Without it the caller gets a
                    // ScannerCaps with no lists or extents filled in.
                    if (this._scanConfig != null && this._scanConfig.DeviceSettings != null)
                    {
                        //color data formats
                        scannerCaps.colorDataFormats = new List<DataFormat>();
                        scannerCaps.greyDataFormats = new List<DataFormat>();

                        // Each jfif or exif format maps to JPG and every other format maps to Raw,
                        // in both the color and grey lists. The Contains checks keep each value at
                        // most once, so formats {jfif, exif, png} yield [JPG, Raw] in each list.
                        foreach (DocumentFormatExtType documentFormatExtType in this._scanConfig.DeviceSettings.FormatsSupported)
                        {
                            if (documentFormatExtType.Value == DocumentFormatWKVType.jfif || documentFormatExtType.Value == DocumentFormatWKVType.exif)
                            {
                                if (!scannerCaps.colorDataFormats.Contains(DataFormat.JPG))
                                {
                                    scannerCaps.colorDataFormats.Add(DataFormat.JPG);
                                }
                                if (!scannerCaps.greyDataFormats.Contains(DataFormat.JPG))
                                {
                                    scannerCaps.greyDataFormats.Add(DataFormat.JPG);
                                }
                            }
                            else
                            {
                                if (!scannerCaps.colorDataFormats.Contains(DataFormat.Raw))
                                {
                                    scannerCaps.colorDataFormats.Add(DataFormat.Raw);
                                }
                                if (!scannerCaps.greyDataFormats.Contains(DataFormat.Raw))
                                {
                                    scannerCaps.greyDataFormats.Add(DataFormat.Raw);
                                }
                            }
                        }

                        //data types
                        scannerCaps.dataTypes = new List<DataType>();

                        // Simplex is the default, raised to duplexMechanical only when the ADF
                        // reports duplex support.
                        scannerCaps.duplexSupport = AdfDuplexType.simplex;

                        // ADF Support
                        if (this._scanConfig.ADF != null)
                        {
                            scannerCaps.hasAdf = true;

                            // supported resolutions
                            scannerCaps.supportedAdfResolutions = new List<Res>();
                            // Only width and height entries with equal values become resolutions.
                            // Widths {100, 200, 300} and heights {200, 300, 600} give (200,200)
                            // and (300,300). A value listed twice on both sides is added once per
                            // matching pair.
                            foreach (var widthRes in this._scanConfig.ADF.ADFFront.ADFResolutions.Widths)
                            {
                                foreach (var heightRes in this._scanConfig.ADF.ADFFront.ADFResolutions.Heights)
                                {
                                    if (widthRes.Value == heightRes.Value)
                                    {
                                        Res adfRes = new Res()
                                        {
                                            x = widthRes.Value,
                                            y = heightRes.Value
                                        };
                                        scannerCaps.supportedAdfResolutions.Add(adfRes);
                                    }
                                }
                            }

                            // The list was created just above, so the ADF colors fill it here.
                            // Only RGB24 and Grayscale8 are recognised; other color modes add
                            // nothing.
                            if (scannerCaps.dataTypes.Count == 0)
                            {
                                foreach (ColorConfigType colorValue in this._scanConfig.ADF.ADFFront.ADFColor)
                                {
                                    if (colorValue.Value == ColorWKVType.RGB24)
                                    {
                                        scannerCaps.dataTypes.Add(DataType.Color);
                                    }

                                    if (colorValue.Value == ColorWKVType.Grayscale8)
                                    {
                                        scannerCaps.dataTypes.Add(DataType.Gray);
                                    }
                                }
                            }

                            //Extents

                            scannerCaps.extAdfSensor = new Extent()
                            {
                                maxX = this._scanConfig.ADF.ADFFront.ADFMaximumSize.Width.Value * 300 / 1000,
                                maxY = this._scanConfig.ADF.ADFFront.ADFMaximumSize.Height.Value * 300 / 1000,
                                minX = this._scanConfig.ADF.ADFFront.ADFMinimumSize.Width.Value * 300 / 1000,
                                minY = this._scanConfig.ADF.ADFFront.ADFMinimumSize.Height.Value * 300 / 1000,
                            };

                            // The input tray extent repeats the sensor extent. Both come from the
                            // ADF front maximum and minimum sizes multiplied by 300 and divided by
                            // 1000, the inverse of the conversion in SetScannerParameters. A
                            // maximum width of 8500 gives 8500 * 300 / 1000 = 2550, and integer
                            // division drops any fraction.
                            scannerCaps.extAdfInputTray = new Extent()
                            {
                                maxX = this._scanConfig.ADF.ADFFront.ADFMaximumSize.Width.Value * 300 / 1000,
                                maxY = this._scanConfig.ADF.ADFFront.ADFMaximumSize.Height.Value * 300 / 1000,
                                minX = this._scanConfig.ADF.ADFFront.ADFMinimumSize.Width.Value * 300 / 1000,
                                minY = this._scanConfig.ADF.ADFFront.ADFMinimumSize.Height.Value * 300 / 1000,
                            };

                            // The duplex extent also copies the front sizes; no back-side size is
                            // read.
                            if (this._scanConfig.ADF.ADFSupportsDuplex.Value)
                            {
                                scannerCaps.duplexSupport = AdfDuplexType.duplexMechanical;

                                scannerCaps.extAdfDuplex = new Extent()
                                {
                                    maxX = this._scanConfig.ADF.ADFFront.ADFMaximumSize.Width.Value * 300 / 1000,
                                    maxY = this._scanConfig.ADF.ADFFront.ADFMaximumSize.Height.Value * 300 / 1000,
                                    minX = this._scanConfig.ADF.ADFFront.ADFMinimumSize.Width.Value * 300 / 1000,
                                    minY = this._scanConfig.ADF.ADFFront.ADFMinimumSize.Height.Value * 300 / 1000,
                                };
                            }
                        }
                        else
                        {
                            // Without an ADF, the ADF resolution list and extents are left unset
                            // here.
                            scannerCaps.hasAdf = false;
                        }

                        // Platen Support
                        if (this._scanConfig.Platen != null)
                        {
                            scannerCaps.hasFlatbed = true;

                            // Platen colors are used only when the ADF branch added no color type.
                            // A device with both sources therefore reports the ADF's color list
                            // whenever that list holds RGB24 or Grayscale8.
                            if (scannerCaps.dataTypes.Count == 0)
                            {
                                foreach (ColorConfigType colorValue in this._scanConfig.Platen.PlatenColor)
                                {
                                    if (colorValue.Value == ColorWKVType.RGB24)
                                    {
                                        scannerCaps.dataTypes.Add(DataType.Color);
                                    }

                                    if (colorValue.Value == ColorWKVType.Grayscale8)
                                    {
                                        scannerCaps.dataTypes.Add(DataType.Gray);
                                    }
                                }
                            }

                            scannerCaps.supportedFlatbedResolutions = new List<Res>();
                            foreach (var widthRes in this._scanConfig.Platen.PlatenResolutions.Widths)
                            {
                                foreach (var heightRes in this._scanConfig.Platen.PlatenResolutions.Heights)
                                {
                                    if (widthRes.Value == heightRes.Value)
                                    {
                                        Res flatbedRes = new Res()
                                        {
                                            x = widthRes.Value,
                                            y = heightRes.Value
                                        };
                                        scannerCaps.supportedFlatbedResolutions.Add(flatbedRes);
                                    }
                                }
                            }

                            // Uses the same 300 / 1000 scaling as the ADF extents: a platen 11000
                            // high gives maxY 3300.
                            scannerCaps.extFlatbed = new Extent()
                            {
                                maxX = this._scanConfig.Platen.PlatenMaximumSize.Width.Value * 300 / 1000,
                                maxY = this._scanConfig.Platen.PlatenMaximumSize.Height.Value * 300 / 1000,
                                minX = this._scanConfig.Platen.PlatenMinimumSize.Width.Value * 300 / 1000,
                                minY = this._scanConfig.Platen.PlatenMinimumSize.Height.Value * 300 / 1000,
                            };
                        }
                        else
                        {
                            scannerCaps.hasFlatbed = false;
                        }
                    }

                    return scannerCaps;
                }
            }
        }
        /// <summary>
        /// Returns a new envelope with an empty body and a header addressed to url_. The header
        /// carries a fresh MessageID on every call, the per-instance From address, and the
        /// WS-Addressing anonymous ReplyTo, so the reply arrives on the same HTTP response. Callers
        /// fill in the body element and the Action header before posting.
        /// </summary>
        private Envelope CreateEnvelope()
        {
            using (new Logging(this))
            {
                Envelope envelope = new Envelope();

                envelope.body = new Body();

                envelope.header = new Header()
                {
                    To = url_,
                    MessageID = "urn:uuid:" + Guid.NewGuid().ToString(),
                    From = new From()
                    {
                        Address = this.from_
                    },
                    ReplyTo = new ReplyTo()
                    {
                        Address = "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous",

                    }
                };

                return envelope;
            }
        }
        /// <summary>
        /// Asks the device whether scanTicket_ is acceptable, and a valid answer gives OK. If the
        /// device rejects the ticket but returns a corrected one, that ticket replaces scanTicket_
        /// and is validated again through a recursive call. The ticket CreateScanJob sends may
        /// therefore differ from the one SetScannerParameters built.
        /// </summary>
        private async Task<ScanStatus> ValidateScanTicket()
        {
            Envelope env;

            using (Logging log = new Logging(this))
            {
                ValidateScanTicketRequestType validateScanTicketRequest = new ValidateScanTicketRequestType()
                {
                    ScanTicket = scanTicket_ as ScanTicketType
                };

                env = CreateEnvelope();
                env.body.WSValidateScanTicketRequestType = validateScanTicketRequest;
                env.header.Action = "http://schemas.microsoft.com/windows/2006/08/wdp/scan/ValidateScanTicket";
                // InvalidParameter stays the result for a null or non-OK response, and for a
                // rejected ticket without a replacement.
                ScanStatus scanStatus = ScanStatus.InvalidParameter;

                try
                {
                    using (IWebResponse response = await this.SoapPost(env, this.apiHelper_.StandardTimeout))
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            env = this.DeserializeResponseEnvelope(response);

                            if (env.body.WSValidateScanTicketResponseType != null)
                            {
                                if (env.body.WSValidateScanTicketResponseType.ValidationInfo.ValidTicket.Value)
                                {
                                    scanStatus = ScanStatus.OK;
                                }
                                else if (env.body.WSValidateScanTicketResponseType.ValidationInfo.ValidScanTicket != null)
                                {
                                    // Overwrites the shared ticket field, so the replacement
                                    // persists for CreateScanJob and later jobs until
                                    // SetScannerParameters runs again.
                                    this.scanTicket_ = env.body.WSValidateScanTicketResponseType.ValidationInfo.ValidScanTicket;
                                    scanStatus = await ValidateScanTicket();
                                }
                            }
                            else
                            {
                                // An OK response whose body lacks the validation element counts as
                                // a communication failure, not an invalid ticket.
                                scanStatus = ScanStatus.ScanCommunicationFailed;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.WriteException(ex);
                    // Any exception during the post or deserialization is logged and reported as
                    // ScanUnreachable.
                    scanStatus = ScanStatus.ScanUnreachable;
                }

                return scanStatus;
            }
        }

        /// <summary>
        /// Validates the stored ticket, then sends it in a CreateScanJob request with the long
        /// timeout, keeping the returned job id and token for RetrieveImage and CancelScan.
        /// _cancelflag is checked before validation, after it, and after the job exists. In the
        /// last case the new job is cancelled on the device before Canceled is returned.
        /// </summary>
        protected override async Task<ScanStatus> CreateScanJob()
        {
            Envelope env;

            using (Logging log = new Logging(this))
            {
                try
                {
                    // SetScannerParameters must have run first; without a ticket nothing is sent.
                    if (this.scanTicket_ == null)
                    {
                        return ScanStatus.InvalidParameter;
                    }

                    if (this._cancelflag)
                    {
                        return ScanStatus.Canceled;
                    }

                    ScanStatus scanStatus = await ValidateScanTicket();

                    // Any validation result other than OK, including ScanUnreachable and
                    // ScanCommunicationFailed, is reported as InvalidParameter.
                    if (scanStatus != ScanStatus.OK)
                    {
                        return ScanStatus.InvalidParameter;
                    }

                    if (this._cancelflag)
                    {
                        return ScanStatus.Canceled;
                    }

                    CreateScanJobRequestType createScanJobRequest = new CreateScanJobRequestType();
                    createScanJobRequest.ScanTicket = this.scanTicket_ as ScanTicketType;

                    env = this.CreateEnvelope();
                    env.body.WSCreateScanJobRequestType = createScanJobRequest;
                    env.header.Action = "http://schemas.microsoft.com/windows/2006/08/wdp/scan/CreateScanJob";
                    // Reset so that the ADF checks below only react to an error recorded for this
                    // request, not one left over from an earlier call.
                    this.lastError = SoapError.Ok;

                    using (IWebResponse response = await this.SoapPost(env, this.apiHelper_.LongTimeout))
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            env = this.DeserializeResponseEnvelope(response);
                            CreateScanJobResponseType createScanJobResponseType = env.body.WSCreateScanJobResponseType;

                            if (createScanJobResponseType != null)
                            {
                                // An id that does not fit a uint makes Convert.ToUInt32 throw, and
                                // the catch below then leads to ScanUnreachable.
                                this.jobId_ = Convert.ToUInt32(createScanJobResponseType.JobId.Value);
                                this.jobToken_ = createScanJobResponseType.JobToken.Value;

                                // A cancel requested while the job was being created is honoured
                                // here. CancelScan now sees jobId_ above zero and sends a
                                // CancelJob for it.
                                if (this._cancelflag)
                                {
                                    await this.CancelScan();
                                    return ScanStatus.Canceled;
                                }

                                return ScanStatus.OK;
                            }
                            else
                            {
                                return ScanStatus.ScanCommunicationFailed;
                            }
                        }
                        else
                        {
                            // wsd returns this error when no more paper is in ADF after completing a job
                            if (this.scansettings_.Source == InputSource.Adf)
                            {
                                // For ADF sources, either of these two device errors is read as an
                                // empty feeder rather than a failure. For the platen, a failed
                                // post always gives ScanCommunicationFailed.
                                if ((this.lastError == SoapError.ClientErrorNoImagesAvailable) ||
                                    (this.lastError == SoapError.ServerErrorNotAcceptingJobs)
                                    )
                                {
                                    return ScanStatus.AdfEmpty;
                                }
                            }

                            return ScanStatus.ScanCommunicationFailed;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }

                // Reached only after an exception, since every path inside the try returns.
                return ScanStatus.ScanUnreachable;
            }
        }
        /// <summary>
        /// Fills a ticket with fixed values: one image from the platen, no rotation, 100 percent
        /// scaling, RGB24 color, and a size and region at the origin limited to a letter page. It
        /// ignores caller settings and reads only the format and platen parts of _scanConfig, which
        /// must be loaded and describe a platen.
        /// </summary>
        private void InitScanTicket(ScanTicketType scanTicket)
        {
            using (new Logging(this))
            {
                scanTicket.JobDescription = new JobDescriptionType()
                {
                    JobName = new String255ExtType()
                    {
                        Value = "Scan Picture"
                    },
                    JobOriginatingUserName = new String255ExtType()
                    {
                        Value = "IXVEVO Scan and Capture",
                    },
                    JobInformation = new String255ExtType()
                    {
                        Value = "Testing",
                    }
                };

                // Format preference is jfif, then png, then exif, else the first listed format. An
                // empty list makes supportedFormats[0] throw.
                List<DocumentFormatWKVType> supportedFormats = _scanConfig.DeviceSettings.FormatsSupported.Select(format => format.Value).ToList();

                scanTicket.DocumentParameters = new DocumentParametersType()
                {
                    Format = new DocumentFormatType()
                };

                if (supportedFormats.Contains(WdpScan.DocumentFormatWKVType.jfif))
                {
                    scanTicket.DocumentParameters.Format.Value = WdpScan.DocumentFormatWKVType.jfif;
                }
                else if (supportedFormats.Contains(WdpScan.DocumentFormatWKVType.png))
                {
                    scanTicket.DocumentParameters.Format.Value = WdpScan.DocumentFormatWKVType.png;
                }
                else if (supportedFormats.Contains(WdpScan.DocumentFormatWKVType.exif))
                {
                    scanTicket.DocumentParameters.Format.Value = WdpScan.DocumentFormatWKVType.exif;
                }
                else
                {
                    scanTicket.DocumentParameters.Format.Value = supportedFormats[0];
                }

                scanTicket.DocumentParameters.Format.MustHonorSpecified = true;
                scanTicket.DocumentParameters.Format.MustHonor = true;

                scanTicket.DocumentParameters.ImagesToTransfer = new ImagesToTransferType()
                {
                    Value = 1,
                    MustHonorSpecified = true,
                    MustHonor = true
                };

                scanTicket.DocumentParameters.InputSource = new DocumentInputSourceType()
                {
                    Value = DocumentInputSourceWKVType.Platen,
                    MustHonorSpecified = true,
                    MustHonor = true
                };

                scanTicket.DocumentParameters.Rotation = new RotationType()
                {
                    Value = RotationWKVType.Item0,
                    MustHonorSpecified = true,
                    MustHonor = true
                };

                scanTicket.DocumentParameters.Scaling = new ScalingType()
                {
                    MustHonorSpecified = true,
                    MustHonor = true,
                    ScalingHeight = new ScalingRangeType()
                    {
                        Value = 100
                    },
                    ScalingWidth = new ScalingRangeType()
                    {
                        Value = 100
                    }
                };

                scanTicket.DocumentParameters.InputSize = new DocumentInputSizeType()
                {
                    MustHonorSpecified = true,
                    MustHonor = true,
                    Item = new DimensionsType()
                };

                // Each dimension is the smaller of the platen maximum and the letter constant. A
                // platen 8500 wide and 14000 high gives 8500 by 11000.
                int precropWidth = _scanConfig.Platen.PlatenMaximumSize.Width.Value < MILLI_INCH_WIDTH_OF_LETTER_PAGE ? _scanConfig.Platen.PlatenMaximumSize.Width.Value : MILLI_INCH_WIDTH_OF_LETTER_PAGE;
                int precropHeight = _scanConfig.Platen.PlatenMaximumSize.Height.Value < MILLI_INCH_HEIGHT_OF_LETTER_PAGE ? _scanConfig.Platen.PlatenMaximumSize.Height.Value : MILLI_INCH_HEIGHT_OF_LETTER_PAGE;

                ((DimensionsType)scanTicket.DocumentParameters.InputSize.Item).Width = new IntOneExtType() { Value = precropWidth };
                ((DimensionsType)scanTicket.DocumentParameters.InputSize.Item).Height = new IntOneExtType() { Value = precropHeight };

                scanTicket.DocumentParameters.MediaSides = new MediaSidesType()
                {
                    MediaFront = new MediaSideType()
                    {
                        ColorProcessing = new ColorJobType()
                        {
                            Value = ColorWKVType.RGB24,
                            MustHonorSpecified = true,
                            MustHonor = true
                        }
                    }
                };

                // Only the width list is consulted, and the chosen value is used for both width
                // and height.
                List<int> supportedResolutions = _scanConfig.Platen.PlatenResolutions.Widths.Select(res => res.Value).ToList();
                // The resolution is 100 when the platen lists it. Otherwise the first listed width
                // is used.
                int resolution = supportedResolutions.Contains(100) ? 100 : supportedResolutions[0];

                scanTicket.DocumentParameters.MediaSides.MediaFront.Resolution = new ResolutionPairExtType()
                {
                    MustHonorSpecified = true,
                    MustHonor = true,
                    Width = new IntOneExtType() { Value = resolution },
                    Height = new IntOneExtType() { Value = resolution }
                };

                // The region starts at offset 0,0 and spans the same clipped width and height as
                // InputSize.
                scanTicket.DocumentParameters.MediaSides.MediaFront.ScanRegion = new ScanRegionType()
                {
                    ScanRegionXOffset = new OffsetExtType() { Value = NOT_USED, MustHonorSpecified = true, MustHonor = true },
                    ScanRegionYOffset = new OffsetExtType() { Value = NOT_USED, MustHonorSpecified = true, MustHonor = true },
                    ScanRegionWidth = new DimensionExtType() { Value = precropWidth },
                    ScanRegionHeight = new DimensionExtType() { Value = precropHeight },
                };
            }
        }

        /// <summary>
        /// Requests the next image of the current job and, on HTTP OK, reads the whole multipart
        /// body into memory and copies the second part's payload into img. It then waits and polls
        /// the device, so the returned status reflects the device state rather than the transfer
        /// alone. A non-OK response returns early, with ADF-specific errors mapped to AdfEmpty, and
        /// an exception triggers a final status poll.
        /// </summary>
        protected override async Task<ScanStatus> RetrieveImage()
        {
            // Returned when the post fails and no ADF-empty error applies.
            ScanStatus scanStatus = ScanStatus.ScanCommunicationFailed;

            using (Logging log = new Logging(this))
            {
                try
                {
                    // build request
                    RetrieveImageRequestType retrieveImageReq = new RetrieveImageRequestType()
                    {
                        DocumentDescription = new DocumentDescriptionType()
                        {
                            DocumentName = new String255ExtType()
                            {
                                Value = "Scan picture",
                            }
                        },
                        JobId = new IntOneExtType()
                        {
                            Value = (int)this.jobId_,
                        },
                        JobToken = new String255ExtType()
                        {
                            Value = this.jobToken_,
                        }
                    };

                    // SOAP envelope
                    Envelope env = this.CreateEnvelope();
                    env.body.WSRetrieveImageRequestType = retrieveImageReq;
                    env.header.Action = "http://schemas.microsoft.com/windows/2006/08/wdp/scan/RetrieveImage";

                    // Soap post
                    using (IWebResponse response = await SoapPost(env, this.apiHelper_.LongTimeout))
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            string contentTypeString = response.Headers["Content-Type"];
                            // The multipart boundary is read from the Content-Type header: the
                            // text after "boundary=" up to the next ';', quoted or not, is the
                            // value. "--" is then prepended, which is how each boundary line
                            // appears in the body. A header without a boundary leaves img unset.
                            string[] boundarySplitString = contentTypeString.Split(new[] { "boundary=" }, StringSplitOptions.None);

                            if (boundarySplitString.Count() > 1)
                            {
                                // Example: from boundary="abc"; type=x, the first split gives
                                // "abc"; type=x. The ';' split keeps "abc", trimming spaces and
                                // quotes leaves abc, and the search pattern becomes the UTF-8
                                // bytes of --abc.
                                byte[] header = Encoding.UTF8.GetBytes("--" + boundarySplitString[1].Split(';')[0].Trim(" \"".ToCharArray()));
                                // The response is copied in 1024-byte chunks into a MemoryStream,
                                // so the whole body is in memory before any parsing starts.
                                byte[] data = new byte[1024];

                                using (Stream stream = response.GetResponseStream())
                                {
                                    using (MemoryStream filestream = new MemoryStream())
                                    {
                                        int count;
                                        while ((count = await stream.ReadAsync(data, 0, data.Length)) > 0)
                                        {
                                            filestream.Write(data, 0, count);
                                        }

                                        filestream.Flush();
                                        filestream.Seek(0, SeekOrigin.Begin);
                                        byte[] bytes = filestream.ToArray();
                                        // Finds every --boundary occurrence. The closing delimiter
                                        // --boundary-- also matches, so a two-part response yields
                                        // exactly three positions.
                                        List<int> boundaryStartPositions = FindMatches(bytes, header, 0);

                                        // Only a body with exactly two parts is parsed; any other
                                        // count leaves img as it was.
                                        if (boundaryStartPositions.Count == 3)
                                        {
                                            byte[] pattern = { 0x0D, 0x0A, 0x0D, 0x0A }; // cr lf cr lf
                                            // The first blank line (CR LF CR LF) after the second
                                            // boundary ends that part's headers, and the image
                                            // bytes start right after it.
                                            List<int> endHeaderPositions = FindMatches(bytes, pattern, boundaryStartPositions[1]);

                                            if (endHeaderPositions.Count > 0)
                                            {
                                                // calculate the image data size between the end of the header and the beginning of the 3rd header
                                                int size = boundaryStartPositions[2] - 2 - endHeaderPositions[0] - pattern.Length;
                                                // The 2 subtracted is the CR LF that precedes the
                                                // third boundary. If the headers end with the blank
                                                // line at 200 and the third boundary is at 1206,
                                                // then 1206 - 2 - 200 - 4 = 1000 bytes are copied
                                                // from position 204. A zero or negative size leaves
                                                // img unset.
                                                if (size > 0)
                                                {
                                                    // strip out the header and ending bytes
                                                    this.img = new byte[size];
                                                    Buffer.BlockCopy(bytes, endHeaderPositions[0] + pattern.Length, this.img, 0, this.img.Length);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Logging.Write("Error in RetrieveImage.");

                            // wsd returns this error when no more paper is in ADF after completing a job
                            if (this.scansettings_.Source == InputSource.Adf)
                            {
                                // For ADF sources these two errors mean no further page. The set
                                // differs from CreateScanJob, which accepts NotAcceptingJobs
                                // instead of JobIdNotFound.
                                if ((this.lastError == SoapError.ClientErrorJobIdNotFound) ||
                                    (this.lastError == SoapError.ClientErrorNoImagesAvailable)
                                    )
                                {
                                    scanStatus = ScanStatus.AdfEmpty;
                                }
                            }

                            return scanStatus;
                        }
                    }

                    // Waits 300 ms, then replaces the transfer result with the state from
                    // GetScanStatus. A transfer that succeeded can therefore still end as
                    // AdfJammed or GeneralFailure if the device reports it.
                    await Task.Delay(300);

                    scanStatus = await this.GetScanStatus();

                    // An ADF run whose device is idle but produced no image is reported as an
                    // empty feeder.
                    if (scanStatus == ScanStatus.OK && this.scansettings_.Source == InputSource.Adf && this.img == null)
                    {
                        scanStatus = ScanStatus.AdfEmpty;
                    }

                    // A device still processing after a transfer does not fail the call.
                    if (scanStatus == ScanStatus.ScanInUse)
                    {
                        scanStatus = ScanStatus.OK;
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                    scanStatus = ScanStatus.ScanUnreachable;
                }

                // After an exception the device is polled once more. If it answers, its state
                // replaces ScanUnreachable through the same AdfEmpty and ScanInUse mappings as
                // above.
                if (scanStatus == ScanStatus.ScanUnreachable)
                {
                    scanStatus = await this.GetScanStatus();

                    // wsd returns this error when no more paper is in ADF after completing a job
                    if (scanStatus == ScanStatus.OK && this.scansettings_.Source == InputSource.Adf && this.img == null)
                    {
                        scanStatus = ScanStatus.AdfEmpty;
                    }

                    // There may be more data following in duplex. be sure to lower WSD job is done
                    if (scanStatus == ScanStatus.ScanInUse)
                    {
                        scanStatus = ScanStatus.OK;
                    }
                }

                return scanStatus;
            }
        }

        /// <summary>
        /// Returns the start index of each non-overlapping occurrence of pattern in data at or
        /// after startIndex, in ascending order. Array.IndexOf jumps to the next byte equal to
        /// pattern[0], and the candidate slice is then compared in full. For data --a--a-- and
        /// pattern --a the result is 0 and 3.
        /// </summary>
        private static List<int> FindMatches(byte[] data, byte[] pattern, int startIndex)
        {
            List<int> result = new List<int>();
            int position = System.Array.IndexOf(data, pattern[0], startIndex);

            // The upper bound keeps the copied slice inside data, so a pattern longer than the
            // remaining data yields no further matches.
            while (position >= 0 && position <= data.Length - pattern.Length)
            {
                byte[] segment = new byte[pattern.Length];
                Buffer.BlockCopy(data, position, segment, 0, pattern.Length);
                if (segment.SequenceEqual(pattern))
                {
                    result.Add(position);
                    // Resuming past the whole match means overlapping occurrences are not
                    // reported: aaaa with pattern aa gives 0 and 2.
                    position = System.Array.IndexOf(data, pattern[0], position + pattern.Length);
                }
                else
                {
                    position = System.Array.IndexOf(data, pattern[0], position + 1);
                }
            }

            return result;
        }

        /// <summary>
        /// Requests one named scanner element in the scan-service namespace and returns the first
        /// element of the reply. It returns null for a null or non-OK response or any exception,
        /// which is logged, so callers only need a null check.
        /// </summary>
        private async Task<ScannerElementDataType> GetScannerElements(string elementType)
        {
            using (Logging log = new Logging(this))
            {
                try
                {
                    // SOAP envelope
                    Envelope env = this.CreateEnvelope();
                    env.body.WSGetScannerElementsRequestType = new GetScannerElementsRequestType()
                    {
                        RequestedElements = new XmlQualifiedName[]
                        {
                            new XmlQualifiedName(elementType, "http://schemas.microsoft.com/windows/2006/08/wdp/scan")
                        }
                    };
                    env.header.Action = "http://schemas.microsoft.com/windows/2006/08/wdp/scan/GetScannerElements";

                    // Soap post
                    using (IWebResponse response = await this.SoapPost(env, this.apiHelper_.StandardTimeout))
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            env = this.DeserializeResponseEnvelope(response);
                            // An empty element array or a missing response body throws here, is
                            // caught below and gives null.
                            return env.body.WSGetScannerElementsResponseType.ScannerElements[0];
                        }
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
        /// Fetches the ScannerConfiguration element. The as cast returns null if the element holds
        /// a different type.
        /// </summary>
        private async Task<ScannerConfigurationType> GetScannerConfig()
        {
            using (new Logging(this))
            {
                ScannerElementDataType scannerElementDataType = await GetScannerElements("ScannerConfiguration");

                if (scannerElementDataType != null)
                {
                    return scannerElementDataType.Item as ScannerConfigurationType;
                }

                return null;
            }
        }

        /// <summary>
        /// Fetches the ScannerStatus element for GetScanStatus, with the same null rules as
        /// GetScannerConfig.
        /// </summary>
        private async Task<ScannerStatusType> GetScannerStatus()
        {
            using (new Logging(this))
            {
                ScannerElementDataType scannerElementDataType = await GetScannerElements("ScannerStatus");

                if (scannerElementDataType != null)
                {
                    return scannerElementDataType.Item as ScannerStatusType;
                }

                return null;
            }
        }

        /// <summary>
        /// Also loads the configuration: each call refetches and overwrites _scanConfig, and a
        /// failed request leaves it null, so the later ticket-building calls have nothing to read.
        /// </summary>
        public override async Task<bool> IsValid()
        {
            using (new Logging(this))
            {
                this._scanConfig = await GetScannerConfig();

                return this._scanConfig != null;
            }
        }

        /// <summary>
        /// Reports a loaded feeder without asking the device. An empty feeder surfaces instead as
        /// AdfEmpty from CreateScanJob, RetrieveImage or GetScanStatus.
        /// </summary>
        public override Task<bool> IsAdfLoaded()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Builds a new ticket from the caller's settings and the cached configuration, storing it
        /// in scanTicket_ and the settings in scansettings_ before any check. The call completes
        /// synchronously. Each ticket field takes the requested value when the device lists it and
        /// otherwise falls back to a listed value. InvalidParameter is returned when no size can be
        /// set or the requested color class is missing, but the ticket stays stored.
        /// </summary>
        public override Task<ScanStatus> SetScannerParameters(ScannerParameters settings)
        {
            using (new Logging(this))
            {
                this.scansettings_ = settings;

                ScanTicketType scanTicket = new WdpScan.ScanTicketType();
                ScanStatus scanStatus = ScanStatus.OK;
                this.scanTicket_ = scanTicket;

                scanTicket.JobDescription = new JobDescriptionType()
                {
                    JobName = new String255ExtType()
                    {
                        Value = "Scan Picture"
                    },
                    JobOriginatingUserName = new String255ExtType()
                    {
                        Value = "IXVEVO Scan and Capture",
                    },
                    JobInformation = new String255ExtType()
                    {
                        Value = "Testing",
                    }
                };

                // Only a JPG request uses jfif or exif, jfif first. Any other request, or a JPG
                // request the device cannot meet, takes the first listed format, so a Raw request
                // on a device listing jfif first still gets jfif.
                List<DocumentFormatWKVType> supportedFormats = _scanConfig.DeviceSettings.FormatsSupported.Select(format => format.Value).ToList();

                scanTicket.DocumentParameters = new DocumentParametersType()
                {
                    Format = new DocumentFormatType()
                };

                // jfif -> JPEG, Raw -> Jpeg or Exif
                if ((settings.Format == DataFormat.JPG) && supportedFormats.Contains(WdpScan.DocumentFormatWKVType.jfif))
                {
                    scanTicket.DocumentParameters.Format.Value = WdpScan.DocumentFormatWKVType.jfif;
                }
                else if ((settings.Format == DataFormat.JPG) && supportedFormats.Contains(WdpScan.DocumentFormatWKVType.exif))
                {
                    scanTicket.DocumentParameters.Format.Value = WdpScan.DocumentFormatWKVType.exif;
                }
                else
                {
                    scanTicket.DocumentParameters.Format.Value = supportedFormats[0];
                }

                scanTicket.DocumentParameters.Format.MustHonorSpecified = true;
                scanTicket.DocumentParameters.Format.MustHonor = true;

                int QFactorMin = this._scanConfig.DeviceSettings.CompressionQualityFactorSupported.MinValue.Value;
                int QFactorMax = this._scanConfig.DeviceSettings.CompressionQualityFactorSupported.MaxValue.Value;

                // Unlike most ticket fields, the quality factor is not marked MustHonor.
                scanTicket.DocumentParameters.CompressionQualityFactor = new WdpScan.CompressionQualityFactorType()
                {
                    Value = CalculateQFactor(settings.Compression, QFactorMin, QFactorMax)
                };

                scanTicket.DocumentParameters.ImagesToTransfer = new ImagesToTransferType()
                {
                    Value = 1,
                    MustHonorSpecified = true,
                    MustHonor = true
                };

                scanTicket.DocumentParameters.InputSource = new DocumentInputSourceType();

                // ADF jobs send ImagesToTransfer 0 instead of 1, and duplexMechanical mode selects
                // the duplex feeder. Any source other than Adf falls back to the platen.
                if (settings.Source == InputSource.Adf)
                {
                    scanTicket.DocumentParameters.ImagesToTransfer.Value = 0;
                    scanTicket.DocumentParameters.InputSource.Value = settings.AdfMode == AdfDuplexType.duplexMechanical ? DocumentInputSourceWKVType.AdfDuplex : DocumentInputSourceWKVType.Adf;
                }
                else
                {
                    scanTicket.DocumentParameters.InputSource.Value = DocumentInputSourceWKVType.Platen;
                }

                scanTicket.DocumentParameters.InputSource.MustHonorSpecified = true;
                scanTicket.DocumentParameters.InputSource.MustHonor = true;

                // User coordinates are converted by multiplying by 1000 and dividing by 300. For
                // example, XStart 150 gives 150 * 1000 / 300 = 500. Integer division truncates any
                // fraction.
                int x = (settings.XStart * 1000) / 300;
                int y = (settings.YStart * 1000) / 300;
                int w = (settings.Width * 1000) / 300;
                int h = (settings.Height * 1000) / 300;

                // Clipping uses the maximum size of the source chosen above: the platen, or the
                // ADF front for both ADF modes.
                int device_width = scanTicket.DocumentParameters.InputSource.Value == DocumentInputSourceWKVType.Platen ? this._scanConfig.Platen.PlatenMaximumSize.Width.Value : this._scanConfig.ADF.ADFFront.ADFMaximumSize.Width.Value;
                int device_height = scanTicket.DocumentParameters.InputSource.Value == DocumentInputSourceWKVType.Platen ? this._scanConfig.Platen.PlatenMaximumSize.Height.Value : this._scanConfig.ADF.ADFFront.ADFMaximumSize.Height.Value;

                // Width and height are trimmed so the region ends at the device edge. With an 8500
                // maximum, x = 500 and w = 8333, the sum 8833 exceeds 8500, so w becomes 8000. An
                // x at or beyond the edge makes w zero or negative, which leads to the auto-detect
                // branch below.
                if ((w + x) > device_width) w = device_width - x;
                if ((h + y) > device_height) h = device_height - y;

                // Content preference is Photo for a photo request, Text for a document request,
                // then Auto, then Mixed, then the first listed type.
                List<ContentTypeWKVType> supportedContent = _scanConfig.DeviceSettings.ContentTypesSupported.Select(contenttype => contenttype.Value).ToList();

                scanTicket.DocumentParameters.ContentType = new ContentTypeTicketType();
                if ((settings.Content == ContentType.Photo) && supportedContent.Contains(WdpScan.ContentTypeWKVType.Photo))
                {
                    scanTicket.DocumentParameters.ContentType.Value = WdpScan.ContentTypeWKVType.Photo;
                }
                else if ((settings.Content == ContentType.Document) && supportedContent.Contains(WdpScan.ContentTypeWKVType.Text))
                {
                    scanTicket.DocumentParameters.ContentType.Value = WdpScan.ContentTypeWKVType.Text;
                }
                else if (supportedContent.Contains(WdpScan.ContentTypeWKVType.Auto))
                {
                    scanTicket.DocumentParameters.ContentType.Value = WdpScan.ContentTypeWKVType.Auto;
                }
                else if (supportedContent.Contains(WdpScan.ContentTypeWKVType.Mixed))
                {
                    scanTicket.DocumentParameters.ContentType.Value = WdpScan.ContentTypeWKVType.Mixed;
                }
                else
                {
                    scanTicket.DocumentParameters.ContentType.Value = supportedContent[0];
                }

                scanTicket.DocumentParameters.Rotation = new RotationType()
                {
                    Value = RotationWKVType.Item0,
                    MustHonorSpecified = true,
                    MustHonor = true
                };

                scanTicket.DocumentParameters.Scaling = new ScalingType()
                {
                    MustHonorSpecified = true,
                    MustHonor = true,
                    ScalingHeight = new ScalingRangeType()
                    {
                        Value = 100
                    },
                    ScalingWidth = new ScalingRangeType()
                    {
                        Value = 100
                    }
                };

                scanTicket.DocumentParameters.InputSize = new DocumentInputSizeType()
                {
                    MustHonorSpecified = true,
                    MustHonor = true
                };

                // With a positive region, InputSize is the far corner (w + x by h + y) measured
                // from the origin, while ScanRegion below carries the offset and size separately.
                // For example, x 500 and w 8000 give an input width of 8500.
                if (w > 0 && h > 0)
                {
                    scanTicket.DocumentParameters.InputSize.Item = new DimensionsType();
                    ((DimensionsType)scanTicket.DocumentParameters.InputSize.Item).Width = new IntOneExtType() { Value = w + x };
                    ((DimensionsType)scanTicket.DocumentParameters.InputSize.Item).Height = new IntOneExtType() { Value = h + y };
                }
                else if (this._scanConfig.DeviceSettings.DocumentSizeAutoDetectSupported.Value)
                {
                    // An empty region asks the device to detect the document size when it can.
                    // Otherwise the status becomes InvalidParameter and InputSize keeps no Item.
                    scanTicket.DocumentParameters.InputSize.Item = new BoolExtType();
                    ((BoolExtType)scanTicket.DocumentParameters.InputSize.Item).Value = true;
                }
                else
                {
                    scanStatus = ScanStatus.InvalidParameter;
                }

                // When either brightness or contrast is supported, both values are sent from the
                // settings. Only a device supporting neither gets automatic exposure, and one
                // supporting none of the three gets no Exposure element.
                if (this._scanConfig.DeviceSettings.BrightnessSupported.Value || this._scanConfig.DeviceSettings.ContrastSupported.Value)
                {
                    scanTicket.DocumentParameters.Exposure = new ScanExposureType
                    {
                        MustHonorSpecified = true,
                        MustHonor = true,
                        Item = new ExposureSettingsType()
                    };
                    ((ExposureSettingsType)scanTicket.DocumentParameters.Exposure.Item).Contrast = new Adjustment1000Type
                    {
                        Value = settings.Contrast
                    }; 
                    ((ExposureSettingsType)scanTicket.DocumentParameters.Exposure.Item).Brightness = new Adjustment1000Type
                    {
                        Value = settings.Brightness
                    };
                } 
                else if (this._scanConfig.DeviceSettings.AutoExposureSupported.Value)
                {
                    scanTicket.DocumentParameters.Exposure = new ScanExposureType
                    {
                        MustHonorSpecified = true,
                        MustHonor = true,
                        Item = new BoolExtType()
                    };
                    ((BoolExtType)scanTicket.DocumentParameters.Exposure.Item).Value = true;
                }

                // Color modes come from the platen only for a Flatbed source; every other source
                // reads the ADF front list.
                ColorConfigType[] colors = settings.Source == InputSource.Flatbed ? this._scanConfig.Platen.PlatenColor : this._scanConfig.ADF.ADFFront.ADFColor;
                List<ColorWKVType> supportedColors = colors.Select(colortype => colortype.Value).ToList();

                scanTicket.DocumentParameters.MediaSides = new MediaSidesType()
                {
                    MediaFront = new MediaSideType()
                    {
                        ColorProcessing = new ColorJobType()
                    }
                };

                // Color prefers RGB24, RGBa32, RGB48, then RGBa64. Any other request is treated as
                // grayscale and prefers Grayscale8, Grayscale16, Grayscale4, then BlackAndWhite1.
                // With no match the first listed mode is used and the status becomes
                // InvalidParameter, though the ticket keeps that mode.
                if (settings.ColorGray == DataType.Color)
                {
                    if (supportedColors.Contains(WdpScan.ColorWKVType.RGB24))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.RGB24;
                    }
                    else if (supportedColors.Contains(WdpScan.ColorWKVType.RGBa32))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.RGBa32;
                    }
                    else if (supportedColors.Contains(WdpScan.ColorWKVType.RGB48))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.RGB48;
                    }
                    else if (supportedColors.Contains(WdpScan.ColorWKVType.RGBa64))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.RGBa64;
                    }
                    else
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = supportedColors[0];
                        Logging.Write("Color specified but no color formats supported:  Defaulting to supported type of {0}", supportedColors[0].ToString());
                        scanStatus = ScanStatus.InvalidParameter;
                    }
                }
                else
                {
                    if (supportedColors.Contains(WdpScan.ColorWKVType.Grayscale8))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.Grayscale8;
                    }
                    else if (supportedColors.Contains(WdpScan.ColorWKVType.Grayscale16))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.Grayscale16;
                    }
                    else if (supportedColors.Contains(WdpScan.ColorWKVType.Grayscale4))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.Grayscale4;
                    }
                    else if (supportedColors.Contains(WdpScan.ColorWKVType.BlackAndWhite1))
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = WdpScan.ColorWKVType.BlackAndWhite1;
                    }
                    else
                    {
                        scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.Value = supportedColors[0];
                        Logging.Write("Grayscale specified but no grayscale formats supported:  Defaulting to supported type of {0}", supportedColors[0].ToString());
                        scanStatus = ScanStatus.InvalidParameter;
                    }
                }

                scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.MustHonorSpecified = true;
                scanTicket.DocumentParameters.MediaSides.MediaFront.ColorProcessing.MustHonor = true;

                // Resolutions come from the same source list as the colors. An exact match is
                // kept; otherwise ClosestRes picks one. A request of 250 with widths {100, 200,
                // 300} gives 200, because the earlier of two equally close values wins.
                ResolutionsType jobRes = settings.Source == InputSource.Flatbed ? this._scanConfig.Platen.PlatenResolutions : this._scanConfig.ADF.ADFFront.ADFResolutions;

                List<int> widthRes = jobRes.Widths.Select(res => res.Value).ToList();
                List<int> heightRes = jobRes.Heights.Select(res => res.Value).ToList();

                scanTicket.DocumentParameters.MediaSides.MediaFront.Resolution = new ResolutionPairExtType
                {
                    MustHonorSpecified = true,
                    MustHonor = true,
                    Width = new IntOneExtType(),
                    Height = new IntOneExtType()
                };
                scanTicket.DocumentParameters.MediaSides.MediaFront.Resolution.Width.Value = widthRes.Contains(settings.Resolution.x) ? settings.Resolution.x : ClosestRes(settings.Resolution.x, widthRes);
                scanTicket.DocumentParameters.MediaSides.MediaFront.Resolution.Height.Value = heightRes.Contains(settings.Resolution.y) ? settings.Resolution.y : ClosestRes(settings.Resolution.y, heightRes);

                // The region uses the converted offsets and the clipped size, even when InputSize
                // fell back to auto-detect.
                scanTicket.DocumentParameters.MediaSides.MediaFront.ScanRegion = new ScanRegionType()
                {
                    ScanRegionXOffset = new OffsetExtType() { Value = x, MustHonorSpecified = true, MustHonor = true },
                    ScanRegionYOffset = new OffsetExtType() { Value = y, MustHonorSpecified = true, MustHonor = true },
                    ScanRegionWidth = new DimensionExtType() { Value = w },
                    ScanRegionHeight = new DimensionExtType() { Value = h },
                };

                // Returned as a completed task because no request is made here.
                return Task.FromResult(scanStatus);
            }
        }

        /// <summary>
        /// Returns the listed value with the smallest absolute difference from targetRes, and ties
        /// keep the earlier value. Only differences under 1000 count, so an empty list, or one with
        /// no value within 999, returns targetRes unchanged.
        /// </summary>
        private static int ClosestRes(int targetRes, IEnumerable<int> resList)
        {
            int minDiff = 1000;
            int closestRes = targetRes;

            foreach (int res in resList)
            {
                if (Math.Abs(targetRes - res) < minDiff)
                {
                    minDiff = Math.Abs(targetRes - res);
                    closestRes = res;
                }
            }

            return closestRes;
        }

        /// <summary>
        /// Sets _cancelflag so that CreateScanJob stops at its next check, then cancels the device
        /// job if one is known. With no job it returns OK without contacting the device.
        /// </summary>
        public override async Task<ScanStatus> CancelScan()
        {
            using (new Logging(this))
            {
                this._cancelflag = true;

                if (jobId_ > 0)
                {
                    // Copy kept so the id can be restored after a failed cancel.
                    uint jobId = this.jobId_;

                    CancelJobRequestType cancelJobReq = new CancelJobRequestType();
                    cancelJobReq.JobId = new IntOneExtType()
                    {
                        Value = (int)this.jobId_
                    };

                    Envelope envelope = this.CreateEnvelope();
                    envelope.body.WSCancelJobRequestType = cancelJobReq;
                    envelope.header.Action = "http://schemas.microsoft.com/windows/2006/08/wdp/scan/CancelJob";

                    // Cleared before the request, so only an acknowledged cancel leaves jobId_ at
                    // zero; both failure paths below put the copy back.
                    this.jobId_ = 0;

                    try
                    {
                        using (IWebResponse response = await this.SoapPost(envelope, this.apiHelper_.StandardTimeout))
                        {
                            if (response != null && response.StatusCode == HttpStatusCode.OK)
                            {
                                return ScanStatus.OK;  // even if soap ack didn't have error, the job could be already done.
                            }

                            this.jobId_ = jobId;  // restore jobId_ if there is an error.
                            return ScanStatus.ScanCommunicationFailed;
                        }
                    }
                    catch (Exception e)
                    {
                        Logging.WriteException(e);
                    }

                    this.jobId_ = jobId;  // restore jobId_ if there is an error.
                    return ScanStatus.ScanUnreachable;
                }

                return ScanStatus.OK;
            }
        }

        /// <summary>
        /// Maps the device state: Idle gives OK, Processing gives ScanInUse, Stopped with an ADF
        /// source gives AdfJammed, and any other state goes through EvaluateScannerStateReasons. No
        /// status or no state gives ScanUnreachable. scansettings_ is read when the state is
        /// Stopped, so SetScannerParameters must have run by then.
        /// </summary>
        public override async Task<ScanStatus> GetScanStatus()
        {
            using (new Logging(this))
            {
                ScanStatus scanStatus = ScanStatus.ScanUnreachable;

                ScannerStatusType scannerStatus = await this.GetScannerStatus();

                if (scannerStatus != null && scannerStatus.ScannerState != null)
                {
                    if (scannerStatus.ScannerState.Value == ScannerStateWKVType.Idle)
                    {
                        scanStatus = ScanStatus.OK;
                    }
                    else
                    {
                        if (scannerStatus.ScannerState.Value == ScannerStateWKVType.Processing)
                        {
                            scanStatus = ScanStatus.ScanInUse;
                        }
                        else if (scannerStatus.ScannerState.Value == ScannerStateWKVType.Stopped && this.scansettings_.Source == InputSource.Adf)
                        {
                            scanStatus = ScanStatus.AdfJammed;
                        }
                        else
                        {
                            scanStatus = EvaluateScannerStateReasons(scannerStatus.ScannerStateReasons);
                        }
                    }
                }

                Logging.Write("ScanStatus = {0}", scanStatus.ToString());

                return scanStatus;
            }
        }

        /// <summary>
        /// Translates reported reasons through a fixed table, ignoring reasons missing from it; a
        /// null sequence or no match gives OK. When several reasons match, the last matching entry
        /// in the dictionary's enumeration order wins, not the order the device listed them.
        /// </summary>
        private static ScanStatus EvaluateScannerStateReasons(IEnumerable<ScannerStateReasonType> scannerStateReasons)
        {

            // The table is rebuilt on every call. The feeder-related reasons map to the Adf
            // statuses even for a platen job.
            Dictionary<ScannerStateReasonWKVType, ScanStatus> lookupTable = new Dictionary<ScannerStateReasonWKVType, ScanStatus>();
            lookupTable.Add(ScannerStateReasonWKVType.None, ScanStatus.OK);
            lookupTable.Add(ScannerStateReasonWKVType.Paused, ScanStatus.GeneralFailure);
            lookupTable.Add(ScannerStateReasonWKVType.InterlockOpen, ScanStatus.GeneralFailure);
            lookupTable.Add(ScannerStateReasonWKVType.InternalStorageFull, ScanStatus.GeneralFailure);
            lookupTable.Add(ScannerStateReasonWKVType.LampWarming, ScanStatus.ScanInUse);
            lookupTable.Add(ScannerStateReasonWKVType.LampError, ScanStatus.GeneralFailure);
            lookupTable.Add(ScannerStateReasonWKVType.AttentionRequired, ScanStatus.GeneralFailure);
            lookupTable.Add(ScannerStateReasonWKVType.Calibrating, ScanStatus.ScanInUse);
            lookupTable.Add(ScannerStateReasonWKVType.InputTrayEmpty, ScanStatus.AdfEmpty);
            lookupTable.Add(ScannerStateReasonWKVType.MultipleFeedError, ScanStatus.AdfPickFailure);
            lookupTable.Add(ScannerStateReasonWKVType.CoverOpen, ScanStatus.AdfCoverOpen);
            lookupTable.Add(ScannerStateReasonWKVType.MediaJam, ScanStatus.AdfJammed);

            ScanStatus scanStatus = ScanStatus.OK;

            if (scannerStateReasons != null)
            {
                List<ScannerStateReasonWKVType> reasons = scannerStateReasons.Select(reason => reason.Value).ToList();
                foreach (KeyValuePair<ScannerStateReasonWKVType, ScanStatus> lookup in lookupTable.Where(lookup => reasons.Contains(lookup.Key)))
                {
                    scanStatus = lookup.Value;
                }
            }

            return scanStatus;
        }
            
    }
}
