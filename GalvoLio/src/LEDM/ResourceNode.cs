namespace LEDM
{
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27", IsNullable=false)]
	public partial class ResourceNode {
		
		public ResourceLink ResourceLink;
		
		public System.Xml.Linq.XElement ResourceType;
		
		[System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public Method[] Methods;
		
		[System.Xml.Serialization.XmlArrayItemAttribute("IanaType", DataType="token", IsNullable=false)]
		public string[] IanaTypes;
		
		public XmlElement XmlElement;

		public ResourceMap ResourceMap;
	}
}
