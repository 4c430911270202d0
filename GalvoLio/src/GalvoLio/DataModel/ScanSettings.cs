/*
 * Abstract base for bindable scan-setting view models. Each enum setting is held as a tuple of the
 * enum value and its display text. Settings are persisted in LocalSettings under a key built from
 * the context id, the runtime class name and the property name, so each subclass and context keeps
 * separate values. Setters go through SetPropertyTuple or SetPropertyValue, which raise the change
 * and write the cache; GetCachedTuple and GetCachedValue read values back and match them against
 * the option lists from ScanSettingsModel. Changing Source swaps the resolution list and clamps
 * Resolution to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

// Windows classes:
using Windows.Storage;

using GalvoLio.ViewModels;
using GalvoLio.Utils;

namespace GalvoLio.DataModel
{
	public abstract class ScanSettings : ViewModelBase
	{
		private Int32 resolution;
		private Tuple<ScanPreset, String> _preset;
		private Tuple<ScanDataType, String> dataType;
		private Tuple<ScanSource, String> source;
		private Tuple<ScanPageSize, String> pageSize;
		private Tuple<ScanAdfOption, String> adfOption;
		private Tuple<ScanCompression, String> compression;
		private Tuple<ScanFileType, String> fileType;

		/// <summary>
		/// First part of every cache key; empty unless the subclass passes a context id.
		/// </summary>
		protected string _baseSettingsContext = "";

		protected StringResourceLoader _loader;  // String loader

		protected ScanSettings(StringResourceLoader loader, string settingsContextId = "")
			: base(null)
		{
			_loader = loader;
			_baseSettingsContext = settingsContextId;
			// Restores Preset from the cache. Setting it through the property writes it straight
			// back and raises the change. GetType() already returns the runtime subclass here, so
			// the key uses the subclass name.
			this.Preset = GetCachedTuple("Preset", ScanSettingsModel.GetPresetCollection(loader), ScanPreset.Photo);
		}

		private string CacheKey(string propName)
		{
			// For example, context "Main", class Foo and property "Resolution" give
			// "Main-Foo-Resolution". An empty context gives "-Foo-Resolution".
			return String.Format("{0}-{1}-{2}", _baseSettingsContext, this.GetType().Name, propName);
		}

		public UserScanSettings UserScanSettings
		{
			get
			{
				// Reads Item1 of every tuple, so all tuple settings must be set before this
				// property is read. Each read builds a new snapshot.
				return new UserScanSettings(this.DataType.Item1, this.Source.Item1, this.PageSize.Item1, this.AdfOption.Item1, this.Resolution, this.FileType.Item1, this.Compression.Item1, this.Preset.Item1);
			}
		}

		#region Setting Manipulation and Caching

		/// <summary>
		/// The cached string is compared with Item1.ToString(). If there are zero or several
		/// matches, the result is collection[0], not defvalue; defvalue only stands in for a
		/// missing cache entry. An empty collection makes the indexer throw.
		/// </summary>
		protected Tuple<T,U> GetCachedTuple<T,U>(String propertyName, IList<Tuple<T, U>> collection, T defvalue)
		{
			var val = GetCachedValue<String>(propertyName, defvalue.ToString());
			var t = collection.Where(item => item.Item1.ToString().Equals(val));
			if (t.Count() != 1)
				return collection[0];
			return t.First();
		}

		/// <summary>
		/// Same matching as GetCachedTuple, but compares whole items, such as resolutions, by
		/// ToString().
		/// </summary>
		protected T GetCachedValue<T>(String propertyName, IList<T> collection, T defvalue)
		{
			var val = GetCachedValue<String>(propertyName, defvalue.ToString());
			var t = collection.Where(item => item.ToString().Equals(val));
			if (t.Count() != 1)
				return collection[0];
			return t.First();
		}

		/// <summary>
		/// Any failure, including a stored value that does not cast to T, yields defvalue.
		/// WriteCache stores strings only, so these reads use T = String.
		/// </summary>
		protected T GetCachedValue<T>(String propertyName, T defvalue)
		{
			var key = this.CacheKey(propertyName);
			T returnValue;
			try
			{
				var settings = Windows.Storage.ApplicationData.Current.LocalSettings;
				returnValue = settings.Values.ContainsKey(key) ? (T)settings.Values[key] : defvalue;
			}
			catch (System.Exception)
			{
				returnValue = defvalue;
			}

			return returnValue;
		}

		/// <summary>
		/// Returns false on failure instead of throwing. The in-memory value stays updated either
		/// way.
		/// </summary>
		protected Boolean WriteCache(String propertyName, String value)
		{
			var key = this.CacheKey(propertyName);
			try
			{
				var settings = Windows.Storage.ApplicationData.Current.LocalSettings;
				settings.Values[key] = value;
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The field is set and the event raised before the cache write, so the return value is
		/// true only when the value changed and was saved. Saving Item1.ToString() is what
		/// GetCachedTuple later matches against.
		/// </summary>
		protected bool SetPropertyTuple<T,U>(ref Tuple<T,U> storage, Tuple<T,U> value, [CallerMemberName] String propertyName = null)
		{
			if (Equals(storage, value))
				return false;

			storage = value;
			this.OnPropertyChanged(propertyName);
			return WriteCache(propertyName, value.Item1.ToString());
		}

		protected bool SetPropertyValue<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
		{
			if (Equals(storage, value))
				return false;

			storage = value;
			this.OnPropertyChanged(propertyName);
			return WriteCache(propertyName, value.ToString());
		}

		#endregion Setting Manipulation and Caching

		// Lists used by PickerDialogBox:

		public IList<Tuple<ScanDataType, String>> DataTypeCollection { get { return ScanSettingsModel.GetDataTypeCollection(_loader); } }
		public IList<Tuple<ScanSource, String>> SourceCollection { get { return ScanSettingsModel.GetSourceCollection(_loader); } }
		public IList<Tuple<ScanPageSize, String>> PageSizeCollection { get { return ScanSettingsModel.GetPageSizeCollection(_loader); } }
		public IList<Tuple<ScanAdfOption, String>> AdfOptionCollection { get { return ScanSettingsModel.GetAdfOptionCollection(_loader); } }

		private IList<Int32> _resolutionCollection;
		/// <summary>
		/// Only the Source setter assigns this; each assignment raises its change.
		/// </summary>
		public IList<Int32> ResolutionCollection { get { return _resolutionCollection; } private set { SetPropertyValue(ref _resolutionCollection, value); } }

		public virtual IList<Tuple<ScanFileType, String>> FileTypeCollection { get { return ScanSettingsModel.GetFileTypeCollection(_loader); } }
		public IList<Tuple<ScanCompression, String>> CompressionCollection { get { return ScanSettingsModel.GetCompressionCollection(_loader);  } }
		public IList<Tuple<ScanPreset, String>> PresetCollection { get { return ScanSettingsModel.GetPresetCollection(_loader); } }

		/// <summary>
		/// Resolution of the scanned file
		/// </summary>
		public Int32 Resolution
		{
			get
			{
				return this.resolution;
			}
			set
			{
				this.SetPropertyValue(ref this.resolution, value);
			}
		}

		/// <summary>
		/// Type of data of the scanned file
		/// </summary>
		public Tuple<ScanDataType, String> DataType
		{
			get
			{
				return this.dataType;
			}
			set
			{
				this.SetPropertyTuple(ref this.dataType, value);
			}
		}

		/// <summary>
		/// Source of the scanned image, ADF vs flatbed (glass)
		/// </summary>
		public Tuple<ScanSource, String> Source
		{
			get
			{
				return this.source;
			}
			set
			{
				// Value must not be null, since Equals is called on it. Nothing happens when the
				// source is unchanged.
				if (!value.Equals(this.source))
				{
					// AdfIfLoaded selects the ADF resolution list; any other source selects the
					// glass list.
					ResolutionCollection = (value.Item1 == ScanSource.AdfIfLoaded) ? ScanSettingsModel.AdfResolutionCollection : ScanSettingsModel.GlassResolutionCollection;
					this.SetPropertyTuple(ref this.source, value);
					// Clamps against the new source's list maximum and saves the clamped resolution;
					// the event is also raised by hand, as the list changed even when the value did not.
					this.Resolution = Math.Min(ResolutionCollection.Max(), this.resolution);
					this.OnPropertyChanged(() => this.Resolution);
				}
			}
		}

		public Tuple<ScanPageSize, String> PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				this.SetPropertyTuple(ref this.pageSize, value);
			}
		}

		public Tuple<ScanAdfOption, String> AdfOption
		{
			get
			{
				return adfOption;
			}
			set
			{
				this.SetPropertyTuple(ref this.adfOption, value);
			}
		}

		public Tuple<ScanCompression, String> Compression
		{
			get
			{
				return compression;
			}
			set
			{
				this.SetPropertyTuple(ref this.compression, value);
			}
		}
		public Tuple<ScanFileType, String> FileType
		{
			get
			{
				return fileType;
			}
			set
			{
				this.SetPropertyTuple(ref this.fileType, value);
			}
		}

		public Tuple<ScanPreset,String> Preset
		{
			get { return _preset; }
			set { SetPropertyTuple(ref _preset, value); }
		}

		/// <summary>
		/// Starts false, so the advanced view is shown until IsNormalView is set.
		/// </summary>
		private bool _normal;

		public bool IsAdvancedView
		{
			get { return !_normal; }
			set
			{
				// Forwards to IsNormalView, so one field backs both properties and both events
				// come from one place.
				this.IsNormalView = !value;
			}
		}

		public bool IsNormalView
		{
			get { return _normal; }
			set
			{
				if (Equals(_normal, value))
					return;

				_normal = value;
				// Both names are raised because flipping the single field changes both views.
				OnPropertyChanged(() => this.IsAdvancedView);
				OnPropChanged("IsNormalView");
			}
		}

		private bool _settingChanged = false;
		/// <summary>
		/// Kept in memory only; unlike the settings above, it is not written to the cache.
		/// </summary>
		public bool SettingChanged
		{
			get { return _settingChanged; }
			set
			{
				if (Equals(_settingChanged, value))
					return;

				_settingChanged = value;
				OnPropChanged("SettingChanged");
			}
		}

		/// <summary>
		/// Labels are loaded from resources on every read.
		/// </summary>
		public string DataTypeString { get { return _loader.LoadString("DataType.Text"); } }
		public string PageSizeString { get { return _loader.LoadString("PageSize.Text"); } }
		public string SourceString { get { return _loader.LoadString("Source.Text"); } }
		public string FileTypeString { get { return _loader.LoadString("FileType.Text"); } }
		public string ResolutionString { get { return _loader.LoadString("Resolution.Text"); } }
		public string CompressionString { get { return _loader.LoadString("Compression.Text"); } }
		public string PresetString { get { return _loader.LoadString("Preset.Text"); } } 
		public string DuplexScanString { get { return _loader.LoadString("DuplexScan.Text"); } }
	}

}
