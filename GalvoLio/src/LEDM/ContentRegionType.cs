namespace LEDM
{
    using System.Xml.Serialization;
    using System.Xml.Linq;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
    [System.Xml.Serialization.XmlRootAttribute("ImageBox", Namespace="http://www.pwg.org/schemas/2010/12/sm", IsNullable=false)]
    public class ContentRegionType
    {

        public int Height;

        public string ContentRegionUnits;

        public int Width;

        public int XOffset;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XOffsetSpecified;
        
        public int YOffset;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YOffsetSpecified;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public XElement[] Any;
        
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr;
    }
}
