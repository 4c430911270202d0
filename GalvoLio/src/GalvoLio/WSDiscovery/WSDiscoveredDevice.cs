/*
 * Builds a discovered scanner record from WS-Discovery replies and fills in its address, name and
 * scan service types. One constructor reads a SOAP envelope from a stream that holds either probe
 * matches, of which only the first is used, or a single resolve match. The other constructor takes
 * an already parsed probe match and marks the device as fixed-IP. Both constructors pass the Types
 * text to ParseDeviceTypes and the first vendor extension element to TryParseVendorExtension,
 * which may set Address, Name and RESTScan. GetMetadata then queries the device through
 * WSTransferDevice to fill gaps and add WSScan or LJSoapScan. Refresh searches again by address or
 * by ID and copies the found record's fields before calling the base refresh.
 */
namespace GalvoLio.WSDiscovery
{
    using GalvoLio.DataModel;
    using System;
    using APIHelperInterface;
    using WelreVik;
    using System.Text;
    using System.IO;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    /// <summary>
    /// Only xaddrs and IsFixedIP are marked as data members here, so _isWSScanOnly is not written
    /// out and a deserialized instance sees it as false.
    /// </summary>
    [DataContract(Name = "WSDiscoveredDevice")]
    [KnownType(typeof(DiscoveredDevice))]
    public class WSDiscoveredDevice : DiscoveredDevice
    {
        /// <summary>
        /// When true, RESTScan and LJSoapScan are never added, and the flag is handed to the
        /// DiscoveryServer used by Refresh. Only the two parsing constructors set it, so the
        /// parameterless constructor leaves it false.
        /// </summary>
        private readonly bool _isWSScanOnly;
        /// <summary>
        /// Space-separated transport addresses from the discovery match. GetMetadata does nothing
        /// while this is null, and WSTransferDevice queries only the first entry.
        /// </summary>
        [DataMember]
        public String xaddrs { get; set; }
        /// <summary>
        /// Chooses how Refresh finds the device again: true searches by the stored Address, and
        /// false searches by the endpoint ID and may replace Address.
        /// </summary>
        [DataMember]
        public Boolean IsFixedIP { get; set; }

        /// <summary>
        /// The device is marked offline first, so a search that finds nothing leaves IsOnline
        /// false. A hit replaces ServiceEndpoint and the whole DeviceTypes list, keeps an existing
        /// Name, and sets IsOnline true.
        /// </summary>
        public override async Task Refresh()
        {
            using (var log = new WelreVik.Logging(this, "Refresh"))
            {
                DiscoveryServer wsd = new DiscoveryServer(apiHelper_, _isWSScanOnly);

                IsOnline = false;

                if (IsFixedIP)
                {
                    // The fixed-IP search uses a fixed 5000 ms timeout, not the helper's standard
                    // timeout, and never changes Address because Address is the search key.
                    var dev = await wsd.SearchByAddress(this.Address, 5000);
                    if (dev != null)
                    {
                        if (string.IsNullOrEmpty(this.Name))
                            this.Name = dev.Name;
                        this.ServiceEndpoint = dev.ServiceEndpoint;

                        // Clearing before copying makes DeviceTypes mirror the fresh result, so it
                        // also drops types added earlier, such as those from GetMetadata.
                        this.DeviceTypes.Clear();
                        foreach (var d in dev.DeviceTypes)
                        {
                            this.DeviceTypes.Add(d);
                        }

                        this.IsOnline = true;
                    }
                }
                else
                {
                    // The search by endpoint ID can find the device at a new location, so Address
                    // is taken from the result here.
                    var dev = await wsd.SearchByID(ID, apiHelper_.StandardTimeout);
                    if (dev != null)
                    {
                        this.Address = dev.Address;
                        if (string.IsNullOrEmpty(this.Name))
                            this.Name = dev.Name;
                        this.ServiceEndpoint = dev.ServiceEndpoint;

                        this.DeviceTypes.Clear();
                        foreach (var d in dev.DeviceTypes)
                        {
                            this.DeviceTypes.Add(d);
                        }

                        this.IsOnline = true;
                    }
                }

                // The base refresh runs after IsOnline and the fields are settled, whether or not
                // the search found the device.
                await base.Refresh();
            }
        }

        /// <summary>
        /// The parameterless constructor sets none of this class's state, so IsFixedIP and
        /// _isWSScanOnly stay false.
        /// </summary>
        public WSDiscoveredDevice() { }
        

