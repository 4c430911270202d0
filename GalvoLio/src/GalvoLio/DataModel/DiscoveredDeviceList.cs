/*
 * Keeps discovered devices in one lazily created observable collection, serialized as an array
 * whose known types let WS and WIA subclasses round-trip.
 */
using GalvoLio.WSDiscovery;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace GalvoLio.DataModel
{
    [DataContract(Name = "DiscoveredDeviceList")]
    [KnownType(typeof(WSDiscoveredDevice))]
    [KnownType(typeof(WIADiscoveredDevice))]
    [KnownType(typeof(DiscoveredDevice))]
    public class DiscoveredDeviceList
    {
        protected ObservableCollection<DiscoveredDevice> ItemList_;

        [DataMember]
        public DiscoveredDevice[] Items
        {
            get { 
                // Returns a snapshot copy, so editing the array leaves the list unchanged.
                return this.ItemList.ToArray(); 
            }
            set {
                // Refills the existing collection instead of replacing it, so anyone holding
                // ItemList sees the new items.
                ItemList.Clear();
                foreach (DiscoveredDevice d in value) {
                    ItemList.Add(d);
                }
            }
        }

        public ObservableCollection<DiscoveredDevice> ItemList
        {
            get { 
                // Created on first use because deserialization may skip constructors.
                return ItemList_ ?? (ItemList_ = new ObservableCollection<DiscoveredDevice>()); 
            }
        }
    }
}
