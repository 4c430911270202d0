// Stand-in for Windows.Devices.Enumeration: this machine has one local scanner (the stand-in, flatbed and feeder) and no video capture device.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceClass { All = 0, AudioCapture = 1, AudioRender = 2, PortableStorageDevice = 3, VideoCapture = 4, ImageScanner = 5, Location = 6 }

    public sealed partial class DeviceInformation
    {
        internal DeviceInformation(string id, string name) { Id = id; Name = name; }

        public string Id { get; }
        public string Name { get; }

        static readonly DeviceInformation[] None = new DeviceInformation[0];
        static DeviceInformation[] Local => new[] { new DeviceInformation(Scanners.LocalScanner.Id, Scanners.LocalScanner.Name) };

        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(DeviceClass deviceClass) => AsyncInfo.Now(() =>
            new DeviceInformationCollection(deviceClass == DeviceClass.ImageScanner || deviceClass == DeviceClass.All ? Local : None));

        /// <summary>The image scanner selector finds the local scanner; other selectors find nothing here.</summary>
        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(string aqsFilter) => AsyncInfo.Now(() =>
            new DeviceInformationCollection(aqsFilter == Scanners.ImageScanner.GetDeviceSelector() ? Local : None));
    }

    public sealed partial class DeviceInformationCollection : ReadOnlyCollection<DeviceInformation>
    {
        internal DeviceInformationCollection(IList<DeviceInformation> list) : base(list) { }
    }
}

namespace Windows.Devices.Scanners
{
    public sealed partial class ImageScanner
    {
        public static string GetDeviceSelector() =>
            "System.Devices.InterfaceClassGuid:=\"{6BDD1FC6-810F-11D0-BEC7-08002BE2092F}\" AND System.Devices.InterfaceEnabled:=System.StructuredQueryType.Boolean#True";
    }

    /// <summary>The id and name of the stand-in local scanner, as enumeration reports them.</summary>
    static partial class LocalScanner
    {
        internal const string Id = @"\\?\ROOT#IMAGE#0000#{6bdd1fc6-810f-11d0-bec7-08002be2092f}";
        internal const string Name = "Stand-in Local Scanner";
    }
}
