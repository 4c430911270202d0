/*
 * Holds document-scan choices (data type, page size, ADF option, compression, file type,
 * resolution, source), loading each from the base class's cached store on construction.
 * RestoreDefaults resets them to one fixed set, and CustomOrDefault compares the current values
 * against that same set to pick a localized "default" or "custom" label from the string loader.
 */
using System.Linq;
using GalvoLio.Utils;

namespace GalvoLio.DataModel
{
    public class DocumentScanSettings : ScanSettings
    {
        // Fields ______________________________________________________________
        private string _customOrDefault;

        // Constructors ________________________________________________________
        public DocumentScanSettings(StringResourceLoader loader, string settingsContextId = "")
            : base(loader, settingsContextId)
        {
            // Each setting is read under its own key with the matching localized choice
            // collection; the last argument is the value used as its default.
            DataType = GetCachedTuple<ScanDataType, string>("DataType", ScanSettingsModel.GetDataTypeCollection(loader),
                ScanDataType.Gray); // NOTE: Gray is default.
            PageSize = GetCachedTuple<ScanPageSize, string>("PageSize",
                ScanSettingsModel.GetPageSizeCollection(loader),
                ScanPageSize.Letter);
            AdfOption = GetCachedTuple<ScanAdfOption, string>("AdfOption",
                ScanSettingsModel.GetAdfOptionCollection(loader), ScanAdfOption.Simplex);
            Compression = GetCachedTuple<ScanCompression, string>("Compression",
                ScanSettingsModel.GetCompressionCollection(loader), ScanCompression.Medium);
            FileType = GetCachedTuple<ScanFileType, string>("FileType", ScanSettingsModel.GetFileTypeCollection(loader),
                ScanFileType.PdfMultiPage);
            // Resolution is kept as a plain number rather than a tuple, chosen from the glass
            // resolution list.
            Resolution = GetCachedValue("Resolution", ScanSettingsModel.GlassResolutionCollection, 200);
            Source = GetCachedTuple<ScanSource, string>("Source", ScanSettingsModel.GetSourceCollection(loader),
                ScanSource.AdfIfLoaded);
        }

        // Properties __________________________________________________________
        public string CustomOrDefault
        {
            get
            {
                // Recomputed on every read, so the label follows the current settings; a value
                // assigned through the setter is replaced on the next read.
                DetermineCustomOrDefault();
                return _customOrDefault;
            }
            set
            {
                _customOrDefault = value;
                // Notifies bindings so a displayed label refreshes.
                OnPropChanged("CustomOrDefault");
            }
        }

        public void RestoreDefaults()
        {
            // Each choice is looked up by its enum value so the property holds that collection's
            // own entry.
            FileType = FileTypeCollection.FirstOrDefault(t => t.Item1 == ScanFileType.PdfSinglePage);
            DataType = DataTypeCollection.FirstOrDefault(t => t.Item1 == ScanDataType.Gray);
            PageSize = PageSizeCollection.FirstOrDefault(t => t.Item1 == ScanPageSize.Letter);
            Compression = CompressionCollection.FirstOrDefault(t => t.Item1 == ScanCompression.Medium);
            Resolution = 300;
            Source = SourceCollection.FirstOrDefault(t => t.Item1 == ScanSource.AdfIfLoaded);
        }

        // Methods _____________________________________________________________
        private void DetermineCustomOrDefault()
        {
            // All six checks must match exactly what RestoreDefaults sets; for example, resolution
            // 200 with everything else matching yields the "CustomSettings" string, so editing one
            // list without the other breaks the match.
            if (FileType.Item1 == ScanFileType.PdfSinglePage
                && DataType.Item1 == ScanDataType.Gray
                && PageSize.Item1 == ScanPageSize.Letter
                && Compression.Item1 == ScanCompression.Medium
                && Resolution == 300
                && Source.Item1 == ScanSource.AdfIfLoaded)
                _customOrDefault = _loader.LoadString("DefaultSettings", true);
            else
                _customOrDefault = _loader.LoadString("CustomSettings", true);
        }
    }
}
