namespace LEDM
{
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/faxconfigdyn/2009/03/03", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/faxconfigdyn/2009/03/03")]
	public partial class SendSettings {
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public string FaxNumberPrefix;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public int SendLighterDarker;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SendLighterDarkerSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public FaxResolution FaxSendResolution;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FaxSendResolutionSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public SendGlassSize SendGlassSize;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SendGlassSizeSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public DialingMode DialingMode;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DialingModeSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable ConfirmFaxNumber;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ConfirmFaxNumberSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public EnableDisable BillingCodeEnabled;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool BillingCodeEnabledSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable SendNumberPrefixUsed;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SendNumberPrefixUsedSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public EnableDisable PrintToFax;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool PrintToFaxSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable SendRedialIfBusy;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SendRedialIfBusySpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable SendRedialIfCommError;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SendRedialIfCommErrorSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable SendRedialIfNoAnswer;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SendRedialIfNoAnswerSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable SendScanAndFax;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SendScanAndFaxSpecified;
	}
}
