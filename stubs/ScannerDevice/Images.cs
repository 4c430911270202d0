// Stand-in network scanner (not part of the program): the page images it "scans".
using SkiaSharp;

namespace ScannerDevice
{
    public static class Images
    {
        /// <summary>A JPEG of width x height pixels, colour or grey, that records its resolution
        /// in the JFIF density fields.</summary>
        public static byte[] Jpeg(int width, int height, bool color, int dpi, int quality = 85)
        {
            var info = new SKImageInfo(width, height, color ? SKColorType.Rgba8888 : SKColorType.Gray8);
            using (var bmp = new SKBitmap(info))
            {
                using (var canvas = new SKCanvas(bmp))
                {
                    canvas.Clear(SKColors.White);
                    using (var paint = new SKPaint { Color = color ? SKColors.SteelBlue : SKColors.Gray, IsAntialias = true })
                    {
                        canvas.DrawRect(width / 8f, height / 8f, width / 2f, height / 4f, paint);
                        paint.Color = color ? SKColors.OrangeRed : SKColors.DarkGray;
                        canvas.DrawCircle(width * 0.6f, height * 0.6f, System.Math.Min(width, height) / 6f, paint);
                    }
                }
                using (var data = bmp.Encode(SKEncodedImageFormat.Jpeg, quality))
                {
                    byte[] jpeg = data.ToArray();
                    SetDensity(jpeg, dpi);
                    return jpeg;
                }
            }
        }

        /// <summary>Writes dots per inch into the JFIF APP0 segment, when the JPEG has one.</summary>
        public static void SetDensity(byte[] jpeg, int dpi)
        {
            if (jpeg.Length > 18 && jpeg[2] == 0xFF && jpeg[3] == 0xE0 && jpeg[6] == (byte)'J' && jpeg[7] == (byte)'F')
            {
                jpeg[13] = 1;
                jpeg[14] = (byte)(dpi >> 8); jpeg[15] = (byte)dpi;
                jpeg[16] = (byte)(dpi >> 8); jpeg[17] = (byte)dpi;
            }
        }
    }
}
