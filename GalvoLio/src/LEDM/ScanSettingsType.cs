namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    [System.Xml.Serialization.XmlRootAttribute("ScanSettings", Namespace="http://schemas.hp.com/imaging/escl/2011/05/03", IsNullable=false)]
    public class ScanSettingsType
    {

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public string Version;

        public IntentType Intent;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IntentSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public ScanRegions ScanRegions;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public string DocumentFormat;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public ContentType ContentType;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.pwg.org/schemas/2010/12/sm")]
        public InputSource InputSource;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string XResolution;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string YResolution;
        
        public string ColorMode;
        
        public ColorSpaceDefaultType ColorSpace;
        
        public MediaTypeType MediaType;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MediaTypeSpecified;
        
        public CcdChannelDefaultType CcdChannel;
        
        public BinaryRenderingDefaultType BinaryRendering;
        
        public bool Duplex;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DuplexSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string NumberOfPages;
        
        public int Brightness;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrightnessSpecified;
        
        public int CompressionFactor;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompressionFactorSpecified;
        
        public int Contrast;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrastSpecified;
        
        public int Gamma;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GammaSpecified;
        
        public int Highlight;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightSpecified;
        
        public int NoiseRemoval;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoiseRemovalSpecified;
        
        public int Shadow;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShadowSpecified;
        
        public int Sharpen;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SharpenSpecified;
        
        public int Threshold;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ThresholdSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string ContextID;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("HttpDestination", Namespace="http://schemas.hp.com/imaging/httpdestination/2011/10/13", IsNullable=false)]
        public HttpDestinationType[] ScanDestinations;

    }
}
