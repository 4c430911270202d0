namespace LEDM
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.hp.com/imaging/escl/2011/05/03")]
    [System.Xml.Serialization.XmlRootAttribute("SettingProfiles", Namespace="http://schemas.hp.com/imaging/escl/2011/05/03", IsNullable=false)]
    public class SettingProfilesType
    {
        
        [System.Xml.Serialization.XmlElementAttribute("SettingProfile")]
        public SettingProfileType[] SettingProfile;
    }
}
