namespace GalvoLio.WSDiscovery {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.xmlsoap.org/ws/2006/02/devprof")]
    [System.Xml.Serialization.XmlRootAttribute("ThisModel", Namespace="http://schemas.xmlsoap.org/ws/2006/02/devprof", IsNullable=false)]
    public class ThisModelType {
        
        [System.Xml.Serialization.XmlElementAttribute("Manufacturer")]
        public LocalizedStringType[] Manufacturer;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string ManufacturerUrl;
        
        [System.Xml.Serialization.XmlElementAttribute("ModelName")]
        public LocalizedStringType[] ModelName;
        
        public string ModelNumber;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string ModelUrl;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string PresentationUrl;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.Linq.XElement[] Any;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.xmlsoap.org/ws/2006/02/devprof")]
    [System.Xml.Serialization.XmlRootAttribute("ThisDevice", Namespace="http://schemas.xmlsoap.org/ws/2006/02/devprof", IsNullable=false)]
    public class ThisDeviceType {
        
        [System.Xml.Serialization.XmlElementAttribute("FriendlyName")]
        public LocalizedStringType[] FriendlyName;
        
        public string FirmwareVersion;
        
        public string SerialNumber;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.Linq.XElement[] Any;
    }
    
        
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.xmlsoap.org/ws/2006/02/devprof")]
    [System.Xml.Serialization.XmlRootAttribute("Hosted", Namespace="http://schemas.xmlsoap.org/ws/2006/02/devprof", IsNullable=false)]
    public class HostServiceType {
        
        [System.Xml.Serialization.XmlElementAttribute("EndpointReference", Namespace="http://schemas.xmlsoap.org/ws/2004/08/addressing")]
        public EndpointReferenceType[] EndpointReference;
        
        public string Types;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string ServiceId;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.Linq.XElement[] Any;
    }
}
