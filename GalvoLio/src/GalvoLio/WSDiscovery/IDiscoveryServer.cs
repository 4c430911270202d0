using System;
using System.Threading.Tasks;
using GalvoLio.DataModel;

namespace GalvoLio.WSDiscovery
{
    /// <summary>
    /// WS-Discovery as DeviceInfo and App use it: a multicast search (Start) that raises Received
    /// per device found and Stopped at the end, and a search by address.
    /// </summary>
    public interface IDiscoveryServer
    {
        string wsSearchType { get; set; }

        event DiscoveryReceivedEventHandler Received;

        event EventHandler Stopped;

        Task<bool> Start();

        Task<DiscoveredDevice> SearchByAddress(string address, int timeout = 5000);
    }
}
