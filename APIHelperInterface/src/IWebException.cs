/*
 * Abstract exception that pairs an HTTP response with an underlying System.Net.WebException, both
 * of which subclasses must supply.
 */
namespace APIHelperInterface
{
    using System;
    using System.Net;
    public abstract class IWebException : Exception
    {
        public abstract IWebResponse Response { get; }

        public abstract WebException BaseWebException { get; }

        /// <summary>
        /// Passes an empty message and no inner exception to Exception.
        /// </summary>
        protected IWebException() : base("", null)
        {
        }

        protected IWebException(string msg) : base(msg, null)
        {
        }

        protected IWebException(string msg, Exception inner) : base(msg, inner)
        {
        }
    }

}
