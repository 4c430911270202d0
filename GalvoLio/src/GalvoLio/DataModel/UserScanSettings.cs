// UserScanSettings.cs

using System;
using Windows.Storage;

using GalvoLio.Utils;


namespace GalvoLio.DataModel
{
    /// <summary>
    /// Lightweight class to store all ui scan settings in a consistent way
    /// </summary>
    public struct UserScanSettings
    {
        /// <summary>
        /// Readonly fields are fixed at construction. Because this is a struct, each holder gets
        /// its own copy, and a snapshot never changes after ScanSettings creates it.
        /// </summary>
        public readonly ScanDataType DataType;
        public readonly ScanSource Source;
        public readonly ScanPageSize PageSize;
        public readonly ScanAdfOption AdfOption;
        public readonly Int32 Resolution;
        public readonly ScanFileType FileType;
        public readonly ScanCompression Compression;
        public readonly ScanPreset Preset;

        /// <summary>
        /// Preset is optional and defaults to Photo. ScanSettings.UserScanSettings passes all eight
        /// values explicitly.
        /// </summary>
        public UserScanSettings(ScanDataType dataType, ScanSource source, ScanPageSize pageSize, ScanAdfOption adfOption, Int32 resolution,
            ScanFileType fileType, ScanCompression compression, ScanPreset preset = ScanPreset.Photo)
        {
            DataType = dataType;
            Source = source;
            PageSize = pageSize;
            AdfOption = adfOption;
            // Stored as given, without checking it against either resolution list.
            Resolution = resolution;
            FileType = fileType;
            Compression = compression;
            Preset = preset;
        }
    }
} // GalvoLio.DataModel
