/*
 * Enumerations naming the choices for a scan: input source, ADF duplex or simplex, compression
 * level, color or gray, output file type, and page size.
 */
namespace GalvoLio.Data
{
    public enum ScanSource
    {
        AdfIfLoaded,
        Glass
    }

    public enum ScanAdfOption
    {
        Duplex,
        Simplex
    }

    public enum ScanCompression
    {
        Low,
        Medium,
        High
    }

    public enum ScanDataType
    {
        Color,
        Gray
    }

    public enum ScanFileType
    {
        Jpg,
        PdfSinglePage,
        PdfMultiPage,
    }

    public enum ScanPageSize
    {
        EntireAvailable,
        Letter,
        A4,
        Legal,
        FourBySix,
        FiveBySeven,
    }
}
