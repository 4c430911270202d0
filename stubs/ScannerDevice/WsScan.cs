// Stand-in network scanner (not part of the program): the WS-Scan side, at the hosted ScannerServiceType endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using SkiaSharp;

namespace ScannerDevice
{
    /// <summary>
    /// Answers the WS-Scan operations posted to Discovery.ScanPath: GetScannerElements
    /// (configuration and status), ValidateScanTicket (a ticket it cannot do comes back
    /// corrected), CreateScanJob, RetrieveImage (a multipart reply whose JPEG is the ticket's region
    /// at its resolution and colour) and CancelJob. Sizes are in 1/1000 inch.
    /// </summary>
    public class WsScan : IService
    {
        static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace Wsa = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        static readonly XNamespace Sca = "http://schemas.microsoft.com/windows/2006/08/wdp/scan";
        static readonly int[] PlatenRes = { 75, 100, 150, 200, 300, 600 }, AdfRes = { 100, 150, 200, 300 };
        const int PlatenW = 8500, PlatenH = 11690, AdfW = 8500, AdfH = 14000, MinSize = 500;

        readonly Options options;
        readonly Dictionary<int, Job> jobs = new Dictionary<int, Job>();
        int nextJob = 1;

        /// <summary>"Idle", "Busy" (Processing) or "Jammed" (Stopped, MediaJam).</summary>
        public string State = "Idle";
        /// <summary>Document formats offered, the first being the default (jfif and exif images are both JPEG).</summary>
        public string Formats = "jfif exif";
        /// <summary>Colour entries of the platen and the feeder.</summary>
        public string Colors = "BlackAndWhite1 Grayscale8 RGB24";
        /// <summary>Above this resolution the device scans only grey or black and white: a colour
        /// ticket asking more is corrected down to it (0: no such limit).</summary>
        public int ColorMaxDpi;
        /// <summary>The image reply's boundary parameter is quoted (as a boundary with ':' must be);
        /// false sends a plain token boundary unquoted.</summary>
        public bool QuotedBoundary = true;
        /// <summary>The ticket of each job created, and the ids of the jobs cancelled.</summary>
        public readonly List<XElement> Tickets = new List<XElement>();
        public readonly List<int> Canceled = new List<int>();

        class Job
        {
            public int Id, Images, Sent;
            public string Token;
            public bool Adf, Duplex;
            public XElement Ticket;
        }

        public WsScan(Options options) { this.options = options; }

        public int Port => 0;
        public void Start() { }
        public void Stop() { }

        public bool Handle(HttpListenerContext ctx, string body)
        {
            if (ctx.Request.HttpMethod != "POST" || ctx.Request.Url.AbsolutePath != Discovery.ScanPath) return false;
            XDocument msg = XDocument.Parse(body);
            XElement req = msg.Root.Element(Soap + "Body")?.Elements().FirstOrDefault();
            if (req == null || req.Name.Namespace != Sca) return false;
            lock (jobs)
            {
                switch (req.Name.LocalName)
                {
                    case "GetScannerElementsRequest":
                        // Only ScannerConfiguration and ScannerStatus are filled in; a request for
                        // ScannerDescription or DefaultScanTicket, which a WS-Scan scanner answers
                        // with data, gets an ElementData with Valid="false" and no content from
                        // this stub.
                        Reply(ctx, msg, "GetScannerElements", new XElement(Sca + "GetScannerElementsResponse", new XElement(Sca + "ScannerElements",
                            req.Descendants(Sca + "Name").Select(n => Element(n.Value.Substring(n.Value.IndexOf(':') + 1))))));
                        break;
                    case "ValidateScanTicketRequest":
                        XElement ticket = new XElement(req.Element(Sca + "ScanTicket"));
                        bool valid = !Correct(ticket);
                        Reply(ctx, msg, "ValidateScanTicket", new XElement(Sca + "ValidateScanTicketResponse", new XElement(Sca + "ValidationInfo",
                            new XElement(Sca + "ValidTicket", valid ? "true" : "false"), valid ? null : new XElement(Sca + "ValidScanTicket", ticket.Elements()))));
                        break;
                    case "CreateScanJobRequest": CreateJob(ctx, msg, req); break;
                    case "RetrieveImageRequest": RetrieveImage(ctx, msg, req); break;
                    case "CancelJobRequest":
                        int id = (int?)req.Element(Sca + "JobId") ?? 0;
                        if (!jobs.Remove(id)) { Fault(ctx, "ClientErrorJobIdNotFound"); break; }
                        Canceled.Add(id);
                        Reply(ctx, msg, "CancelJob", new XElement(Sca + "CancelJobResponse"));
                        break;
                    default: Fault(ctx, "ClientErrorInvalidArgs"); break;
                }
            }
            return true;
        }

