namespace LEDM
{
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/faxphonebookcap/2008/03/17")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/faxphonebookcap/2008/03/17", IsNullable=false)]
	public partial class FaxPhoneBookEntryCap {
		
		public UIAttributeRange FaxPhoneBookNumberOfEntries;
		
		public UIAttributeRange FaxPhoneBookNumberOfVisibleEntries;
		
		public UIAttributeRange IDNumberSupport;
		
		public UIAttributeString NameSupport;
		
		public UIAttributeString PhoneNumberSupport;

		public FaxPhoneBookGroupEntryCap FaxPhoneBookGroupEntryCap;
	}
}
