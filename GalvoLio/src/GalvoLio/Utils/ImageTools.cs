/*
 * Rotates, crops, re-encodes as JPEG and grays out image files using the Windows imaging codecs,
 * and reports each outcome as an ImageConvertStatus instead of throwing. Rotation, cropping and
 * graying decode and re-encode on one read-write stream, so the file is overwritten with the
 * result. A separate byte-level routine copies the line count from a JPEG's trailing DNL segment
 * into the height field of its frame header. It finds both with a pattern search that can also
 * require a particular byte after the match. Each method opens and disposes its own streams, and
 * no state is kept between calls.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.Display;
using Windows.UI.Xaml.Media.Imaging;
using WelreVik;

namespace GalvoLio.Utils
{
    /// <summary>
    /// Holds only static helpers; RotateToFile relies on ConvertToBitmapRotation and
    /// PatchJpegHeader on FindFirstOccurrence, while the other methods stand alone.
    /// </summary>
    public sealed class ImageTools
    {
        /// <summary>
        /// Result of the conversion methods; each catches OutOfMemoryException before the general
        /// Exception handler so callers can tell memory pressure apart from other failures.
        /// </summary>
        public enum ImageConvertStatus
        {
            Success,
            Failed,
            OutOfMemory
        }

        /// <summary>
        /// Writes into the file's frame header the image height that a DNL segment near the end of
        /// the file declares; the rest of the file is left as it is.
        /// </summary>
        public static async Task PatchJpegHeader (StorageFile file)
        {
            // Under the JPEG standard FF DC begins a DNL segment and 00 04 is its fixed length, so
            // the two bytes that follow this pattern are the line count.
            var sizeOffsetTips = new byte[] {0xff, 0xdc, 0, 4};
            // FF C0 begins a baseline frame header, and the 0 is the high byte of its two-byte
            // length.
            var sizeOffsetMarker = new byte[] {0xff, 0xc0, 0};
            // 11 and 17 are the frame header lengths for one and three components, 8 bytes plus 3
            // for each component.
            var sizeOffsetMarkerTips = new byte[] {11, 17};
            int lineCount = 0;
            using (var scanStr = await file.OpenAsync (FileAccessMode.ReadWrite))
            {
                if (null != scanStr)
                {
                    var headerBytes = new byte[500];
                    //file size: offset of last block
                    scanStr.Seek (scanStr.Size - 500);
                    // Only these last 500 bytes are searched for the DNL segment.
                    var reader = new DataReader (scanStr);
                    await reader.LoadAsync (500);
                    reader.ReadBytes (headerBytes);
                    var pos = FindFirstOccurrence (headerBytes, sizeOffsetTips);
                    // The count is read big-endian; for example the trailing bytes FF DC 00 04 0C
                    // 80 give 12*256+128 = 3200 lines.
                    if (pos > 0 && pos + sizeOffsetTips.Length + 1 < 500)
                        lineCount = headerBytes[pos + sizeOffsetTips.Length]*256 + headerBytes[pos + sizeOffsetTips.Length + 1];

                    //check if JPEG header needs to be patched
                    scanStr.Seek (0);
                    // A new reader is created after seeking back to the start, so the frame header
                    // is searched for only in the first 500 bytes.
                    reader = new DataReader (scanStr);
                    await reader.LoadAsync (500);
                    reader.ReadBytes (headerBytes);

                    // Only a C0 marker whose length byte is 11 or 17 counts as the frame header.
                    // Without a DNL line count the header's height is kept.
                    pos = FindFirstOccurrence (headerBytes, sizeOffsetMarker, sizeOffsetMarkerTips);
                    if (pos > 0 && lineCount > 0)
                    {
                        // pos+5 steps past the marker, the two length bytes and the precision
                        // byte, which puts the stream on the two-byte height field.
                        scanStr.Seek ((ulong)(pos + sizeOffsetMarker.Length + 2));
                        var writer = new DataWriter (scanStr);
                        // DataWriter defaults to big-endian, which is what JPEG needs.
                        writer.WriteInt16 ((short) lineCount);
                        // StoreAsync commits just the two buffered bytes, so only the height is
                        // overwritten in the file.
                        await writer.StoreAsync ();
                        await writer.FlushAsync ();
                        writer.DetachStream ();
                        scanStr.Dispose ();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first place where needle occurs in haystack, or -1 if none.
        /// When tips is given, a match counts only if the byte right after it equals one of the
        /// tips.
        /// </summary>
        public static int FindFirstOccurrence (byte[] haystack, byte[] needle, byte[] tips = null)
        {
            int index = -1;
            for (int i = 0; i < haystack.Length; i++)
            {
                if (needle[0] == haystack[i])
                {
                    bool isMatch = true;
                    int j = 0;
                    int k = i;
                    for (; j < needle.Length; j++, k++)
                    {
                        // The bounds test means a needle that would run past the end of haystack
                        // is not taken as a match.
                        if (k >= haystack.Length || needle[j] != haystack[k])
                        {
                            isMatch = false;
                            break;
                        }
                    }
                    // After a full match, k equals i plus needle.Length and so indexes the byte
                    // just after the match.
                    if (isMatch)
                    {
                        if (tips != null)
                        {
                            // tips refers to some special bytes that helps differientiate the actual marker we are searching and
                            // that can assure higher probability of correct positioning. 
                            var isValid = k < haystack.Length && tips.Any (tip => tip == haystack[k]);
                            // A match whose next byte is not among the tips is passed over, and
                            // the search goes on from i+1. For example, with needle FF C0 00 and
                            // tips {11, 17}, the bytes FF C0 00 11 give 0.
                            if (isValid)
                            {
                                index = i;
                                break;
                            }
                        }
                        else
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Rotates the image by a whole number of quarter turns and writes the result back into the
        /// same file.
        /// </summary>
        public static async Task<ImageConvertStatus> RotateToFile (StorageFile file, int rotation)
        {
            using (var scanStr = await file.OpenAsync (FileAccessMode.ReadWrite))
            {
                // Create a decoder from the stream. With the decoder, we can get the properties of the image.
                try
                {
                    var decoder = await BitmapDecoder.CreateAsync (scanStr);
                    // A transcoding encoder on the decoder's own stream makes FlushAsync write the
                    // transformed image back into that file.
                    var encoder = await BitmapEncoder.CreateForTranscodingAsync (scanStr, decoder);
                    // Angles other than 0, 90, 180 or 270 map to no rotation, and the file is
                    // still re-encoded.
                    encoder.BitmapTransform.Rotation = ConvertToBitmapRotation (rotation);
                    await encoder.FlushAsync ();
                }
                catch (OutOfMemoryException ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.OutOfMemory;
                }
                catch (Exception ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.Failed;
                }
            }
            return ImageConvertStatus.Success;
        }

        /// <summary>
        /// Crops the file in place to the rectangle given in pixel coordinates of the decoded
        /// image.
        /// </summary>
        public static async Task<ImageConvertStatus> CropToFile (StorageFile file, Windows.Foundation.Point startPoint, Windows.Foundation.Size size)
        {
            // Fractional values are floored, so a start point of (10.9, 4.2) becomes (10, 4).
            uint startPointX = (uint)Math.Floor (startPoint.X);
            uint startPointY = (uint)Math.Floor (startPoint.Y);
            uint height = (uint)Math.Floor (size.Height);
            uint width = (uint)Math.Floor (size.Width);
            height = Math.Max (1, height);  //set to 1 in case user cancels before cropping completes
            width = Math.Max (1, width);
            using (var scanStr = await file.OpenAsync (FileAccessMode.ReadWrite))
            {
                // Create a decoder from the stream. With the decoder, we can get the properties of the image.
                try
                {
                    var decoder = await BitmapDecoder.CreateAsync (scanStr);
                    var encoder = await BitmapEncoder.CreateForTranscodingAsync (scanStr, decoder);
                    // A rectangle that runs past the right or bottom edge is moved back inside and
                    // keeps its size. With a 1000-pixel width, start 900 and width 300, the start
                    // becomes 700.
                    if (startPointX + width > decoder.PixelWidth)
                    {
                        startPointX = decoder.PixelWidth - width;
                    }
                    if (startPointY + height > decoder.PixelHeight)
                    {
                        startPointY = decoder.PixelHeight - height;
                    }

                    // The bounds to crop from the original scaled bitmap.
                    encoder.BitmapTransform.Bounds = new BitmapBounds()
                    {
                        X = startPointX,
                        Y = startPointY,
                        Height = height,    
                        Width = width
                    };
                    // Flushing replaces the file contents with only the cropped region.
                    await encoder.FlushAsync ();
                    
                }
                catch (OutOfMemoryException ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.OutOfMemory;
                }
                catch (Exception ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.Failed;
                }
            }
            return ImageConvertStatus.Success;
        }

        // Cannot change JPEG to another format, so we always cast to JPEG when attempting to
        // alter an image.
        public static async Task<ImageConvertStatus> ConvertToJpeg (StorageFile input, StorageFile output, CompressionAmount compression)
        {
            // The pixels, DPI and size are held outside the first using block, so the input stream
            // is closed before the output file is opened.
            byte[] pixels;
            double DPI;
            uint pixelWidth;
            uint pixelHeight;
            using (var scanStr = await input.OpenAsync (FileAccessMode.Read))
            {
                try
                {
                    // Create a decoder from the stream. With the decoder, we can get the properties of the image.
                    var decoder = await BitmapDecoder.CreateAsync (scanStr);
                    // Save the original resolution of the image to the encoder to avoid unnecessary loss of DPI data.
                    DPI = decoder.DpiX;

                    // The scaledSize of original image, as oriented.
                    pixelWidth = decoder.OrientedPixelWidth;
                    // Oriented dimensions are used because the pixel data below is read with EXIF
                    // orientation applied.
                    pixelHeight = decoder.OrientedPixelHeight;
                    // The transform is left empty, so the pixels are neither scaled, cropped nor
                    // rotated.
                    var transform = new BitmapTransform ();
                    // EXIF orientation is applied while decoding, so the pixels come out upright
                    // with the oriented width and height.
                    var pixelData = await decoder.GetPixelDataAsync (
                        BitmapPixelFormat.Rgba8,
                        BitmapAlphaMode.Ignore,
                        transform,
                        ExifOrientationMode.RespectExifOrientation,
                        ColorManagementMode.ColorManageToSRgb);
                    // The buffer holds Rgba8 pixels at 4 bytes each, width times height times 4
                    // bytes in all, and is encoded unchanged below.
                    pixels = pixelData.DetachPixelData ();
                }
                catch (OutOfMemoryException ex)
                {
                    Logging.WriteException(ex);
                    return ImageConvertStatus.OutOfMemory;
                }
                catch (Exception ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.Failed;
                }
            }

            // A failure in this second phase is reported the same way as one in decoding, but the
            // output file has already been opened by then.
            using (var outputStream = await output.OpenAsync (FileAccessMode.ReadWrite))
            {
                try
                {
                    var propertySet = new BitmapPropertySet ();
                    // ARC VALUES:
                    // high     === 0-0.3
                    // medium   === 0.4-0.6
                    // low      === 0.7-1.0

                    double valLevel = 0.0f;
                    // Low maps to 1.0, High to 0.0, and Medium or any other value to 0.5 for the
                    // encoder's ImageQuality property.
                    switch (compression)
                    {
                        case CompressionAmount.Low:
                            valLevel = 1.0;             // Low quality (higher number)
                            break;
                        case CompressionAmount.High:
                            valLevel = 0.0;             // High quality (lower number)
                            break;
                        case CompressionAmount.Medium:
                            default:
                            valLevel = 0.5;             // Medium quality (mid number)
                            break;
                    }
                    // The value is typed as a Single because the JPEG encoder's ImageQuality
                    // property is a 32-bit float.
                    var qualityValue = new BitmapTypedValue (valLevel, Windows.Foundation.PropertyType.Single);
                    propertySet.Add ("ImageQuality", qualityValue);
                    var encoder = await BitmapEncoder.CreateAsync (BitmapEncoder.JpegEncoderId, outputStream, propertySet);

                    // DpiX alone is written for both axes.
                    encoder.SetPixelData (
                        BitmapPixelFormat.Rgba8,
                        BitmapAlphaMode.Ignore,
                        pixelWidth,
                        pixelHeight,
                        DPI,
                        DPI,
                        pixels);
                    await encoder.FlushAsync ();
                }
                catch (OutOfMemoryException ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.OutOfMemory;
                }
                catch (Exception ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.Failed;
                }
            }
            return ImageConvertStatus.Success;
        }

        /// <summary>
        /// Overwrites the color channels of every pixel with a gray value and re-encodes the file
        /// in place. Document content uses a plain average, and any other content uses a weighted
        /// mix.
        /// </summary>
        public static async Task<ImageConvertStatus> PseudoGrayscaleConvert (StorageFile file, ContentType content)
        {
            using (var scanStr = await file.OpenAsync (FileAccessMode.ReadWrite))
            {
                // Create a decoder from the stream. With the decoder, we can get the properties of the image.
                try
                {
                    var decoder = await BitmapDecoder.CreateAsync (scanStr);

                    // The loops below step 4 bytes per pixel, which holds only for these two
                    // 8-bit, four-channel formats.
                    if (decoder.BitmapPixelFormat != BitmapPixelFormat.Bgra8 && decoder.BitmapPixelFormat != BitmapPixelFormat.Rgba8)
                    {
                        // only support working with 32 bit pixel format.
                        return ImageConvertStatus.Failed;
                    }
                    // The call without arguments returns pixels in the decoder's own format, so
                    // the byte order matches decoder.BitmapPixelFormat.
                    var imageProvider = await decoder.GetPixelDataAsync ();
                    var pixels = imageProvider.DetachPixelData ();

                    //modify pixel values by modifying pixels array
                    if (content == ContentType.Document)
                    {
                        // Grayscale all pixels
                        for(int i=0; i<pixels.Length; i+=4)
                        {
                            // A plain average does not depend on channel order, so one loop serves
                            // both formats. For example (30, 60, 90) becomes 60, and the fourth
                            // byte, alpha, is left as it was.
                            var v = (byte)((pixels[i] + pixels[i + 1] + pixels[i + 2]) / 3);
                            pixels[i] = pixels[i + 1] = pixels[i + 2] = v;
                        }
                    }
                    else
                    {
                        // The red channel gets weight 21 and blue gets 7, so the outer weights
                        // swap between Rgba8 and Bgra8. No other format can reach here because of
                        // the earlier check.
                        switch (decoder.BitmapPixelFormat)
                        {
                            case BitmapPixelFormat.Rgba8:
                                // Grayscale all pixels
                                for (int i = 0; i < pixels.Length; i += 4)
                                {
                                    // For example R=100, G=200, B=50 gives (2100+14200+350)/100 =
                                    // 166.
                                    var v = (byte)((pixels[i] * 21 + pixels[i + 1] * 71 + pixels[i + 2] * 7) / 100);
                                    pixels[i] = pixels[i + 1] = pixels[i + 2] = v;
                                }
                                break;
                            case BitmapPixelFormat.Bgra8:
                                // Grayscale all pixels
                                for (int i = 0; i < pixels.Length; i += 4)
                                {
                                    var v = (byte)((pixels[i] * 7 + pixels[i + 1] * 71 + pixels[i + 2] * 21) / 100);
                                    pixels[i] = pixels[i + 1] = pixels[i + 2] = v;
                                }
                                break;
                        }
                    }
                    // The transcoding encoder takes the format, alpha mode, size and DPI from the
                    // decoder and writes the changed pixels back over the file.
                    var encoder = await BitmapEncoder.CreateForTranscodingAsync (scanStr, decoder);
                    encoder.SetPixelData(
                        decoder.BitmapPixelFormat,
                        decoder.BitmapAlphaMode,
                        decoder.OrientedPixelWidth,
                        decoder.OrientedPixelHeight,
                        decoder.DpiX,
                        decoder.DpiY,
                        pixels);
                    await encoder.FlushAsync ();
                }
                catch (OutOfMemoryException ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.OutOfMemory;
                }
                catch (Exception ex)
                {
                    Logging.WriteException (ex);
                    return ImageConvertStatus.Failed;
                }
            }
            return ImageConvertStatus.Success;
        }

        /// <summary>
        /// Only the exact values 90, 180 and 270 produce a rotation; 0, negatives such as -90, and
        /// values such as 450 all give None.
        /// </summary>
        public static BitmapRotation ConvertToBitmapRotation (int rotation)
        {
            switch (rotation)
            {
                case 90:
                    return BitmapRotation.Clockwise90Degrees;
                case 180:
                    return BitmapRotation.Clockwise180Degrees;
                case 270:
                    return BitmapRotation.Clockwise270Degrees;
                case 0:
                default:
                    return BitmapRotation.None;
            }
        }

        /// <summary>
        /// Builds a .jpg name from the local time parts without zero padding; for example
        /// 9:05:03.007 gives scan9537.jpg.
        /// </summary>
        public static string GetRandomImageFilename()
        {
            var dt = DateTime.Now;
            return $"scan{dt.Hour}{dt.Minute}{dt.Second}{dt.Millisecond}.jpg";
        }
    }
}
