// Stand-in network scanner (not part of the program): the LEDM (REST) side, on 127.0.0.1:8080.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using SkiaSharp;

namespace ScannerDevice
{
    /// <summary>
    /// Serves the discovery tree, the scan job manifest and the scan resources it names (ScanCaps,
    /// Status, BufferInfo, Jobs), the jobs with their pages and page images, and IOConfigDyn.
    /// Extents are in 1/300 inch; a page image is the scan region at the scan resolution.
    /// </summary>
    public class LedmService : IService
    {
        static readonly XNamespace S = "http://www.hp.com/schemas/imaging/con/cnx/scan/2008/08/19";
        static readonly XNamespace J = "http://www.hp.com/schemas/imaging/con/ledm/jobs/2009/04/30";
        static readonly XNamespace L = "http://www.hp.com/schemas/imaging/con/ledm/2007/09/21";
        static readonly XNamespace M = "http://www.hp.com/schemas/imaging/con/ledm/resourcemap/2009/01/27";
        static readonly XNamespace D = "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/";
        static readonly XNamespace IO = "http://www.hp.com/schemas/imaging/con/ledm/iomgmt/2008/11/30";
        static readonly int[] PlatenRes = { 75, 100, 150, 200, 300, 600 }, AdfRes = { 75, 100, 150, 200, 300 };
        const int PlatenW = 2550, PlatenH = 3508, AdfW = 2550, AdfH = 4200, MinSize = 150;

        readonly Options options;
        readonly List<Job> jobs = new List<Job>();

        /// <summary>Whether the discovery tree is served (without it the program uses its default paths).</summary>
        public bool DiscoveryTree = true;
        /// <summary>Milliseconds the discovery tree is held back before it is served (0: none).</summary>
        public int DiscoveryTreeDelay;
        /// <summary>Where the manifest puts the scan resources.</summary>
        public string ScanBase = "/Scan/";
        /// <summary>Page images are sent gzip-encoded.</summary>
        public bool Gzip;
        /// <summary>Where the IO configuration is (the discovery tree names it).</summary>
        public string IOConfigPath = "/DevMgmt/IOConfigDyn.xml";
        /// <summary>A feeder page that jams (0: none): the device cancels the job and reports the jam.</summary>
        public int JamAtPage;
        /// <summary>Reads of a job that find its first page not ready yet (no PreScanPage).</summary>
        public int NotReadyReads;
        /// <summary>A device state to report instead of the computed one (e.g. "AdfError" with "Jammed").</summary>
        public string ScannerState, AdfState;
        bool jammed;
        /// <summary>"METHOD path" of each request served.</summary>
        public readonly List<string> Requests = new List<string>();

        class Job
        {
            public int Id, Pages, Page = 1, X, Y, W, H, Res, Q, Reads;
            public bool Adf, Color, Duplex;
            public string State = "Processing";
        }

        public LedmService(Options options) { this.options = options; }

        public int Port => 8080;
        public void Start() { }
        public void Stop() { }

        public bool Handle(HttpListenerContext ctx, string body)
        {
            string path = ctx.Request.Url.AbsolutePath, method = ctx.Request.HttpMethod;
            if (method == "GET" && path == "/DevMgmt/DiscoveryTree.xml")
                System.Threading.Thread.Sleep(DiscoveryTreeDelay);
            lock (jobs)
            {
                Requests.Add(method + " " + path);
                if (method == "GET" && path == "/DevMgmt/DiscoveryTree.xml" && DiscoveryTree)
                    return Xml(ctx, 200, new XElement(L + "DiscoveryTree", new XAttribute(XNamespace.Xmlns + "ledm", L),
                        new XElement(L + "SupportedTree", new XElement(L + "ResourceURI", IOConfigPath), new XElement(L + "ResourceType", "ledm:hpLedmIoConfigDyn")),
                        new XElement(L + "SupportedIfc", new XElement(L + "ManifestURI", ScanBase + "ScanJobManifest.xml"), new XElement(L + "ResourceType", "ledm:hpLedmScanJobManifest"))));
                if (method == "GET" && path == IOConfigPath)
                    return Xml(ctx, 200, new XElement(IO + "IOConfigDyn", new XAttribute(XNamespace.Xmlns + "io", IO),
                        new XElement(IO + "IOAdaptorConfig", new XElement(IO + "NetworkAdaptorConfig", new XElement(IO + "IPVersionConfig",
                            new XElement(IO + "IPVersionSupport", "IPv4"), new XElement(IO + "IPConfig", new XElement(IO + "IPAddress", "127.0.0.1")))))));
                if (path.StartsWith(ScanBase) && ScanResource(ctx, method, path.Substring(ScanBase.Length), body))
                    return true;
                if (path.StartsWith("/Jobs/JobList/"))
                    return JobResource(ctx, method, path.Substring("/Jobs/JobList/".Length).Split('/'), body);
                return false;
            }
        }

