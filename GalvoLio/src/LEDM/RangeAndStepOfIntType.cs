namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    public class RangeAndStepOfIntType
    {
        public int Min;
        
        public int Max;
        
        public int Normal;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NormalSpecified;
        
        public int Step;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StepSpecified;
    }
}
