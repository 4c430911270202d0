using System;
using System.Runtime.CompilerServices;
using Windows.Storage;
using GalvoLio.Utils;
using GalvoLio.ViewModels;
using Windows.Storage.AccessCache;

namespace GalvoLio.Data {
    /// <summary>
    /// Class to facilitate data-binding of AppPreferences UI
    /// </summary>
    public class AppPreferences : ViewModelBase {
        /// <summary>
        /// either the current filename, or an error
        /// </summary>
        private string _docBaseFilename;
        /// <summary>
        /// The caption to apply to the current filename
        /// </summary>
        private string _docBaseFilenameCaption;
        /// <summary>
        /// either the current filename, or an error
        /// </summary>
        private string _photoBaseFilename;
        /// <summary>
        /// The caption to apply to the current filename
        /// </summary>
        private string _photoBaseFilenameCaption;
        /// <summary>
        /// Both folders are filled in by an async void initializer, so they can still be null right
        /// after the constructor returns; the photo getter covers that case itself.
        /// </summary>
        private StorageFolder _defaultDocFolder;
        private StorageFolder _defaultPhotoFolder;
        private readonly StringResourceLoader _loader;
        /// <summary>
        /// The three captions are fixed at construction; the base filename text switches between
        /// them through SetDocFilenameValid and SetPhotoFilenameValid.
        /// </summary>
        private readonly string _invalidFilenameCaption;
        private readonly string _photoFilenameValidCaption;
        private readonly string _docFilenameValidCaption;

        /// <summary>
        /// create a new app preferences instance, loading persisted preferences if found.
        /// </summary>
        /// <param name="loader">StringResourceLoader, for captions</param>
        public AppPreferences(StringResourceLoader loader) {
            _loader = loader;

            // prepare Document filename fields
            _docBaseFilenameCaption = _docFilenameValidCaption = _loader.LoadString("DefaultDocFilenameCaption", true);
            // A stored base filename wins over the localized default resource string.
            _docBaseFilename = LoadStringWithDefault("DocBaseFilename", "DefaultDocBaseFilename");

            // prepare Photo filename fields
            _photoBaseFilenameCaption = _photoFilenameValidCaption = _loader.LoadString("DefaultPhotoFilenameCaption", true);
            _photoBaseFilename = LoadStringWithDefault("PhotoBaseFilename", "DefaultPhotoBaseFilename");

            // This is loaded after the filename fields, but nothing reads it until a
            // SetXxxFilenameValid call.
            _invalidFilenameCaption = _loader.LoadString("InvalidFilenameCaption", true);

            // initialize default folders
            InitDefaultFolders();
        }

        /// <summary>
        /// Async initializer. Tries to load the previously chosen folders for the 
        /// next time this app is used. If it can't load them, the document folder
        /// is left unset and the photo folder defaults to the Pictures library.
        /// Their change is raised once loaded.
        /// </summary>
        private async void InitDefaultFolders() {
            // Folders are kept in the FutureAccessList instead of LocalSettings, so access to a
            // folder the user picked carries over to later runs.
            try {
                _defaultDocFolder = StorageApplicationPermissions.FutureAccessList.ContainsItem("DefaultDocFolder")
                                        ? await StorageApplicationPermissions.FutureAccessList.GetFolderAsync("DefaultDocFolder")
                                        : null;
            } catch (Exception) { }

            // The doc folder has no fallback and stays null when nothing was stored, while the
            // photo folder falls back to the Pictures library (through its getter when the saved
            // one cannot be opened).
            try {
                _defaultPhotoFolder = StorageApplicationPermissions.FutureAccessList.ContainsItem("DefaultPhotoFolder")
                                        ? await StorageApplicationPermissions.FutureAccessList.GetFolderAsync("DefaultPhotoFolder")
                                        : KnownFolders.PicturesLibrary;
            } catch (Exception) { }

            OnPropertyChanged("DefaultDocFolder");
            OnPropertyChanged("DefaultPhotoFolder");
        }


