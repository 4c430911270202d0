/*
 * Holds a read-only snapshot of one scan's settings as plain enum values, not the caption tuples
 * ScanSettings binds to, plus the resolution and base filename.
 */
namespace GalvoLio.Data {
    // for serializing to isolated storage
    public struct UserScanSettings {
        public readonly ScanDataType DataType;
        public readonly ScanSource Source;
        public readonly ScanPageSize PageSize;
        public readonly ScanAdfOption AdfOption;
        public readonly int Resolution;
        public readonly ScanFileType FileType;
        public readonly ScanCompression Compression;
        public readonly string BaseFilename;

        /// <summary>
        /// ScanSettings.UserScanSettings builds this by passing Item1 of each selected tuple in
        /// this parameter order; nothing is checked here.
        /// </summary>
        public UserScanSettings(ScanDataType dataType, ScanSource source,
            ScanPageSize pageSize, ScanAdfOption adfOption,
            int resolution, ScanFileType fileType, ScanCompression compression, string baseFilename) {
            DataType = dataType;
            Source = source;
            PageSize = pageSize;
            AdfOption = adfOption;
            Resolution = resolution;
            FileType = fileType;
            Compression = compression;
            BaseFilename = baseFilename;
        }
    }
}
