/*
 * Event arguments that hand one DiscoveredDevice to event subscribers.
 */
using GalvoLio.DataModel;
using System;

namespace GalvoLio.WSDiscovery
{
    public partial class DiscoveryReceivedEventArgs : EventArgs
    {
        public DiscoveredDevice device { get; set; }
    }
}
