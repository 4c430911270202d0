namespace GalvoLio.WSDiscovery
{
    using System;
    using GalvoLio.DataModel;

    /// <summary>
    /// This class contains the arguments to be passed with a DiscoveryReceived Event.
    /// </summary>
    public partial class DiscoveryReceivedEventArgs:EventArgs
    {
        /// <summary>
        /// Holds the new DiscoveredDevice
        /// </summary>
        DiscoveredDevice newDevice_ = null;

        /// <summary>
        /// Null until a device is assigned.
        /// </summary>
        public DiscoveredDevice NewDevice
        {
            get
            {
                return this.newDevice_;
            }
            set
            {
                this.newDevice_ = value;
            }
        }
    }
}
