// Stand-in network scanner (not part of the program): the LJ SOAP scan service (wscn.xsd messages), served when its name holds "LaserJet".
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace ScannerDevice
{
    /// <summary>
    /// POST /wscn on port 8289: GetScannerElements, CreateScanJob, RetrieveImage (the page's JPEG,
    /// computed from the job's settings) and CancelJob. The feeder holds the options' pages when
    /// loaded; a feeder job takes them all (two sides each in duplex), a platen job scans one
    /// page. Sizes are thousandths of an inch.
    /// </summary>
    public class LjSoap : IService
    {
        public const int LjPort = 8289;
        static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace Wscn = "http://tempuri.org/wscn.xsd";
        static readonly int[] PlatenRes = { 75, 100, 150, 200, 300, 600 };
        static readonly int[] AdfRes = { 75, 150, 200, 300 };

        class Job { public int Id, Dpi, Width, Height, Quality, PagesLeft; public bool Color, Adf; }

        readonly Options options;
        readonly object sync = new object();
        Job job;
        int nextId = 1, feederSheets;

        public LjSoap(Options options) { this.options = options; feederSheets = options.FeederLoaded ? options.FeederPages : 0; }

        public int Port => LjPort;
        public void Start() { }
        public void Stop() { }

        public bool Handle(HttpListenerContext ctx, string body)
        {
            if (ctx.Request.HttpMethod != "POST" || ctx.Request.Url.AbsolutePath != "/wscn") return false;
            XElement request = XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First();
            lock (sync)
            {
                switch (request.Name.LocalName)
                {
                    case "GetScannerElements": Answer(ctx, Elements()); break;
                    case "CreateScanJobRequest": CreateJob(ctx, request); break;
                    case "RetrieveImageRequest": Retrieve(ctx, (int)request.Element(Wscn + "JobId")); break;
                    case "CancelJobRequest":
                        int id = (int)request.Element(Wscn + "JobId");
                        if (job == null || job.Id != id) { Fault(ctx, "ClientErrorJobIdNotFound"); break; }
                        job = null;
                        Answer(ctx, new XElement(Wscn + "CancelRequestResponseType", new XElement(Wscn + "JobId", id)));
                        break;
                    default: Fault(ctx, "ClientErrorInvalidArgs"); break;
                }
            }
            return true;
        }

        XElement Elements()
        {
            return new XElement(Wscn + "ScanElements",
                new XElement(Wscn + "ScannerState", job == null ? "Idle" : "Processing"),
                new XElement(Wscn + "AdfLoaded", feederSheets > 0 || job != null && job.Adf),
                Source("Platen", PlatenRes, 8500, 11690, false),
                Source("Adf", AdfRes, 8500, 14000, true));
        }

        static XElement Source(string name, int[] res, int maxW, int maxH, bool duplex)
        {
            return new XElement(Wscn + name,
                new XElement(Wscn + "Resolutions", res.Select(r => new XElement(Wscn + "Resolution", r))),
                new XElement(Wscn + "ColorModes", new XElement(Wscn + "ColorMode", "Color"), new XElement(Wscn + "ColorMode", "Gray")),
                new XElement(Wscn + "MinWidth", 1000), new XElement(Wscn + "MinHeight", 1000),
                new XElement(Wscn + "MaxWidth", maxW), new XElement(Wscn + "MaxHeight", maxH),
                new XElement(Wscn + "Duplex", duplex));
        }

        void CreateJob(HttpListenerContext ctx, XElement r)
        {
            string source = (string)r.Element(Wscn + "InputSource");
            int dpi = (int)r.Element(Wscn + "Resolution");
            int w = (int)r.Element(Wscn + "Width"), h = (int)r.Element(Wscn + "Height");
            bool platen = source == "Platen";
            if (job != null) { Fault(ctx, "ServerErrorNotAcceptingJobs"); return; }
            if (!(platen ? PlatenRes : AdfRes).Contains(dpi) || w <= 0 || h <= 0) { Fault(ctx, "ClientErrorInvalidScanTicket"); return; }
            if (!platen && feederSheets == 0) { Fault(ctx, "ServerErrorNotAcceptingJobs"); return; }
            job = new Job
            {
                Id = nextId++, Dpi = dpi, Width = w, Height = h,
                Quality = Math.Clamp((int?)r.Element(Wscn + "JpegQuality") ?? 85, 1, 100),
                Color = (string)r.Element(Wscn + "ColorMode") != "Gray", Adf = !platen,
                PagesLeft = platen ? 1 : source == "AdfDuplex" ? 2 * feederSheets : feederSheets
            };
            if (!platen) feederSheets = 0;
            Answer(ctx, new XElement(Wscn + "CreateScanJobResponseType", new XElement(Wscn + "JobId", job.Id)));
        }

        void Retrieve(HttpListenerContext ctx, int id)
        {
            if (job == null || job.Id != id) { Fault(ctx, "ClientErrorJobIdNotFound"); return; }
            byte[] jpeg = Images.Jpeg(job.Width * job.Dpi / 1000, job.Height * job.Dpi / 1000, job.Color, job.Dpi, job.Quality);
            if (--job.PagesLeft == 0) job = null;
            Device.Reply(ctx, 200, "image/jpeg", jpeg);
        }

        static void Answer(HttpListenerContext ctx, XElement content)
        {
            Device.Reply(ctx, 200, "application/soap+xml; charset=utf-8", Envelope(content).ToString());
        }

        /// <summary>A SOAP 1.2 Fault whose subcode names the error; Sender faults are 400, Receiver 500.</summary>
        static void Fault(HttpListenerContext ctx, string subcode)
        {
            bool sender = subcode.StartsWith("Client");
            var fault = new XElement(Soap + "Fault",
                new XElement(Soap + "Code", new XElement(Soap + "Value", sender ? "soap:Sender" : "soap:Receiver"),
                    new XElement(Soap + "Subcode", new XElement(Soap + "Value", "wscn:" + subcode))),
                new XElement(Soap + "Reason", new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), subcode)));
            Device.Reply(ctx, sender ? 400 : 500, "application/soap+xml; charset=utf-8", Envelope(fault).ToString());
        }

        static XDocument Envelope(XElement content)
        {
            return new XDocument(new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName), new XAttribute(XNamespace.Xmlns + "wscn", Wscn.NamespaceName),
                new XElement(Soap + "Header",
                    new XElement(XName.Get("Action", "http://schemas.xmlsoap.org/ws/2004/08/addressing"), Wscn.NamespaceName + "/" + content.Name.LocalName)),
                new XElement(Soap + "Body", content)));
        }
    }
}
