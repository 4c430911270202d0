namespace LEDM {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.hp.com/imaging/escl/2011/05/03")]
    public class ScanJobInfoType {

        [System.Xml.Serialization.XmlElementAttribute(DataType = "anyURI", Namespace = "http://www.pwg.org/schemas/2010/12/sm")]
        public string JobUri;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.pwg.org/schemas/2010/12/sm")]
        public JobUuid JobUuid;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string Age;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.pwg.org/schemas/2010/12/sm")]
        public int ImagesCompleted;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.pwg.org/schemas/2010/12/sm")]
        public ImagesToTransfer ImagesToTransfer;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.pwg.org/schemas/2010/12/sm")]
        public JobState JobState;

        [System.Xml.Serialization.XmlArrayAttribute(Namespace = "http://www.pwg.org/schemas/2010/12/sm")]
        [System.Xml.Serialization.XmlArrayItemAttribute("JobStateReason", IsNullable = false)]
        public string[] JobStateReasons;
    }
}
