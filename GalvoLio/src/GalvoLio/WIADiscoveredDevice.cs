/*
 * Marks a discovered scanner online or offline by checking whether any image scanner enumerated by
 * Windows has this device's ID, then runs the base refresh. Failures are logged rather than
 * thrown.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Devices.Scanners;
using GalvoLio.DataModel;

namespace GalvoLio
{
    [DataContract]
    [KnownType(typeof(DiscoveredDevice))]
    public class WIADiscoveredDevice : DiscoveredDevice
    {
        public override async Task Refresh()
        {
            using (WelreVik.Logging log = new WelreVik.Logging(this, "Refresh"))
            {
                try
                {
                    DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(ImageScanner.GetDeviceSelector());
                    // IDs must match exactly; with no match d stays null and IsOnline becomes
                    // false.
                    DeviceInformation d = devices.FirstOrDefault(dev => dev.Id == this.ID);
                    
                    if (d != null)
                        this.IsOnline = true;
                    else
                        this.IsOnline = false;

                    await base.Refresh();
                }
                catch (Exception ex)
                {
                    // If the lookup throws, IsOnline keeps its previous value and the base refresh
                    // is skipped.
                    log.LogMessage(ex.Message, WelreVik.LogLevels.PROBLEM);
                }
            }
        }
    }
}
