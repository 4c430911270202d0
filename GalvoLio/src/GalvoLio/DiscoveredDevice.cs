/*
 * Describes one discovered device as a data contract, so its name, address, endpoint, ID, type
 * list and online flag can be serialized. The API helper is not a data member and has to be set
 * again with SetAPIHelper after loading. Refresh only raises Refreshed and returns a completed
 * task; subclasses can override it.
 */
using APIHelperInterface;
using GalvoLio.Utils;
using WelreVik;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Windows.Storage;
using Windows.Networking.Sockets;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace GalvoLio
{
    [DataContract(Name = "DiscoveredDevice")]
    [KnownType(typeof(DiscoveredDevice.DeviceType))]
    public class DiscoveredDevice
    {
        
        public enum DeviceType { RESTScan, WSScan, eSCL,LJSoapScan,Camera, Invalid };
        /// <summary>
        /// Returns the live list, so callers add device types to it directly.
        /// </summary>
        public List<DeviceType> deviceTypes{ get { return deviceTypes_; } }
        [DataMember]  public String Name { get; set; }
        [DataMember] public String Address { get; set; }
        [DataMember]  public String ServiceEndpoint { get; set; }
        [DataMember] public String ID { get; set; }
        public bool IsOnline {    get { return IsOnline_; } set { IsOnline_ = value; }
        }
        
        public event System.EventHandler Refreshed;
      
        [DataMember] protected List<DeviceType> deviceTypes_ = new List<DeviceType>();
        /// <summary>
        /// A device counts as online until this is set otherwise or an offline value is loaded.
        /// </summary>
        [DataMember] protected Boolean IsOnline_ = true;
        protected IAPIHelper apiHelper_ = null;

        public virtual Task Refresh()
        {
            if (Refreshed != null)
            {
                // The sender is this device, and the event args are passed as null.
                Refreshed(this, null);
            }


            return Task.FromResult(0);
        }

        public void SetAPIHelper(IAPIHelper apiHelper)
        {
            apiHelper_ = apiHelper;
        }
    }
}
