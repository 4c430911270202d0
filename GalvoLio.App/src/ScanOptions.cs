/*
 * Builds a scan-settings panel of five combo boxes whose choices are kept in the app's local
 * settings, under keys prefixed with a per-instance settings id. Four combos list localized
 * display strings that map back to enum values; the resolution combo lists fixed numbers. The
 * constructor fills the combos, attaches one shared selection handler, and then selects each
 * stored or default value, so the initial selection also goes through the handler.
 * GetCurrentScanSettings turns the selected display strings back into enum values and an integer,
 * and builds a UserScanSettings from them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using GalvoLio.Data;

namespace GalvoLio {
    public sealed partial class ScanOptions : UserControl {
        private readonly string settingsId;
        /// <summary>
        /// Keys are localized display names and values are enum members; ToDictionary throws if two
        /// members share the same display name.
        /// </summary>
        private readonly Dictionary<string, ScanDataType> outputTypes = GetEnumDictionary<ScanDataType>();
        private readonly Dictionary<string, ScanSource> sourceTypes = GetEnumDictionary<ScanSource>();
        private readonly Dictionary<string, ScanPageSize> pageSizeTypes = GetEnumDictionary<ScanPageSize>();
        private readonly Dictionary<string, ScanCompression> compressionTypes = GetEnumDictionary<ScanCompression>();

        public ScanOptions(string settingsId) {
            this.settingsId = "";
            InitializeComponent();
            this.settingsId = settingsId;
            FillCombo(OutputTypeCombo, outputTypes);
            FillCombo(PageSizeCombo, pageSizeTypes);
            FillCombo(SourceCombo, sourceTypes);
            FillCombo(CompressionCombo, compressionTypes);
            
            // Resolution items hold decimal strings that GetCurrentScanSettings later turns back
            // into numbers with int.Parse.
            foreach (int res in new[] {75, 100, 150, 200, 300}) {
                var cbi = new ComboBoxItem();
                cbi.Content = ""+res;
                ResolutionCombo.Items.Add(cbi);
            }
            
            OutputTypeCombo.SelectionChanged += ComboSelectionChanged;
            PageSizeCombo.SelectionChanged += ComboSelectionChanged;
            SourceCombo.SelectionChanged += ComboSelectionChanged;
            ResolutionCombo.SelectionChanged += ComboSelectionChanged;
            CompressionCombo.SelectionChanged += ComboSelectionChanged;
            
            // The stored string, or the default when nothing is stored, is matched against item
            // text. A match fires ComboSelectionChanged, which writes the value back.
            SetDefaultItem(OutputTypeCombo, OutputType);
            SetDefaultItem(PageSizeCombo, PageSize);
            SetDefaultItem(SourceCombo, Source);
            SetDefaultItem(ResolutionCombo, Resolution);
            SetDefaultItem(CompressionCombo, Compression);
        }

        private void FillCombo<T>(ComboBox combo, Dictionary<string, T> data) {
            foreach (string key in data.Keys) {
                var cbi = new ComboBoxItem();
                cbi.Content = key;
                combo.Items.Add(cbi);
            }
        }

        /// <summary>
        /// For example, settingsId "main" and property "Resolution" give the key "main-Resolution".
        /// </summary>
        private string PropertyKey(string propertyName) { return settingsId + "-" + propertyName; }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the OutputType getter reads
        /// "&lt;id&gt;-OutputType". The default is returned but not stored.
        /// </summary>
        private string GetLocalProperty(string defaultValue, [CallerMemberName] string propertyName = null) {
            var key = PropertyKey(propertyName);
            var local = ApplicationData.Current.LocalSettings;
            return !local.Values.ContainsKey(key) ? defaultValue : (string)local.Values[key];
        }

        private void SetLocalProperty(string newValue, [CallerMemberName] string propertyName = null) {
            ApplicationData.Current.LocalSettings.Values[PropertyKey(propertyName)] = newValue;
        }

        /// <summary>
        /// Holds the display string, not the enum value; the default is the localized name of
        /// ScanDataType.Jpeg.
        /// </summary>
        public string OutputType {
            get {
                return GetLocalProperty(LookupByValue(outputTypes, ScanDataType.Jpeg));
            }
            set {
                SetLocalProperty(value);
            }
        }

        public string PageSize {
            get {
                return GetLocalProperty(LookupByValue(pageSizeTypes, ScanPageSize.Letter));
            }
            set {
                SetLocalProperty(value);
            }
        }

        public string Source {
            get {
                return GetLocalProperty(LookupByValue(sourceTypes, ScanSource.Platen));
            }
            set {
                SetLocalProperty(value);
            }
        }

        /// <summary>
        /// The default "200" is one of the fixed entries added in the constructor, so it can be
        /// selected.
        /// </summary>
        public string Resolution {
            get {
                return GetLocalProperty("200");
            }
            set {
                SetLocalProperty(value);
            }
        }

        public string Compression {
            get {
                return GetLocalProperty(LookupByValue(compressionTypes, ScanCompression.Med));
            }
            set {
                SetLocalProperty(value);
            }
        }

        /// <summary>
        /// Single throws unless exactly one entry holds val. The null check keeps Equals from being
        /// called on a null value.
        /// </summary>
        private static string LookupByValue<V>(Dictionary<string, V> data, V val) {
            return
                data
                    .Where(entry => entry.Value != null && entry.Value.Equals(val))
                    .Select(entry => entry.Key)
                    .Single();
        }

        /// <summary>
        /// Compares the text of each item. If no item matches, the current selection is left as it
        /// is.
        /// </summary>
        private static void SetDefaultItem(Selector combo, string defitem) {
            foreach (SelectorItem item in combo.Items)
            {
                if ((item.Content as string) == defitem)
                {
                    combo.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Each resource key is the type name followed by the member name, for example
        /// "ScanPageSize" plus "Letter" gives "ScanPageSizeLetter".
        /// </summary>
        private static Dictionary<string, T> GetEnumDictionary<T>() {
            return
                System.Enum.GetValues(typeof(T))
                    .Cast<T>()
                    .ToDictionary(e => App.LoadString(typeof(T).Name + e.ToString()));
        }

        private static string GetSelectedContent(ComboBox combo) {
            // Items are added as ComboBoxItem objects and no value path is set, so SelectedValue
            // is the item itself.
            return ((combo.SelectedValue as ComboBoxItem).Content as string);
        }

        /// <summary>
        /// Each selected display string is looked up in its dictionary to get the enum value back.
        /// ADF mode, file type and name are fixed, not user choices.
        /// </summary>
        public UserScanSettings GetCurrentScanSettings() {
            var outputvalue = outputTypes[GetSelectedContent(OutputTypeCombo)];
            var sourcevalue = sourceTypes[GetSelectedContent(SourceCombo)];
            var pagesizevalue = pageSizeTypes[GetSelectedContent(PageSizeCombo)];
            var resvalue = int.Parse(GetSelectedContent(ResolutionCombo));
            var compressvalue = compressionTypes[GetSelectedContent(CompressionCombo)];

            return new UserScanSettings(
                outputvalue,
                sourcevalue,
                pagesizevalue,
                ScanAdfOption.Simplex,
                resvalue,
                ScanFileType.Pdf,
                compressvalue,
                "Scan");
        }
        
        private void ComboSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // AddedItems[0] is the newly selected item. The sender is compared by reference to
            // decide which setting to store.
            var item = ((ComboBoxItem)e.AddedItems[0]).Content as string;
            if (item == null) return;
            if (sender == OutputTypeCombo) {
                OutputType = item;
            } else if (sender == PageSizeCombo) {
                PageSize = item;
            } else if (sender == SourceCombo) {
                Source = item;
            } else if (sender == ResolutionCombo) {
                Resolution = item;
            } else if (sender == CompressionCombo) {
                Compression = item;
            }
        }
    }
}
