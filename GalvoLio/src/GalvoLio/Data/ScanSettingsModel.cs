/*
 * Supplies the option lists that ScanSettings binds to, each built once on first request and then
 * shared by every caller as one static list. Enum-based lists pair each enum value with a
 * localized caption, while the two resolution lists are fixed integer sets, the ADF one capped at
 * 300 to match the clamp ScanSettings applies when the source becomes the feeder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GalvoLio.Utils;

namespace GalvoLio.Data {
    /// <summary>
    /// Holds lists (sometimes empty) of valid parameters for the corresponding properties.
    /// </summary>
    internal class ScanSettingsModel {
        /// <summary>
        /// Assert only unique keys (indexes into the pseudo enumeration) are present in the list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="list"></param>
        [Conditional("DEBUG")]
        static void CheckKeysUnique<T, U>(IEnumerable<Tuple<T, U>> list) {
            // Keys are compared in their ToString form, which is the form ScanSettings saves and
            // matches against, so two values that print alike would make its lookup fall back to
            // the first item.
            var a = new HashSet<string>();
            foreach (var v in list)
                if (!a.Add(v.Item1.ToString())) {
                    // Stops at the first repeated key; the Conditional attribute drops calls to
                    // this method from non-DEBUG builds.
                    throw new System.InvalidOperationException(v.Item1 + @" already in collection.");
                }
        }

        /// <summary>
        /// Assumes collection is built from an enumerated type, and adds
        /// localized captions to each enum tuple
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <param name="loader"></param>
        /// <returns></returns>
        static List<Tuple<T, string>> CreateTuples<T>(List<Tuple<T, string>> collection, StringResourceLoader loader) {
            // The list is filled only while it is empty, so the captions come from whichever
            // loader is passed first, and later calls return the cached entries unchanged.
            if (collection.Count == 0) {
                // Entries follow Enum.GetValues order, and each caption key joins the type name
                // and the value name, for example ScanSource with AdfIfLoaded looks up
                // "ScanSourceAdfIfLoaded".
                collection.AddRange(
                    from object v in System.Enum.GetValues(typeof(T)) select (T)v into v
                    select Tuple.Create(v, loader.LoadString(typeof(T).Name + v, true)));
            }
            // Returns the very list it was given, so a caller that changes it changes it for
            // everyone.
            return collection;
        }

        public static List<Tuple<ScanDataType, string>> GetDataTypeCollection(StringResourceLoader loader) {
            return CreateTuples(_dataTypeCollection, loader);
        }

        public static List<Tuple<ScanSource, string>> GetSourceCollection(StringResourceLoader loader) {
            return CreateTuples(_sourceCollection, loader);
        }

        public static List<Tuple<ScanPageSize, string>> GetPageSizeCollection(StringResourceLoader loader) {
            return CreateTuples(_pageSizeCollection, loader);
        }

        public static List<Tuple<ScanAdfOption, string>> GetAdfOptionCollection(StringResourceLoader loader) {
            return CreateTuples(_adfOptionCollection, loader);
        }

        public static List<Tuple<ScanFileType, string>> GetFileTypeCollection(StringResourceLoader loader) {
            return CreateTuples(_fileTypeCollection, loader);
        }

        public static List<Tuple<ScanCompression, string>> GetCompressionCollection(StringResourceLoader loader) {
            return CreateTuples(_compressionCollection, loader);
        }

        /// <summary>
        ///  Return a list of valid adf scan resolutions, or initialize it and return
        /// </summary>
        public static List<int> AdfResolutionCollection {
            get {
                // Filled lazily on first read; 300 is the highest value here, the same ceiling
                // ScanSettings.Source applies to Resolution for ADF.
                if (_adfResolutionCollection.Count == 0) {
                    _adfResolutionCollection.Add(75);
                    _adfResolutionCollection.Add(100);
                    _adfResolutionCollection.Add(150);
                    _adfResolutionCollection.Add(200);
                    _adfResolutionCollection.Add(300);
                }
                return _adfResolutionCollection;
            }
        }

        /// <summary>
        /// Return a list of valid glass resolutions, or initialize it and return.
        /// </summary>
        public static List<int> GlassResolutionCollection {
            get {
                if (_glassResolutionCollection.Count == 0) {
                    _glassResolutionCollection.Add(75);
                    _glassResolutionCollection.Add(100);
                    _glassResolutionCollection.Add(150);
                    _glassResolutionCollection.Add(200);
                    _glassResolutionCollection.Add(300);
                    // Glass adds 600 and 1200 beyond the ADF list, so 600 chosen on glass is
                    // lowered to 300 when the source changes to ADF.
                    _glassResolutionCollection.Add(600);
                    _glassResolutionCollection.Add(1200);
                }
                return _glassResolutionCollection;
            }
        }


        /// <summary>
        /// Readonly fixes only these references; every list here, including the resolution lists
        /// below, starts empty and is filled on first use.
        /// </summary>
        static readonly List<Tuple<ScanDataType, string>> _dataTypeCollection = new List<Tuple<ScanDataType, string>>();
        static readonly List<Tuple<ScanSource, string>> _sourceCollection = new List<Tuple<ScanSource, string>>();
        static readonly List<Tuple<ScanPageSize, string>> _pageSizeCollection = new List<Tuple<ScanPageSize, string>>();
        static readonly List<Tuple<ScanAdfOption, string>> _adfOptionCollection = new List<Tuple<ScanAdfOption, string>>();
        static readonly List<Tuple<ScanFileType, string>> _fileTypeCollection = new List<Tuple<ScanFileType, string>>();
        static readonly List<Tuple<ScanCompression, string>> _compressionCollection = new List<Tuple<ScanCompression, string>>();

        static readonly List<int> _glassResolutionCollection = new List<int>();
        static readonly List<int> _adfResolutionCollection = new List<int>();
    }
}
