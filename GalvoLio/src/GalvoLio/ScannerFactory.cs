using System;
using System.Threading.Tasks;
using APIHelperInterface;
using GalvoLio.DataModel;

namespace GalvoLio
{
    /// <summary>
    /// Makes the scanning interface of one protocol for a discovered device. Each gives the
    /// scanner with OK, or no scanner with the status that stopped it.
    /// </summary>
    public static class ScannerFactory
    {
        /// <summary>WS-Scan at the device's hosted scanner service endpoint.</summary>
        public static async Task<Tuple<IScanner, ScanStatus>> CreateWSScanner(DiscoveredDevice device, IAPIHelper apiHelper)
        {
            var scanner = new WSScanDevice(device.ServiceEndpoint, apiHelper);
            return await scanner.IsValid()
                ? new Tuple<IScanner, ScanStatus>(scanner, ScanStatus.OK)
                : new Tuple<IScanner, ScanStatus>(null, ScanStatus.ScanUnreachable);
        }

        /// <summary>The LaserJet SOAP scan service at the device's address.</summary>
        public static async Task<Tuple<IScanner, ScanStatus>> CreateLJSoapScanner(DiscoveredDevice device, IAPIHelper apiHelper)
        {
            var scanner = new LJSoapScanDevice(device.Address, apiHelper);
            return await scanner.IsValid()
                ? new Tuple<IScanner, ScanStatus>(scanner, ScanStatus.OK)
                : new Tuple<IScanner, ScanStatus>(null, ScanStatus.ScanUnreachable);
        }

        /// <summary>LEDM (REST) at the device's address.</summary>
        public static Task<Tuple<IScanner, ScanStatus>> CreateRESTScanner(DiscoveredDevice device, IAPIHelper apiHelper)
        {
            return RESTScanner.FromIPAddress(device.Address, apiHelper);
        }

        /// <summary>The Windows image acquisition device of the device's ID.</summary>
        public static Task<Tuple<IScanner, ScanStatus>> CreateWIAScanner(DiscoveredDevice device, IAPIHelper apiHelper)
        {
            return WIAScanner.FromID(device.ID, apiHelper);
        }
    }
}
