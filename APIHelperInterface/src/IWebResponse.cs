/*
 * Abstract HTTP response contract exposing content metadata, headers, the request method, the
 * status and the body stream, all implemented by subclasses. Disposal uses the same pattern as the
 * other abstract types.
 */
namespace APIHelperInterface
{
    using System;
    using System.Net;
    using System.IO;
    public abstract class IWebResponse : System.IDisposable
    {
        public abstract long ContentLength { get; }
        public abstract string ContentType { get; }
        public abstract IWebHeaderCollection Headers { get; }
        public abstract Uri ResponseUri { get; }
        public abstract bool SupportsHeaders { get; }
        public abstract Stream GetResponseStream();

        public abstract string Method { get; }
        public abstract HttpStatusCode StatusCode { get; }
        public abstract string StatusDescription { get; }

        /// <summary>
        /// Empty here; a subclass that owns a response or stream overrides this to release it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
