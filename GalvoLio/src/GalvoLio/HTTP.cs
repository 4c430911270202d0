/*
 * Formats request lines, header blocks and timeout text as CRLF-separated strings for the log,
 * writes incoming response headers to the log, and serializes objects to XML. The formatting
 * methods only build strings, while LogIncomingHeaders writes the status code and header block.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using APIHelperInterface;
using WelreVik;

namespace GalvoLio
{
    /// <summary>
    /// Text of LEDM requests and replies for the log, and the XML bodies that LEDMHelper sends.
    /// </summary>
    public static class HTTP
    {
        public static string MakeRequestDescription(string location, string host, string method)
        {
            // Example: method GET, location /x and host h give "GET /x HTTP/1.1\r\nHost: h", with
            // no trailing line break.
            return method + " " + location + " HTTP/1.1\r\nHost: " + host;
        }

        public static string MakeHeaders(IHttpWebRequest req)
        {
            StringBuilder sb = new StringBuilder(req.Method + " " + req.RequestUri + "\r\n");
            IWebHeaderCollection headers = req.Headers;
            foreach (string key in headers.AllKeys)
                sb.Append(key + ": " + headers[key] + "\r\n");
            return sb.ToString();
        }

        public static string MakeContentDescription(string content, int timeout)
        {
            // A null content gives only the timeout line; otherwise the content follows on a new
            // line, so timeout 5000 and content c give "Timeout: 5000\r\nc".
            return "Timeout: " + timeout + (content != null ? "\r\n" + content : "");
        }

        public static void LogIncomingHeaders(IWebResponse response)
        {
            StringBuilder sb = new StringBuilder();
            IWebHeaderCollection headers = response.Headers;
            foreach (string key in headers.AllKeys)
                sb.Append(key + ": " + headers[key] + "\r\n");
            // The status enum is cast to int, so the log shows its number, such as 200, rather
            // than its name.
            Logging.WriteHttpResponse(((int)response.StatusCode).ToString(), sb.ToString());
        }

        public static class XmlConvert
        {
            /// <summary>The object serialized as XML, in a stream rewound to its start.</summary>
            public static MemoryStream ToMemoryStream(XmlSerializer serializer, object obj)
            {
                MemoryStream stream = new MemoryStream();
                serializer.Serialize(stream, obj);
                stream.Seek(0, SeekOrigin.Begin);
                return stream;
            }

            public static byte[] ToArray(XmlSerializer serializer, object obj)
            {
                // The stream is disposed here; ToArray copies its whole contents whatever its
                // position.
                using (MemoryStream stream = ToMemoryStream(serializer, obj))
                    return stream.ToArray();
            }
        }
    }
}
