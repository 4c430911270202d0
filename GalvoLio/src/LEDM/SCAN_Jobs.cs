/*
 * Maps elements of the PWG semantic-model XML namespace to plain C# fields for XmlSerializer,
 * covering job and document identifiers, media descriptions, scan settings and capability lists.
 * Most settings share one shape: the value is the element's text, a MustHonor attribute is
 * qualified with the namespace, and an ignored matching Specified flag decides whether that
 * attribute is written. List types wrap a repeated child element in an array field. Types that
 * allow several child elements use an object field whose runtime type picks the element name, plus
 * a choice enum where two choices share a type. Fields with XmlAnyElement or XmlAnyAttribute keep
 * unknown children or attributes so they are written back out.
 */
using System.Xml;
using System.Xml.Serialization;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.Storage.FileProperties;
using WelreVik;
using APIHelperInterface;

namespace LEDM
{
    /// <summary>
    /// Shared base for the UUID elements: the URI is the element text and Key is an optional
    /// attribute. Subclasses add only a root element name.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    public class UuidType
    {
        /// <summary>
        /// Qualified form writes the attribute with the namespace prefix, so an unprefixed Key
        /// attribute in input does not bind here.
        /// </summary>
        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool Key;

        /// <summary>
        /// The serializer writes Key only when this flag is true and sets it when Key is read.
        /// Setting Key to false with the flag true still writes Key="false".
        /// </summary>
        [XmlIgnoreAttribute]
        public bool KeySpecified;

        /// <summary>
        /// The anyURI data type leaves the value as a plain string; nothing here checks that it is
        /// a valid URI.
        /// </summary>
        [XmlTextAttribute(DataType = "anyURI")]
        public string Value;
    }

    /// <summary>
    /// The root attribute lets a JobUuid be serialized on its own as a JobUuid element. When it is
    /// nested, the owning field's element name is used instead.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class JobUuid : UuidType
    {
    }

