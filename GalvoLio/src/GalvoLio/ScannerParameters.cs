/*
 * Holds the settings for one scan request. The constructor sets the defaults: 200 by 200
 * resolution, a JPG color flatbed scan in simplex mode, medium compression and photo content, zero
 * contrast and brightness, and a zero origin and size.
 */
namespace GalvoLio
{
    public class ScannerParameters
    {
        public ScannerParameters()
        {
            // Res is filled field by field before it is assigned, which C# allows only for a
            // struct local.
            Res r;
            r.x = 200;
            r.y = 200;
            Resolution = r;
            XStart = 0;
            YStart = 0;
            Width = 0;
            Height = 0;
            Format = DataFormat.JPG;
            ColorGray = DataType.Color;
            Source = InputSource.Flatbed;
            AdfMode = AdfDuplexType.simplex;
            Compression = CompressionAmount.Medium;
            Content = ContentType.Photo;
            Contrast = 0;
            Brightness = 0;
        }
        /// <summary>
        /// Res is a value type, so a caller changes resolution by assigning a whole new Res, not by
        /// editing a field of Resolution.
        /// </summary>
        public Res Resolution { get; set; }
        public int XStart { get; set; }
        public int YStart { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public DataFormat Format { get; set; }
        public DataType ColorGray { get; set; }
        public InputSource Source { get; set; }
        public AdfDuplexType AdfMode { get; set; }
        public CompressionAmount Compression { get; set; }
        public ContentType Content { get; set; }
        public int Contrast { get; set; }
        public int Brightness { get; set; }
    }
    /// <summary>
    /// Mirrors ScanCompression in GalvoLio.Data; the two are separate types and need explicit
    /// mapping between them.
    /// </summary>
    public enum CompressionQuality
    {
        Low,
        Medium,
        High
    }
}
