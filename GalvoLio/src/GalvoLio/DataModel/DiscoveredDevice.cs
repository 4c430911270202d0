/*
 * Holds a data-contract record of a discovered device: name, address, service endpoint, ID,
 * supported device types and an online flag, plus an API helper and an overridable Refresh hook.
 */
namespace GalvoLio.DataModel
{

    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DiscoveredDevice.DeviceType))]
    [System.Runtime.Serialization.DataContractAttribute(Name = "DiscoveredDevice")]
    public class DiscoveredDevice
    {
        public enum DeviceType { RESTScan, WSScan, eSCL, LJSoapScan, Camera, WIA, Invalid }

        /// <summary>
        /// Returns the live list, not a copy, so callers add or remove types directly; it is
        /// serialized through deviceTypes_.
        /// </summary>
        public System.Collections.Generic.List<DeviceType> DeviceTypes
        {
            get { return deviceTypes_; }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string Address { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string ServiceEndpoint { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string ID { get; set; }

        /// <summary>
        /// Not a data member itself; the online state is serialized through IsOnline_, which starts
        /// true.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return IsOnline_;
            }
            set
            {
                IsOnline_ = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        protected System.Collections.Generic.List<DeviceType> deviceTypes_ = new System.Collections.Generic.List<DeviceType>();

        public virtual System.Threading.Tasks.Task Refresh()
        {
            // The base version does nothing and returns an already completed task.
            return System.Threading.Tasks.Task.FromResult(0);
        }
        public void SetAPIHelper(APIHelperInterface.IAPIHelper apiHelper)
        {
            apiHelper_ = apiHelper;
        }

        /// <summary>
        /// Has no DataMember attribute, so it is not serialized; call SetAPIHelper again after
        /// deserializing.
        /// </summary>
        protected APIHelperInterface.IAPIHelper apiHelper_;

        [System.Runtime.Serialization.DataMemberAttribute]
        protected bool IsOnline_ = true;
    }

}
