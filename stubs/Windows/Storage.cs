// Stand-in for Windows.Storage over System.IO: files, folders, known folders and the app's data under one per-user folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum FileAccessMode { Read = 0, ReadWrite = 1 }
    public enum CreationCollisionOption { GenerateUniqueName = 0, ReplaceExisting = 1, FailIfExists = 2, OpenIfExists = 3 }
    public enum NameCollisionOption { GenerateUniqueName = 0, ReplaceExisting = 1, FailIfExists = 2 }
    public enum StorageDeleteOption { Default = 0, PermanentDelete = 1 }

    public partial interface IStorageItem
    {
        string Name { get; }
        string Path { get; }
        IAsyncAction DeleteAsync();
    }

    public partial interface IStorageFile : IStorageItem
    {
        string FileType { get; }
        IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode);
    }

    public partial interface IStorageFolder : IStorageItem
    {
        IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options);
        IAsyncOperation<StorageFile> GetFileAsync(string name);
        IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync();
    }

    public sealed partial class StorageFile : IStorageFile
    {
        internal StorageFile(string path) { Path = global::System.IO.Path.GetFullPath(path); }

        public string Path { get; }
        public string Name => global::System.IO.Path.GetFileName(Path);
        public string DisplayName => global::System.IO.Path.GetFileNameWithoutExtension(Path);
        public string FileType => global::System.IO.Path.GetExtension(Path);

        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path) => AsyncInfo.Now(() =>
        {
            if (!File.Exists(path)) throw new FileNotFoundException("File not found", path);
            return new StorageFile(path);
        });

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode) => AsyncInfo.Now<IRandomAccessStream>(() =>
            new RandomAccessStreamOverStream(new FileStream(Path, FileMode.Open,
                accessMode == FileAccessMode.Read ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete)));

        public IAsyncOperation<IRandomAccessStream> OpenReadAsync() => OpenAsync(FileAccessMode.Read);

        public IAsyncAction DeleteAsync() => DeleteAsync(StorageDeleteOption.Default);
        /// <summary>
        /// The option is ignored in this stub, and the file is always deleted permanently. In
        /// Windows, Default sends the file to the Recycle Bin and only PermanentDelete removes it
        /// outright.
        /// </summary>
        public IAsyncAction DeleteAsync(StorageDeleteOption option) => AsyncInfo.Now(() =>
        {
            if (!File.Exists(Path)) throw new FileNotFoundException("File not found", Path);
            File.Delete(Path);
        });

        public IAsyncOperation<StorageFile> CopyAsync(IStorageFolder destinationFolder) => CopyAsync(destinationFolder, Name);
        public IAsyncOperation<StorageFile> CopyAsync(IStorageFolder destinationFolder, string desiredNewName) =>
            CopyAsync(destinationFolder, desiredNewName, NameCollisionOption.FailIfExists);
        public IAsyncOperation<StorageFile> CopyAsync(IStorageFolder destinationFolder, string desiredNewName, NameCollisionOption option) => AsyncInfo.Now(() =>
        {
            // The cast lines up because NameCollisionOption's three values have the same numbers
            // as the first three of CreationCollisionOption. For example, FailIfExists is 2 in
            // both, so Target throws when the name is taken.
            string target = StorageFolder.Target(destinationFolder.Path, desiredNewName, (CreationCollisionOption)option);
            File.Copy(Path, target, true);
            return new StorageFile(target);
        });
    }

    public sealed partial class StorageFolder : IStorageFolder
    {
        internal StorageFolder(string path) { Path = global::System.IO.Path.GetFullPath(path); }

        public string Path { get; }
        public string Name => global::System.IO.Path.GetFileName(Path);
        public string DisplayName => Name;

        internal static StorageFolder Ensure(string path) { Directory.CreateDirectory(path); return new StorageFolder(path); }

        public static IAsyncOperation<StorageFolder> GetFolderFromPathAsync(string path) => AsyncInfo.Now(() =>
        {
            if (!Directory.Exists(path)) throw new FileNotFoundException("Folder not found", path);
            return new StorageFolder(path);
        });

        /// <summary>The path a new item called name takes in folder under the collision option; throws for FailIfExists.</summary>
        internal static string Target(string folder, string name, CreationCollisionOption option)
        {
            string path = global::System.IO.Path.Combine(folder, name);
            bool exists = File.Exists(path) || Directory.Exists(path);
            if (!exists || option != CreationCollisionOption.GenerateUniqueName)
            {
                if (exists && option == CreationCollisionOption.FailIfExists) throw new IOException("Cannot create a file when that file already exists: " + path);
                return path;
            }
            string stem = global::System.IO.Path.GetFileNameWithoutExtension(name), ext = global::System.IO.Path.GetExtension(name);
            for (int i = 2; ; i++)
            {
                path = global::System.IO.Path.Combine(folder, stem + " (" + i + ")" + ext);
                if (!File.Exists(path) && !Directory.Exists(path)) return path;
            }
        }

        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName) => CreateFileAsync(desiredName, CreationCollisionOption.FailIfExists);
        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options) => AsyncInfo.Now(() =>
        {
            string path = Target(Path, desiredName, options);
            if (options != CreationCollisionOption.OpenIfExists || !File.Exists(path))
                File.Create(path).Dispose();
            return new StorageFile(path);
        });

        public IAsyncOperation<StorageFile> GetFileAsync(string name) => AsyncInfo.Now(() =>
        {
            string path = global::System.IO.Path.Combine(Path, name);
            if (!File.Exists(path)) throw new FileNotFoundException("File not found", path);
            return new StorageFile(path);
        });

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync() => AsyncInfo.Now<IReadOnlyList<StorageFile>>(() =>
            Directory.GetFiles(Path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new StorageFile(p)).ToList());

        public IAsyncOperation<StorageFolder> GetFolderAsync(string name) => GetFolderFromPathAsync(global::System.IO.Path.Combine(Path, name));

        /// <summary>
        /// The folder and everything in it are deleted permanently in this stub. The Windows
        /// default option would move them to the Recycle Bin instead.
        /// </summary>
        public IAsyncAction DeleteAsync() => AsyncInfo.Now(() => Directory.Delete(Path, true));
    }

    /// <summary>
    /// The per-user root: GALVOLIO_HOME when set (tests isolate with it), else the user's home for
    /// the libraries and the local application data folder for the app's own data.
    /// </summary>
    internal static partial class UserRoot
    {
        static string Home => Environment.GetEnvironmentVariable("GALVOLIO_HOME");

        internal static string Library(string name) =>
            Path.Combine(Home ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), name);

        internal static string AppData =>
            Home != null ? Path.Combine(Home, "AppData")
                         : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GalvoLio");
    }

    public static partial class KnownFolders
    {
        /// <summary>
        /// Both libraries are plain directories under the user's home, or under GALVOLIO_HOME when
        /// it is set. They are created on each access if absent, and no capability is needed to
        /// reach them, unlike the Windows libraries.
        /// </summary>
        public static StorageFolder PicturesLibrary => StorageFolder.Ensure(UserRoot.Library("Pictures"));
        public static StorageFolder DocumentsLibrary => StorageFolder.Ensure(UserRoot.Library("Documents"));
    }

    public sealed partial class ApplicationData
    {
        ApplicationDataContainer settings_;

        public static ApplicationData Current { get; } = new ApplicationData();

        public StorageFolder LocalFolder => StorageFolder.Ensure(Path.Combine(UserRoot.AppData, "LocalState"));
        public StorageFolder TemporaryFolder => StorageFolder.Ensure(Path.Combine(UserRoot.AppData, "TempState"));

        public ApplicationDataContainer LocalSettings
        {
            get
            {
                string file = Path.Combine(UserRoot.AppData, "settings.json");
                var s = settings_;
                if (s == null || s.Values.File != file) settings_ = s = new ApplicationDataContainer(file);
                return s;
            }
        }
    }

    public sealed partial class ApplicationDataContainer
    {
        internal ApplicationDataContainer(string file) { Values = new ApplicationDataContainerSettings(file); }
        public ApplicationDataContainerSettings Values { get; }
    }

    /// <summary>
    /// Settings kept in a JSON file (key -> [type, text]); every change is written at once. A missing
    /// key reads as null, as in the Windows Runtime.
    /// </summary>
    public sealed partial class ApplicationDataContainerSettings : IDictionary<string, object>
    {
        readonly Dictionary<string, object> values_ = new Dictionary<string, object>();
        readonly object lock_ = new object();
        internal string File { get; }

        internal ApplicationDataContainerSettings(string file)
        {
            File = file;
            if (!global::System.IO.File.Exists(file)) return;
            var stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(global::System.IO.File.ReadAllText(file));
            foreach (var kv in stored)
                values_[kv.Key] = kv.Value[0] == "System.Byte[]" ? Convert.FromBase64String(kv.Value[1])
                    : Convert.ChangeType(kv.Value[1], Type.GetType(kv.Value[0]), CultureInfo.InvariantCulture);
        }

        void Save()
        {
            var stored = values_.ToDictionary(kv => kv.Key, kv => new[] { kv.Value.GetType().FullName,
                kv.Value is byte[] b ? Convert.ToBase64String(b) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture) });
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            string tmp = File + ".tmp";
            global::System.IO.File.WriteAllText(tmp, JsonSerializer.Serialize(stored));
            global::System.IO.File.Move(tmp, File, true);
        }

        static object Check(object value)
        {
            // This stub accepts only primitive IConvertible values, strings and byte arrays; null
            // and any other type throw ArgumentException. The Windows settings store also takes
            // DateTimeOffset, TimeSpan, Guid, Point, Size, Rect, composite values and arrays of
            // its base types.
            if (value is byte[] || (value is IConvertible && value.GetType().IsPrimitive) || value is string) return value;
            throw new ArgumentException("Type not supported in application settings: " + value?.GetType());
        }

        public object this[string key]
        {
            get { lock (lock_) return values_.TryGetValue(key, out var v) ? v : null; }
            set { lock (lock_) { values_[key] = Check(value); Save(); } }
        }

        public void Add(string key, object value) { lock (lock_) { values_.Add(key, Check(value)); Save(); } }
        public bool Remove(string key) { lock (lock_) { bool r = values_.Remove(key); Save(); return r; } }
        public void Clear() { lock (lock_) { values_.Clear(); Save(); } }
        public bool ContainsKey(string key) { lock (lock_) return values_.ContainsKey(key); }
        public bool TryGetValue(string key, out object value) { lock (lock_) return values_.TryGetValue(key, out value); }
        public int Count { get { lock (lock_) return values_.Count; } }
        public ICollection<string> Keys { get { lock (lock_) return values_.Keys.ToList(); } }
        public ICollection<object> Values { get { lock (lock_) return values_.Values.ToList(); } }
        public bool IsReadOnly => false;
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<string, object> item) { lock (lock_) return ((ICollection<KeyValuePair<string, object>>)values_).Contains(item); }
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) { lock (lock_) ((ICollection<KeyValuePair<string, object>>)values_).CopyTo(array, arrayIndex); }
        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { lock (lock_) return values_.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static partial class FileIO
    {
        public static IAsyncOperation<string> ReadTextAsync(IStorageFile file) => AsyncInfo.Now(() => global::System.IO.File.ReadAllText(file.Path));
        public static IAsyncAction WriteTextAsync(IStorageFile file, string contents) => AsyncInfo.Now(() => global::System.IO.File.WriteAllText(file.Path, contents));
    }
}
