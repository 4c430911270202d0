/*
 * Models the body of a SOAP 1.2 envelope for XmlSerializer. Each field maps one possible child
 * element, matched by local name and namespace, and covers several message sets: scan requests and
 * responses in two scan namespaces, WS-Discovery probe and resolve messages, metadata exchange,
 * and SOAP faults. On read, the serializer fills whichever fields match the incoming children and
 * leaves the others null. Children that match no field are collected in the trailing any array. On
 * write, each non-null field becomes one child element.
 */
using GalvoLio.WSDiscovery;
using System.Xml.Serialization;

namespace GalvoLio
{
    /// <summary>
    /// The type is anonymous, so it carries no schema type name of its own. The root attribute lets
    /// a Body be serialized by itself as a Body element in the SOAP 1.2 envelope namespace.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.w3.org/2003/05/soap-envelope")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.w3.org/2003/05/soap-envelope", ElementName = "Body", IsNullable = false)]
    public class Body
    {

        /// <summary>
        /// soap fault
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Fault", Namespace = "http://www.w3.org/2003/05/soap-envelope", IsNullable = false)]
        public SoapFault SoapFault;

        /// <summary>
        /// With no ElementName, the wire name is the field name, CreateScanJobRequest. That same
        /// local name appears in the WdpScan group below, so the namespace alone decides which
        /// field receives the element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/wscn.xsd", IsNullable = false)]
        public SoapScan.CreateScanJobRequest CreateScanJobRequest;

        /// <summary>
        /// The wire name here is CreateScanJobResponseType, taken from the field name, not
        /// CreateScanJobResponse. A response element named without the Type suffix in this
        /// namespace matches no field and lands in any.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/wscn.xsd", IsNullable = false)]
        public SoapScan.CreateScanJobResponseType CreateScanJobResponseType;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/wscn.xsd", IsNullable = false)]
        public SoapScan.CancelJobRequest CancelJobRequest;

        /// <summary>
        /// As with the response above, the expected element name is the field name,
        /// CancelRequestResponseType.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/wscn.xsd", IsNullable = false)]
        public SoapScan.CancelRequestResponseType CancelRequestResponseType;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/wscn.xsd", IsNullable = false)]
        public SoapScan.GetScannerElements GetScannerElements;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/wscn.xsd", IsNullable = false)]
        public SoapScan.ScanElements ScanElements;

        /// <summary>
        /// RetrieveImageRequest also exists in the WdpScan group. The two fields differ only by
        /// namespace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/wscn.xsd", IsNullable = false)]
        public SoapScan.RetrieveImageRequest RetrieveImageRequest;

        #region WdpScan.xsd

        /// <summary>
        /// From here on, ElementName sets the wire name, so the WS prefix on a field name never
        /// reaches the XML. For example, this field reads and writes GetScannerElementsRequest.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "GetScannerElementsRequest", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.GetScannerElementsRequestType WSGetScannerElementsRequestType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "GetScannerElementsResponse", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.GetScannerElementsResponseType WSGetScannerElementsResponseType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidateScanTicketRequest", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.ValidateScanTicketRequestType WSValidateScanTicketRequestType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ValidateScanTicketResponse", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.ValidateScanTicketResponseType WSValidateScanTicketResponseType;

        /// <summary>
        /// This field shares its local name with CreateScanJobRequest above but uses the WdpScan
        /// namespace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CreateScanJobRequest", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.CreateScanJobRequestType WSCreateScanJobRequestType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CreateScanJobResponse", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.CreateScanJobResponseType WSCreateScanJobResponseType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CancelJobRequest", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.CancelJobRequestType WSCancelJobRequestType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CancelJobResponse", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.CancelJobResponseType WSCancelJobResponseType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "RetrieveImageRequest", Namespace = "http://schemas.microsoft.com/windows/2006/08/wdp/scan", IsNullable = false)]
        public WdpScan.RetrieveImageRequestType WSRetrieveImageRequestType;

        #endregion

        #region wsdd.xsd

        /// <summary>
        /// These elements use the 2005/04 WS-Discovery namespace. A message in another discovery
        /// namespace will not bind here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Probe", Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery", IsNullable = false)]
        public ProbeType ProbeType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ProbeMatches", Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery", IsNullable = false)]
        public ProbeMatchesType ProbeMatchesType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Resolve", Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery", IsNullable = false)]
        public ResolveType ResolveType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ResolveMatches", Namespace = "http://schemas.xmlsoap.org/ws/2005/04/discovery", IsNullable = false)]
        public ResolveMatchesType ResolveMatchesType;

        #endregion

        #region wse.xsd

        /// <summary>
        /// The field MetadataType binds to the element Metadata in the WS-MetadataExchange
        /// namespace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Metadata", Namespace = "http://schemas.xmlsoap.org/ws/2004/09/mex", IsNullable = false)]
        public Metadata MetadataType;
        #endregion

        /// <summary>
        /// any elements
        /// </summary>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.Linq.XElement[] any;
    }
}
