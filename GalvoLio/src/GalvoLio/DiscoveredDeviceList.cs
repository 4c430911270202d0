/*
 * Wraps an observable device collection in a data contract and exposes it as an array so it can be
 * serialized, while bindings keep using one collection instance. The KnownType entries let
 * WSDiscoveredDevice items round-trip.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Net.NetworkInformation;
using GalvoLio.WSDiscovery;
using Windows.Networking.Sockets;

namespace GalvoLio
{
    [DataContract(Name = "DiscoveredDeviceList")]
    [KnownType(typeof(WSDiscoveredDevice))]
    [KnownType(typeof(DiscoveredDevice))]
    public class DiscoveredDeviceList
    {
        protected ObservableCollection<DiscoveredDevice> ItemList_;
        [DataMember]
        public DiscoveredDevice[] Items
        {
            get
            {
                return ItemList.ToArray();
            }
            set
            {
                // Clears and refills the same collection instead of replacing it, so references
                // already handed out see the new items. value must not be null.
                ItemList.Clear();
                foreach (var d in value)
                {
                    ItemList.Add(d);
                }
            }
        }

        public ObservableCollection<DiscoveredDevice> ItemList
        {
            get {
                // The collection is created on first use, so both properties work before anything
                // has been assigned.
                return (ItemList_ ?? (ItemList_ = new ObservableCollection<DiscoveredDevice>()));
            }
        }
    }
}
