namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/httpdestination/2011/10/13")]
    [System.Xml.Serialization.XmlRootAttribute("HttpDestination", Namespace="http://schemas.hp.com/imaging/httpdestination/2011/10/13", IsNullable=false)]
    public class HttpDestinationType : DestinationDefaultType
    {
        public HttpMethodType HttpMethod;
        [System.Xml.Serialization.XmlArrayItemAttribute("HttpHeader", IsNullable=false)]
        public string[] httpHeaders;

        public bool CertificateValidation;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CertificateValidationSpecified;
    }
}