        /// <summary>
        /// Helper for initializing bool members - returns a default if AppData is not found.
        /// </summary>
        /// <param name="key">the app data key</param>
        /// <param name="defaultValue">the default value</param>
        /// <returns>the stored or default value</returns>
        private static bool InitialBool(string key, bool defaultValue) {
            var appData = ApplicationData.Current.LocalSettings;
            // A stored value that is not a bool makes this cast throw, and nothing here catches
            // it.
            return appData.Values.ContainsKey(key) ? (bool)appData.Values[key] : defaultValue;
        }

        /// <summary>
        /// LocalSettings can only hold Windows Runtime value types, so T has to be something like
        /// bool or string.
        /// </summary>
        private static void UpdateAppData<T>(string appDataKey, T value) {
            ApplicationData.Current.LocalSettings.Values[appDataKey] = value;
        }

        /// <summary>
        /// Helper for initializing default filenames. load the string if no filename is found.
        /// </summary>
        /// <param name="appDataKey">The key to look in APPD</param>
        /// <param name="defaultResourceKey">The key to use to look up the resource</param>
        /// <returns></returns>
        private string LoadStringWithDefault(string appDataKey, string defaultResourceKey) {
            var appData = ApplicationData.Current.LocalSettings;
            // A stored value that is not a string makes this cast throw.
            return appData.Values.ContainsKey(appDataKey) ? (string)appData.Values[appDataKey] : _loader.LoadString(defaultResourceKey, true);
        }

        /// <summary>
        /// The persisted key is the calling property's name, so renaming a property orphans its
        /// saved value and it falls back to the default.
        /// </summary>
        private void SetPropertyAndUpdateAppData<T>(ref T storage, T newValue,
            [CallerMemberName] string propName = null) {
            // An unchanged value returns early, so there is no write to storage and no change
            // notification.
            if (Equals(storage, newValue)) { return; }

            // this could be enhanced by adding before/after events...
            storage = newValue;

            // `propName` will be injected by the compiler, as the name of the member calling into here
            if (string.IsNullOrEmpty(propName)) { return; }

            // keep AppData up to date
            UpdateAppData(propName, newValue);

            OnPropertyChanged(propName);
        }

        /// <summary>
        /// Changes and notifies but never persists; used for captions and for folders, which
        /// persist separately.
        /// </summary>
        bool SetProperty<T>(ref T storage, T newValue,
            [CallerMemberName] string propName = null) {
            if (Equals(storage, newValue)) {
                return false;
            }

            // this could be enhanced by adding before/after events...
            storage = newValue;

            // `propName` will be injected by the compiler, as the name of the member calling into here
            if (!string.IsNullOrEmpty(propName)) {
                // Listeners are told only about real changes; the true result lets callers do
                // extra work, such as updating the access list.
                OnPropertyChanged(propName);
            }
            return true;
        }


        #region General Preferences
        /// <summary>
        /// These field initializers run before the constructor body, so stored values are read in
        /// as soon as the object exists. Each key matches the property name that
        /// SetPropertyAndUpdateAppData uses when writing.
        /// </summary>
        private bool _WSScanOnly = InitialBool("WSScanOnly", false);
        private bool _removeAfterSave = InitialBool("RemoveAfterSave", true);
        private bool _showUnsavedItemsPrompt = InitialBool("ShowUnsavedItemsPrompt", true);
        private bool _alwaysPromptOnFileSave = InitialBool("AlwaysPromptOnFileSave", true);

        public bool RemoveAfterSave {
            get { return _removeAfterSave; }
            set {
                SetPropertyAndUpdateAppData(ref _removeAfterSave, value);
            }
        }

        public string RemoveAfterSaveText {
            get { return _loader.LoadString("RemoveImagesAfterSave", true); }
        }

        public bool ShowUnsavedItemsPrompt {
            get { return _showUnsavedItemsPrompt; }
            set {
                SetPropertyAndUpdateAppData(ref _showUnsavedItemsPrompt, value);
            }
        }

