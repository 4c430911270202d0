using System.Xml.Linq;
namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.pwg.org/schemas/2010/12/sm")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm", IsNullable=false)]

    public class RetryInfo
    {
        
        public NumberOfRetries NumberOfRetries;
        
        public int RetryInterval;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RetryIntervalSpecified;
        
        public int RetryTimeOut;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RetryTimeOutSpecified;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public XElement[] Any;
    }
}
