namespace LEDM {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.hp.com/imaging/escl/2011/05/03")]
    [System.Xml.Serialization.XmlRootAttribute("BinaryRendering", Namespace = "http://schemas.hp.com/imaging/escl/2011/05/03", IsNullable = false)]
    public class BinaryRenderingDefaultType {

        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool @default;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool defaultSpecified;

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }
}
