using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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

        /// <summary>What pdfinfo says of a PDF; a reader that had to repair the cross-reference
        /// table says so on standard error.</summary>
        static string PdfInfo(string path, string pages = "")
        {
            var info = new ProcessStartInfo("pdfinfo", pages + "\"" + path + "\"") { RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd(), errors = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                Assert.Equal("", errors);
                return output;
            }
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

                string output = PdfInfo(pdf.Path, "-f 1 -l 2 ");
                Assert.Matches(@"Pages:\s+2\n", output);
                Assert.Matches(@"Page\s+1 size:\s+612 x 792 pts", output);
                Assert.Matches(@"Page\s+2 size:\s+216 x 144 pts", output);

                // Each cross-reference entry points at its object (readers repair a wrong table silently).
                string text = File.ReadAllText(pdf.Path, Encoding.Latin1);
                string[] xref = text.Substring(int.Parse(Regex.Match(text, @"startxref\r(\d+)").Groups[1].Value)).Split('\r');
                Assert.Equal("xref", xref[0]);
                int first = int.Parse(xref[1].Split(' ')[0]), count = int.Parse(xref[1].Split(' ')[1]);
                for (int i = 1; i < count; i++)
                    Assert.StartsWith((first + i) + " 0 obj", text.Substring(int.Parse(xref[2 + i].Substring(0, 10))));

                // The same writer writes a second document of one page with its own objects.
                var second = await ApplicationData.Current.LocalFolder.CreateFileAsync("second.pdf", CreationCollisionOption.ReplaceExisting);
                await writer.StartFile(second);
                Assert.True(await writer.InsertImage(await Jpeg("photo.jpg", 600, 400, false, 200)));
                await writer.EndFile();
                Assert.Matches(@"Pages:\s+1\n", PdfInfo(second.Path));

                // A JPEG whose frame is not baseline (SOF1) after a good page: the insert fails,
                // the document is deleted, and EndFile then has nothing left to write.
                byte[] sof1 = ScannerDevice.Images.Jpeg(600, 400, true, 200);
                sof1[ImageTools.FindFirstOccurrence(sof1, new byte[] { 0xff, 0xc0 }) + 1] = 0xc1;
                var extended = await ApplicationData.Current.LocalFolder.CreateFileAsync("extended.jpg", CreationCollisionOption.ReplaceExisting);
                File.WriteAllBytes(extended.Path, sof1);
                var third = await ApplicationData.Current.LocalFolder.CreateFileAsync("third.pdf", CreationCollisionOption.ReplaceExisting);
                await writer.StartFile(third);
                Assert.True(await writer.InsertImage(await Jpeg("letter.jpg", 850, 1100, true, 100)));
                Assert.False(await writer.InsertImage(extended));
                await writer.EndFile();
                Assert.False(File.Exists(third.Path));
            }
        }

        [Fact]
        public async Task ImageToolsKeepTheSizeOfTheImage()
        {
            using (var home = new Home())
            {
                // A photo turned by its EXIF orientation 6 (an APP1 segment after the JFIF one)
                // becomes an upright JPEG: 800 x 600 stored, 600 x 800 shown.
                byte[] photo = ScannerDevice.Images.Jpeg(800, 600, true, 300);
                byte[] exif = { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8,
                    0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, 6, 0, 0, 0, 0, 0, 0 };
                var turned = await ApplicationData.Current.LocalFolder.CreateFileAsync("turned.jpg", CreationCollisionOption.ReplaceExisting);
                File.WriteAllBytes(turned.Path, photo.Take(20).Concat(exif).Concat(photo.Skip(20)).ToArray());
                var upright = await ApplicationData.Current.LocalFolder.CreateFileAsync("upright.jpg", CreationCollisionOption.ReplaceExisting);
                Assert.Equal(ImageTools.ImageConvertStatus.Success, await ImageTools.ConvertToJpeg(turned, upright, CompressionAmount.Medium));
                Assert.Equal((600, 800, 300), Measure(upright.Path));

                // A JPEG that gives its height up front and has no DNL marker keeps that height.
                var scan = await Jpeg("scan.jpg", 850, 1100, true, 100);
                await ImageTools.PatchJpegHeader(scan);
                Assert.Equal((850, 1100, 100), Measure(scan.Path));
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