        public string ShowUnsavedItemsPromptText {
            get { return _loader.LoadString("ShowUnsavedItemsPrompt", true); }
        }

        public bool WSScanOnly {
            get { return _WSScanOnly; }
            set {
                SetPropertyAndUpdateAppData(ref _WSScanOnly, value);
            }
        }

        public bool AlwaysPromptOnFileSave {
            get { return _alwaysPromptOnFileSave; }
            set {
                SetPropertyAndUpdateAppData(ref _alwaysPromptOnFileSave, value);
            }
        }

        public string AlwaysPromptOnFileSaveText {
            get { return _loader.LoadString("AlwaysPromptOnFileSave", true); }
        }

        public string FolderButtonCaption {
            get { return _loader.LoadString("FolderButtonCaption", true); }
        }

        #endregion

        #region Doc Preferences

        public string DocPreferenceGroupCaption {
            get { return _loader.LoadString("DocPreferenceGroupCaption", true); }
        }

        public string DefaultDocFolderCaption {
            get { return _loader.LoadString("DefaultDocFolderCaption", true); }
        }

        public StorageFolder DefaultDocFolder {
            get { return _defaultDocFolder; }
            set {
                if (SetProperty(ref _defaultDocFolder, value)) {
                    // Only a changed folder is written; a null value would reach AddOrReplace
                    // unchanged.
                    StorageApplicationPermissions.FutureAccessList.AddOrReplace("DefaultDocFolder", _defaultDocFolder);
                }
            }
        }

        #endregion

        #region Photo Preferences

        /// <summary>
        ///  group header caption for default photo folder
        /// </summary>
        public string PhotoPreferenceGroupCaption {
            get { return _loader.LoadString("PhotoPreferenceGroupCaption", true); }
        }

        /// <summary>
        /// Header Caption for default photo folder
        /// </summary>
        public string DefaultPhotoFolderCaption {
            get { return _loader.LoadString("DefaultPhotoFolderCaption", true); }
        }

        public StorageFolder DefaultPhotoFolder {
            get {
                // lazy-load default folder, if it is not already set
                return _defaultPhotoFolder ?? (_defaultPhotoFolder = KnownFolders.PicturesLibrary);
            }
            set {
                if (SetProperty(ref _defaultPhotoFolder, value)) {
                    StorageApplicationPermissions.FutureAccessList.AddOrReplace("DefaultPhotoFolder", _defaultPhotoFolder);
                }
            }
        }

        public void SetPhotoFilenameValid(bool valid) {
            // Only the caption changes here; PhotoBaseFilename stays as it is whether or not it is
            // valid.
            PhotoBaseFilenameText = valid ? _photoFilenameValidCaption : _invalidFilenameCaption;
        }

        public string PhotoBaseFilenameText {
            get { return _photoBaseFilenameCaption; }
            set { SetProperty(ref _photoBaseFilenameCaption, value); }
        }

        /// <summary>
        /// base filename for default photo folder
        /// </summary>
        public string PhotoBaseFilename {
            get { return _photoBaseFilename; }
            // Persisted under "PhotoBaseFilename", the same key the constructor reads back.
            set { SetPropertyAndUpdateAppData(ref _photoBaseFilename, value); }
        }

        #endregion

        #region Doc setting

        public void SetDocFilenameValid(bool valid) {
            // Only the caption changes; DocBaseFilename is left untouched.
            DocBaseFilenameText = valid ? _docFilenameValidCaption : _invalidFilenameCaption;
        }

        /// <summary>
        /// The actual base filename text, which may be an error message
        /// </summary>
        public string DocBaseFilenameText {
            get { return _docBaseFilenameCaption; }
            set { SetProperty(ref _docBaseFilenameCaption, value); }
        }

        /// <summary>
        /// base filename for default doc folder
        /// </summary>
        public string DocBaseFilename {
            get { return _docBaseFilename; }
            // Persisted under "DocBaseFilename", the same key the constructor reads back.
            set { SetPropertyAndUpdateAppData(ref _docBaseFilename, value); }
        }

        #endregion
    }
}
