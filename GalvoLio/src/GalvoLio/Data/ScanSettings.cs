using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Storage;
using GalvoLio.Utils;
using GalvoLio.ViewModels;

namespace GalvoLio.Data {
    /// <summary>
    /// User-settable properties of a scan
    /// </summary>
    public abstract class ScanSettings : ViewModelBase {
        private int resolution;

        private string _basename;
        private Tuple<ScanDataType, string> dataType;
        private Tuple<ScanSource, string> source;
        private Tuple<ScanPageSize, string> pageSize;
        private Tuple<ScanAdfOption, string> adfOption;
        private Tuple<ScanCompression, string> compression;
        private Tuple<ScanFileType, string> fileType;
        private StringResourceLoader _loader;
        private IList<int> _resolutionCollection;
        private bool _normal;

        //create a unique key by combining the class name & the property name
        private string CacheKey(string propName) {
            // Keys are scoped by the runtime subclass name, so subclasses keep separate settings;
            // for example, a subclass named Foo stores Resolution under "Foo-Resolution".
            return string.Format("{0}-{1}", GetType().Name, propName);
        }

        protected ScanSettings(StringResourceLoader loader) {
            _loader = loader;
        }

        public UserScanSettings UserScanSettings {
            get {
                // Throws if any tuple property is still null, since these are not set at
                // construction.
                return new UserScanSettings(DataType.Item1, Source.Item1, PageSize.Item1, AdfOption.Item1, Resolution, FileType.Item1,
                    Compression.Item1, BaseFilename);
            }
        }

        /// <summary>
        /// looks up the enumerated value from the cache, and returns the corresponding tuple
        /// </summary>
        /// <typeparam name="T">enumeration type</typeparam>
        /// <typeparam name="U">string</typeparam>
        /// <param name="propertyName">the name of the property to look up</param>
        /// <param name="collection"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        protected Tuple<T, U> GetCachedTuple<T, U>(string propertyName, IList<Tuple<T, U>> collection, T defvalue) {
            //use the cache key for the DB key
            string key = CacheKey(propertyName);

            object cacheValue;
            try {
                var appData = ApplicationData.Current.LocalSettings;
                // Enum choices are stored as the enum member's name string, so the default is
                // compared the same way.
                cacheValue = appData.Values.ContainsKey(key) ? appData.Values[key] : defvalue.ToString();
            } catch (Exception) {
                // Any failure to read settings falls back to the default instead of throwing.
                cacheValue = defvalue.ToString();
            }

            //search the list looking for the enum object whose string version matches the cached string value
            //watch out for multiple matches. It should never happen
            var col = from t in collection where t.Item1.ToString().Equals(cacheValue) select t;
            int count = col.Count();
            // No match or several matches pick the first list entry, not defvalue; an empty list
            // throws here.
            return count != 1 ? collection[0] : col.First();
        }

        /// <summary>
        /// looks up the enumerated value in the cache, and returns the corresponding enum item
        /// </summary>
        /// <typeparam name="T">the enum type</typeparam>
        /// <param name="propertyName">the name of the property to look up</param>
        /// <param name="collection"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        protected T GetCachedValue<T>(string propertyName, IList<T> collection, T defvalue) {
            //use the cache key for the DB key
            string key = CacheKey(propertyName);

            object cacheValue;
            try {
                var appData = ApplicationData.Current.LocalSettings;
                cacheValue = appData.Values.ContainsKey(key) ? appData.Values[key] : defvalue.ToString();
            } catch (Exception) {
                cacheValue = defvalue.ToString();
            }

