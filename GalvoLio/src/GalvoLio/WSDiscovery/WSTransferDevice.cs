/*
 * Fetches a WS-Discovery device's metadata with a WS-Transfer Get request and keeps the parts the
 * discovery code reads. The constructor adds the SOAP, addressing, scan, device profile and
 * metadata exchange namespace prefixes to the SoapBase namespaces. GetMetadata takes the first
 * transport address, posts an addressed Get envelope through SoapPost, and walks the returned
 * metadata sections. ThisDevice sections fill FirmwareVersion, SerialNumber and FriendlyName.
 * Relationship sections fill endpoints_ with hosted service types mapped to their endpoint
 * addresses.
 */
namespace GalvoLio.WSDiscovery
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Net;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using WelreVik;
    using APIHelperInterface;
    
    public class WSTransferDevice : SoapBase
    {
        public String FirmwareVersion { get; set; }
        public String FriendlyName { get; set; }
        public String SerialNumber { get; set; }
               
        /// <summary>
        /// This is the host part of the first transport address. It is set before the request is
        /// sent, so it is filled even when the request later fails.
        /// </summary>
        public String Address { get; set; }

        /// <summary>
        /// A fresh urn:uuid is made for each instance and is sent as the From address of every
        /// request this object makes.
        /// </summary>
        private readonly String from_ = "urn:uuid:" + Guid.NewGuid().ToString();
       
        /// <summary>
        /// Maps each hosted service's Types text to its first endpoint address, and a repeated
        /// Types value keeps the last address. WSDiscoveredDevice.GetMetadata treats an empty map
        /// as no usable reply.
        /// </summary>
        public Dictionary<string, string> endpoints_ = new Dictionary<string, string>();

        public WSTransferDevice(IAPIHelper apiHelper)
            : base(apiHelper)
        {
            serns.Add("soap", @"http://www.w3.org/2003/05/soap-envelope");
            serns.Add("wsa", @"http://schemas.xmlsoap.org/ws/2004/08/addressing");
            serns.Add("sca", @"http://schemas.microsoft.com/windows/2006/08/wdp/scan");
            serns.Add("wsdp", @"http://schemas.xmlsoap.org/ws/2006/02/devprof");
            serns.Add("mex", @"http://schemas.xmlsoap.org/ws/2004/09/mex");
        }

        /// <summary>
        /// Of several space-separated addresses only the first is queried. The method returns true
        /// once an address was taken, even if the request or the parsing then failed, so callers
        /// read endpoints_ and the name fields to see what was found.
        /// </summary>
        public async Task<bool> GetMetadata(String endpointAddress, String xaddrs)
        {
            using (var log = new WelreVik.Logging(this, "GetMetadata"))
            {
                var urls = xaddrs.Split(' ');

                if (urls.Length > 0)
                {
                    url_ = urls[0];

                    try
                    {
                        this.Address = new System.Uri(this.url_).Host;
                    }
                    catch (System.Exception) // Here we need to Un-Sanitize
                    {
                        this.url_ = this.url_.Replace("[", "");
                        this.url_ = this.url_.Replace("]", "");
                        this.Address = new System.Uri(this.url_).Host;
                    }

                    // The body stays empty because a WS-Transfer Get carries no payload. The
                    // header is addressed to the device's endpoint ID, with a new MessageID for
                    // each call.
                    Envelope envelope = new Envelope()
                    {
                        body = new Body()
                        {

                        },

                        header = new Header()
                        {
                            To = endpointAddress,
                            MessageID = "urn:uuid:" + Guid.NewGuid().ToString(),
                            From = new From()
                            {
                                Address = this.from_
                            }
                        }
                    };

                    // The anonymous ReplyTo asks the device to answer in the HTTP response to this
                    // same post.
                    envelope.header.ReplyTo = new ReplyTo() { Address = @"http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous" };
                    envelope.header.Action = @"http://schemas.xmlsoap.org/ws/2004/09/transfer/Get";
                   
                    try
                    {
                        // A null result or a status other than OK yields no data. Any exception
                        // from posting or deserializing is logged and swallowed, and the response
                        // is disposed afterwards.
                        using (var result = await SoapPost(envelope, apiHelper_.StandardTimeout))
                        {
                            if (result != null && result.StatusCode == HttpStatusCode.OK)
                            {
                                var responseEnvelope = DeserializeResponseEnvelope(result);

                                if (responseEnvelope.body.MetadataType != null && responseEnvelope.body.MetadataType.MetadataSection != null)
                                {
                                    var metadatasections = responseEnvelope.body.MetadataType.MetadataSection;

                                    foreach (var section in metadatasections)
                                    {
                                        // Only the first item of each section is parsed. A failure
                                        // in one section is logged, and the loop goes on with the
                                        // next section.
                                        if (section.Item != null && section.Item.Length > 0)
                                        {
                                            try
                                            {
                                                var vendordata = Encoding.UTF8.GetBytes(section.Item[0].ToString());

                                                using (var xmlStream = new MemoryStream(vendordata))
                                                {
                                                    // The section's dialect chooses the type it is
                                                    // deserialized as, and sections of any other dialect
                                                    // are skipped.
                                                    if (section.Dialect == @"http://schemas.xmlsoap.org/ws/2006/02/devprof/ThisDevice")
                                                    {
                                                        // Deserialize
                                                        XmlSerializer xmlSrlzr = new XmlSerializer(typeof(ThisDeviceType));
                                                        var device = xmlSrlzr.Deserialize(xmlStream) as ThisDeviceType;

                                                        if (device != null)
                                                        {
                                                            FirmwareVersion = device.FirmwareVersion;
                                                            SerialNumber = device.SerialNumber;
                                                            // Only the first FriendlyName entry is kept.
                                                            FriendlyName = device.FriendlyName[0].Value;
                                                        }
                                                    }
                                                    else if (section.Dialect == @"http://schemas.xmlsoap.org/ws/2006/02/devprof/Relationship")
                                                    {
                                                        // Deserialize
                                                        XmlSerializer xmlSrlzr = new XmlSerializer(typeof(Relationship));
                                                        var relationship = xmlSrlzr.Deserialize(xmlStream) as Relationship;

                                                        if (relationship != null && relationship.Any != null)
                                                        {
                                                            // Each element under the Relationship is read as a
                                                            // hosted service, and a service without an endpoint
                                                            // reference adds nothing.
                                                            foreach (var any in relationship.Any)
                                                            {
                                                                var hostservicedata = Encoding.UTF8.GetBytes(any.ToString());

                                                                using (var hostServiceStr = new MemoryStream(hostservicedata))
                                                                {
                                                                    // Deserialize
                                                                    XmlSerializer hostServiceSrlzr = new XmlSerializer(typeof(HostServiceType));
                                                                    var hostService = hostServiceSrlzr.Deserialize(hostServiceStr) as HostServiceType;

                                                                    if (hostService != null && hostService.EndpointReference != null && hostService.EndpointReference.Length > 0)
                                                                    {
                                                                        endpoints_[hostService.Types] = hostService.EndpointReference[0].Address.Value;
                                                                    }
                                                                }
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
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logging.WriteException(e);
                    }

                    // True is returned here whatever the request produced, including when it
                    // failed or returned nothing.
                    return true;
                }

                return false;
            }
        }
    }
}
