/*
 * Maps the WS-Scan schema onto classes for XmlSerializer. Most values are wrapped in small classes
 * whose XmlText member holds the element's text. Ticket settings derive from MustHonorType, so the
 * same element can also carry the MustHonor attribute. A schema choice becomes an object Item with
 * one XmlElement attribute per allowed type; the element name is chosen from the runtime type when
 * writing and the matching type is created when reading. The layers run from well-known-value
 * enums, through the configuration and status elements and the scan ticket, to the request and
 * response bodies of the scan operations.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

// The WS-Scan schema types (WdpScan.xsd) that WSScanDevice and Body send and read. Every element
// is in the scan namespace; MustHonor is the schema's qualified attribute of a ticket setting.
namespace WdpScan
{
    /// <summary>
    /// It is a const so that attribute arguments can use it, which keeps the namespace string in
    /// one place for every type.
    /// </summary>
    internal static class Ns { public const string Scan = "http://schemas.microsoft.com/windows/2006/08/wdp/scan"; }

    #region WKV (well-known value) enums
    [XmlType(Namespace = Ns.Scan)]
    public enum DocumentFormatWKVType
    {
        /// <summary>
        /// These member names are written as they stand, so their lowercase spelling is the wire
        /// text.
        /// </summary>
        dib, exif, jbig, jfif, jpeg2k, pdfa, png,
        /// <summary>
        /// Hyphens are not allowed in C# identifiers, so XmlEnum supplies the wire text; for
        /// example, tiffmultig4 is written as "tiff-multi-g4".
        /// </summary>
        [XmlEnum("tiff-single-uncompressed")] tiffsingleuncompressed,
        [XmlEnum("tiff-single-g4")] tiffsingleg4,
        [XmlEnum("tiff-single-g3mh")] tiffsingleg3mh,
        [XmlEnum("tiff-single-jpeg-tn2")] tiffsinglejpegtn2,
        [XmlEnum("tiff-multi-uncompressed")] tiffmultiuncompressed,
        [XmlEnum("tiff-multi-g4")] tiffmultig4,
        [XmlEnum("tiff-multi-g3mh")] tiffmultig3mh,
        [XmlEnum("tiff-multi-jpeg-tn2")] tiffmultijpegtn2,
        xps
    }

    [XmlType(Namespace = Ns.Scan)]
    public enum ColorWKVType { BlackAndWhite1, Grayscale4, Grayscale8, Grayscale16, RGB24, RGB48, RGBa32, RGBa64 }

    [XmlType(Namespace = Ns.Scan)]
    public enum ContentTypeWKVType { Auto, Text, Photo, Halftone, Mixed }

    /// <summary>
    /// The wire values are upper-case ("ADF", "ADFDuplex"), while the members use C# casing.
    /// </summary>
    [XmlType(Namespace = Ns.Scan)]
    public enum DocumentInputSourceWKVType { [XmlEnum("ADF")] Adf, [XmlEnum("ADFDuplex")] AdfDuplex, Film, Platen }

    /// <summary>
    /// Identifiers cannot start with a digit, so Item90 is written and read as "90".
    /// </summary>
    [XmlType(Namespace = Ns.Scan)]
    public enum RotationWKVType { [XmlEnum("0")] Item0, [XmlEnum("90")] Item90, [XmlEnum("180")] Item180, [XmlEnum("270")] Item270 }

    [XmlType(Namespace = Ns.Scan)]
    public enum ScannerStateWKVType { Idle, Processing, Stopped }

    [XmlType(Namespace = Ns.Scan)]
    public enum ScannerStateReasonWKVType
    {
        AttentionRequired, Calibrating, CoverOpen, InputTrayEmpty, InterlockOpen, InternalStorageFull,
        LampError, LampWarming, MediaJam, MultipleFeedError, None, Paused
    }
    #endregion

    #region simple valued elements
    /// <summary>A ticket setting that the device must honor or fail the job.</summary>
    [XmlType(Namespace = Ns.Scan)]
    public class MustHonorType
    {
        /// <summary>
        /// Unqualified attributes have no namespace. Qualified form puts MustHonor in the scan
        /// namespace, as a prefixed attribute.
        /// </summary>
        [XmlAttribute(Form = XmlSchemaForm.Qualified)] public bool MustHonor;
        /// <summary>
        /// This follows XmlSerializer's Specified pattern: the MustHonor attribute is written only
        /// when this flag is true, and reading sets it when the attribute is present. Setting
        /// MustHonor alone therefore writes nothing.
        /// </summary>
        [XmlIgnore] public bool MustHonorSpecified;
    }
    /// <summary>
    /// Each wrapper holds its value as the element's text. A null field of the wrapper's type omits
    /// the element entirely, while a present one always writes its value, even 0.
    /// </summary>
    [XmlType(Namespace = Ns.Scan)] public class IntOneExtType { [XmlText] public int Value; }
    [XmlType(Namespace = Ns.Scan)] public class BoolExtType { [XmlText] public bool Value; }
    [XmlType(Namespace = Ns.Scan)] public class String255ExtType { [XmlText] public string Value; }
    [XmlType(Namespace = Ns.Scan)] public class DimensionExtType { [XmlText] public int Value; }
    [XmlType(Namespace = Ns.Scan)] public class ScalingRangeType { [XmlText] public int Value; }
    [XmlType(Namespace = Ns.Scan)] public class Adjustment1000Type { [XmlText] public int Value; }
    /// <summary>
    /// Because it inherits MustHonorType, the element carries both the optional MustHonor attribute
    /// and its numeric text.
    /// </summary>
    [XmlType(Namespace = Ns.Scan)] public class CompressionQualityFactorType : MustHonorType { [XmlText] public int Value; }
    [XmlType(Namespace = Ns.Scan)] public class ImagesToTransferType : MustHonorType { [XmlText] public int Value; }
    [XmlType(Namespace = Ns.Scan)] public class OffsetExtType : MustHonorType { [XmlText] public int Value; }
    [XmlType(Namespace = Ns.Scan)] public class DocumentFormatType : MustHonorType { [XmlText] public DocumentFormatWKVType Value; }
    /// <summary>
    /// This is the Ext variant without MustHonor, used in the capability list; DocumentFormatType
    /// is the ticket setting.
    /// </summary>
    [XmlType(Namespace = Ns.Scan)] public class DocumentFormatExtType { [XmlText] public DocumentFormatWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class DocumentInputSourceType : MustHonorType { [XmlText] public DocumentInputSourceWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class ContentTypeTicketType : MustHonorType { [XmlText] public ContentTypeWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class ContentTypeExtType { [XmlText] public ContentTypeWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class RotationType : MustHonorType { [XmlText] public RotationWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class ColorJobType : MustHonorType { [XmlText] public ColorWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class ColorConfigType { [XmlText] public ColorWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class ScannerStateType { [XmlText] public ScannerStateWKVType Value; }
    [XmlType(Namespace = Ns.Scan)] public class ScannerStateReasonType { [XmlText] public ScannerStateReasonWKVType Value; }
    #endregion

    #region scanner elements: configuration and status
    [XmlType(Namespace = Ns.Scan)]
    public class ScannerElementDataType
    {
        /// <summary>
        /// This is a choice. Writing picks the element name from the runtime type of Item, and
        /// reading creates the type that matches the element found, so callers test Item's type. A
        /// type not listed here cannot be serialized.
        /// </summary>
        [XmlElement("ScannerConfiguration", typeof(ScannerConfigurationType))]
        [XmlElement("ScannerStatus", typeof(ScannerStatusType))]
        [XmlElement("DefaultScanTicket", typeof(ScanTicketType))]
        public object Item;
        /// <summary>
        /// Name is a qualified name that identifies which scanner element this entry carries.
        /// </summary>
        [XmlAttribute] public XmlQualifiedName Name;
        [XmlAttribute] public bool Valid;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ScannerConfigurationType
    {
        public DeviceSettingsType DeviceSettings;
        public PlatenType Platen;
        public ADFType ADF;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class DeviceSettingsType
    {
        /// <summary>
        /// The formats are written inside a FormatsSupported wrapper, one FormatValue child per
        /// entry.
        /// </summary>
        [XmlArrayItem("FormatValue", IsNullable = false)] public DocumentFormatExtType[] FormatsSupported;
        /// <summary>
        /// Only MinValue and MaxValue are given, so the supported quality factors form a range
        /// rather than a list.
        /// </summary>
        public RangeType CompressionQualityFactorSupported;
        [XmlArrayItem("ContentTypeValue", IsNullable = false)] public ContentTypeExtType[] ContentTypesSupported;
        public BoolExtType DocumentSizeAutoDetectSupported;
        public BoolExtType AutoExposureSupported;
        public BoolExtType BrightnessSupported;
        public BoolExtType ContrastSupported;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class RangeType
    {
        public IntOneExtType MinValue;
        public IntOneExtType MaxValue;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class DimensionsType
    {
        public IntOneExtType Width;
        public IntOneExtType Height;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ResolutionsType
    {
        /// <summary>
        /// Widths and Heights are separate lists, each wrapped in its own element with Width or
        /// Height children, rather than a list of pairs.
        /// </summary>
        [XmlArrayItem("Width", IsNullable = false)] public IntOneExtType[] Widths;
        [XmlArrayItem("Height", IsNullable = false)] public IntOneExtType[] Heights;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class PlatenType
    {
        /// <summary>
        /// The color modes are written inside a PlatenColor wrapper, one ColorEntry child per
        /// entry.
        /// </summary>
        [XmlArrayItem("ColorEntry", IsNullable = false)] public ColorConfigType[] PlatenColor;
        public DimensionsType PlatenMinimumSize;
        public DimensionsType PlatenMaximumSize;
        public ResolutionsType PlatenResolutions;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ADFType
    {
        /// <summary>
        /// The ADF describes its front and back sides separately, and ADFSupportsDuplex states
        /// whether the back is scanned.
        /// </summary>
        public BoolExtType ADFSupportsDuplex;
        public ADFSideType ADFFront;
        public ADFSideType ADFBack;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ADFSideType
    {
        [XmlArrayItem("ColorEntry", IsNullable = false)] public ColorConfigType[] ADFColor;
        public DimensionsType ADFMinimumSize;
        public DimensionsType ADFMaximumSize;
        public ResolutionsType ADFResolutions;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ScannerStatusType
    {
        public ScannerStateType ScannerState;
        /// <summary>
        /// The reasons are written inside a ScannerStateReasons wrapper, one ScannerStateReason
        /// child per entry.
        /// </summary>
        [XmlArrayItem("ScannerStateReason", IsNullable = false)] public ScannerStateReasonType[] ScannerStateReasons;
    }
    #endregion

    #region scan ticket
    [XmlType(Namespace = Ns.Scan)]
    public class ScanTicketType
    {
        /// <summary>
        /// The same ticket type serves as the device's default ticket, the ticket that is sent for
        /// validation or job creation, and the validated ticket that comes back.
        /// </summary>
        public JobDescriptionType JobDescription;
        public DocumentParametersType DocumentParameters;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class JobDescriptionType
    {
        public String255ExtType JobName;
        public String255ExtType JobOriginatingUserName;
        public String255ExtType JobInformation;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class DocumentParametersType
    {
        /// <summary>
        /// XmlSerializer writes elements in field declaration order, so reordering these fields
        /// changes the XML that is sent. Any null field is left out of the ticket.
        /// </summary>
        public DocumentFormatType Format;
        public CompressionQualityFactorType CompressionQualityFactor;
        public ImagesToTransferType ImagesToTransfer;
        public DocumentInputSourceType InputSource;
        public ContentTypeTicketType ContentType;
        public DocumentInputSizeType InputSize;
        public ScanExposureType Exposure;
        public ScalingType Scaling;
        public RotationType Rotation;
        public MediaSidesType MediaSides;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class DocumentInputSizeType : MustHonorType
    {
        /// <summary>
        /// This is a choice: either automatic size detection (a bool) or explicit InputMediaSize
        /// dimensions. MustHonor applies to the whole InputSize element.
        /// </summary>
        [XmlElement("DocumentSizeAutoDetect", typeof(BoolExtType))]
        [XmlElement("InputMediaSize", typeof(DimensionsType))]
        public object Item;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ScanExposureType : MustHonorType
    {
        /// <summary>
        /// This is a choice: either AutoExposure or explicit ExposureSettings. An object of another
        /// type cannot be serialized here.
        /// </summary>
        [XmlElement("AutoExposure", typeof(BoolExtType))]
        [XmlElement("ExposureSettings", typeof(ExposureSettingsType))]
        public object Item;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ExposureSettingsType
    {
        public Adjustment1000Type Contrast;
        public Adjustment1000Type Brightness;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ScalingType : MustHonorType
    {
        /// <summary>
        /// Width and height scaling are separate values. The Scaling element carries MustHonor, not
        /// the two values.
        /// </summary>
        public ScalingRangeType ScalingWidth;
        public ScalingRangeType ScalingHeight;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class MediaSidesType
    {
        /// <summary>
        /// Front and back each have their own color, resolution and region; MediaBack matters only
        /// for duplex input.
        /// </summary>
        public MediaSideType MediaFront;
        public MediaSideType MediaBack;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class MediaSideType
    {
        public ColorJobType ColorProcessing;
        /// <summary>
        /// The resolution is a width and height pair that carries one MustHonor for both.
        /// </summary>
        public ResolutionPairExtType Resolution;
        public ScanRegionType ScanRegion;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ResolutionPairExtType : MustHonorType
    {
        public IntOneExtType Width;
        public IntOneExtType Height;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ScanRegionType
    {
        /// <summary>
        /// The offsets can carry MustHonor, while the width and height use plain dimension elements
        /// without it.
        /// </summary>
        public OffsetExtType ScanRegionXOffset;
        public OffsetExtType ScanRegionYOffset;
        public DimensionExtType ScanRegionWidth;
        public DimensionExtType ScanRegionHeight;
    }
    #endregion

    #region request and response messages
    [XmlType(Namespace = Ns.Scan)]
    public class GetScannerElementsRequestType
    {
        /// <summary>
        /// Each entry is written as a Name element whose text is a prefixed qualified name.
        /// XmlSerializer adds the namespace declaration the prefix needs.
        /// </summary>
        [XmlArrayItem("Name", IsNullable = false)] public XmlQualifiedName[] RequestedElements;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class GetScannerElementsResponseType
    {
        /// <summary>
        /// The reply holds one ElementData entry per returned element, inside a ScannerElements
        /// wrapper.
        /// </summary>
        [XmlArrayItem("ElementData", IsNullable = false)] public ScannerElementDataType[] ScannerElements;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ValidateScanTicketRequestType
    {
        public ScanTicketType ScanTicket;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ValidateScanTicketResponseType
    {
        public ValidationInfoType ValidationInfo;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class ValidationInfoType
    {
        /// <summary>
        /// ValidTicket holds the verdict, and ValidScanTicket holds the ticket the device would
        /// accept.
        /// </summary>
        public BoolExtType ValidTicket;
        public ScanTicketType ValidScanTicket;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class CreateScanJobRequestType
    {
        public ScanTicketType ScanTicket;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class CreateScanJobResponseType
    {
        /// <summary>
        /// JobId and JobToken are sent back in RetrieveImageRequestType to identify the job.
        /// </summary>
        public IntOneExtType JobId;
        public String255ExtType JobToken;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class CancelJobRequestType
    {
        public IntOneExtType JobId;
    }

    /// <summary>
    /// The response has no fields, so reading it keeps no content of the reply.
    /// </summary>
    [XmlType(Namespace = Ns.Scan)]
    public class CancelJobResponseType
    {
    }

    [XmlType(Namespace = Ns.Scan)]
    public class RetrieveImageRequestType
    {
        public IntOneExtType JobId;
        public String255ExtType JobToken;
        /// <summary>
        /// DocumentDescription carries only a DocumentName.
        /// </summary>
        public DocumentDescriptionType DocumentDescription;
    }

    [XmlType(Namespace = Ns.Scan)]
    public class DocumentDescriptionType
    {
        public String255ExtType DocumentName;
    }
    #endregion
}
