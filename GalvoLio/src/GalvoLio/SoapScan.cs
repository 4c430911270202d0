using System.Xml.Serialization;

// The wscn.xsd messages of the LJ SOAP scan service (namespace http://tempuri.org/wscn.xsd),
// with the members LJSoapScanDevice uses. Sizes and offsets are in thousandths of an inch.
namespace SoapScan
{
    /// <summary>Asks for the scan elements: state, feeder and the input sources.</summary>
    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class GetScannerElements
    {
    }

    /// <summary>The reply to GetScannerElements. A source the device lacks is left out (null).</summary>
    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class ScanElements
    {
        public ScannerStateType ScannerState;
        public bool AdfLoaded;
        public InputSourceCaps Platen;
        public InputSourceCaps Adf;
    }

    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public enum ScannerStateType { Idle, Processing, Stopped }

    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public enum ColorModeType { Color, Gray }

    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public enum InputSourceType { Platen, Adf, AdfDuplex }

    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class InputSourceCaps
    {
        [XmlArrayItem("Resolution")]
        public int[] Resolutions;
        [XmlArrayItem("ColorMode")]
        public ColorModeType[] ColorModes;
        public int MinWidth, MinHeight, MaxWidth, MaxHeight;
        public bool Duplex;
    }

    /// <summary>The scan settings of the job; the device answers with CreateScanJobResponseType.</summary>
    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class CreateScanJobRequest
    {
        public InputSourceType InputSource;
        public ColorModeType ColorMode;
        public int Resolution;
        public int XOffset, YOffset, Width, Height;
        public int JpegQuality;
    }

    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class CreateScanJobResponseType
    {
        public int JobId;
    }

    /// <summary>Asks for the job's next page; the reply is the page's JPEG itself, or a Fault.</summary>
    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class RetrieveImageRequest
    {
        public int JobId;
    }

    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class CancelJobRequest
    {
        public int JobId;
    }

    [XmlType(Namespace = "http://tempuri.org/wscn.xsd")]
    public class CancelRequestResponseType { }
}