        static XElement Values(string name, string item, IEnumerable<object> values) =>
            new XElement(Sca + name, values.Select(v => new XElement(Sca + item, v)));

        static XElement Size(string name, int w, int h) => new XElement(Sca + name, new XElement(Sca + "Width", w), new XElement(Sca + "Height", h));

        XElement Side(string prefix, int w, int h, int[] res) => new XElement(Sca + prefix + (prefix == "Platen" ? "" : "Front"),
            Values(prefix + "Color", "ColorEntry", Colors.Split(' ')), Size(prefix + "MinimumSize", MinSize, MinSize), Size(prefix + "MaximumSize", w, h),
            new XElement(Sca + prefix + "Resolutions", Values("Widths", "Width", res.Cast<object>()), Values("Heights", "Height", res.Cast<object>())));

        /// <summary>The element data of a requested scanner element (Valid="false" when unknown).</summary>
        XElement Element(string name)
        {
            XElement data = null;
            if (name == "ScannerConfiguration")
                data = new XElement(Sca + name,
                    new XElement(Sca + "DeviceSettings", Values("FormatsSupported", "FormatValue", Formats.Split(' ')),
                        new XElement(Sca + "CompressionQualityFactorSupported", new XElement(Sca + "MinValue", 10), new XElement(Sca + "MaxValue", 90)),
                        Values("ContentTypesSupported", "ContentTypeValue", new[] { "Auto", "Text", "Photo", "Mixed" }),
                        new XElement(Sca + "DocumentSizeAutoDetectSupported", "false"), new XElement(Sca + "AutoExposureSupported", "true"),
                        new XElement(Sca + "BrightnessSupported", "true"), new XElement(Sca + "ContrastSupported", "true")),
                    Side("Platen", PlatenW, PlatenH, PlatenRes),
                    new XElement(Sca + "ADF", new XElement(Sca + "ADFSupportsDuplex", "true"), Side("ADF", AdfW, AdfH, AdfRes)));
            else if (name == "ScannerStatus")
                data = new XElement(Sca + name, new XElement(Sca + "ScannerCurrentTime", DateTime.UtcNow.ToString("s") + "Z"),
                    new XElement(Sca + "ScannerState", State == "Jammed" ? "Stopped" : State == "Busy" || jobs.Count > 0 ? "Processing" : "Idle"),
                    new XElement(Sca + "ScannerStateReasons", new XElement(Sca + "ScannerStateReason",
                        State == "Jammed" ? "MediaJam" : !options.FeederLoaded ? "InputTrayEmpty" : "None")));
            return new XElement(Sca + "ElementData", new XAttribute("Name", "wscn:" + name), new XAttribute("Valid", data != null ? "true" : "false"), data);
        }

        static XElement Get(XElement ticket, params string[] path)
        {
            XElement e = ticket;
            foreach (string p in path) e = e?.Element(Sca + p);
            return e;
        }

