using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using APIHelperInterface;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.IO;
using LEDM;
using WelreVik;
using System.IO.Compression;

namespace GalvoLio
{
    [ComVisible(true)]
    public class LEDMHelper
    {
        protected string m_server = "localhost";
        protected string m_port = "8080";
        protected DiscoveryTree discotreeCache_ = null;
        protected System.Xml.Serialization.XmlSerializerNamespaces serns = new System.Xml.Serialization.XmlSerializerNamespaces();
        protected IAPIHelper apiHelper_ = null;


        public LEDMHelper() {}

        public LEDMHelper(string server, string port, IAPIHelper apiHelper)
        {
            apiHelper_ = apiHelper;
            // First ensure the values are not NULL
            if (server != null)
                this.m_server = server;
            if (port != null)
                this.m_port = port;

        }

        public LEDMHelper(Uri uri, IAPIHelper apiHelper)
        {
            apiHelper_ = apiHelper;

            // With a null URI the defaults stay; only host and port are taken, so any scheme or
            // path in the URI is ignored.
            if (uri != null)
            {
                m_server = uri.Host;
                m_port = uri.Port.ToString();
            }
        }

        public System.Uri BuildUri(string formatString, params object[] values)
        {
            System.Uri uri = new System.Uri(new System.Uri("http://" + m_server + ":" + m_port),
             System.Uri.EscapeUriString(String.Format(formatString, values)));

            // return the LEDM URI
            return uri;
        }

        protected string ExtractRelativePath(string absolutePath)
        {
            string str = "http://" + m_server + ":" + m_port;
            int pos = absolutePath.IndexOf(str, StringComparison.OrdinalIgnoreCase);
            if (pos == 0)
                return absolutePath.Substring(str.Length);
            else
                return "";
        }


        /// <summary>
        /// Helper formats and sends LEDM REST request to a device.
        /// </summary>
        /// <param name="method"> HTTP method: GET, PUT, POST, DELETE</param>
        /// <param name="strLocation">String specifying the URI to the resource</param>
        /// <param name="obj">Payload object to be sent in the HTTP body (for POST and PUT)</param>
        /// <param name="objType">Type of the payload object being sent in the HTTP body (for POST and PUT)</param>
        /// <param name="timeout">Request timeout</param>
        /// <returns>Returns the response object, otherwise returns NULL if no response was received.</returns>
        protected async Task<IWebResponse> LEDMRequest(string method, string strLocation, object obj, Type objType, int timeout)
        {
            IWebResponse response = null;
            String strIP = null;
            string strHeaders = null;
            byte[] buffer = null;
            Stream stream = null;
            IHttpWebRequest req = null;

            using (Logging log = new Logging(this, "LEDMRequest"))
            {
                try
                {
                    strIP = m_server + ":" + m_port;

                    Log.Info(strLocation);
                    Log.Info(HTTP.MakeRequestDescription(strLocation, strIP, method));

                    req = apiHelper_.CreateRequest(strLocation, "http://" + strIP);
                    // Each request uses its own connection.
                    req.KeepAlive = false;
                    req.Method = method;
                    req.ContentType = "application/vnd.hp-ledm+xml";
                    req.UserAgent = "car_mfp";
                    req.Timeout = timeout;
                    // A body is written only when obj is non-null; objType must then be the
                    // serializable type of obj.
                    if (obj != null)
                    {
                        XmlSerializer serializer = new XmlSerializer(objType);
                        serializer.Serialize(HTTP.XmlConvert.ToMemoryStream(serializer, obj), obj, serns);

                        strHeaders = HTTP.MakeHeaders(req);
                        Log.Info(strHeaders);
                        Log.Info(HTTP.MakeContentDescription(obj as string, req.Timeout));
                        // The array sent is produced separately from the logged serialization
                        // above, so the two serializations must stay consistent.
                        buffer = HTTP.XmlConvert.ToArray(serializer, obj);

                        using (stream = await req.GetRequestStreamAsync())
                        {
                            stream.Write(buffer, 0, buffer.Length);
                        }
                    }
                    else
                    {
                        strHeaders = HTTP.MakeHeaders(req);
                        Log.Info(strHeaders);
                    }
                    response = await req.GetResponseAsync();
                    HTTP.LogIncomingHeaders(response);
                }
                catch (Exception e)
                {
                    // An HTTP error status surfaces as an exception that carries the response, so
                    // it is still returned and callers can read its status. Other failures give
                    // null.
                    response = (e as IWebException)?.Response;
                }

                return response;
            }
        }

