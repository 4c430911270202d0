// Stand-in for Windows.Devices.Scanners: the stand-in local scanner (flatbed and feeder), whose scans write a JPEG or bitmap of the requested region, resolution and colour.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;

namespace Windows.Devices.Scanners
{
    public enum ImageScannerScanSource { Flatbed = 1, Feeder = 2 }
    public enum ImageScannerFormat { Jpeg = 0, DeviceIndependentBitmap = 2 }
    public enum ImageScannerColorMode { Color = 0, Grayscale = 1 }

    public partial struct ImageScannerResolution
    {
        public float DpiX;
        public float DpiY;
    }

    /// <summary>
    /// The stand-in local scanner. The environment variable GALVOLIO_LOCAL_SCANNER_FEEDER sets
    /// what its feeder holds when a scan starts: a number of sheets (2 when unset), or "jam" for a
    /// sheet that jams (the scan fails with WIA_ERROR_PAPER_JAM).
    /// </summary>
    public sealed partial class ImageScanner
    {
        const int WIA_ERROR_PAPER_JAM = unchecked((int)0x80210002);
        const int E_NOTFOUND = unchecked((int)0x80070490);

        ImageScanner() { }

        /// <summary>The local scanner for its id; any other id fails with "element not found".</summary>
        public static IAsyncOperation<ImageScanner> FromIdAsync(string deviceId) => AsyncInfo.Now(() =>
            deviceId == LocalScanner.Id ? new ImageScanner() : throw new InvalidOperationException("Element not found.") { HResult = E_NOTFOUND });

        /// <summary>Glass: 75-600 dpi, JPEG or bitmap. Feeder: 150-300 dpi, bitmap only, duplex.</summary>
        public ImageScannerFlatbedConfiguration FlatbedConfiguration { get; } = new ImageScannerFlatbedConfiguration();
        public ImageScannerFeederConfiguration FeederConfiguration { get; } = new ImageScannerFeederConfiguration();

        public bool IsScanSourceSupported(ImageScannerScanSource value) =>
            value == ImageScannerScanSource.Flatbed || value == ImageScannerScanSource.Feeder;

        /// <summary>
        /// Scans each page into a new file of the folder and reports the count of files so far;
        /// while it reports, GetResults gives the file just scanned, and at the end all files.
        /// The scan starts when the caller waits for it (sets Completed, as AsTask does), so that
        /// a Progress handler set before then sees every page.
        /// </summary>
        public IAsyncOperationWithProgress<ImageScannerScanResult, uint> ScanFilesToFolderAsync(ImageScannerScanSource scanSource, StorageFolder storageFolder)
        {
            ImageScannerConfiguration config = scanSource == ImageScannerScanSource.Feeder ? FeederConfiguration : (ImageScannerConfiguration)FlatbedConfiguration;
            var op = new ScanOperation();
            op.Attach(new Task<ImageScannerScanResult>(() =>
            {
                int sheets = 1;
                if (scanSource == ImageScannerScanSource.Feeder)
                {
                    string feeder = Environment.GetEnvironmentVariable("GALVOLIO_LOCAL_SCANNER_FEEDER") ?? "2";
                    if (feeder == "jam") throw new IOException("Paper jam in the document feeder.") { HResult = WIA_ERROR_PAPER_JAM };
                    sheets = int.Parse(feeder) * (FeederConfiguration.Duplex ? 2 : 1);
                    if (FeederConfiguration.MaxNumberOfPages > 0) sheets = Math.Min(sheets, (int)FeederConfiguration.MaxNumberOfPages);
                }
                var all = new List<StorageFile>();
                for (int page = 0; page < sheets; page++)
                {
                    op.Token.ThrowIfCancellationRequested();
                    bool jpeg = config.Format == ImageScannerFormat.Jpeg;
                    StorageFile file = storageFolder.CreateFileAsync(jpeg ? "Scan.jpg" : "Scan.bmp", CreationCollisionOption.GenerateUniqueName).GetResults();
                    File.WriteAllBytes(file.Path, config.Render(jpeg));
                    all.Add(file);
                    op.Report(new ImageScannerScanResult(new[] { file }), (uint)all.Count);
                }
                return new ImageScannerScanResult(all);
            }, op.Token));
            return op;
        }

