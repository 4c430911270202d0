// LEDM types that ScanAPI.cs, LEDMJobList.cs, ResourceNode.cs, Methods.cs, LEDMHelper, RESTScanner
// and the DiscoveryServer fallback use.
namespace LEDM
{
    using System.Xml.Serialization;

    // Scan (cnx/scan/2008/08/19)
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum ScannerState { Idle, AdfError, ProcessingJob, Stopped, Down, BusyWarming, BusyCancelling, BusySettingUp, BusyLoading, BusyFeeding }

    /// <summary>
    /// Like every enum here, XmlSerializer maps element text to a member by its exact,
    /// case-sensitive name. So a lower-case value such as "jammed", or a state that is not listed,
    /// makes deserialization of the enclosing document throw InvalidOperationException.
    /// </summary>
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum AdfState { Loaded, Error, NotPresent, Jammed, Loading, Feeding, CoverOpen }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum GrayRendering { NTSC, GrayCcd, GrayCcdEmulated }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum Format { Jpeg, Printer }

    /// <summary>
    /// The XML type name stays ColorSpace although the C# name is ColorSpace1; the element text is
    /// still Color or Gray.
    /// </summary>
    [XmlType(TypeName = "ColorSpace", Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum ColorSpace1 { Color, Gray }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum ColorType { Color8, Gray8 }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum ContentType { Document, Photo }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum InputSource { Platen, Adf }

    /// <summary>
    /// Duplex is the only member, so a device listing any other AdfOption value cannot be read into
    /// this type.
    /// </summary>
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum AdfOption { Duplex }

    /// <summary>
    /// XmlEnum maps the text "8" to Item8; the text "Item8" itself is not accepted, and no other
    /// bit depth has a member.
    /// </summary>
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum BitDepth { [XmlEnum("8")] Item8 }

    // UploadCompleted: the state of a page whose image has been fetched (PostScanPage).
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum PageState { ReadyToUpload, UploadCompleted, CanceledByDevice }

    // Types that nothing reads: classes without members, so that whatever a device sends in them
    // is accepted. UserReadyToScan is an enum because ScanAPI.cs makes it Nullable.
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class Button { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class InputSourceOption { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class ImageOrientation { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class EnableDisable { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class ScanSettingsOption { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public enum UserReadyToScan { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class Justification { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class ColorEntry
    {
        /// <summary>
        /// The field is not nullable, so a missing ColorType element leaves it at its default,
        /// Color8.
        /// </summary>
        public ColorType ColorType;

        /// <summary>
        /// Without XmlElement the array is read from a wrapper element named Formats holding one
        /// Format element per item:
        /// &lt;Formats&gt;&lt;Format&gt;Jpeg&lt;/Format&gt;&lt;/Formats&gt; gives { Format.Jpeg },
        /// and a missing wrapper leaves the field null.
        /// </summary>
        public Format[] Formats;

        /// <summary>
        /// Read the same way, from a GrayRenderings wrapper of GrayRendering elements; the field is
        /// null when the entry has none.
        /// </summary>
        public GrayRendering[] GrayRenderings;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19")]
    public partial class AdfDuplexer
    {
        /// <summary>
        /// The nonNegativeInteger data type keeps the value as its text, so a reader gets the
        /// string "2550", not a number, and has to parse it.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string AdfDuplexMaxWidth;

        [XmlElement(DataType = "nonNegativeInteger")]
        public string AdfDuplexMaxHeight;
    }

    // Jobs (ledm/jobs/2009/04/30)
    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30")]
    public enum JobJobState { Processing, Completed, Canceled }

    /// <summary>
    /// An anonymous type takes its XML name from the element that uses it. Scan is the only
    /// category, so a job of any other category cannot be read into this enum.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30")]
    public enum JobJobCategory { Scan }

    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30")]
    public partial class JobSources { }

    // Discovery tree (ledm/2007/09/21)
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/2007/09/21")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/2007/09/21", IsNullable = false)]
    public partial class DiscoveryTree
    {
        /// <summary>
        /// XmlElement makes the array flat: each SupportedTree child of the root becomes one item,
        /// with no wrapper element, and a tree with none leaves the field null.
        /// </summary>
        [XmlElement("SupportedTree")]
        public SupportedTree[] SupportedTree;

        [XmlElement("SupportedIfc")]
        public SupportedIfc[] SupportedIfc;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/2007/09/21")]
    public partial class SupportedTree
    {
        /// <summary>
        /// anyURI keeps the text as given, so a relative path such as /DevMgmt/IOConfigDyn.xml is
        /// not resolved against any host here.
        /// </summary>
        [XmlElement(DataType = "anyURI")]
        public string ResourceURI;

        /// <summary>
        /// A prefixed value such as ledm:hpLedmIoConfigDyn is kept as plain text, prefix included,
        /// with no namespace lookup.
        /// </summary>
        public string ResourceType;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/2007/09/21")]
    public partial class SupportedIfc
    {
        [XmlElement(DataType = "anyURI")]
        public string ManifestURI;

        public string ResourceType;
    }

    // Resource map (ledm/resourcemap/2009/01/27)
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27", IsNullable = false)]
    public partial class Manifest
    {
        /// <summary>
        /// There is one ResourceMap per manifest; the field stays null when the element is absent.
        /// </summary>
        public ResourceMap ResourceMap;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27")]
    public partial class ResourceMap
    {
        /// <summary>
        /// This is the map's own link, separate from the link inside each node.
        /// </summary>
        public ResourceLink ResourceLink;

        /// <summary>
        /// The nodes are flat, repeated ResourceNode children, one item each, as with
        /// SupportedTree.
        /// </summary>
        [XmlElement("ResourceNode")]
        public ResourceNode[] ResourceNode;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27")]
    public partial class ResourceLink
    {
        [XmlElement(DataType = "anyURI")]
        public string ResourceURI;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27")]
    public partial class Method { }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27")]
    public partial class XmlElement { }

    // IO configuration (ledm/iomgmt/2008/11/30)
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    [XmlRoot("IOConfigDyn", Namespace = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable = false)]
    public partial class IOConfigDyn1
    {
        /// <summary>
        /// The root is matched by the XmlRoot name IOConfigDyn rather than by the class name; each
        /// IOAdaptorConfig child becomes one item.
        /// </summary>
        [XmlElement("IOAdaptorConfig")]
        public IOAdaptorConfig[] IOAdaptorConfig;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public partial class IOAdaptorConfig
    {
        public NetworkAdaptorConfig NetworkAdaptorConfig;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public partial class NetworkAdaptorConfig
    {
        [XmlElement("IPVersionConfig")]
        public IPVersionConfig[] IPVersionConfig;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public partial class IPVersionConfig
    {
        /// <summary>
        /// The enum holds only IPv4, so an IPVersionSupport with any other text makes the whole
        /// IOConfigDyn document fail to deserialize.
        /// </summary>
        public IPVersion IPVersionSupport;

        /// <summary>
        /// The list is flat: each IPConfig element under one IPVersionConfig is one item.
        /// </summary>
        [XmlElement("IPConfig")]
        public IPConfig[] IPConfig;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public partial class IPConfig
    {
        /// <summary>
        /// The address is kept as text, not parsed into an IP address type.
        /// </summary>
        public string IPAddress;
    }

    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public enum IPVersion { IPv4 }
}
