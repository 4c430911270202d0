/*
 * Builds and caches the option lists for scan settings. Each enum-based list pairs every value of
 * its enum with a display string loaded through a StringResourceLoader, and two plain integer
 * lists hold resolution choices. All lists are static and filled on first request, and after that
 * the same instance is returned to every caller. Every Get method routes through CreateTuples, so
 * the loader passed on the first call decides the strings for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using GalvoLio.Utils;

namespace GalvoLio.DataModel
{
    class ScanSettingsModel
    {
        /// <summary>
        /// Each static list starts empty and is filled by CreateTuples the first time its Get
        /// method runs. An empty list is the only signal that filling is still needed.
        /// </summary>
        static readonly List<Tuple<ScanDataType, string>> _dataTypeCollection = new List<Tuple<ScanDataType, string>>();
        static readonly List<Tuple<ScanSource, string>> _sourceCollection = new List<Tuple<ScanSource, string>>();
        static readonly List<Tuple<ScanPageSize, string>> _pageSizeCollection = new List<Tuple<ScanPageSize, string>>();
        static readonly List<Tuple<ScanAdfOption, string>> _adfOptionCollection = new List<Tuple<ScanAdfOption, string>>();
        static readonly List<Tuple<ScanFileType, string>> _fileTypeCollection = new List<Tuple<ScanFileType, string>>();
        static readonly List<Tuple<ScanCompression, string>> _compressionCollection = new List<Tuple<ScanCompression, string>>();
        static readonly List<Tuple<ScanPreset, string>> _presetCollection = new List<Tuple<ScanPreset, string>>();
        /// <summary>
        /// The resolution lists hold plain integers with no display string, and their property
        /// getters fill them instead of CreateTuples.
        /// </summary>
        static readonly List<int> _glassResolutionCollection = new List<int>();
        static readonly List<int> _adfResolutionCollection = new List<int>();

        /// <summary>
        /// The Conditional attribute keeps calls to this method only in builds where DEBUG is
        /// defined. Keys are compared by their ToString form, so two values that print the same
        /// name count as duplicates and throw.
        /// </summary>
        [Conditional("DEBUG")]
        static void CheckKeysUnique<T, U>(IEnumerable<Tuple<T,U>> list)
        {
            var set = new HashSet<string>();
            foreach (var item in list)
                if (!set.Add(item.Item1.ToString()))
                    throw new InvalidOperationException(item.Item1 + " already in collection.");
        }

        /// <summary>
        /// Fills the given list once with every value of T, in the order Enum.GetValues returns
        /// them. The resource key is the enum type name joined to the value name, e.g. ScanSource
        /// plus a value "AdfIfLoaded" gives "ScanSourceAdfIfLoaded".
        /// </summary>
        private static List<Tuple<T, string>> CreateTuples<T>(List<Tuple<T, string>> collection, GalvoLio.Utils.StringResourceLoader loader)
        {
            // Only an empty list is filled, so later calls ignore the loader argument. An enum
            // with no values leaves the list empty, which makes every call try to fill it again.
            if (collection.Count == 0)
            {
                collection.AddRange(Enum.GetValues(typeof(T)).Cast<T>().Select(v=>Tuple.Create(v, loader.LoadString(typeof(T).Name + v.ToString(), true))));
            }
            return collection;
        }

        /// <summary>
        /// Returns the shared list itself, so changes a caller makes are seen by every later
        /// caller.
        /// </summary>
        public static List<Tuple<ScanDataType, string>> GetDataTypeCollection(GalvoLio.Utils.StringResourceLoader loader)
        {
            return CreateTuples(_dataTypeCollection, loader);
        }

        public static List<Tuple<ScanSource, string>> GetSourceCollection(GalvoLio.Utils.StringResourceLoader loader)
        {
            return CreateTuples(_sourceCollection, loader);
        }

        public static List<Tuple<ScanPageSize, string>> GetPageSizeCollection(GalvoLio.Utils.StringResourceLoader loader)
        {
            return CreateTuples(_pageSizeCollection, loader);
        }

        public static List<Tuple<ScanAdfOption, string>> GetAdfOptionCollection(GalvoLio.Utils.StringResourceLoader loader)
        {
            return CreateTuples(_adfOptionCollection, loader);
        }

        public static List<Tuple<ScanFileType, string>> GetFileTypeCollection(GalvoLio.Utils.StringResourceLoader loader)
        {
            return CreateTuples(_fileTypeCollection, loader);
        }

        public static List<Tuple<ScanCompression, string>> GetCompressionCollection(GalvoLio.Utils.StringResourceLoader loader)
        {
            return CreateTuples(_compressionCollection, loader);
        }

        public static List<Tuple<ScanPreset, string>> GetPresetCollection(GalvoLio.Utils.StringResourceLoader loader)
        {
            return CreateTuples(_presetCollection, loader);
        }

        public static List<int> AdfResolutionCollection
        {
            get
            {
                // Filled on first read with five values from 75 to 300. If a caller empties the
                // list, the next read refills it.
                if (_adfResolutionCollection.Count == 0)
                {
                    _adfResolutionCollection.Add(75);
                    _adfResolutionCollection.Add(100);
                    _adfResolutionCollection.Add(150);
                    _adfResolutionCollection.Add(200);
                    _adfResolutionCollection.Add(300);
                }
                return _adfResolutionCollection;
            }
        }

        public static List<int> GlassResolutionCollection
        {
            get
            {
                // Uses the same lazy fill as the adf list, but with seven values reaching 1200,
                // two more than that list.
                if (_glassResolutionCollection.Count == 0)
                {
                    _glassResolutionCollection.Add(75);
                    _glassResolutionCollection.Add(100);
                    _glassResolutionCollection.Add(150);
                    _glassResolutionCollection.Add(200);
                    _glassResolutionCollection.Add(300);
                    _glassResolutionCollection.Add(600);
                    _glassResolutionCollection.Add(1200);
                }
                return _glassResolutionCollection;
            }
        }
    }
}
