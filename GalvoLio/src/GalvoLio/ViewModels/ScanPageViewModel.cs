using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalvoLio.DataModel;
using GalvoLio.Utils;
using Windows.Storage;
using Windows.Storage.Pickers;
using WelreVik;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// View model of ScannedItemsPage (and of FilePickerPage): scans with the selected preset's
    /// settings into the shared scanned items, works on the selected items and saves the items as
    /// the app preferences say.
    /// </summary>
    public class ScanPageViewModel : ViewModelBase
    {
        private Scanner _scanner;
        private string _status;
        private bool _isScanning;

        public ScanPageViewModel(ApplicationState appstate)
            : base(appstate)
        {
            SelectedItems = new ObservableCollection<ScannedItem>();
            ScanCommand = new Command(async () => await Scan());
            CancelCommand = new Command(async () =>
            {
                if (_scanner != null)
                    await _scanner.CancelScan();
            });
            RotateCommand = new Command(async () =>
            {
                foreach (var item in SelectedItems.ToList())
                    await item.Rotate(90);
            });
            DuplicateCommand = new Command(async () => await Duplicate());
            DeleteCommand = new Command(() => Remove(SelectedItems.ToList()));
            SaveCommand = new Command(async () => await Save());
            GoBackCommand = new Command(async () => await GoBack());
        }

        /// <summary>
        /// The items scanned and not yet removed, kept by the application state.
        /// </summary>
        public ObservableCollection<ScannedItem> ScannedItems { get { return _appstate.ScannedItems; } }

        /// <summary>
        /// The selection of the page's item view (kept in step by SynchronizedCollection).
        /// </summary>
        public ObservableCollection<ScannedItem> SelectedItems { get; private set; }

        /// <summary>
        /// The scanner's last status text.
        /// </summary>
        public string Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        public bool IsScanning
        {
            get { return _isScanning; }
            private set
            {
                _isScanning = value;
                OnPropertyChanged(() => IsScanning);
            }
        }

        public Command ScanCommand { get; private set; }
        public Command CancelCommand { get; private set; }
        public Command RotateCommand { get; private set; }
        public Command DuplicateCommand { get; private set; }
        public Command DeleteCommand { get; private set; }
        public Command SaveCommand { get; private set; }
        public Command GoBackCommand { get; private set; }

        private ScanSettings PresetSettings
        {
            get
            {
                return (_appstate.SelectedPreset == ScanPreset.Photo) ? (ScanSettings)_appstate.PhotoScanSettings : _appstate.DocumentScanSettings;
            }
        }

        /// <summary>
        /// Scans on the current device with the selected preset's settings; each page is added to
        /// the scanned items, and the device goes to the front of the recently used ones.
        /// </summary>
        private async Task Scan()
        {
            if (IsScanning || _appstate.DeviceInfo.CurrentDevice == null)
                return;
            IsScanning = true;
            _scanner = new Scanner(_appstate.ApiHelper, _appstate.ResLoader, _appstate.DeviceInfo.CurrentDevice, _appstate.AppPreferences.WSScanOnly);
            _scanner.StatusChanged += (sender, status) => Status = status;
            _scanner.AddItem += async (sender, item) =>
            {
                ScannedItems.Add(item);
                await item.UpdateWidthHeight();
            };
            if (await _scanner.PerformScan(PresetSettings.UserScanSettings, _appstate.SelectedPreset))
                _appstate.DeviceInfo.AddToMRU();
            IsScanning = false;
        }

        private async Task Duplicate()
        {
            foreach (var item in SelectedItems.ToList())
            {
                var copy = await item.Duplicate();
                await copy.UpdateWidthHeight();
                ScannedItems.Insert(ScannedItems.IndexOf(item) + 1, copy);
            }
        }

        /// <summary>
        /// Removes the items and deletes their files.
        /// </summary>
        private void Remove(IList<ScannedItem> items)
        {
            SelectedItems.Clear();
            foreach (var item in items)
            {
                ScannedItems.Remove(item);
                item.Dispose();
            }
        }

        /// <summary>
        /// Saves every item under the preset's base file name, to the preset's folder or where the
        /// user picks (when the preferences say so, or no folder is set): as JPEG files, a PDF file
        /// each or one PDF file of all, as the preset's file type says.
        /// </summary>
        private async Task Save()
        {
            var items = ScannedItems.ToList();
            if (items.Count == 0)
                return;
            bool photo = _appstate.SelectedPreset == ScanPreset.Photo;
            AppPreferences pref = _appstate.AppPreferences;
            StorageFolder folder = photo ? pref.DefaultPhotoFolder : pref.DefaultDocFolder;
            string baseName = photo ? pref.PhotoBaseFilename : pref.DocBaseFilename;
            ScanFileType fileType = PresetSettings.FileType.Item1;
            string extension = (fileType == ScanFileType.Jpg) ? ".jpg" : ".pdf";
            var files = (fileType == ScanFileType.PdfMultiPage) ? new List<List<ScannedItem>> { items } : items.Select(i => new List<ScannedItem> { i }).ToList();
            try
            {
                StorageFile picked = null;
                if (folder == null || pref.AlwaysPromptOnFileSave)
                {
                    var location = photo ? PickerLocationId.PicturesLibrary : PickerLocationId.DocumentsLibrary;
                    if (files.Count == 1)
                    {
                        var picker = new FileSavePicker { SuggestedStartLocation = location, SuggestedFileName = baseName, DefaultFileExtension = extension };
                        picker.FileTypeChoices.Add(extension.Substring(1).ToUpperInvariant(), new List<string> { extension });
                        picked = await picker.PickSaveFileAsync();
                        if (picked == null)
                            return;
                    }
                    else
                    {
                        var picker = new FolderPicker { SuggestedStartLocation = location };
                        picker.FileTypeFilter.Add(extension);
                        folder = await picker.PickSingleFolderAsync();
                        if (folder == null)
                            return;
                    }
                }
                foreach (var fileItems in files)
                {
                    var file = picked ?? await folder.CreateFileAsync(baseName + extension, CreationCollisionOption.GenerateUniqueName);
                    if (fileType == ScanFileType.Jpg)
                    {
                        await (await fileItems[0].GetRenderedFile()).CopyAndReplaceAsync(file);
                    }
                    else
                    {
                        var pdf = new PDFWriter();
                        await pdf.StartFile(file);
                        foreach (var item in fileItems)
                            if (!await pdf.InsertImage(await item.GetRenderedFile()))
                                throw new InvalidOperationException("A page could not be put into " + file.Name);
                        await pdf.EndFile();
                    }
                    foreach (var item in fileItems)
                        item.Saved = true;
                }
            }
            catch (Exception ex)
            {
                Logging.WriteException(ex);
            }
            if (pref.RemoveAfterSave)
                Remove(items.Where(i => i.Saved).ToList());
        }

        /// <summary>
        /// Leaves the page; the items left are removed, after the user agrees when some are unsaved
        /// and the preferences ask for it.
        /// </summary>
        private async Task GoBack()
        {
            if (_appstate.AppPreferences.ShowUnsavedItemsPrompt && ScannedItems.Any(i => !i.Saved))
            {
                bool leave = false;
                var dlg = _appstate.ApiHelper.CreateMessageDialog();
                dlg.Content = _appstate.ResLoader.LoadString("UnsavedItemsPrompt");
                dlg.AddCommand(_appstate.ResLoader.LoadString("DiscardItems"), () => { leave = true; });
                dlg.AddCommand(_appstate.ResLoader.LoadString("Cancel"), () => { });
                dlg.DefaultCommandIndex = 1;
                dlg.CancelCommandIndex = 1;
                await dlg.ShowAsync();
                if (!leave)
                    return;
            }
            Remove(ScannedItems.ToList());
            _appstate.PageNavigator.GoBack();
        }
    }
}
