// Stand-in for Windows.Storage pickers and access lists, and file moves: pickers answer as a user accepting their suggestion would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using Windows.Foundation;

namespace Windows.Storage
{
    public sealed partial class StorageFile
    {
        /// <summary>Copies this file over fileToReplace.</summary>
        public IAsyncAction CopyAndReplaceAsync(IStorageFile fileToReplace) => AsyncInfo.Now(() => File.Copy(Path, fileToReplace.Path, true));

        /// <summary>Moves this file over fileToReplace.</summary>
        public IAsyncAction MoveAndReplaceAsync(IStorageFile fileToReplace) => AsyncInfo.Now(() => File.Move(Path, fileToReplace.Path, true));
    }
}

namespace Windows.Storage.AccessCache
{
    public static partial class StorageApplicationPermissions
    {
        /// <summary>
        /// Unlike the Windows list, which keeps a reference to the item itself, this stub stores
        /// only the item's path as text in a JSON file under the per-user app data folder. A token
        /// therefore resolves to whatever sits at that path later, and nothing follows the item if
        /// it is moved or renamed.
        /// </summary>
        public static StorageItemAccessList FutureAccessList { get; } = new StorageItemAccessList("futureaccess.json");
    }

    /// <summary>Token to path, kept in a file in the per-user app data folder.</summary>
    public sealed partial class StorageItemAccessList
    {
        readonly string _name;
        internal StorageItemAccessList(string name) { _name = name; }

        string File => Path.Combine(UserRoot.AppData, _name);

        Dictionary<string, string> Read() => global::System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(global::System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        void Write(Dictionary<string, string> map)
        {
            Directory.CreateDirectory(UserRoot.AppData);
            global::System.IO.File.WriteAllText(File, JsonSerializer.Serialize(map));
        }

        public void AddOrReplace(string token, IStorageItem file)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));
            var map = Read();
            map[token] = file.Path;
            Write(map);
        }

        public bool ContainsItem(string token) => Read().ContainsKey(token);

        public void Remove(string token)
        {
            var map = Read();
            if (map.Remove(token)) Write(map);
        }

        public IAsyncOperation<StorageFolder> GetFolderAsync(string token) => StorageFolder.GetFolderFromPathAsync(PathOf(token));
        public IAsyncOperation<StorageFile> GetFileAsync(string token) => StorageFile.GetFileFromPathAsync(PathOf(token));

        string PathOf(string token) => Read().TryGetValue(token, out var p) ? p : throw new ArgumentException("No item for token " + token);
    }
}

namespace Windows.Storage.Pickers
{
    public enum PickerLocationId { DocumentsLibrary = 0, ComputerFolder = 1, Desktop = 2, Downloads = 3, HomeGroup = 4, MusicLibrary = 5, PicturesLibrary = 6, VideosLibrary = 7, Objects3D = 8, Unspecified = 9 }
    public enum PickerViewMode { List = 0, Thumbnail = 1 }

    static partial class Picker
    {
        /// <summary>The folder a picker opens at: the pictures library for PicturesLibrary, else the documents library.</summary>
        internal static StorageFolder Start(PickerLocationId id) => id == PickerLocationId.PicturesLibrary ? KnownFolders.PicturesLibrary : KnownFolders.DocumentsLibrary;
    }

    /// <summary>Picks the folder it opens at.</summary>
    public sealed partial class FolderPicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }
        public string CommitButtonText { get; set; }
        public PickerViewMode ViewMode { get; set; }
        public IList<string> FileTypeFilter { get; } = new List<string>();
        public string SettingsIdentifier { get; set; }

        /// <summary>
        /// No dialog is shown in this stub: the picker returns its start folder at once. The
        /// Windows picker lets the user choose and gives null when they cancel, so a caller's
        /// cancel path never runs here.
        /// </summary>
        public IAsyncOperation<StorageFolder> PickSingleFolderAsync() => AsyncInfo.Now(() => Picker.Start(SuggestedStartLocation));
    }

    /// <summary>Picks the suggested name, with the default (or first offered) extension, in the folder it opens at; an existing file is replaced.</summary>
    public sealed partial class FileSavePicker
    {
        public PickerLocationId SuggestedStartLocation { get; set; }
        public string SuggestedFileName { get; set; }
        public string DefaultFileExtension { get; set; }
        public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();
        public string CommitButtonText { get; set; }
        public string SettingsIdentifier { get; set; }

        /// <summary>
        /// No dialog is shown here either. The result is never null, and the file is created or
        /// emptied in the start folder before the call returns. The Windows picker waits for the
        /// user and gives null on cancel.
        /// </summary>
        public IAsyncOperation<StorageFile> PickSaveFileAsync()
        {
            string ext = DefaultFileExtension ?? FileTypeChoices.Values.SelectMany(v => v).FirstOrDefault() ?? "";
            string name = string.IsNullOrEmpty(SuggestedFileName) ? "Untitled" : SuggestedFileName;
            if (!name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) name += ext;
            return Picker.Start(SuggestedStartLocation).CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
        }
    }
}
