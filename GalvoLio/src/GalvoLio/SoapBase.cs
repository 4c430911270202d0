/*
 * Shared plumbing for the SOAP devices: an envelope serializer that uses the subclass's namespace
 * prefixes, an HTTP POST with its own timeout that turns a fault reply into lastError, a
 * one-datagram multicast for discovery, a reply deserializer and the quality factor mapping.
 * SoapPost catches and logs exceptions and returns the response (an error response included) or
 * null. Callers read lastError afterwards; because SoapPost only ever sets it, LJSoapScanDevice
 * resets it to Ok before posting.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using APIHelperInterface;
using Windows.Networking;
using Windows.Storage.Streams;
using WelreVik;

namespace GalvoLio
{
    /// <summary>
    /// The fault subcodes that callers act on; any other fault, or none, is Ok.
    /// </summary>
    public enum SoapError
    {
        Ok,
        /// <summary>
        /// These names must match the fault subcode text after its prefix exactly, because SoapPost
        /// parses them with a case-sensitive Enum.TryParse.
        /// </summary>
        ClientErrorNoImagesAvailable,
        ServerErrorNotAcceptingJobs,
        ClientErrorJobIdNotFound
    }

    /// <summary>
    /// Sends SOAP envelopes: a POST to url_, or a WS-Discovery multicast to the group of the
    /// standard (the setting GALVOLIO_WSD_ADDRESS replaces the group address).
    /// </summary>
    public class SoapBase
    {
        public const string wsdiscoGroup = "239.255.255.250";
        public const string wsdiscoServiceName = "3702";

        protected XmlSerializerNamespaces serns = new XmlSerializerNamespaces();
        protected IAPIHelper apiHelper_;
        protected string url_;
        /// <summary>
        /// Read once for each instance; when the variable is unset, the group constant is used.
        /// </summary>
        protected string wsdiscoHostName = Environment.GetEnvironmentVariable("GALVOLIO_WSD_ADDRESS") ?? wsdiscoGroup;
        protected SoapError lastError = SoapError.Ok;

        public SoapBase(IAPIHelper apiHelper)
        {
            apiHelper_ = apiHelper;
        }

        protected byte[] SerializeEnvelope(Envelope env)
        {
            XmlSerializer xs = new XmlSerializer(typeof(Envelope));

            using (MemoryStream mem = new MemoryStream())
            {
                // UTF-8 without a byte order mark, matching the charset in SoapPost's content
                // type. The writer is disposed before ToArray, so everything has been flushed.
                using (XmlWriter writer = XmlWriter.Create(mem, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    xs.Serialize(writer, env, serns);
                }

                return mem.ToArray();
            }
        }

        /// <summary>
        /// Posts the envelope to url_. An HTTP error status gives its response (and lastError from
        /// its Fault); no answer within the timeout, or no connection, gives null.
        /// </summary>
        protected async Task<IWebResponse> SoapPost(Envelope env, int timeout)
        {
            using (Logging log = new Logging(this, "SoapPost"))
            {
                IWebResponse response = null;

                try
                {
                    byte[] buffer = SerializeEnvelope(env);
                    Logging.WriteHttpRequest("POST", url_);
                    Logging.WriteHttpContent(Encoding.UTF8.GetString(buffer));

                    IHttpWebRequest req = apiHelper_.CreateHttpWebRequest(url_);
                    req.Method = "POST";
                    req.ContentType = "application/soap+xml; charset=utf-8";

                    // Writing the body and waiting for the reply run as one task, so the single
                    // timeout below covers both steps.
                    Task<IWebResponse> post = Task.Run(async () =>
                    {
                        using (Stream stream = await req.GetRequestStreamAsync())
                        {
                            stream.Write(buffer, 0, buffer.Length);
                        }

                        return await req.GetResponseAsync();
                    });

                    // If the delay finishes first, the request is aborted and null is returned,
                    // which LJSoapScanDevice treats as unreachable.
                    if (await Task.WhenAny(post, Task.Delay(timeout)) != post)
                    {
                        req.Abort();
                        Logging.Write("No answer within {0}ms", timeout);
                        return null;
                    }

                    response = await post;
                    Logging.WriteHttpResponse(response.StatusCode.ToString(), "");
                }
                catch (IWebException e)
                {
                    // An HTTP error status arrives as an IWebException, and its response is
                    // returned to the caller like a normal one.
                    response = e.Response;

                    if (response != null)
                    {
                        Logging.WriteHttpResponse(response.StatusCode.ToString(), "");

                        try
                        {
                            // A reply without a Fault, code or subcode throws here, and the
                            // exception is only logged.
                            SoapFault fault = DeserializeResponseEnvelope(response).body.SoapFault;
                            string subcode = fault.Code.Subcode.Value;
                            SoapError error;
                            // Example: the subcode "wscn:ClientErrorJobIdNotFound" is cut after
                            // the colon and parses. A subcode with no colon is parsed whole, and
                            // one that matches no member leaves lastError unchanged.
                            if (Enum.TryParse(subcode.Substring(subcode.IndexOf(':') + 1), out error))
                            {
                                lastError = error;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.WriteException(ex);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Other failures are logged and leave response as it was, normally null.
                    Logging.WriteException(e);
                }

                return response;
            }
        }

        /// <summary>
        /// Sends the envelope as one datagram to the WS-Discovery group and port from the socket.
        /// </summary>
        protected async Task<bool> SoapMulticast(Envelope env, IDatagramSocket socket)
        {
            using (Logging log = new Logging(this, "SoapMulticast"))
            {
                try
                {
                    byte[] buffer = SerializeEnvelope(env);
                    // The port is the service name constant, and the host is the group address or
                    // its override.
                    IOutputStream stream = await socket.GetOutputStreamAsync(new HostName(wsdiscoHostName), wsdiscoServiceName);
                    DataWriter writer = new DataWriter(stream);
                    writer.WriteBytes(buffer);
                    await writer.StoreAsync();
                    // True means the datagram was handed to the socket, not that any device
                    // answered.
                    return true;
                }
                catch (Exception e)
                {
                    Logging.WriteException(e);
                    return false;
                }
            }
        }

        protected Envelope DeserializeResponseEnvelope(IWebResponse response)
        {
            XmlSerializer xs = new XmlSerializer(typeof(Envelope));

            using (Stream stream = response.GetResponseStream())
            {
                return (Envelope)xs.Deserialize(stream);
            }
        }

        /// <summary>
        /// The device's quality factor for a compression: the top of its range for Low, the
        /// bottom for High, the middle otherwise (RESTScanner.CalcQFactor is the LEDM twin).
        /// </summary>
        protected static int CalculateQFactor(CompressionAmount compression, int min, int max)
        {
            // With LJSoapScanDevice's bounds of 1 and 100, Low gives 100, High gives 1, and
            // anything else gives (1 + 100) / 2 = 50 by integer division.
            switch (compression)
            {
                case CompressionAmount.Low:
                    return max;
                case CompressionAmount.High:
                    return min;
                default:
                    return (min + max) / 2;
            }
        }
    }
}
