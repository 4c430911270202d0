namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=true)]

    public class StaticIpDiscoverySession
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace= "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public KnownResults StaticIpDiscoverySessionStatus;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StaticIpDiscoverySessionStatusSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public string IPAddress;

        [System.Xml.Serialization.XmlElementAttribute(Namespace= "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public string SubnetMask;

        [System.Xml.Serialization.XmlElementAttribute(Namespace= "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public string DefaultGateway;

        [System.Xml.Serialization.XmlElementAttribute(Namespace= "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public string DNSServerIPAddress;

        [System.Xml.Serialization.XmlElementAttribute(Namespace= "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public string SecondaryDNSServerIPAddress;

        [System.Xml.Serialization.XmlElementAttribute(Namespace= "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public string WINSServerName;

        [System.Xml.Serialization.XmlElementAttribute(Namespace= "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
        public string SecondaryWINSServerName;
    }
}
