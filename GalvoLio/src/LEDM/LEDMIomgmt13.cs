namespace LEDM {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=true)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class Adapter {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27")]
        public ResourceNode ResourceNode;
        
        public HardwareConfig HardwareConfig;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=true)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class WifiNetwork {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="hexBinary")]
        public byte[] SSID;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public string BSSID;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public CommunicationMode CommunicationMode;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CommunicationModeSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="nonNegativeInteger")]
        public string Channel;
        
        public SignalInfo SignalInfo;
        
        [System.Xml.Serialization.XmlElementAttribute("EncryptionType", Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public EncryptionType[] EncryptionType;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public Compatibility Compatibility;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompatibilitySpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public EnableDisable WpsSupport;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WpsSupportSpecified;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class SignalInfo {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="nonNegativeInteger")]
        public string MinSignalStrength;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="nonNegativeInteger")]
        public string SignalStrength;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="nonNegativeInteger")]
        public string MaxSignalStrength;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public int dBm;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dBmSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/", DataType="positiveInteger")]
        public string Rank;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class WepKey {
        
        [System.Xml.Serialization.XmlElementAttribute("WepKey", Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="hexBinary")]
        public byte[] WepKey1;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="nonNegativeInteger")]
        public string WepArrayIndex;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class WpaPassPhraseInfo {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public RsnEncryption RsnEncryption;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RsnEncryptionSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public RsnAuthorization RsnAuthorization;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RsnAuthorizationSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26", DataType="hexBinary")]
        public byte[] PassPhrase;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class WepKeys {
        
        [System.Xml.Serialization.XmlElementAttribute("WepKey")]
        public WepKey[] WepKey;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public WEPBitDepth WEPBitDepth;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WEPBitDepthSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public WEPKeyIndex WEPKeyIndex;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class KeyInfo {
        
        [System.Xml.Serialization.XmlElementAttribute("WepKeys", typeof(WepKeys))]
        [System.Xml.Serialization.XmlElementAttribute("WpaPassPhraseInfo", typeof(WpaPassPhraseInfo))]
        public object Item;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class RadioEnabledFeatures {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        public EnableDisable IbssAlwaysUp;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IbssAlwaysUpSpecified;
        
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        [System.Xml.Serialization.XmlArrayItemAttribute("IEEE802.11Variant", IsNullable=false)]
        public IEEE80211Variants[] IbssProtocol;
        
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://www.hp.com/schemas/imaging/con/wifi/2009/06/26")]
        [System.Xml.Serialization.XmlArrayItemAttribute("IEEE802.11Variant", IsNullable=false)]
        public IEEE80211Variants[] EssProtocol;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30")]
    public class IPv6Addresses {
        
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address")]
        public IPv6Address[] IPv6Address;
    }
}