    /// <summary>
    /// Integer element text with an optional MustHonor flag. The ImagesToTransfer root below reuses
    /// it under its own element name.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    public class ImagesToTransferType
    {
        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        /// <summary>
        /// An int text value is always written, so an unset count appears as 0 rather than being
        /// left out.
        /// </summary>
        [XmlTextAttribute()]
        public int Value;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class ImagesToTransfer : ImagesToTransferType
    {
    }

    /// <summary>
    /// Describes one medium. Strings left null are omitted, while each int is written unless it has
    /// a Specified flag that is false.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class MediaCol
    {

        public string MediaBackCoating;

        public string MediaColor;

        public string MediaFrontCoating;

        public string MediaGrain;

        /// <summary>
        /// With MediaHoleCountSpecified false, the count is left out even if nonzero. It is read
        /// back as 0 with the flag false when absent.
        /// </summary>
        public int MediaHoleCount;

        [XmlIgnoreAttribute]
        public bool MediaHoleCountSpecified;

        public string MediaInfo;

        public string MediaKey;

        public string MediaMaterial;

        public int MediaOrderCount;

        [XmlIgnoreAttribute]
        public bool MediaOrderCountSpecified;

        public string MediaPreprinted;

        public string MediaRecycled;

        /// <summary>
        /// The element name follows the runtime type: a mediaSize object is written as MediaSize
        /// and a string as MediaSizeName. Any other type fails at serialization. On reading,
        /// whichever element appears decides the type stored here.
        /// </summary>
        [XmlElementAttribute("MediaSize", typeof(mediaSize))]
        [XmlElementAttribute("MediaSizeName", typeof(string))]
        public object Item;

        public int MediaThickness;

        [XmlIgnoreAttribute]
        public bool MediaThicknessSpecified;

        public string MediaTooth;

        public string MediaType;

        public int MediaWeightMetric;

        [XmlIgnoreAttribute]
        public bool MediaWeightMetricSpecified;

        /// <summary>
        /// Child elements this class does not declare are collected here on read and written back
        /// after the known fields.
        /// </summary>
        [XmlAnyElementAttribute]
        public System.Xml.Linq.XElement[] Any;
    }

    /// <summary>
    /// The root name is MediaSize, so the lower-case class name never appears in the XML.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("MediaSize", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class mediaSize
    {
        /// <summary>
        /// Plain ints without Specified flags, so both dimensions are always written, as 0 when
        /// unset.
        /// </summary>
        public int XDimension;

        public int YDimension;
    }

    /// <summary>
    /// Each MediaCol child becomes one array entry in document order. A null array writes no
    /// children.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class MediaColSupported
    {

        [XmlElementAttribute("MediaCol")]
        public MediaCol[] MediaCol;
    }

    /// <summary>
    /// Media names are plain strings, one Media element each, in contrast to the structured
    /// MediaCol lists.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class MediaActual
    {

        [XmlElementAttribute("Media")]
        public string[] Media;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class MediaColActual
    {

        [XmlElementAttribute("MediaCol")]
        public MediaCol[] MediaCol;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class MediaColReady
    {

        [XmlElementAttribute("MediaCol")]
        public MediaCol[] MediaCol;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class MediaReady
    {

        [XmlElementAttribute("Media")]
        public string[] Media;
    }

    /// <summary>
    /// The XML root name here is AccessModes, not the class name.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("AccessModes", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class ObjectAccessModesType
    {
        /// <summary>
        /// Each ObjectAccessMode child is read into one array element.
        /// </summary>
        [XmlElementAttribute("ObjectAccessMode")] public ObjectAccessModeWKV[] ObjectAccessMode;
    }

    /// <summary>
    /// Boolean element text is written as true or false. MustHonor is omitted unless
    /// MustHonorSpecified is set.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class AutoExposure
    {
        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        [XmlTextAttribute()]
        public bool Value;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class AutoSkewCorrection
    {

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        [XmlTextAttribute()]
        public bool Value;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class BatchMode
    {

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        [XmlTextAttribute()]
        public bool Value;
    }

    /// <summary>
    /// Same shape as Contrast, Sharpness-style settings and CompressionQualityFactor: int text plus
    /// an optional MustHonor attribute. The code does not limit the range of the number.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class Brightness
    {

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        [XmlTextAttribute()]
        public int Value;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class CharsetSupported
    {

        [XmlElementAttribute("Charset")]
        public string[] Charset;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class CompressionQualityFactor
    {

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        [XmlTextAttribute()]
        public int Value;
    }

    /// <summary>
    /// An allowed-values list. The type's own root name is CompressionSupported, while
    /// DocumentFormatSupportedType and DocumentFormatVersionSupportedType reuse the same
    /// AllowedValue shape under other names.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("CompressionSupported", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class CompressionSupportedType
    {

        [XmlElementAttribute("AllowedValue")]
        public string[] AllowedValue;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class Contrast
    {

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        [XmlTextAttribute()]
        public int Value;
    }

    /// <summary>
    /// The root is named CoverBack, but a field of this type nested in another class takes that
    /// field's element name.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("CoverBack", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class CoverColType
    {
        public string CoverType;

        /// <summary>
        /// MediaType and Media are both strings, so the runtime type cannot say which element to
        /// write. The matching entry in ItemsElementName names each item instead. A MediaCol object
        /// still needs its own matching entry.
        /// </summary>
        [XmlElementAttribute("MediaType", typeof(string))]
        [XmlElementAttribute("MediaCol", typeof(MediaCol))]
        [XmlElementAttribute("Media", typeof(string))]
        [XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items;

        /// <summary>
        /// Parallel to Items: entry i names the element for Items[i], so both arrays must have the
        /// same length and order. XmlIgnore keeps the array out of the XML itself.
        /// </summary>
        [XmlElementAttribute("ItemsElementName")]
        [XmlIgnoreAttribute]
        public ItemsChoiceType[] ItemsElementName;

        [XmlAnyElementAttribute()]
        public System.Xml.Linq.XElement[] Any;
        /// <summary>
        /// Collects attributes this class does not map, so they are written back on output.
        /// </summary>
        [XmlAnyAttributeAttribute]
        public System.Xml.XmlAttribute[] AnyAttr;
    }

    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("Destination", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DestinationType
    {

        /// <summary>
        /// Both named choices are strings, so ItemElementName decides whether the URI is written as
        /// DestinationDirectory or Destination. XmlAnyElement also lets an unrecognised child
        /// element be stored in Item.
        /// </summary>
        [XmlElementAttribute("DestinationDirectory", typeof(string), DataType = "anyURI")]
        [XmlElementAttribute("Destination", typeof(string), DataType = "anyURI")]
        [XmlAnyElementAttribute()]
        [XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item;

        /// <summary>
        /// Set this to match Item before serializing. On reading, the serializer fills it from the
        /// element it found.
        /// </summary>
        [XmlIgnoreAttribute]
        public ItemChoiceType2 ItemElementName;

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;
        [XmlAnyAttributeAttribute]
        public System.Xml.XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// A list of destination entries, one DestinationUrisEntry element per array item, in order.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DestinationUris", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DestinationsType
    {

        [XmlElementAttribute("DestinationUrisEntry")]
        public DestinationEntryType[] DestinationUrisEntry;
    }

    /// <summary>
    /// One destination with optional dial strings. Null strings are omitted, and the subaddress is
    /// written only when T33SubaddressSpecified is true.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DestinationUrisEntry", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DestinationEntryType
    {
        /// <summary>
        /// anyURI is handled as a string, with no URI parsing or validation.
        /// </summary>
        [XmlElementAttribute(DataType = "anyURI")]
        public string DestinationUri;

        public string PreDialString;

        public string PostDialString;

        public int T33Subaddress;

        [XmlIgnoreAttribute]
        public bool T33SubaddressSpecified;

        [XmlAnyElementAttribute()]
        public System.Xml.Linq.XElement[] Any;
        [XmlAnyAttributeAttribute]
        public System.Xml.XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// Free-text status lines, kept in document order.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DetailedStatusMessages
    {

        [XmlElementAttribute("DetailedStatusMessage")]
        public string[] DetailedStatusMessage;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DevicesSupported
    {

        [XmlElementAttribute("DeviceType")]
        public string[] DeviceType;
    }

    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentAccessErrors
    {

        [XmlElementAttribute("DocumentAccessError")]
        public string[] DocumentAccessError;
    }

    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DocumentCharsetSupported", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentCharsetSupportedType
    {

        [XmlElementAttribute("DocumentCharset")]
        public string[] DocumentCharset;
    }

    /// <summary>
    /// Each DocumentCopy element is a lower and upper bound pair read into RangeOfIntType.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentCopies
    {

        [XmlElementAttribute("DocumentCopy")]
        public RangeOfIntType[] DocumentCopy;
    }

    /// <summary>
    /// The root name is MediaSheetsSupported, yet DocumentCopies nests the same type as
    /// DocumentCopy. The element name depends on where the type is used.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("MediaSheetsSupported", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class RangeOfIntType
    {

        /// <summary>
        /// Both bounds are always written. Nothing here checks that Lowerbound is at most
        /// Upperbound.
        /// </summary>
        public int Lowerbound;

        public int Upperbound;
        [XmlAnyAttributeAttribute]
        public System.Xml.XmlAttribute[] AnyAttr;
    }

    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DocumentFormatSupported", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentFormatSupportedType
    {
        [XmlElementAttribute("AllowedValue")]
        public string[] AllowedValue;
    }

    /// <summary>
    /// Describes the source of a document: application, OS and format fields, each a string left
    /// out when null.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DocumentFormatDetails", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentFormatDetailsType
    {
        public string DocumentSourceApplicationName;
        public string DocumentSourceApplicationVersion;
        public string DocumentSourceOsName;
        public string DocumentSourceOsVersion;

        public string DocumentFormat;

        public string DocumentFormatDeviceId;

        public string DocumentFormatVersion;

        public string DocumentNaturalLanguage;
        [XmlAnyAttributeAttribute]
        public System.Xml.XmlAttribute[] AnyAttr;
    }

    /// <summary>
    /// Repeats DocumentFormatDetails for each supported combination and keeps unknown attributes.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DocumentFormatDetailsSupported", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentFormatDetailsSupportedType
    {

        [XmlElementAttribute("DocumentFormatDetails")]
        public DocumentFormatDetailsType[] DocumentFormatDetails;
        [XmlAnyAttributeAttribute]
        public System.Xml.XmlAttribute[] AnyAttr;
    }

    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DocumentFormatVersionSupported", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentFormatVersionSupportedType
    {

        [XmlElementAttribute("AllowedValue")]
        public string[] AllowedValue;
    }

    /// <summary>
    /// An integer counterpart of UuidType, with the number as element text. Its root is named
    /// DocumentNumber.
    /// </summary>
    [XmlTypeAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute("DocumentNumber", Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class IdType
    {

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool Key;

        [XmlIgnoreAttribute]
        public bool KeySpecified;

        /// <summary>
        /// The text must parse as an int on reading, or deserialization fails.
        /// </summary>
        [XmlTextAttribute()]
        public int Value;
    }

    /// <summary>
    /// A boolean setting with the same MustHonor handling as AutoExposure.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentSizeAutoDetect
    {

        [XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool MustHonor;

        [XmlIgnoreAttribute]
        public bool MustHonorSpecified;

        [XmlTextAttribute()]
        public bool Value;
    }

    /// <summary>
    /// Reason keywords kept as raw strings in document order. No set of allowed values is enforced
    /// here.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentStateReasons
    {

        [XmlElementAttribute("DocumentStateReason")]
        public string[] DocumentStateReason;
    }

    /// <summary>
    /// Adds only the DocumentUuid root name to UuidType.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class DocumentUuid : UuidType
    {
    }

    /// <summary>
    /// Groups exposure settings in one ordered array. Each item's type selects its element name,
    /// for example a Brightness object is written as Brightness.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true, Namespace = @"http://www.pwg.org/schemas/2010/12/sm")]
    [XmlRootAttribute(Namespace = @"http://www.pwg.org/schemas/2010/12/sm", IsNullable = false)]
    public class Exposure
    {

        /// <summary>
        /// On reading, each known child becomes the matching class by element name. Unknown
        /// children are also kept in this array because of XmlAnyElement, so code reading it must
        /// allow for other item types.
        /// </summary>
        [XmlElementAttribute("Contrast", typeof(Contrast))]
        [XmlElementAttribute("Brightness", typeof(Brightness))]
        [XmlElementAttribute("Sharpness", typeof(Sharpness))]
        [XmlElementAttribute("AutoExposure", typeof(AutoExposure))]
        [XmlAnyElementAttribute()]
        public object[] Items;
    }
}
