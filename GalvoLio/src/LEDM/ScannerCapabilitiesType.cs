namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    [System.Xml.Serialization.XmlRootAttribute("ScannerCapabilities", Namespace="http://schemas.hp.com/imaging/escl/2011/05/03", IsNullable=true)]
    public class ScannerCapabilitiesType
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public string Version;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public string MakeAndModel;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public string SerialNumber;

        [System.Xml.Serialization.XmlArrayItemAttribute("SettingProfile", IsNullable=false)]
        public SettingProfileType[] SettingProfiles;

        public PlatenType Platen;

        public AdfType Adf;

        public CameraType Camera;

        public RangeAndStepOfIntType BrightnessSupport;
        
        public RangeAndStepOfIntType CompressionFactorSupport;
        
        public RangeAndStepOfIntType ContrastSupport;
        
        public RangeAndStepOfIntType GammaSupport;
        
        public RangeAndStepOfIntType HighlightSupport;
        
        public RangeAndStepOfIntType NoiseRemovalSupport;
        
        public RangeAndStepOfIntType ShadowSupport;
        
        public RangeAndStepOfIntType SharpenSupport;
        
        public RangeAndStepOfIntType ThresholdSupport;
    }
}