        protected async Task<IWebResponse> LEDMRequest(string method, string strTreeOrIfcType, string strManifestResourceType, String strDefaultLocation, object obj, Type objType, int timeout)
        {
            IWebResponse response = null;

            using (Logging log = new Logging(this, "LEDMRequest"))
            {
                // We are using this class to make an LEDM request to a tree location
                string strLocationService = await GetDiscoveredManifestResourceURI(strTreeOrIfcType, strManifestResourceType, timeout);
                // Falls back to the caller's default location when discovery yields nothing,
                // including when the tree itself could not be fetched.
                string strLocation = strLocationService ?? strDefaultLocation;
                response = await LEDMRequest(method, strLocation, obj, objType, timeout);

                return response;
            }
        }

        /// <summary>
        /// This function will fetch /DevMgmt/DiscoveryTree.xml from the device, parse it
        /// into an instance of the LEDM.DiscoveryTree class and return it back
        /// </summary>
        protected async Task<DiscoveryTree> GetDiscoveryTree(int timeout)
        {
            using (Logging log = new Logging(this, "GetDiscoveryTree"))
            {
                // The tree is fetched at most once per instance; a failed fetch leaves the cache
                // null, so the next call tries again.
                if (discotreeCache_ == null)
                {
                    // We are using this class to make an LEDM request to a tree location
                    var response = await LEDMRequest("GET", "/DevMgmt/DiscoveryTree.xml", null, null, timeout);
                    using (response)
                    {
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            // Parse the response as an instance of the DiscoveryTree class
                            Stream respStream = response.GetResponseStream();
                            XmlSerializer serializer = new XmlSerializer(typeof(DiscoveryTree));
                            discotreeCache_ = (DiscoveryTree)serializer.Deserialize(respStream);
                        }
                    }
                }

                return discotreeCache_;
            }
        }