        /// <summary>
        /// Puts right what the device cannot do (format, source, colour, resolution, region) and
        /// says whether anything changed. A missing setting takes the device's default.
        /// </summary>
        bool Correct(XElement ticket)
        {
            bool changed = false;
            void Set(XElement parent, string name, object value)
            {
                XElement e = parent.Element(Sca + name);
                if (e == null) parent.Add(e = new XElement(Sca + name));
                if (e.Value != value.ToString()) { e.Value = value.ToString(); changed = true; }
            }
            XElement doc = Get(ticket, "DocumentParameters") ?? new XElement(Sca + "DocumentParameters");
            if (doc.Parent == null) ticket.Add(doc);
            string[] formats = Formats.Split(' ');
            if (!formats.Contains((string)doc.Element(Sca + "Format"))) Set(doc, "Format", formats[0]);
            string source = (string)doc.Element(Sca + "InputSource");
            if (source != "Platen" && source != "ADF" && source != "ADFDuplex") Set(doc, "InputSource", source = "Platen");
            bool platen = source == "Platen";
            XElement front = Get(doc, "MediaSides", "MediaFront");
            if (front == null) doc.Add(new XElement(Sca + "MediaSides", front = new XElement(Sca + "MediaFront")));
            string[] colors = Colors.Split(' ');
            string color = (string)front.Element(Sca + "ColorProcessing");
            if (!colors.Contains(color)) Set(front, "ColorProcessing", color = colors.Last());
            XElement res = front.Element(Sca + "Resolution") ?? new XElement(Sca + "Resolution");
            if (res.Parent == null) front.Add(res);
            int[] list = platen ? PlatenRes : AdfRes;
            int max = ColorMaxDpi > 0 && color.StartsWith("RGB") ? ColorMaxDpi : list.Max();
            foreach (string axis in new[] { "Width", "Height" })
            {
                int dpi = (int?)res.Element(Sca + axis) ?? 0;
                int fit = list.Where(r => r <= max).OrderBy(r => Math.Abs(r - dpi)).First();
                if (fit != dpi) Set(res, axis, fit);
            }
            XElement region = front.Element(Sca + "ScanRegion") ?? new XElement(Sca + "ScanRegion");
            if (region.Parent == null) front.Add(region);
            int maxW = platen ? PlatenW : AdfW, maxH = platen ? PlatenH : AdfH;
            int x = Math.Clamp((int?)region.Element(Sca + "ScanRegionXOffset") ?? 0, 0, maxW - MinSize);
            int y = Math.Clamp((int?)region.Element(Sca + "ScanRegionYOffset") ?? 0, 0, maxH - MinSize);
            Set(region, "ScanRegionXOffset", x);
            Set(region, "ScanRegionYOffset", y);
            Set(region, "ScanRegionWidth", Math.Clamp((int?)region.Element(Sca + "ScanRegionWidth") ?? maxW, MinSize, maxW - x));
            Set(region, "ScanRegionHeight", Math.Clamp((int?)region.Element(Sca + "ScanRegionHeight") ?? maxH, MinSize, maxH - y));
            return changed;
        }

        void CreateJob(HttpListenerContext ctx, XDocument msg, XElement req)
        {
            if (State != "Idle" || jobs.Count > 0) { Fault(ctx, "ServerErrorNotAcceptingJobs", false); return; }
            XElement ticket = new XElement(req.Element(Sca + "ScanTicket") ?? new XElement(Sca + "ScanTicket"));
            Correct(ticket);
            string source = (string)Get(ticket, "DocumentParameters", "InputSource");
            if (source != "Platen" && !options.FeederLoaded) { Fault(ctx, "ClientErrorNoImagesAvailable"); return; }
            var job = new Job { Id = nextJob++, Token = "token-" + Guid.NewGuid().ToString("N"), Adf = source != "Platen", Duplex = source == "ADFDuplex", Ticket = ticket };
            job.Images = !job.Adf ? 1 : options.FeederPages * (job.Duplex ? 2 : 1);
            jobs[job.Id] = job;
            Tickets.Add(ticket);
            // The reply carries only JobId, JobToken and DocumentFinalParameters; the WS-Scan
            // schema also puts an ImageInformation element (pixels per line, number of lines,
            // bytes per line) in a CreateScanJobResponse, which this stub leaves out.
            Reply(ctx, msg, "CreateScanJob", new XElement(Sca + "CreateScanJobResponse", new XElement(Sca + "JobId", job.Id),
                new XElement(Sca + "JobToken", job.Token), new XElement(Sca + "DocumentFinalParameters", Get(ticket, "DocumentParameters").Elements())));
        }

