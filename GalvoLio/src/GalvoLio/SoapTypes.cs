/*
 * Maps the SOAP 1.2 envelope, its WS-Addressing header, faults and the WS-Discovery and
 * metadata-exchange messages onto classes that XmlSerializer reads and writes. An Envelope holds a
 * Header and a Body. Header blocks, endpoint references, probe and resolve matches and metadata
 * sections are nested members of it. Each element's namespace comes from the XmlType or XmlElement
 * attribute on its type or member, so these attributes decide whether a message matches the
 * standards' element names.
 */
using System.Xml.Serialization;

namespace GalvoLio
{
    /// <summary>The SOAP 1.2 envelope: a WS-Addressing header and the Body.</summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    [XmlRoot("Envelope", Namespace = "http://www.w3.org/2003/05/soap-envelope", IsNullable = false)]
    public class Envelope
    {
        /// <summary>
        /// XmlSerializer names an element after its field by default. Without this attribute the
        /// lowercase field would become a "header" element, which does not match the envelope's
        /// "Header"; the same holds for body.
        /// </summary>
        [XmlElement("Header")]
        public Header header;

        [XmlElement("Body")]
        public Body body;
    }

    /// <summary>The WS-Addressing (2004/08) header blocks that requests set.</summary>
    [XmlType(Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public class Header
    {
        /// <summary>
        /// Header's own type namespace is the envelope's, and child elements default to it. Each
        /// header block therefore names the addressing namespace itself; otherwise To, Action and
        /// the rest would be written and looked for in the envelope namespace.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public string To;

        [XmlElement(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public string Action;

        [XmlElement(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public string MessageID;

        /// <summary>
        /// Unlike To, Action and MessageID, which are plain text elements, From and ReplyTo are
        /// elements that wrap an Address child element.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public From From;

        [XmlElement(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public ReplyTo ReplyTo;
    }

    /// <summary>
    /// Address has no namespace of its own, so it takes this type's addressing namespace, as it
    /// does in ReplyTo.
    /// </summary>
    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
    public class From
    {
        public string Address;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
    public class ReplyTo
    {
        public string Address;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
    public class EndpointReferenceType
    {
        /// <summary>
        /// Address is a type of its own rather than a string, so that its text goes through
        /// AttributedURI's XmlText member.
        /// </summary>
        public AttributedURI Address;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
    public class AttributedURI
    {
        /// <summary>
        /// The URI is the element's text content, not a child element. The element reads as
        /// &lt;Address&gt;uri&lt;/Address&gt;.
        /// </summary>
        [XmlText(DataType = "anyURI")]
        public string Value;
    }

    /// <summary>A SOAP 1.2 Fault; the subcode value names the protocol's error (SoapError).</summary>
    [XmlType(Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public class SoapFault
    {
        /// <summary>
        /// Fault children without a field here, such as Reason or Detail, are skipped when reading,
        /// so only the code chain is available.
        /// </summary>
        public SoapFaultCode Code;
    }

    [XmlType(Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    public class SoapFaultCode
    {
        public string Value;

        /// <summary>
        /// Subcode has the same type as its parent, so nested subcodes form a chain that ends in
        /// null. The protocol's error is the Value one level down.
        /// </summary>
        public SoapFaultCode Subcode;
    }
}

namespace GalvoLio.WSDiscovery
{
    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    public class ProbeType
    {
        /// <summary>
        /// The whole list of qualified type names is one string; callers format and split it.
        /// </summary>
        public string Types;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    public class ResolveType
    {
        /// <summary>
        /// The element is in the addressing namespace while the enclosing type is in the discovery
        /// namespace.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public EndpointReferenceType EndpointReference;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    public class ProbeMatchesType
    {
        /// <summary>
        /// The matches are repeated ProbeMatch elements directly inside ProbeMatches, with no
        /// wrapper element. The field stays null when no match is present.
        /// </summary>
        [XmlElement("ProbeMatch")]
        public ProbeMatchType[] ProbeMatch;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    public class ResolveMatchesType
    {
        /// <summary>
        /// A resolve reply carries a single match of the same shape as a probe match.
        /// </summary>
        public ProbeMatchType ResolveMatch;
    }

    /// <summary>
    /// A probe or resolve match. Every element the standard names has its field, so that Any
    /// holds only extension elements (the vendor extension).
    /// </summary>
    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery")]
    public class ProbeMatchType
    {
        [XmlElement(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public EndpointReferenceType EndpointReference;

        public string Types;

        public string Scopes;

        /// <summary>
        /// XAddrs holds the transport addresses as one space-separated string.
        /// </summary>
        public string XAddrs;

        /// <summary>
        /// It stays 0 when the element is absent.
        /// </summary>
        public uint MetadataVersion;

        [XmlAnyElement]
        public System.Xml.Linq.XElement[] Any;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2006/02/devprof")]
    public class LocalizedStringType
    {
        [XmlText]
        public string Value;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2004/09/mex")]
    public class Metadata
    {
        [XmlElement("MetadataSection")]
        public MetadataSection[] MetadataSection;
    }

    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2004/09/mex")]
    public class MetadataSection
    {
        /// <summary>
        /// Dialect is an unqualified attribute that tells which kind of content Item holds.
        /// </summary>
        [XmlAttribute(DataType = "anyURI")]
        public string Dialect;

        /// <summary>
        /// The section's content is kept as raw elements, for the caller to parse according to
        /// Dialect, for example as Relationship.
        /// </summary>
        [XmlAnyElement]
        public System.Xml.Linq.XElement[] Item;
    }

    /// <summary>devprof Relationship: the Host, and the Hosted services in Any.</summary>
    [XmlType(Namespace = "http://schemas.xmlsoap.org/ws/2006/02/devprof")]
    [XmlRoot("Relationship", Namespace = "http://schemas.xmlsoap.org/ws/2006/02/devprof", IsNullable = false)]
    public class Relationship
    {
        public HostServiceType Host;

        [XmlAnyElement]
        public System.Xml.Linq.XElement[] Any;
    }

    /// <summary>The vendor's extension element of a probe or resolve match.</summary>
    [XmlType(Namespace = "http://www.imaging-vendor.example/schemas/imaging/con/discovery/2006/09/19")]
    [XmlRoot("VendorExtension", Namespace = "http://www.imaging-vendor.example/schemas/imaging/con/discovery/2006/09/19", IsNullable = false)]
    public class VendorExtension
    {
        public string IPv4Address;

        /// <summary>
        /// With no XmlArray attribute, the array is written as an IPv6Addresses wrapper element
        /// containing one IPv6Address element per entry.
        /// </summary>
        [XmlArrayItem("IPv6Address")]
        public IPv6AddressType[] IPv6Addresses;

        public string DeviceId;

        public string Hostname;

        /// <summary>The protocols the device serves, separated by spaces (RESTScan, ...).</summary>
        public string Services;
    }

    [XmlType(Namespace = "http://www.imaging-vendor.example/schemas/imaging/con/discovery/2006/09/19")]
    public class IPv6AddressType
    {
        [XmlText]
        public string Value;
    }
}
