// AppPreferences.cs

using System;
using GalvoLio.Utils;
using System.Runtime.CompilerServices;

// Windows classes:
using Windows.Storage;
using Windows.Storage.AccessCache;

using GalvoLio.ViewModels;

namespace GalvoLio.DataModel
{
	/// <summary>
	/// Bindable application preferences. Each boolean and base filename is read from LocalSettings
	/// once, when the object is built, and written back whenever its property is set. The two
	/// default folders are kept in the FutureAccessList instead. Captions are loaded from the
	/// string resource loader.
	/// </summary>
	public class AppPreferences : ViewModelBase
	{
		string _docBaseFilename;
		/// <summary>
		/// Caption shown with the document filename field. SetDocFilenameValid switches it between
		/// the normal caption and the invalid-characters caption.
		/// </summary>
		string _docBaseFilenameCaption;

		string _photoBaseFilename;
		string _photoBaseFilenameCaption;

		/// <summary>
		/// Filled asynchronously by InitDefaultFolders, so both folders are null for a short time
		/// after construction.
		/// </summary>
		StorageFolder _defaultDocFolder;
		StorageFolder _defaultPhotoFolder;

		/// <summary>
		/// Field initializers run before the constructor body, so InitialBool has to be static. The
		/// key must equal the property name, because SetPropertyAndUpdateAppData saves under the
		/// caller's member name.
		/// </summary>
		private bool _WSScanOnly = InitialBool("WSScanOnly", false);

		private readonly StringResourceLoader _loader;  // String loader or preference captions
		private readonly string _invalidFilenameCaption; // Filename field caption for invalid chars
		private readonly string _photoFilenameValidCaption;
		private readonly string _docFilenameValidCaption;

		public AppPreferences(StringResourceLoader loader)
			: base(null)
		{
			_loader = loader;

			// Both fields get the same string so that SetDocFilenameValid(true) can restore the
			// caption after an invalid-characters message.
			_docBaseFilenameCaption = _docFilenameValidCaption = _loader.LoadString("DefaultDocFilenameCaption");
			// "DocBaseFilename" matches the property name that the setter saves under. "DocScan"
			// is a resource key whose loaded text is the default, not the filename itself.
			_docBaseFilename = LoadStringWithDefault("DocBaseFilename", "DocScan");

			_photoBaseFilenameCaption = _photoFilenameValidCaption = _loader.LoadString("DefaultPhotoFilenameCaption");
			_photoBaseFilename = LoadStringWithDefault("PhotoBaseFilename", "PhotoScan");

			_invalidFilenameCaption = _loader.LoadString("InvalidFilenameCaption");

			// Get default folders and check for null objects:
			InitDefaultFolders();
		}

		/// <summary>
		/// Async void: the constructor returns before the folders are loaded, so the folder
		/// properties can briefly read null; their change is raised once loaded. The photo folder
		/// falls back to the pictures library; the doc folder stays null when none was saved or
		/// the saved one cannot be opened.
		/// </summary>
		private async void InitDefaultFolders()
		{
			try
			{
				// GetFolderAsync can throw if the saved entry can no longer be opened. The empty
				// catch then leaves the field at its current value, which is null at startup.
				if (StorageApplicationPermissions.FutureAccessList.ContainsItem("DefaultDocFolder"))
					this._defaultDocFolder = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync("DefaultDocFolder");
				else
					this._defaultDocFolder = null;
			}
			catch (Exception) { }

			try
			{
				// If this throws, _defaultPhotoFolder stays null. The DefaultPhotoFolder getter
				// then falls back to the pictures library.
				if (StorageApplicationPermissions.FutureAccessList.ContainsItem("DefaultPhotoFolder"))
					this._defaultPhotoFolder = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync("DefaultPhotoFolder"); 
				else
					this._defaultPhotoFolder = KnownFolders.PicturesLibrary;
			}
			catch (Exception) { }

			// Raised only after both loads have finished, so bindings that read null during
			// construction refresh with the loaded folders.
			OnPropertyChanged("DefaultDocFolder");
			OnPropertyChanged("DefaultPhotoFolder");
		}

		/// <summary>
		/// Returns the default when the key is absent. A stored value that is not a bool makes the
		/// cast throw.
		/// </summary>
		static bool InitialBool(string key, bool defaultValue)
		{
			var settings = ApplicationData.Current.LocalSettings;
			if (!settings.Values.ContainsKey(key))
				return defaultValue;
			return (bool) settings.Values[key];
		}

		/// <summary>
		/// Creates or overwrites the entry. T must be a type LocalSettings can store; this class
		/// passes bools and strings.
		/// </summary>
		static void UpdateAppData<T>(string appDataKey, T value)
		{
			var settings = ApplicationData.Current.LocalSettings;
			settings.Values[appDataKey] = value;
		}

		/// <summary>
		/// The second argument is a resource key. When nothing is saved, the returned text is the
		/// loaded resource, not the key itself.
		/// </summary>
		private string LoadStringWithDefault(string appDataKey, string defaultResourceKey)
		{
			var settings = ApplicationData.Current.LocalSettings;
			if (!settings.Values.ContainsKey(appDataKey))
				return _loader.LoadString(defaultResourceKey);
			return (string)settings.Values[appDataKey];
		}