        /// <summary>
        /// The job's next image as a multipart/related reply (the SOAP part, then the image); a
        /// flatbed job ends with its image, a feeder job when it is asked past its last page.
        /// </summary>
        void RetrieveImage(HttpListenerContext ctx, XDocument msg, XElement req)
        {
            int id = (int?)req.Element(Sca + "JobId") ?? 0;
            if (!jobs.TryGetValue(id, out Job job) || job.Token != (string)req.Element(Sca + "JobToken")) { Fault(ctx, "ClientErrorJobIdNotFound"); return; }
            if (job.Sent == job.Images) { jobs.Remove(id); Fault(ctx, "ClientErrorNoImagesAvailable"); return; }
            XElement front = Get(job.Ticket, "DocumentParameters", "MediaSides", "MediaFront");
            int resX = (int)Get(front, "Resolution", "Width"), resY = (int)Get(front, "Resolution", "Height");
            int w = (int)Get(front, "ScanRegion", "ScanRegionWidth") * resX / 1000, h = (int)Get(front, "ScanRegion", "ScanRegionHeight") * resY / 1000;
            // The image takes only the region, resolution and colour from the ticket; the
            // CompressionQualityFactor, Brightness, Contrast and ContentType that
            // ScannerConfiguration reports as supported do not change it here, while a WS-Scan
            // scanner applies them to the scan.
            byte[] image = Images.Jpeg(w, h, ((string)front.Element(Sca + "ColorProcessing")).StartsWith("RGB"), resX);
            // A duplex feeder turns the sheet over: the back side comes upside down.
            if (job.Duplex && job.Sent % 2 == 1) image = Turn(image, resX);
            job.Sent++;
            if (!job.Adf) jobs.Remove(id);

            string boundary = (QuotedBoundary ? "uuid:" : "uuid-") + Guid.NewGuid(), q = QuotedBoundary ? "\"" : "";
            var body = new MemoryStream();
            void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
            Write("--" + boundary + "\r\nContent-Type: application/xop+xml; charset=UTF-8; type=\"application/soap+xml\"\r\n" +
                "Content-Transfer-Encoding: binary\r\nContent-ID: <root@scanner>\r\n\r\n" +
                Envelope(msg, "RetrieveImage", new XElement(Sca + "RetrieveImageResponse", new XElement(Sca + "ScanData",
                    new XElement((XNamespace)"http://www.w3.org/2004/08/xop/include" + "Include", new XAttribute("href", "cid:image@scanner"))))) +
                "\r\n--" + boundary + "\r\nContent-Type: application/binary\r\nContent-Transfer-Encoding: binary\r\nContent-ID: <image@scanner>\r\n\r\n");
            body.Write(image, 0, image.Length);
            Write("\r\n--" + boundary + "--\r\n");
            Device.Reply(ctx, 200, "multipart/related; type=\"application/xop+xml\"; boundary=" + q + boundary + q +
                "; start=\"<root@scanner>\"; start-info=\"application/soap+xml\"", body.ToArray());
        }

        /// <summary>The JPEG turned by 180 degrees, with the same resolution.</summary>
        static byte[] Turn(byte[] jpeg, int dpi)
        {
            using (var src = SKBitmap.Decode(jpeg))
            using (var dst = new SKBitmap(src.Info))
            {
                byte[] pixels = src.Bytes, turned = new byte[pixels.Length];
                int bpp = src.BytesPerPixel, n = pixels.Length / bpp;
                for (int i = 0; i < n; i++) Buffer.BlockCopy(pixels, i * bpp, turned, (n - 1 - i) * bpp, bpp);
                Marshal.Copy(turned, 0, dst.GetPixels(), turned.Length);
                using (var data = dst.Encode(SKEncodedImageFormat.Jpeg, 85))
                {
                    byte[] result = data.ToArray();
                    Images.SetDensity(result, dpi);
                    return result;
                }
            }
        }

        static string Envelope(XDocument request, string action, XElement body) =>
            new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "wsa", Wsa),
                new XAttribute(XNamespace.Xmlns + "wscn", Sca),
                new XElement(Soap + "Header", new XElement(Wsa + "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous"),
                    new XElement(Wsa + "Action", Sca.NamespaceName + "/" + action + "Response"),
                    new XElement(Wsa + "MessageID", "urn:uuid:" + Guid.NewGuid()),
                    new XElement(Wsa + "RelatesTo", request.Descendants(Wsa + "MessageID").FirstOrDefault()?.Value)),
                new XElement(Soap + "Body", body)).ToString(SaveOptions.DisableFormatting);

        static void Reply(HttpListenerContext ctx, XDocument request, string action, XElement body) =>
            Device.Reply(ctx, 200, "application/soap+xml; charset=utf-8", Envelope(request, action, body));

        /// <summary>A SOAP 1.2 Fault whose subcode names the error; Sender faults are 400, Receiver 500.</summary>
        static void Fault(HttpListenerContext ctx, string subcode, bool sender = true)
        {
            var fault = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "wscn", Sca),
                new XElement(Soap + "Body", new XElement(Soap + "Fault",
                    new XElement(Soap + "Code", new XElement(Soap + "Value", sender ? "soap:Sender" : "soap:Receiver"),
                        new XElement(Soap + "Subcode", new XElement(Soap + "Value", "wscn:" + subcode))),
                    new XElement(Soap + "Reason", new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), subcode)))));
            Device.Reply(ctx, sender ? 400 : 500, "application/soap+xml; charset=utf-8", fault.ToString(SaveOptions.DisableFormatting));
        }
    }
}