        bool ScanResource(HttpListenerContext ctx, string method, string name, string body)
        {
            if (method == "GET" && name == "ScanJobManifest.xml")
            {
                var map = new XElement(M + "ResourceMap", new XElement(M + "ResourceLink", new XElement(M + "ResourceURI", ScanBase)));
                foreach (var r in new[] { "ScanCaps:ScanCaps", "Status:Status", "BufferInfo:BufferInfo", "ScanJob:Jobs" })
                    map.Add(new XElement(M + "ResourceNode", new XElement(M + "ResourceLink", new XElement(M + "ResourceURI", r.Split(':')[1])),
                        new XElement(M + "ResourceType", new XElement(D + "ResourceType", r.Split(':')[0]))));
                return Xml(ctx, 200, new XElement(M + "Manifest", new XAttribute(XNamespace.Xmlns + "map", M), new XAttribute(XNamespace.Xmlns + "dd", D), map));
            }
            if (method == "GET" && name == "ScanCaps")
                return Xml(ctx, 200, new XElement(S + "ScanCaps", new XAttribute(XNamespace.Xmlns + "scan", S),
                    new XElement(S + "ColorEntries",
                        new XElement(S + "ColorEntry", new XElement(S + "ColorType", "Color8"), new XElement(S + "Formats", new XElement(S + "Format", "Jpeg"))),
                        new XElement(S + "ColorEntry", new XElement(S + "ColorType", "Gray8"), new XElement(S + "Formats", new XElement(S + "Format", "Jpeg")),
                            new XElement(S + "GrayRenderings", new XElement(S + "GrayRendering", "NTSC"), new XElement(S + "GrayRendering", "GrayCcdEmulated")))),
                    new XElement(S + "Platen", Caps(PlatenW, PlatenH, PlatenRes)),
                    new XElement(S + "Adf", Caps(AdfW, AdfH, AdfRes), new XElement(S + "FeederCapacity", 50),
                        new XElement(S + "AdfDuplexer", new XElement(S + "AdfDuplexMaxWidth", AdfW), new XElement(S + "AdfDuplexMaxHeight", AdfH)),
                        new XElement(S + "AdfOptions", new XElement(S + "AdfOption", "Duplex")))));
            if (method == "GET" && name == "Status")
                return Xml(ctx, 200, new XElement(S + "ScanStatus", new XAttribute(XNamespace.Xmlns + "scan", S),
                    new XElement(S + "ScannerState", ScannerState ?? (jammed ? "AdfError" : jobs.Any(j => j.State == "Processing") ? "ProcessingJob" : "Idle")),
                    new XElement(S + "AdfState", AdfState ?? (jammed ? "Jammed" : options.FeederLoaded ? "Loaded" : "NotPresent"))));
            if ((method == "PUT" && name == "BufferInfo") || (method == "POST" && name == "Jobs"))
            {
                Job job = Settings(body);
                if (job == null)
                    return Xml(ctx, 400, null);
                if (method == "POST")
                {
                    job.Id = jobs.Count + 1;
                    job.Pages = !job.Adf ? 1 : options.FeederLoaded ? options.FeederPages * (job.Duplex ? 2 : 1) : 0;
                    if (job.Pages == 0) job.State = "Canceled";
                    jobs.Add(job);
                    ctx.Response.AddHeader("Location", "http://127.0.0.1:" + Port + "/Jobs/JobList/" + job.Id);
                    return Xml(ctx, 201, null);
                }
                int w = job.W * job.Res / 300, h = job.H * job.Res / 300;
                return Xml(ctx, 200, new XElement(S + "BufferInfo", new XAttribute(XNamespace.Xmlns + "scan", S),
                    new XElement(S + "ScanSettings", new XElement(S + "XResolution", job.Res), new XElement(S + "YResolution", job.Res),
                        new XElement(S + "XStart", job.X), new XElement(S + "YStart", job.Y), new XElement(S + "Width", job.W), new XElement(S + "Height", job.H)),
                    new XElement(S + "ImageWidth", w), new XElement(S + "ImageHeight", h), new XElement(S + "BytesPerLine", w * (job.Color ? 3 : 1))));
            }
            return false;
        }

