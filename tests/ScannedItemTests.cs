using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalvoLio;
using GalvoLio.DataModel;
using GalvoLio.Utils;
using SkiaSharp;
using Windows.Storage;
using Xunit;

namespace Tests
{
    /// <summary>Scanned items and their JPEG files, the PDF writer and the JPEG conversion.</summary>
    public class ScannedItemTests
    {
        static async Task<StorageFile> Jpeg(string name, int width, int height, bool color, int dpi)
        {
            var file = await ApplicationData.Current.LocalFolder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
            File.WriteAllBytes(file.Path, ScannerDevice.Images.Jpeg(width, height, color, dpi));
            return file;
        }

        /// <summary>Pixel size and the JFIF density (dots per inch) of a JPEG file.</summary>
        static (int, int, int) Measure(string path)
        {
            byte[] j = File.ReadAllBytes(path);
            using (var codec = SKCodec.Create(new SKMemoryStream(j)))
                return (codec.Info.Width, codec.Info.Height, j[13] == 1 ? j[14] << 8 | j[15] : 0);
        }

        [Fact]
        public async Task PdfWriterWritesOnePdfOfTwoJpegPages()
        {
            using (var home = new Home())
            {
                var pdf = await ApplicationData.Current.LocalFolder.CreateFileAsync("pages.pdf", CreationCollisionOption.ReplaceExisting);
                var writer = new PDFWriter();
                await writer.StartFile(pdf);
                Assert.True(await writer.InsertImage(await Jpeg("letter.jpg", 850, 1100, true, 100)));
                Assert.True(await writer.InsertImage(await Jpeg("photo.jpg", 600, 400, false, 200)));
                await writer.EndFile();

                var info = new ProcessStartInfo("pdfinfo", "-f 1 -l 2 \"" + pdf.Path + "\"") { RedirectStandardOutput = true, RedirectStandardError = true };
                using (var p = Process.Start(info))
                {
                    string output = p.StandardOutput.ReadToEnd(), errors = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    Assert.Equal(0, p.ExitCode);
                    // A reader that had to repair the cross-reference table says so on standard error.
                    Assert.Equal("", errors);
                    Assert.Matches(@"Pages:\s+2\n", output);
                    Assert.Matches(@"Page\s+1 size:\s+612 x 792 pts", output);
                    Assert.Matches(@"Page\s+2 size:\s+216 x 144 pts", output);
                }

                // Each cross-reference entry points at its object (readers repair a wrong table silently).
                string text = File.ReadAllText(pdf.Path, Encoding.Latin1);
                string[] xref = text.Substring(int.Parse(Regex.Match(text, @"startxref\r(\d+)").Groups[1].Value)).Split('\r');
                Assert.Equal("xref", xref[0]);
                int first = int.Parse(xref[1].Split(' ')[0]), count = int.Parse(xref[1].Split(' ')[1]);
                for (int i = 1; i < count; i++)
                    Assert.StartsWith((first + i) + " 0 obj", text.Substring(int.Parse(xref[2 + i].Substring(0, 10))));
            }
        }

        [Fact]
        public async Task ConvertToJpegHonoursTheCompression()
        {
            using (var home = new Home())
            {
                var scan = await Jpeg("scan.jpg", 800, 600, true, 300);
                var folder = ApplicationData.Current.LocalFolder;
                var low = await folder.CreateFileAsync("low.jpg", CreationCollisionOption.ReplaceExisting);
                var high = await folder.CreateFileAsync("high.jpg", CreationCollisionOption.ReplaceExisting);
                Assert.Equal(ImageTools.ImageConvertStatus.Success, await ImageTools.ConvertToJpeg(scan, low, CompressionAmount.Low));
                Assert.Equal(ImageTools.ImageConvertStatus.Success, await ImageTools.ConvertToJpeg(scan, high, CompressionAmount.High));
                Assert.Equal((800, 600, 300), Measure(low.Path));
                Assert.Equal((800, 600, 300), Measure(high.Path));
                Assert.True(new FileInfo(low.Path).Length > 2 * new FileInfo(high.Path).Length);
            }
        }
    }
}