		/// <summary>
		/// The calling property's name becomes the LocalSettings key. For example, the
		/// RemoveAfterSave setter writes "RemoveAfterSave", which InitialBool reads back on the
		/// next start. Renaming a property therefore orphans its saved value. Equal values return
		/// early, with no write and no event.
		/// </summary>
		private void SetPropertyAndUpdateAppData<T>(ref T storage, T newValue,
			[CallerMemberName] String propName = null)
		{

			if (Equals(storage, newValue))
				return;

			storage = newValue;

			if (!string.IsNullOrEmpty(propName))
			{
				UpdateAppData(propName, newValue);
				OnPropertyChanged(propName);
			}
		}

		/// <summary>
		/// Returns true only when the value actually changed. The folder setters rely on this to
		/// skip the FutureAccessList update. Nothing is persisted here.
		/// </summary>
		private bool SetProperty<T>(ref T storage, T newValue,
			[CallerMemberName] String propName = null)
		{
			if (Equals(storage, newValue))
				return false;

			storage = newValue;
			if (!string.IsNullOrEmpty(propName))
				OnPropertyChanged(propName);

			return true;
		}

		/// <summary>
		/// Defaults to true when no value has been saved yet.
		/// </summary>
		private bool _removeAfterSave = InitialBool("RemoveAfterSave", true);
		public bool RemoveAfterSave
		{
			get { return _removeAfterSave; }
			set { SetPropertyAndUpdateAppData(ref _removeAfterSave, value); }
		}

		public string RemoveAfterSaveText
		{
			get
			{
				// Loaded from resources on every read, with nothing cached.
				return _loader.LoadString("RemoveImagesAfterSave");
			}
		}

		private bool _showUnsavedItemsPrompt = InitialBool("ShowUnsavedItemsPrompt", true);
		public bool ShowUnsavedItemsPrompt
		{
			get { return _showUnsavedItemsPrompt; }
			set { SetPropertyAndUpdateAppData(ref _showUnsavedItemsPrompt, value); }
		}

		public string ShowUnsavedItemsPromptText
		{
			get
			{
				return _loader.LoadString("ShowUnsavedItemsPrompt");
			}
		}

		//New ScanApp preferences:
		public bool WSScanOnly
		{
			get { return _WSScanOnly; }
			set { SetPropertyAndUpdateAppData(ref _WSScanOnly, value); }
		}

		private bool _alwaysPromptOnFileSave = InitialBool("AlwaysPromptOnFileSave", true);
		public bool AlwaysPromptOnFileSave
		{
			get { return _alwaysPromptOnFileSave; }
			set { SetPropertyAndUpdateAppData(ref _alwaysPromptOnFileSave, value); }
		}

		public string AlwaysPromptOnFileSaveText
		{
			get
			{
				return _loader.LoadString("AlwaysPromptOnFileSave");
			}
		}

		public string FolderButtonCaption { get { return _loader.LoadString("FolderButtonCaption"); } }

		public string DocPreferenceGroupCaption { get { return _loader.LoadString("DocPreferenceGroupCaption"); } }
		public string DefaultDocFolderCaption { get { return _loader.LoadString("DefaultDocFolderCaption"); } }

		public Windows.Storage.StorageFolder DefaultDocFolder
		{
			get { return _defaultDocFolder; }
			set
			{
				// Saved under the same token that InitDefaultFolders reads, so the chosen folder
				// is restored on the next start.
				if (SetProperty(ref _defaultDocFolder, value))
					StorageApplicationPermissions.FutureAccessList.AddOrReplace("DefaultDocFolder", _defaultDocFolder);
			}
		}

		public string PhotoPreferenceGroupCaption { get { return _loader.LoadString("PhotoPreferenceGroupCaption"); } }
		public string DefaultPhotoFolderCaption { get { return _loader.LoadString("DefaultPhotoFolderCaption"); } }

		public Windows.Storage.StorageFolder DefaultPhotoFolder
		{
			// Lazily falls back to the pictures library when the folder is null, for example
			// before InitDefaultFolders completes. This assignment raises no change event.
			get { return _defaultPhotoFolder ?? (_defaultPhotoFolder = KnownFolders.PicturesLibrary); }
			set
			{
				if (SetProperty(ref _defaultPhotoFolder, value))
					StorageApplicationPermissions.FutureAccessList.AddOrReplace("DefaultPhotoFolder", _defaultPhotoFolder);
			}
		}

		/// <summary>
		/// For example, false shows the shared invalid-characters caption and true restores the
		/// caption loaded in the constructor. Each change raises PhotoBaseFilenameText.
		/// </summary>
		public void SetPhotoFilenameValid(bool valid)
		{
			this.PhotoBaseFilenameText = valid ? _photoFilenameValidCaption : _invalidFilenameCaption;
		}

		public string PhotoBaseFilenameText
		{
			get { return _photoBaseFilenameCaption; }
			// Only notifies and does not persist, since the caption is display state.
			set { SetProperty(ref _photoBaseFilenameCaption, value); }
		}

		public string PhotoBaseFilename
		{
			get { return _photoBaseFilename; }
			// Saved under "PhotoBaseFilename", the key the constructor reads. The value is not
			// validated here; the caller reports validity through SetPhotoFilenameValid.
			set { SetPropertyAndUpdateAppData(ref _photoBaseFilename, value); }
		}

		public void SetDocFilenameValid(bool valid)
		{
			this.DocBaseFilenameText = valid ? _docFilenameValidCaption : _invalidFilenameCaption;
		}

		public string DocBaseFilenameText
		{
			get { return _docBaseFilenameCaption; }
			set { SetProperty(ref _docBaseFilenameCaption, value); }
		}

		public string DocBaseFilename
		{
			get { return _docBaseFilename; }
			set { SetPropertyAndUpdateAppData(ref _docBaseFilename, value); }
		}
	}
} // GalvoLio.DataModel