        /// <summary>The scan's operation: unlike others, GetResults answers while it reports progress.</summary>
        sealed class ScanOperation : TaskAsyncInfo, IAsyncOperationWithProgress<ImageScannerScanResult, uint>
        {
            readonly CancellationTokenSource cts;
            ImageScannerScanResult current;
            int started;
            ScanOperation(CancellationTokenSource cts) : base(cts) { this.cts = cts; }
            public ScanOperation() : this(new CancellationTokenSource()) { }
            public CancellationToken Token => cts.Token;
            public AsyncOperationProgressHandler<ImageScannerScanResult, uint> Progress { get; set; }
            public AsyncOperationWithProgressCompletedHandler<ImageScannerScanResult, uint> Completed
            {
                get => (AsyncOperationWithProgressCompletedHandler<ImageScannerScanResult, uint>)Handler;
                set
                {
                    Handler = value;
                    if (Interlocked.Exchange(ref started, 1) == 0 && Task.Status == TaskStatus.Created) Task.Start();
                }
            }
            protected override void Invoke(object h, AsyncStatus s) => ((AsyncOperationWithProgressCompletedHandler<ImageScannerScanResult, uint>)h)(this, s);
            public ImageScannerScanResult GetResults()
            {
                if (current != null) return current;
                ThrowIfNotCompleted();
                return ((Task<ImageScannerScanResult>)Task).Result;
            }
            internal void Report(ImageScannerScanResult result, uint count)
            {
                current = result;
                Progress?.Invoke(this, count);
                current = null;
            }
        }
    }

    public sealed partial class ImageScannerScanResult
    {
        internal ImageScannerScanResult(IList<StorageFile> files) { ScannedFiles = new List<StorageFile>(files).AsReadOnly(); }
        public IReadOnlyList<StorageFile> ScannedFiles { get; }
    }

    /// <summary>What the flatbed and feeder configurations share (the stand-in's common part).</summary>
    public abstract partial class ImageScannerConfiguration
    {
        readonly float[] resolutions_;
        readonly ImageScannerFormat[] formats_;
        ImageScannerResolution desired_;

        private protected ImageScannerConfiguration(float[] resolutions, ImageScannerFormat[] formats, Size min, Size max)
        {
            resolutions_ = resolutions; formats_ = formats; MinScanArea = min; MaxScanArea = max;
            desired_ = new ImageScannerResolution { DpiX = 200, DpiY = 200 };
            Format = formats[formats.Length - 1];
            SelectedScanRegion = new Rect(0, 0, max.Width, max.Height);
        }

        public ImageScannerColorMode ColorMode { get; set; } = ImageScannerColorMode.Color;
        public bool IsColorModeSupported(ImageScannerColorMode value) => Enum.IsDefined(typeof(ImageScannerColorMode), value);
        public ImageScannerFormat Format { get; set; }
        public bool IsFormatSupported(ImageScannerFormat value) => formats_.Contains(value);
        public Size MinScanArea { get; }
        public Size MaxScanArea { get; }
        /// <summary>In inches; an empty region scans the whole area.</summary>
        public Rect SelectedScanRegion { get; set; }

        /// <summary>A value outside the device's range is refused (E_INVALIDARG).</summary>
        public ImageScannerResolution DesiredResolution
        {
            get => desired_;
            set
            {
                if (value.DpiX < resolutions_[0] || value.DpiX > resolutions_[resolutions_.Length - 1] ||
                    value.DpiY < resolutions_[0] || value.DpiY > resolutions_[resolutions_.Length - 1])
                    throw new ArgumentException("The resolution is out of the device's range.");
                desired_ = value;
            }
        }

        /// <summary>The device's resolution nearest to the desired one (the higher on a tie).</summary>
        public ImageScannerResolution ActualResolution => new ImageScannerResolution { DpiX = Nearest(desired_.DpiX), DpiY = Nearest(desired_.DpiY) };

        float Nearest(float dpi) => resolutions_.OrderBy(r => Math.Abs(r - dpi)).ThenByDescending(r => r).First();

