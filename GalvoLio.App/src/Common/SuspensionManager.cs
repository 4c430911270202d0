using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace GalvoLio.Common
{
    /// <summary>
    /// Keeps the navigation state of the registered frames across a termination: SaveAsync writes
    /// it to a file in the local folder, RestoreAsync gives it back to the frames.
    /// </summary>
    internal static partial class SuspensionManager
    {
        private const string SessionStateFilename = "_sessionState.json";

        private static readonly Dictionary<string, Frame> _registeredFrames = new Dictionary<string, Frame>();

        /// <summary>
        /// A frame registered under a key replaces the one registered before under that key.
        /// </summary>
        public static void RegisterFrame(Frame frame, String sessionStateKey)
        {
            _registeredFrames[sessionStateKey] = frame;
        }

        public static async Task SaveAsync()
        {
            JsonObject sessionState = new JsonObject();
            foreach (var registered in _registeredFrames)
            {
                sessionState.SetNamedValue(registered.Key, JsonValue.CreateStringValue(registered.Value.GetNavigationState()));
            }
            StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(SessionStateFilename, CreationCollisionOption.ReplaceExisting);
            await FileIO.WriteTextAsync(file, sessionState.Stringify());
        }

        /// <summary>
        /// Throws when there is no saved state.
        /// </summary>
        public static async Task RestoreAsync()
        {
            StorageFile file = await ApplicationData.Current.LocalFolder.GetFileAsync(SessionStateFilename);
            JsonObject sessionState = JsonObject.Parse(await FileIO.ReadTextAsync(file));
            foreach (var registered in _registeredFrames)
            {
                if (sessionState.ContainsKey(registered.Key))
                {
                    registered.Value.SetNavigationState(sessionState.GetNamedString(registered.Key));
                }
            }
        }
    }
}
