/*
 * Wraps an HttpWebResponse for shared code. Properties read the response directly, headers come
 * back as a fresh WebHeaderCollectionImpl, and disposing the wrapper disposes the response once.
 */
using APIHelperInterface;
using System;
using System.Net;

namespace APIHelper
{
    public class WebResponseImpl: IWebResponse
    {
        #region IDispose

        private HttpWebResponse backingfield;
        bool disposed = false;
        /// <summary>
        /// Releases the response only on the first call with disposing true, and tolerates a null
        /// response, which callers can pass when their as cast fails. The base Dispose still runs
        /// every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed) {
                if (disposing) {
                    if (backingfield != null) {
                        backingfield.Dispose();
                    }
                }
                disposed = true;
            }
            base.Dispose(disposing);
        }
        #endregion


        /// <summary>
        /// The other members dereference the response directly, so they require it to be non-null.
        /// </summary>
        public WebResponseImpl(HttpWebResponse response)
        {
            backingfield = response;
        }
        public override long ContentLength
        {
            get
            {
                return backingfield.ContentLength;
            }
        }

        public override string ContentType
        {
            get
            {
                return backingfield.ContentType;
            }
        }

        public override IWebHeaderCollection Headers
        {
            get
            {
                return new WebHeaderCollectionImpl(backingfield.Headers);
            }
        }

        public override Uri ResponseUri
        {
            get
            {
                return backingfield.ResponseUri;
            }
        }

        public override bool SupportsHeaders
        {
            get
            {
                return backingfield.SupportsHeaders;
            }
        }

        public override System.IO.Stream GetResponseStream()
        {
            // The stream belongs to the response, so it should be read before this wrapper is
            // disposed.
            return backingfield.GetResponseStream();
        }

        public override string Method {
            get { return backingfield.Method; }
        }

        public override HttpStatusCode StatusCode {
            get { return backingfield.StatusCode; }
        }

        public override string StatusDescription {
            get { return backingfield.StatusDescription; }
        }
    }
}
