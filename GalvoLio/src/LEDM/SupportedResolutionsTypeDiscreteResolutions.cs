namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    public class SupportedResolutionsTypeDiscreteResolutions
    {
        [System.Xml.Serialization.XmlElementAttribute("DiscreteResolution")]
        public SupportedResolutionsTypeDiscreteResolutionsDiscreteResolution[] DiscreteResolution;
    }
}
