namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    [System.Xml.Serialization.XmlRootAttribute("ScannerStatus", Namespace="http://schemas.hp.com/imaging/escl/2011/05/03", IsNullable=true)]
    public class ScannerStatusType
    {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public string Version;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public ObjectStateWKV State;

        [System.Xml.Serialization.XmlArrayItemAttribute("StateReason", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public string[] StateReasons;

        public string AdfState;

        [System.Xml.Serialization.XmlArrayItemAttribute("JobInfo", IsNullable=false)]
        public ScanJobInfoType[] Jobs;
    }
}
