namespace LEDM {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30", IsNullable=true)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30")]
    public class Job {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string JobUrl;
        
        public JobJobCategory JobCategory;
        
        public JobJobState JobState;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="NMTOKEN")]
        public string JobStateUpdate;
        
        public decimal JobPercentageComplete;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JobPercentageCompleteSpecified;
        
        public JobSources JobSource;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JobSourceSpecified;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.Linq.XElement Any;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30", IsNullable=true)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30")]
    public class JobList {
        
        [System.Xml.Serialization.XmlElementAttribute("Job", IsNullable=true)]
        public Job[] Job;
    }
}
