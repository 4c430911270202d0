namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    public class SettingProfileType
    {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ColorMode", IsNullable=false)]
        public string[] ColorModes;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("DocumentFormat", Namespace="http://www.pwg.org/schemas/2010/12/sm", IsNullable=false)]
        public string[] DocumentFormats;
        
        public SupportedResolutionsType SupportedResolutions;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ColorSpace", IsNullable=false)]
        public ColorSpaceDefaultType[] ColorSpaces;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("CcdChannel", IsNullable=false)]
        public CcdChannelDefaultType[] CcdChannels;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("BinaryRendering", IsNullable=false)]
        public BinaryRenderingDefaultType[] BinaryRenderings;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string name;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
        public string @ref;
    }
}
