// Stand-in for Windows.System.Launcher: the URI is handed to the default app, which here prints it on standard output.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;

namespace Windows.System
{
    public static partial class Launcher
    {
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri) => AsyncInfo.Now(() =>
        {
            Console.WriteLine("[Launcher] " + uri);
            return true;
        });
    }
}