        /// <summary>
        /// Parses a raw discovery reply and sets IsFixedIP false, so Refresh will look this device
        /// up by ID. Any failure while deserializing or reading the envelope is logged and
        /// swallowed, which keeps whatever fields were set before the failure.
        /// </summary>
        public WSDiscoveredDevice(Stream strm, IAPIHelper apiHelper, bool isWSScanOnly = false)
        {
            this._isWSScanOnly = isWSScanOnly;
            using (var log = new WelreVik.Logging(this, ".ctor"))
            {
                IsFixedIP = false;
                apiHelper_ = apiHelper;

                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(Envelope));
                    Envelope envelope = (Envelope)xs.Deserialize(strm);

                    // ProbeMatches is tested first. Its matches form an array and only element 0
                    // is read, while ResolveMatches carries a single match object.
                    if (envelope.body.ProbeMatchesType != null)
                    {
                        var matches = envelope.body.ProbeMatchesType.ProbeMatch;

                        if (matches != null && matches.Length > 0)
                        {
                            this.xaddrs = matches[0].XAddrs;
                            // The ID is the WS-Addressing endpoint reference address, and Refresh
                            // searches by it when IsFixedIP is false.
                            this.ID = matches[0].EndpointReference.Address.Value;

                            ParseDeviceTypes(matches[0].Types);

                            if (matches[0].Any != null)
                            {
                                TryParseVendorExtension(matches[0].Any);
                            }
                        }
                    }
                    else if (envelope.body.ResolveMatchesType != null)
                    {
                        var matches = envelope.body.ResolveMatchesType.ResolveMatch;

                        if (matches != null)
                        {
                            this.xaddrs = matches.XAddrs;
                            this.ID = matches.EndpointReference.Address.Value;

                            ParseDeviceTypes(matches.Types);

                            if (matches.Any != null)
                            {
                                TryParseVendorExtension(matches.Any);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }
            }
        }

        /// <summary>
        /// Takes an already parsed probe match and sets IsFixedIP true, so Refresh looks this
        /// device up by its Address instead of its ID.
        /// </summary>
        public WSDiscoveredDevice(ProbeMatchType probematch, IAPIHelper apiHelper, bool isWSScanOnly = false)
        {
            this._isWSScanOnly = isWSScanOnly;
            using (var log = new WelreVik.Logging(this, ".ctor"))
            {
                IsFixedIP = true;
                apiHelper_ = apiHelper;

                this.xaddrs = probematch.XAddrs;
                this.ID = probematch.EndpointReference.Address.Value;

                if (probematch.Types != null)
                {
                    ParseDeviceTypes(probematch.Types);
                }

                if (probematch.Any != null)
                {
                    TryParseVendorExtension(probematch.Any);
                }
            }
        }

        /// <summary>
        /// Only the ":Computer" type is matched here, and it marks the device Invalid. Scan types
        /// are added later from the vendor extension and the metadata. A match without the
        /// optional Types element adds nothing.
        /// </summary>
        protected void ParseDeviceTypes(String types)
        {
            if (types != null && types.Contains(":Computer"))
            {
                DeviceTypes.Add(DiscoveredDevice.DeviceType.Invalid);
            }
        }

        /// <summary>
        /// Only the first extension element is read. It is turned back into XML text, encoded as
        /// UTF-8 and deserialized as VendorExtension. A parse error is logged and swallowed,
        /// leaving Address, Name and DeviceTypes as they were up to that point.
        /// </summary>
        protected void TryParseVendorExtension(System.Xml.Linq.XElement[] any)
        {
            using (var log = new WelreVik.Logging(this, "TryParseVendorExtension"))
            {
                try
                {
                    if (any != null)
                    {
                        var vendordata = Encoding.UTF8.GetBytes(any[0].ToString());

                        using (var xmlStream = new MemoryStream(vendordata))
                        {
                            xmlStream.Seek(0, SeekOrigin.Begin);
                            XmlSerializer xmlSrlzr = new XmlSerializer(typeof(VendorExtension));
                            var vendorExt = xmlSrlzr.Deserialize(xmlStream) as VendorExtension;

                            if (vendorExt != null)
                            {
                                // An IPv4 address takes precedence over IPv6, and of the IPv6 list
                                // only the first entry is used.
                                if (vendorExt.IPv4Address != null)
                                {
                                    this.Address = vendorExt.IPv4Address;
                                }
                                else if(vendorExt.IPv6Addresses != null)
                                {
                                    // When the IPv6 address reported by the device is surrounded by [], we don't need square brackets. Otherwise add them.
                                    this.Address = vendorExt.IPv6Addresses[0].Value[0] == '[' ? vendorExt.IPv6Addresses[0].Value : "[" + vendorExt.IPv6Addresses[0].Value + "]";
                                }

                                // The device_id is a list of KEY:VALUE pairs separated by ';'
                                // Parse the name passing around a dictionary
                                var dict = new Dictionary<string, string>();
                                // Example: "MFG:X;MDL:Scan 1;" splits into three pieces. "MFG:X"
                                // and "MDL:Scan 1" each give two parts and are stored under
                                // upper-cased keys, while the empty trailing piece gives one part
                                // and is skipped. A value that itself holds a colon splits into
                                // more parts and is dropped, and a repeated key keeps its last
                                // value.
                                if (vendorExt.DeviceId != null)
                                {
                                    var deviceids = vendorExt.DeviceId.Split(';');
                                    foreach (var deviceid in deviceids)
                                    {
                                        var keyvaluepair = deviceid.Split(new char[] { ':' });
                                        if (keyvaluepair.Length == 2)
                                            dict[keyvaluepair[0].ToUpper()] = keyvaluepair[1];
                                    }
                                }

                                // The name becomes the model followed by the hostname in
                                // parentheses: MDL "Scan 1" with hostname "host7" gives "Scan 1
                                // (host7)". Both parts are needed, and when both are present they
                                // replace any name set earlier.
                                if (dict.ContainsKey("MDL") && !string.IsNullOrEmpty(vendorExt.Hostname))
                                    this.Name = dict["MDL"] + " (" + vendorExt.Hostname + ")";

                                // RESTScan is added when the listed services mention it and the
                                // device is not limited to WS-Scan. There is no duplicate check
                                // here, unlike WSScan in GetMetadata.
                                if (vendorExt.Services != null && vendorExt.Services.Contains("RESTScan") && !_isWSScanOnly)
                                {
                                    DeviceTypes.Add(DiscoveredDevice.DeviceType.RESTScan);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                }
            }
        }

        /// <summary>
        /// Runs only when xaddrs is set. The query result is used only if at least one hosted
        /// service endpoint came back, so a reply with only device information changes nothing.
        /// Name and Address are filled only where they are still empty, so values from the vendor
        /// extension take precedence.
        /// </summary>
        public async Task GetMetadata()
        {
            using (var log = new WelreVik.Logging(this, "GetMetadata"))
            {
                if (xaddrs != null)
                {
                    WSTransferDevice wsTransfer = new WSTransferDevice(this.apiHelper_);
                    await wsTransfer.GetMetadata(ID, xaddrs);

                    if (wsTransfer.endpoints_.Count > 0)
                    {
                        if (string.IsNullOrEmpty(this.Name))
                            this.Name = wsTransfer.FriendlyName;
                        if (string.IsNullOrEmpty(this.Address))
                            this.Address = wsTransfer.Address;

                        foreach (var endpoint in wsTransfer.endpoints_)
                        {
                            // Every hosted service whose type text contains ":ScannerServiceType"
                            // sets ServiceEndpoint, so with several such services the last one
                            // iterated wins. WSScan is added only once.
                            if (endpoint.Key.Contains(":ScannerServiceType"))
                            {
                                this.ServiceEndpoint = endpoint.Value;
                                if (!this.DeviceTypes.Contains(DiscoveredDevice.DeviceType.WSScan))
                                    this.DeviceTypes.Add(DiscoveredDevice.DeviceType.WSScan);
                            }
                        }

                        // The name is matched case-insensitively. A device still without a name,
                        // for example when the metadata held no friendly name, is not checked.
                        if (this.Name != null && this.Name.ToLower().Contains("laserjet") && !this._isWSScanOnly)
                        {
                            // The LaserJet SOAP check talks to Address, which may come from the
                            // vendor extension or from the metadata host. LJSoapScan is added only
                            // when IsValid confirms the device.
                            var device = new LJSoapScanDevice(this.Address, apiHelper_);
                            if (await device.IsValid())
                                this.DeviceTypes.Add(DiscoveredDevice.DeviceType.LJSoapScan);
                        }
                    }
                }
            }
        }
    }
}
