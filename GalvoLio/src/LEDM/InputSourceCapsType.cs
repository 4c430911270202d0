namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    public class InputSourceCapsType
    {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MinWidth;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxWidth;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MinHeight;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxHeight;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string MaxScanRegions;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("SettingProfile", IsNullable=false)]
        public SettingProfileType[] SettingProfiles;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Intent", IsNullable=false)]
        public IntentType[] SupportedIntents;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("SupportedEdge", IsNullable=false)]
        public string[] EdgeAutoDetection;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxOpticalXResolution;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxOpticalYResolution;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string RiskyLeftMargin;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string RiskyRightMargin;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string RiskyTopMargin;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string RiskyBottomMargin;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxPhysicalWidth;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxPhysicalHeight;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("MediaType", IsNullable=false)]
        public MediaTypeType[] SupportedMediaTypes;
    }
}