        /// <summary>A page of the selected region at the actual resolution: JPEG (its density set) or a 24-bit bitmap.</summary>
        internal byte[] Render(bool jpeg)
        {
            ImageScannerResolution res = ActualResolution;
            Rect region = SelectedScanRegion.IsEmpty || SelectedScanRegion.Width == 0 || SelectedScanRegion.Height == 0
                ? new Rect(0, 0, MaxScanArea.Width, MaxScanArea.Height) : SelectedScanRegion;
            int w = Math.Max(1, (int)(region.Width * res.DpiX)), h = Math.Max(1, (int)(region.Height * res.DpiY));
            bool color = ColorMode == ImageScannerColorMode.Color;
            using (var bmp = new SKBitmap(new SKImageInfo(w, h, color ? SKColorType.Rgba8888 : SKColorType.Gray8, SKAlphaType.Opaque)))
            {
                using (var canvas = new SKCanvas(bmp))
                using (var paint = new SKPaint { Color = color ? SKColors.SeaGreen : SKColors.DimGray, IsAntialias = true })
                {
                    canvas.Clear(SKColors.White);
                    canvas.DrawRect(w / 10f, h / 10f, w / 2f, h / 5f, paint);
                    paint.Color = color ? SKColors.Goldenrod : SKColors.DarkGray;
                    canvas.DrawOval(w * 0.6f, h * 0.6f, w / 6f, h / 8f, paint);
                }
                if (jpeg)
                {
                    using (var data = bmp.Encode(SKEncodedImageFormat.Jpeg, 90))
                    {
                        byte[] bytes = data.ToArray();
                        Windows.Graphics.Imaging.Imaging.SetDensity(bytes, res.DpiX, res.DpiY);
                        return bytes;
                    }
                }
                return Bitmap(bmp, res);
            }
        }

        /// <summary>A bottom-up 24-bit BMP (grey pixels for a grey page), with the resolution as pixels per metre.</summary>
        static byte[] Bitmap(SKBitmap bmp, ImageScannerResolution res)
        {
            int w = bmp.Width, h = bmp.Height, stride = (w * 3 + 3) & ~3, size = 54 + stride * h;
            var b = new byte[size];
            void Put(int at, int v) { BitConverter.GetBytes(v).CopyTo(b, at); }
            b[0] = (byte)'B'; b[1] = (byte)'M'; Put(2, size); Put(10, 54); Put(14, 40); Put(18, w); Put(22, h);
            b[26] = 1; b[28] = 24; Put(34, stride * h);
            Put(38, (int)Math.Round(res.DpiX / 0.0254)); Put(42, (int)Math.Round(res.DpiY / 0.0254));
            byte[] px = bmp.Bytes;
            int bpp = bmp.BytesPerPixel;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = y * bmp.RowBytes + x * bpp, d = 54 + (h - 1 - y) * stride + x * 3;
                    b[d] = px[s + (bpp == 1 ? 0 : 2)]; b[d + 1] = px[s + (bpp == 1 ? 0 : 1)]; b[d + 2] = px[s];
                }
            return b;
        }
    }

    public sealed partial class ImageScannerFlatbedConfiguration : ImageScannerConfiguration
    {
        internal ImageScannerFlatbedConfiguration()
            : base(new float[] { 75, 150, 300, 600 }, new[] { ImageScannerFormat.Jpeg, ImageScannerFormat.DeviceIndependentBitmap }, new Size(0.5, 0.5), new Size(8.5, 11.69)) { }
    }

    public sealed partial class ImageScannerFeederConfiguration : ImageScannerConfiguration
    {
        internal ImageScannerFeederConfiguration()
            : base(new float[] { 150, 200, 300 }, new[] { ImageScannerFormat.DeviceIndependentBitmap }, new Size(3, 5), new Size(8.5, 14)) { }

        public bool CanScanDuplex => true;
        public bool Duplex { get; set; }
        /// <summary>0: as many pages as the feeder holds.</summary>
        public uint MaxNumberOfPages { get; set; }
        public PrintMediaSize PageSize { get; set; }
    }
}

namespace Windows.Graphics.Printing
{
    public enum PrintMediaSize { PrinterCustom }
}