        /// <summary>
        /// This function will lookup the LEDM discoveryTree doc and find a URI of given type
        /// </summary>
        protected async Task<String> GetDiscoveredManifestResourceURI(string strType, string strManifestResourceType, int timeout = 0)
        {
            using (Logging log = new Logging(this, "GetDiscoveredManifestResourceURI"))
            {
                if (String.IsNullOrEmpty(strType))
                {
                    return null;
                }
                // Fetch discovery tree
                DiscoveryTree discovery = await GetDiscoveryTree(timeout);

                if (discovery != null)
                {
                    // checking for 'Manifest' suffix as Manifests often have different requirements
                    if (strType.EndsWith("Manifest"))
                    {
                        // We are either trying to fetch a manifest directly, or a resource described in it
                        // find the ifctype of interest
                        SupportedIfc ledmtree = Array.Find(discovery.SupportedIfc, delegate (SupportedIfc ledm)
                        {
                            // Match is exact and case-sensitive; the first matching entry wins.
                            return ledm.ResourceType.Equals(strType);
                        });
                        if (ledmtree != null && ledmtree.ManifestURI != null)
                        {
                            // We have the ifcstring of the resource type;
                            // Now fetch the manifest: we need to find the URI to this Manifest
                            Manifest man = await PerformLEDM("GET", typeof(Manifest), null, null, null, null, ledmtree.ManifestURI, timeout) as Manifest;
                            if (man != null)
                            {
                                // find the type
                                ResourceNode target = Array.Find(man.ResourceMap.ResourceNode,
                                    delegate (ResourceNode res)
                                    {
                                        return (res.ResourceType.Value.Equals(strManifestResourceType));
                                    });

                                if (target != null && target.ResourceLink != null && target.ResourceLink.ResourceURI != null)
                                {
                                    // The manifest's base link is concatenated as a string with
                                    // the node's link, e.g. "/Scan/" + "Jobs" gives "/Scan/Jobs";
                                    // no separator is added.
                                    return man.ResourceMap.ResourceLink.ResourceURI + target.ResourceLink.ResourceURI;
                                }
                            }
                        }
                    }
                    else
                    {
                        SupportedTree ledmtree = Array.Find(discovery.SupportedTree, delegate (SupportedTree ledm)
                        {
                            return ledm.ResourceType.Equals(strType);
                        });
                        // If we find the supported tree type, return the URI,
                        // otherwise fall through and return null.
                        if (ledmtree != null)
                        {
                            return ledmtree.ResourceURI;
                        }
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Helper that formats and sends LEDM REST request to a device and returns an object of specified type
        /// containing data retrieved from the device.
        /// </summary>
        /// <param name="method"> HTTP method: GET, PUT, POST, DELETE</param>
        /// <param name="respObjType">Type of the object that the response payload should be parsed as</param>
        /// <param name="obj">Payload object to be sent in the HTTP body (for POST and PUT)</param>
        /// <param name="reqObjType">Type of the payload object being sent in the HTTP body (for POST and PUT)</param>
        /// <param name="strTreeOrIfcType">Tree or interface type to look up in the discovery tree.</param>
        /// <param name="strManifestResourceType">Resource to search for within manifest.</param>
        /// <param name="strDefaultLocation">String specifying the URI to the resource</param>
        /// <returns>Returns object of specified type containing data retrieved from the device.</returns>
        public async Task<object> PerformLEDM(string method, Type respObjType, object obj, Type reqObjType, string strTreeOrIfcType, string strManifestResourceType, String strDefaultLocation, int timeout = 0)
        {
            object respObj = null;

            using (Logging log = new Logging(this, "PerformLEDM"))
            {
                var response = await LEDMRequest(method, strTreeOrIfcType, strManifestResourceType, strDefaultLocation, obj, reqObjType, timeout);
                // The request may return null when it fails with no response at all, and then
                // reading StatusCode or the stream throws instead of returning null.
                using (response)
                {
                    using (Stream respStream = response.GetResponseStream())
                    {
                        // As error messages are const class instance, just return null in case of error
                        if (response.StatusCode == HttpStatusCode.OK && respObjType != null)
                        {
                            // try automatic deserialization
                            try
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    // The body is read as text first so it can be logged in full,
                                    // then encoded back to UTF-8 bytes for the serializer. This
                                    // means a reply in another declared encoding may no longer
                                    // match its XML declaration.
                                    StreamReader reader = new StreamReader(respStream);
                                    string text = reader.ReadToEnd();
                                    Logging.WriteHttpContent(text);

                                    byte[] raw = Encoding.UTF8.GetBytes(text);
                                    stream.Write(raw, 0, raw.Length);
                                    stream.Seek(0, SeekOrigin.Begin);

                                    XmlSerializer serializer = new XmlSerializer(respObjType);
                                    respObj = serializer.Deserialize(stream);
                                }
                            }
                            catch (Exception)
                            {
                                respObj = null;
                            }
                        }
                    }
                }

                return respObj;
            }
        }

        public async Task<Stream> PerformLEDMAsStream(string method, object obj, Type reqObjType, string strTreeOrIfcType, string strManifestResourceType, String strDefaultLocation, int timeout = 0)
        {
            Stream stream = null;

            using (Logging log = new Logging(this, "PerformLEDMAsStream"))
            {
                var response = await LEDMRequest(method, strTreeOrIfcType, strManifestResourceType, strDefaultLocation, obj, reqObjType, timeout);
                using (response)
                using (Stream responseStream = response.GetResponseStream())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // The whole body is buffered before the response and its stream are
                        // disposed at the end of this block, so the returned stream outlives them;
                        // the caller owns it and must dispose it.
                        var tempstream = new MemoryStream();
                        await responseStream.CopyToAsync(tempstream);
                        tempstream.Seek(0, SeekOrigin.Begin);
                        var contentEncoding = response.Headers["Content-Encoding"];
                        if (contentEncoding != null && contentEncoding.Contains("gzip"))
                        {
                            // Only a gzip Content-Encoding is unpacked; any other encoding, or
                            // none, is handed back as the raw bytes. The GZipStream owns the
                            // buffer and disposes it with itself.
                            stream = new GZipStream(tempstream, CompressionMode.Decompress);
                        }
                        else
                        {
                            stream = tempstream;
                        }
                    }
                }
            }
            // Null when the status is not OK, so callers must check before reading.
            return stream;
        }

        public object GetAnyElement(System.Xml.Linq.XElement Any, Type objType)
        {
            using (var log = new Logging(this, "GetAnyElement"))
            {
                // The element is serialized to text and parsed again, so objType must match its
                // root element name and namespace or Deserialize throws; the exception is not
                // caught here.
                byte[] byteArray = Encoding.UTF8.GetBytes(Any.ToString());
                using (MemoryStream stream = new MemoryStream(byteArray))
                {
                    stream.Position = 0;
                    XmlSerializer serializer = new XmlSerializer(objType);
                    return serializer.Deserialize(stream);
                }
            }
        }
    }
}
