/*
 * Holds the settings for a photo scan. The constructor fills each setting through GetCachedTuple
 * or GetCachedValue, passing a key, the allowed choices and a photo default: color, entire page,
 * medium compression, JPG, 200 resolution and glass source. RestoreDefaults puts those same
 * defaults back. CustomOrDefault turns the current values into a localized default or custom
 * label.
 */
using System.Linq;
using GalvoLio.Utils;

namespace GalvoLio.DataModel
{
    /// <summary>
    ///     This subclass extends the <see cref="ScanSettings" /> base class to provide
    ///     the settings for a photo scan procedure.
    /// </summary>
    public class PhotoScanSettings : ScanSettings
    {
        private string _customOrDefault;

        public PhotoScanSettings(StringResourceLoader loader, string settingsContextId = "")
            : base(loader, settingsContextId)
        {
            // DetermineCustomOrDefault reads this loader to fetch its label strings.
            _loader = loader;

            DataType = GetCachedTuple("DataType", ScanSettingsModel.GetDataTypeCollection(loader), ScanDataType.Color);
            PageSize = GetCachedTuple("PageSize", ScanSettingsModel.GetPageSizeCollection(loader),
                ScanPageSize.EntireAvailable);
            Compression = GetCachedTuple("Compression", ScanSettingsModel.GetCompressionCollection(loader),
                ScanCompression.Medium);
            FileType = GetCachedTuple("FileType", ScanSettingsModel.GetFileTypeCollection(loader), ScanFileType.Jpg);
            Resolution = GetCachedValue("Resolution", ScanSettingsModel.GlassResolutionCollection, 200);
            Source = GetCachedTuple("Source", ScanSettingsModel.GetSourceCollection(loader), ScanSource.Glass);
            // Unlike the other settings, AdfOption gets no key or fallback and is set to simplex
            // on every construction.
            AdfOption = ScanSettingsModel.GetAdfOptionCollection(loader).Find(t => t.Item1 == ScanAdfOption.Simplex);
        }

        public string CustomOrDefault
        {
            get
            {
                // The label is recomputed on every read, so a value stored through the setter is
                // replaced on the next get.
                DetermineCustomOrDefault();
                return _customOrDefault;
            }

            set
            {
                _customOrDefault = value;
                OnPropChanged("CustomOrDefault");
            }
        }

        public void RestoreDefaults()
        {
            // FirstOrDefault yields null if a collection lacks the default entry. AdfOption is not
            // reset here.
            DataType = DataTypeCollection.FirstOrDefault(t => t.Item1 == ScanDataType.Color);
            PageSize = PageSizeCollection.FirstOrDefault(t => t.Item1 == ScanPageSize.EntireAvailable);
            Compression = CompressionCollection.FirstOrDefault(t => t.Item1 == ScanCompression.Medium);
            Resolution = 200;
            Source = SourceCollection.FirstOrDefault(t => t.Item1 == ScanSource.Glass);
            FileType = FileTypeCollection.FirstOrDefault(t => t.Item1 == ScanFileType.Jpg);
        }

        private void DetermineCustomOrDefault()
        {
            // FileType is not compared, so a non-JPG file type with all other defaults still reads
            // as the default label.
            if ((DataType.Item1 == ScanDataType.Color) && (PageSize.Item1 == ScanPageSize.EntireAvailable)
                && (Compression.Item1 == ScanCompression.Medium) && (Resolution == 200) && (Source.Item1 == ScanSource.Glass))
                _customOrDefault = _loader.LoadString("DefaultSettings", true);
            else
                _customOrDefault = _loader.LoadString("CustomSettings", true);
        }
    }
}