            //search the list looking for the enum object whose string version matches the cached string value
            //watch out for multiple matches. It should never happen
            var col = from t in collection where t.ToString().Equals(cacheValue) select t;
            int count = col.Count();
            // This has the same fallback: the first element on a miss or an ambiguous match, and
            // an exception if the list is empty.
            return count != 1 ? collection[0] : col.First();
        }

        /// <summary>
        ///  Get the "cached" value.
        /// </summary>
        /// <typeparam name="T">Assume only primitives</typeparam>
        /// <param name="propertyName">the name of the property to look up</param>
        /// <param name="defvalue">return this if cache miss</param>
        /// <returns>
        /// the value persisted in the local settings, or the default
        /// </returns>
        protected T GetCachedValue<T>(string propertyName, T defvalue) {
            //use the cache key for the DB key
            string key = CacheKey(propertyName);

            try {
                var appData = ApplicationData.Current.LocalSettings;
                // A stored value of another type makes the cast fail; the exception is caught and
                // the default is returned.
                return appData.Values.ContainsKey(key) ? (T)appData.Values[key] : defvalue;
            } catch (Exception) {
                return defvalue;
            }
        }

        protected bool SetPropertyTuple<T, U>(ref Tuple<T, U> storage, Tuple<T, U> value,
            [CallerMemberName] string propertyName = null) {
            // Tuple equality compares both items, so the same enum with a different caption counts
            // as a change.
            if (Equals(storage, value)) { return false; }

            //in memory version is updated
            storage = value;

            //allow others to be notified
            OnPropertyChanged(propertyName);

            //use the cache key for the DB key
            string key = CacheKey(propertyName);

            //now persist the value itself
            try {
                // Only the enum name is stored; the caption is looked up again from the collection
                // on load.
                Windows.Storage.ApplicationData.Current.LocalSettings.Values[key] = value.Item1.ToString();
            } catch (Exception) {
                // A false result can mean either no change or a failed write; the in-memory value
                // and the notification have already taken effect either way.
                return false;
            }
            return true;
        }

        protected bool SetPropertyValue<T>(ref T storage, T value,
            [CallerMemberName] string propertyName = null) {
            if (Equals(storage, value)) { return false; }

            //in memory version is updated
            storage = value;

            //allow others to be notified
            OnPropertyChanged(propertyName);

            //use the cache key for the DB key
            string key = CacheKey(propertyName);

            //now persist the value itself
            try {
                // The value is stored via ToString, but GetCachedValue<T>(name, default) casts
                // back to T, so a non-string T read this way fails the cast and yields the
                // default. ResolutionCollection also passes through here and persists the list's
                // ToString.
                ApplicationData.Current.LocalSettings.Values[key] = value.ToString();
            } catch (Exception) {
                return false;
            }
            return true;
        }

        public IList<Tuple<ScanDataType, string>> DataTypeCollection {
            get { return ScanSettingsModel.GetDataTypeCollection(_loader); }
        }

        public IList<Tuple<ScanSource, string>> SourceCollection {
            get { return ScanSettingsModel.GetSourceCollection(_loader); }
        }

        public IList<Tuple<ScanPageSize, string>> PageSizeCollection {
            get { return ScanSettingsModel.GetPageSizeCollection(_loader); }
        }

        public IList<Tuple<ScanAdfOption, string>> AdfOptionCollection {
            get { return ScanSettingsModel.GetAdfOptionCollection(_loader); }
        }

        public IList<int> ResolutionCollection {
            get { return _resolutionCollection; }
            set { SetPropertyValue(ref _resolutionCollection, value); }
        }

        public virtual IList<Tuple<ScanFileType, string>> FileTypeCollection {
            get { return ScanSettingsModel.GetFileTypeCollection(_loader); }
        }

        public IList<Tuple<ScanCompression, string>> CompressionCollection {
            get { return ScanSettingsModel.GetCompressionCollection(_loader); }
        }

        public int Resolution {
            get { return resolution; }
            set { SetPropertyValue(ref resolution, value); }
        }

        public string BaseFilename {
            get { return _basename; }
            set { SetPropertyValue(ref _basename, value); }
        }

        public Tuple<ScanDataType, string> DataType {
            get { return dataType; }
            set { SetPropertyTuple(ref dataType, value); }
        }

        public Tuple<ScanSource, string> Source {
            get { return source; }
            set {
                // The early return also skips resetting the resolution list when the source does
                // not change.
                if (Equals(value, source)) { return; }

                // you can't use a glass with the adf
                ResolutionCollection = value.Item1 == ScanSource.AdfIfLoaded
                    ? ScanSettingsModel.AdfResolutionCollection
                    : ScanSettingsModel.GlassResolutionCollection;

                // set property
                SetPropertyTuple(ref source, value);

                // set resolution to 300 or underif adf
                if (value.Item1 == ScanSource.AdfIfLoaded) {
                    // The clamped value is saved too. For example, 600 becomes 300.
                    Resolution = Math.Min(300, resolution);
                }

                // number has changed, binding update needed
                OnPropertyChanged("Resolution");
            }
        }

        public Tuple<ScanPageSize, string> PageSize {
            get { return pageSize; }
            set { SetPropertyTuple(ref pageSize, value); }
        }

        public Tuple<ScanAdfOption, string> AdfOption {
            get { return adfOption; }
            set { SetPropertyTuple(ref adfOption, value); }
        }

        public Tuple<ScanCompression, string> Compression {
            get { return compression; }
            set { SetPropertyTuple(ref compression, value); }
        }

        public Tuple<ScanFileType, string> FileType {
            get { return fileType; }
            set { SetPropertyTuple(ref fileType, value); }
        }

        // used for normal-advanced view switching
        // use only one of these
        public bool IsAdvancedView {
            // Both views come from the single _normal flag, so they can never both be true.
            get { return !_normal; }
            set { IsNormalView = !value; }
        }

        public bool IsNormalView {
            get { return _normal; }
            set {
                if (!Equals(_normal, value)) {
                    _normal = value;
                    // Both names are raised, so the controls bound to either view update together.
                    OnPropertyChanged("IsAdvancedView");
                    OnPropertyChanged("IsNormalView");
                }
            }
        }
    }
}
