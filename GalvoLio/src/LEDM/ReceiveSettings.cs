namespace LEDM
{
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/faxconfigdyn/2009/03/03")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/con/ledm/faxconfigdyn/2009/03/03", IsNullable=false)]
	public partial class ReceiveSettings {
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public ReceiveAnswerMode ReceiveAnswerMode;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveAnswerModeSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public ReceiveFaxTelRingTime ReceiveFaxTelRingTime;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveFaxTelRingTimeSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public string FaxRingsToAnswer;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public ReceiveDistinctiveRing ReceiveDistinctiveRing;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveDistinctiveRingSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public string FaxForwardingNumber;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public Plex FaxOutputPlex;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FaxOutputPlexSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable ReceiveAllowReprint;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveAllowReprintSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable ReceiveBlockJunkFaxes;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveBlockJunkFaxesSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public EnableDisable DetectDialTone;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DetectDialToneSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public EnableDisable FitToPage;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool FitToPageSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable ReceivePrivateReceive;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceivePrivateReceiveSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/dictionaries/1.0/")]
		public EnableDisable StampReceivedFax;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool StampReceivedFaxSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable ReceivePrintCheckMedia;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceivePrintCheckMediaSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public ReceiveMediaSize ReceiveMediaSize;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveMediaSizeSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public string FaxPrintMode;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public ReceiveForward ReceiveForward;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveForwardSpecified;
		
		public ForwardScheduleSettings ForwardScheduleSettings;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public EnableDisable ReceiveColorFaxes;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReceiveColorFaxesSpecified;
		
		[System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.hp.com/schemas/imaging/con/fax/2008/06/13")]
		public InputBin DefaultTray;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DefaultTraySpecified;
	}
}