        static XElement Caps(int maxW, int maxH, int[] res)
        {
            return new XElement(S + "InputSourceCaps", new XElement(S + "MinWidth", MinSize), new XElement(S + "MinHeight", MinSize),
                new XElement(S + "MaxWidth", maxW), new XElement(S + "MaxHeight", maxH),
                new XElement(S + "SupportedResolutions", res.Select(r => new XElement(S + "Resolution",
                    new XElement(S + "XResolution", r), new XElement(S + "YResolution", r)))));
        }

        /// <summary>The settings as the device can do them (nearest resolution it has, region clipped to
        /// the source), or null for settings it cannot do.</summary>
        Job Settings(string body)
        {
            Func<string, string> v = n => Value(body, n);
            bool adf = v("InputSource") == "Adf";
            string gray = v("GrayRendering");
            if ((v("InputSource") != "Platen" && !adf) || v("Format") != "Jpeg" || (gray != null && gray != "NTSC" && gray != "GrayCcdEmulated"))
                return null;
            int[] res = adf ? AdfRes : PlatenRes;
            int maxW = adf ? AdfW : PlatenW, maxH = adf ? AdfH : PlatenH, r = N(v("XResolution"));
            var job = new Job { Adf = adf, Color = v("ColorSpace") != "Gray", Duplex = adf && v("AdfOption") == "Duplex", Q = N(v("CompressionQFactor")) };
            job.Res = res.OrderBy(x => Math.Abs(x - r)).First();
            job.X = Math.Min(N(v("XStart")), maxW - MinSize);
            job.Y = Math.Min(N(v("YStart")), maxH - MinSize);
            job.W = Math.Max(MinSize, Math.Min(N(v("Width")), maxW - job.X));
            job.H = Math.Max(MinSize, Math.Min(N(v("Height")), maxH - job.Y));
            return job;
        }

        /// <summary>Text of the first element of that local name in the XML body (null if none).</summary>
        static string Value(string body, string name)
        {
            try { return XElement.Parse(body).DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == name)?.Value; }
            catch (Exception) { return null; }
        }

        static int N(string s) { int n; int.TryParse(s, out n); return Math.Max(0, n); }

