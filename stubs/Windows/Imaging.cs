// Stand-in for Windows.Graphics.Imaging and Windows.Graphics.Display: bitmaps decoded and encoded through SkiaSharp; the DPI travels as the JFIF density.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using SkiaSharp;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Graphics.Imaging
{
    public enum BitmapPixelFormat { Unknown = 0, Rgba8 = 30, Gray8 = 62, Bgra8 = 87 }
    public enum BitmapAlphaMode { Premultiplied = 0, Straight = 1, Ignore = 2 }
    public enum BitmapRotation { None = 0, Clockwise90Degrees = 1, Clockwise180Degrees = 2, Clockwise270Degrees = 3 }
    public enum ExifOrientationMode { IgnoreExifOrientation = 0, RespectExifOrientation = 1 }
    public enum ColorManagementMode { DoNotColorManage = 0, ColorManageToSRgb = 1 }

    public partial struct BitmapBounds
    {
        public uint X;
        public uint Y;
        public uint Width;
        public uint Height;
    }

    /// <summary>Rotation first, then the bounds (in rotated pixels); empty bounds keep the whole image.</summary>
    public sealed partial class BitmapTransform
    {
        public BitmapRotation Rotation { get; set; }
        public BitmapBounds Bounds { get; set; }
    }

    public sealed partial class BitmapTypedValue
    {
        public BitmapTypedValue(object value, PropertyType type) { Value = value; Type = type; }
        public object Value { get; }
        public PropertyType Type { get; }
    }

    public sealed partial class BitmapPropertySet : Dictionary<string, BitmapTypedValue> { }

    public sealed partial class PixelDataProvider
    {
        byte[] _pixels;
        internal PixelDataProvider(byte[] pixels) { _pixels = pixels; }
        public byte[] DetachPixelData() { var p = _pixels; _pixels = null; return p; }
    }

    /// <summary>The EXIF orientations that turn the image (3, 6, 8) are applied where asked; mirrored ones are not.</summary>
    public sealed partial class BitmapDecoder
    {
        internal readonly byte[] Data;
        internal readonly SKEncodedImageFormat Format;
        readonly SKImageInfo _info;
        readonly BitmapRotation _orientation;

        BitmapDecoder(byte[] data)
        {
            using (var codec = SKCodec.Create(new SKMemoryStream(data)))
            {
                // Data that is not an image fails here with ArgumentException, while Windows fails
                // with the imaging component-not-found HRESULT.
                if (codec == null) throw new ArgumentException("The component cannot be found: not an image");
                Data = data; Format = codec.EncodedFormat; _info = codec.Info;
                _orientation = codec.EncodedOrigin == SKEncodedOrigin.RightTop ? BitmapRotation.Clockwise90Degrees
                    : codec.EncodedOrigin == SKEncodedOrigin.BottomRight ? BitmapRotation.Clockwise180Degrees
                    : codec.EncodedOrigin == SKEncodedOrigin.LeftBottom ? BitmapRotation.Clockwise270Degrees : BitmapRotation.None;
            }
            (DpiX, DpiY) = Imaging.Density(data);
        }

        /// <summary>Reads the whole stream from its start.</summary>
        public static IAsyncOperation<BitmapDecoder> CreateAsync(IRandomAccessStream stream) => AsyncInfo.Now(() =>
        {
            var s = stream.AsStream();
            var mem = new MemoryStream();
            s.Position = 0;
            s.CopyTo(mem);
            return new BitmapDecoder(mem.ToArray());
        });

        public uint PixelWidth => (uint)_info.Width;
        public uint PixelHeight => (uint)_info.Height;
        bool Turned => _orientation == BitmapRotation.Clockwise90Degrees || _orientation == BitmapRotation.Clockwise270Degrees;
        public uint OrientedPixelWidth => Turned ? PixelHeight : PixelWidth;
        public uint OrientedPixelHeight => Turned ? PixelWidth : PixelHeight;
        public double DpiX { get; }
        public double DpiY { get; }
        public BitmapPixelFormat BitmapPixelFormat => _info.ColorType == SKColorType.Gray8 ? BitmapPixelFormat.Gray8 : BitmapPixelFormat.Bgra8;
        public BitmapAlphaMode BitmapAlphaMode => _info.AlphaType == SKAlphaType.Opaque ? BitmapAlphaMode.Ignore : BitmapAlphaMode.Straight;

        internal SKBitmap Decode() => SKBitmap.Decode(Data);

        public IAsyncOperation<PixelDataProvider> GetPixelDataAsync() =>
            GetPixelDataAsync(BitmapPixelFormat, BitmapAlphaMode, new BitmapTransform(), ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage);

        public IAsyncOperation<PixelDataProvider> GetPixelDataAsync(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, BitmapTransform transform,
            ExifOrientationMode exifOrientationMode, ColorManagementMode colorManagementMode) => AsyncInfo.Now(() =>
        {
            var oriented = exifOrientationMode == ExifOrientationMode.RespectExifOrientation
                ? Imaging.Apply(Decode(), new BitmapTransform { Rotation = _orientation }) : Decode();
            // The alphaMode and colorManagementMode arguments are not used here: the pixels keep
            // the decoded bitmap's alpha type and colours, while Windows converts to the requested
            // alpha mode and can colour-manage to sRGB.
            using (var bmp = Imaging.Apply(oriented, transform))
            using (var conv = bmp.Copy(Imaging.ColorType(pixelFormat)))
                return new PixelDataProvider(conv.Bytes);
        });
    }

    public sealed partial class BitmapEncoder
    {
        public static Guid JpegEncoderId { get; } = new Guid("1a34f5c1-4a5a-46dc-b644-1f4567e7a676");

        readonly IRandomAccessStream _stream;
        readonly SKEncodedImageFormat _format;
        readonly int _quality = 90;
        SKBitmap _pixels;
        double _dpiX = 96, _dpiY = 96;

        BitmapEncoder(IRandomAccessStream stream, SKEncodedImageFormat format, IEnumerable<KeyValuePair<string, BitmapTypedValue>> options)
        {
            _stream = stream;
            _format = format;
            // Only the ImageQuality option is read here, scaled from 0–1 to a percent (0.85 gives
            // 85). Any other option is ignored, while the Windows JPEG encoder also honours
            // options such as chroma subsampling.
            if (options != null)
                foreach (var o in options)
                    if (o.Key == "ImageQuality")
                        _quality = (int)Math.Round(Convert.ToDouble(o.Value.Value) * 100);
        }

        public BitmapTransform BitmapTransform { get; } = new BitmapTransform();

        public static IAsyncOperation<BitmapEncoder> CreateAsync(Guid encoderId, IRandomAccessStream stream) => CreateAsync(encoderId, stream, null);

        public static IAsyncOperation<BitmapEncoder> CreateAsync(Guid encoderId, IRandomAccessStream stream,
            IEnumerable<KeyValuePair<string, BitmapTypedValue>> encodingOptions) => AsyncInfo.Now(() =>
        {
            // Any encoder id other than JPEG throws here, while Windows also encodes PNG, BMP,
            // TIFF, GIF and other formats.
            if (encoderId != JpegEncoderId) throw new ArgumentException("Unknown encoder: " + encoderId);
            return new BitmapEncoder(stream, SKEncodedImageFormat.Jpeg, encodingOptions);
        });

        /// <summary>Writes the decoder's image, in its format and DPI, back with the changes made here.</summary>
        public static IAsyncOperation<BitmapEncoder> CreateForTranscodingAsync(IRandomAccessStream stream, BitmapDecoder bitmapDecoder) => AsyncInfo.Now(() =>
            new BitmapEncoder(stream, bitmapDecoder.Format, null) { _pixels = bitmapDecoder.Decode(), _dpiX = bitmapDecoder.DpiX, _dpiY = bitmapDecoder.DpiY });

        public void SetPixelData(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, uint width, uint height, double dpiX, double dpiY, byte[] pixels)
        {
            var alpha = alphaMode == BitmapAlphaMode.Ignore ? SKAlphaType.Opaque : alphaMode == BitmapAlphaMode.Premultiplied ? SKAlphaType.Premul : SKAlphaType.Unpremul;
            var bmp = new SKBitmap(new SKImageInfo((int)width, (int)height, Imaging.ColorType(pixelFormat), alpha));
            if (pixels.Length < bmp.ByteCount) throw new ArgumentException("Too few pixels for the size");
            Marshal.Copy(pixels, 0, bmp.GetPixels(), bmp.ByteCount);
            _pixels = bmp; _dpiX = dpiX; _dpiY = dpiY;
        }

        public IAsyncAction FlushAsync() => AsyncInfo.Now(() =>
        {
            if (_pixels == null) throw new InvalidOperationException("No pixel data was set");
            bool turned = BitmapTransform.Rotation == BitmapRotation.Clockwise90Degrees || BitmapTransform.Rotation == BitmapRotation.Clockwise270Degrees;
            byte[] bytes;
            using (var bmp = Imaging.Apply(_pixels, BitmapTransform))
            using (var data = bmp.Encode(_format, _quality))
                bytes = data.ToArray();
            // The DPI is written only into JPEG output here, as its JFIF density; output in any
            // other format carries no DPI, while Windows stores it for those formats too.
            if (_format == SKEncodedImageFormat.Jpeg)
                Imaging.SetDensity(bytes, turned ? _dpiY : _dpiX, turned ? _dpiX : _dpiY);
            var s = _stream.AsStream();
            s.Position = 0;
            s.Write(bytes, 0, bytes.Length);
            s.SetLength(bytes.Length);
            s.Flush();
        });
    }

    static partial class Imaging
    {
        internal static SKColorType ColorType(BitmapPixelFormat f) =>
            f == BitmapPixelFormat.Gray8 ? SKColorType.Gray8 : f == BitmapPixelFormat.Rgba8 ? SKColorType.Rgba8888 : SKColorType.Bgra8888;

        /// <summary>The JFIF (or BMP) density as dots per inch; 96 when the image has none.</summary>
        internal static (double, double) Density(byte[] j)
        {
            if (j.Length > 18 && j[0] == 0xFF && j[1] == 0xD8 && j[2] == 0xFF && j[3] == 0xE0 && j[6] == 'J' && j[7] == 'F' && j[8] == 'I' && j[9] == 'F'
                && (j[13] == 1 || j[13] == 2))
            {
                double f = j[13] == 2 ? 2.54 : 1, x = (j[14] << 8 | j[15]) * f, y = (j[16] << 8 | j[17]) * f;
                if (x > 0 && y > 0) return (x, y);
            }
            if (j.Length > 46 && j[0] == 'B' && j[1] == 'M')
            {
                double x = BitConverter.ToInt32(j, 38) * 0.0254, y = BitConverter.ToInt32(j, 42) * 0.0254;
                if (x > 0 && y > 0) return (Math.Round(x), Math.Round(y));
            }
            return (96, 96);
        }

        internal static void SetDensity(byte[] j, double dpiX, double dpiY)
        {
            if (j.Length > 18 && j[2] == 0xFF && j[3] == 0xE0 && j[6] == 'J' && j[7] == 'F')
            {
                int x = (int)Math.Round(dpiX), y = (int)Math.Round(dpiY);
                j[13] = 1;
                j[14] = (byte)(x >> 8); j[15] = (byte)x;
                j[16] = (byte)(y >> 8); j[17] = (byte)y;
            }
        }

        /// <summary>Applies the rotation, then crops to the bounds; disposes src when it makes a new bitmap.</summary>
        internal static SKBitmap Apply(SKBitmap src, BitmapTransform t)
        {
            var r = t?.Rotation ?? BitmapRotation.None;
            if (r != BitmapRotation.None)
            {
                int w = src.Width, h = src.Height, bpp = src.BytesPerPixel;
                bool swap = r != BitmapRotation.Clockwise180Degrees;
                int dw = swap ? h : w, dh = swap ? w : h;
                byte[] s = src.Bytes, d = new byte[s.Length];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int dx = r == BitmapRotation.Clockwise90Degrees ? h - 1 - y : r == BitmapRotation.Clockwise180Degrees ? w - 1 - x : y;
                        int dy = r == BitmapRotation.Clockwise90Degrees ? x : r == BitmapRotation.Clockwise180Degrees ? h - 1 - y : w - 1 - x;
                        int si = (y * w + x) * bpp, di = (dy * dw + dx) * bpp;
                        for (int k = 0; k < bpp; k++) d[di + k] = s[si + k];
                    }
                var rot = new SKBitmap(new SKImageInfo(dw, dh, src.ColorType, src.AlphaType));
                Marshal.Copy(d, 0, rot.GetPixels(), d.Length);
                src.Dispose();
                src = rot;
            }
            var b = t?.Bounds ?? default;
            if (b.Width > 0 && b.Height > 0)
            {
                var sub = new SKBitmap();
                if (!src.ExtractSubset(sub, SKRectI.Create((int)b.X, (int)b.Y, (int)b.Width, (int)b.Height)))
                    throw new ArgumentException("The bounds lie outside the image");
                var crop = sub.Copy();
                sub.Dispose();
                src.Dispose();
                src = crop;
            }
            return src;
        }
    }
}

namespace Windows.Graphics.Display
{
    /// <summary>The stand-in display: 96 logical DPI (scale 100%).</summary>
    public sealed partial class DisplayInformation
    {
        public static DisplayInformation GetForCurrentView() => new DisplayInformation();
        /// <summary>
        /// This is a fixed value here; Windows reports the display's actual logical DPI, such as
        /// 144 at 150% scale.
        /// </summary>
        public float LogicalDpi => 96f;
    }
}
