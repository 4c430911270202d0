namespace GalvoLio.DataModel
{
    /// <summary>
    /// These enums have no explicit values, so reordering them changes their numeric values.
    /// </summary>
    public enum ScanFileType { Jpg, PdfSinglePage, PdfMultiPage }
    public enum ScanPageSize { EntireAvailable, Letter, A4, Legal, FourBySix, FiveBySeven }
    public enum ScanPreset { Photo, Document }
    public enum ScanAdfOption { Duplex, Simplex }
    public enum ScanCompression { Low, Medium, High }
    public enum ScanDataType { Color, Gray };
    public enum ScanSource { AdfIfLoaded, Glass }
}