        bool JobResource(HttpListenerContext ctx, string method, string[] parts, string body)
        {
            Job job = jobs.FirstOrDefault(j => j.Id.ToString() == parts[0]);
            if (job == null)
                return false;
            if (parts.Length == 1 && method == "PUT")
            {
                if (Value(body, "JobState") == "Canceled" && job.State == "Processing") job.State = "Canceled";
                return Xml(ctx, 200, null);
            }
            if (parts.Length == 1 && method == "GET")
            {
                if (job.Adf && job.Page == JamAtPage && job.State == "Processing")
                {
                    jammed = true;
                    job.State = "Canceled";
                }
                var scanJob = new XElement(S + "ScanJob", new XAttribute(XNamespace.Xmlns + "scan", S));
                if (job.Page > 1 || job.Pages == 0)
                    scanJob.Add(new XElement(S + "PostScanPage", new XElement(S + "PageNumber", Math.Max(1, job.Page - 1)),
                        new XElement(S + "PageState", job.Pages == 0 || jammed ? "CanceledByDevice" : "UploadCompleted"), new XElement(S + "TotalLines", job.H * job.Res / 300)));
                if (job.State == "Processing" && job.Reads++ >= NotReadyReads)
                    scanJob.Add(new XElement(S + "PreScanPage", new XElement(S + "PageNumber", job.Page), new XElement(S + "PageState", "ReadyToUpload"),
                        new XElement(S + "BinaryURL", "/Jobs/JobList/" + job.Id + "/Pages/" + job.Page)));
                return Xml(ctx, 200, new XElement(J + "Job", new XAttribute(XNamespace.Xmlns + "j", J),
                    new XElement(J + "JobUrl", "/Jobs/JobList/" + job.Id), new XElement(J + "JobCategory", "Scan"), new XElement(J + "JobState", job.State), scanJob));
            }
            if (parts.Length == 3 && parts[1] == "Pages" && method == "GET" && job.State == "Processing" && parts[2] == job.Page.ToString())
            {
                byte[] jpeg = Images.Jpeg(job.W * job.Res / 300, job.H * job.Res / 300, job.Color, job.Res, Math.Max(10, 100 - 4 * job.Q));
                // The back of a sheet comes out of a mechanical duplexer upside down.
                if (job.Duplex && job.Page % 2 == 0)
                    jpeg = Turn(jpeg, job.Res);
                if (!job.Adf)
                    jpeg = Streamed(jpeg);
                if (++job.Page > job.Pages)
                    job.State = "Completed";
                if (Gzip)
                {
                    var packed = new MemoryStream();
                    using (var gz = new GZipStream(packed, CompressionMode.Compress)) gz.Write(jpeg, 0, jpeg.Length);
                    jpeg = packed.ToArray();
                    ctx.Response.AddHeader("Content-Encoding", "gzip");
                }
                Device.Reply(ctx, 200, "image/jpeg", jpeg);
                return true;
            }
            return false;
        }

        static byte[] Turn(byte[] jpeg, int dpi)
        {
            using (var src = SKBitmap.Decode(jpeg))
            using (var dst = new SKBitmap(src.Info))
            {
                using (var canvas = new SKCanvas(dst))
                {
                    canvas.RotateDegrees(180, src.Width / 2f, src.Height / 2f);
                    canvas.DrawBitmap(src, 0, 0);
                }
                using (var data = dst.Encode(SKEncodedImageFormat.Jpeg, 85))
                {
                    byte[] turned = data.ToArray();
                    Images.SetDensity(turned, dpi);
                    return turned;
                }
            }
        }

        /// <summary>A glass scan is sent as it is read: the frame header leaves the height at 0 and a
        /// DNL segment before the end of the image gives the line count.</summary>
        static byte[] Streamed(byte[] jpeg)
        {
            int sof = 2;
            while (jpeg[sof + 1] != 0xC0)
                sof += 2 + jpeg[sof + 2] * 256 + jpeg[sof + 3];
            byte hi = jpeg[sof + 5], lo = jpeg[sof + 6];
            jpeg[sof + 5] = jpeg[sof + 6] = 0;
            int end = jpeg.Length - 2;
            return jpeg.Take(end).Concat(new byte[] { 0xFF, 0xDC, 0, 4, hi, lo, 0xFF, 0xD9 }).ToArray();
        }

        static bool Xml(HttpListenerContext ctx, int status, XElement root)
        {
            Device.Reply(ctx, status, "text/xml", root == null ? "" : new XDocument(new XDeclaration("1.0", "UTF-8", null), root).Declaration + "\n" + root);
            return true;
        }
    }
}
