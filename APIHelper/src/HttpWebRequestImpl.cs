/*
 * Adapts a .NET HttpWebRequest to the shared IHttpWebRequest contract. Properties read and write
 * the request directly, and headers are exposed through WebHeaderCollectionImpl. Both response
 * paths, Begin/End and async, turn the raw HttpWebResponse into WebResponseImpl and a WebException
 * into WebExceptionImpl, so callers see only interface types.
 */
using System;
using System.IO;
using System.Net;
using APIHelperInterface;
using System.Threading.Tasks;

namespace APIHelper
{
    public class HttpWebRequestImpl : IHttpWebRequest
    {
        private HttpWebRequest backingfield;
        private Stream _requestStream;

        public HttpWebRequestImpl(string location)
        {
            _requestStream = null;
            // WebRequest.CreateHttp throws UriFormatException for a malformed URL and
            // NotSupportedException for a scheme other than http or https.
            backingfield = WebRequest.CreateHttp(location);
        }

        public override string ContentType
        {
            get
            {
                return backingfield.ContentType;
            }
            set
            {
                backingfield.ContentType = value;
            }
        }

        public override IWebHeaderCollection Headers
        {
            get
            {
                // Each read builds a new wrapper, but around the request's own collection, so
                // header writes made through it change the request.
                return new WebHeaderCollectionImpl(backingfield.Headers);
            }
            set
            {
                // Only a WebHeaderCollectionImpl can be assigned; any other IWebHeaderCollection,
                // or null, leaves the current headers unchanged.
                WebHeaderCollectionImpl whci = value as WebHeaderCollectionImpl;
                if (whci != null)
                {
                    backingfield.Headers = whci.backingfield;
                }

            }
        }

        public override string Method
        {
            get
            {
                return backingfield.Method;
            }
            set
            {
                backingfield.Method = value;
            }
        }

        public override Object Proxy
        {
            get
            {
                return backingfield.Proxy;
            }
            set
            {
                // A value that is not an IWebProxy is stored as null through the as cast.
                backingfield.Proxy = value as IWebProxy;
            }
        }

        public override Uri RequestUri
        {
            get{
                return backingfield.RequestUri;
            }
        }

        public override bool UseDefaultCredentials
        {
            get
            {
                return backingfield.UseDefaultCredentials;
            }
            set
            {
                backingfield.UseDefaultCredentials = value;
            }
        }

        public override void Abort()
        {
            backingfield.Abort();
        }

        public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
        {
            return backingfield.BeginGetRequestStream(callback, state);
        }

        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            return backingfield.BeginGetResponse(callback, state);
        }

        /// <summary>
        /// Unlike the response methods, a WebException thrown here reaches the caller unwrapped.
        /// </summary>
        public override Stream EndGetRequestStream(IAsyncResult asyncResult)
        {
            return backingfield.EndGetRequestStream(asyncResult);
        }

        public override IWebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            // Only WebException is translated. The original is kept inside WebExceptionImpl, so
            // BaseWebException and Response still expose it, and other exception types propagate
            // unchanged.
            try
            {
                return new WebResponseImpl(backingfield.EndGetResponse(asyncResult) as HttpWebResponse);
            }
            catch (System.Net.WebException we)
            {
                throw new WebExceptionImpl(we);
            }
        }

        public override Task<Stream> GetRequestStreamAsync()
        {
            return backingfield.GetRequestStreamAsync();
        }

        public async override Task<IWebResponse> GetResponseAsync()
        {
            try
            {
                // Awaiting inside the try lets a failed request surface here as a WebException,
                // which is rethrown as WebExceptionImpl just as in EndGetResponse.
                return new WebResponseImpl(await backingfield.GetResponseAsync() as HttpWebResponse);
            }
            catch (System.Net.WebException we)
            {
                throw new WebExceptionImpl(we);
            }
        }


        public override string Accept {
            get { return backingfield.Accept; }
            set { backingfield.Accept = value; }
        }

        public override bool AllowReadStreamBuffering {
            get { return backingfield.AllowReadStreamBuffering; }
            set { backingfield.AllowReadStreamBuffering = value; }
        }

        /// <summary>
        /// ContinueTimeout and Timeout are millisecond values passed straight to the underlying
        /// request.
        /// </summary>
        public override int ContinueTimeout {
            get { return backingfield.ContinueTimeout; }
            set { backingfield.ContinueTimeout = value; }
        }

        public override bool HaveResponse {
            get { return backingfield.HaveResponse; }
        }

        public override bool SupportsCookieContainer {
            get { return backingfield.SupportsCookieContainer; }
        }

        public override bool KeepAlive {
            get { return backingfield.KeepAlive; }
            set { backingfield.KeepAlive = value; }
        }

        public override string UserAgent {
            get { return backingfield.UserAgent; }
            set { backingfield.UserAgent = value; }
        }

        public override int Timeout {
            get { return backingfield.Timeout; }
            set { backingfield.Timeout = value; }
        }
    }
}
