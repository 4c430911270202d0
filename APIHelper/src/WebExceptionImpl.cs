/*
 * Carries a .NET WebException across the shared IWebException contract, rebuilding the failed
 * response as WebResponseImpl on demand.
 */
using APIHelperInterface;
using System;
using System.Net;

namespace APIHelper
{
    public class WebExceptionImpl: IWebException
    {
        private WebException backingfield;

        public WebExceptionImpl()
            : base("", null)
        {
        }

        public WebExceptionImpl(String msg)
            : base(msg, null)
        {

        }

        public WebExceptionImpl(String msg, Exception inner)
            : base(msg, inner)
        {

        }

        /// <summary>
        /// Only this constructor stores a WebException; the message-based ones leave it null, so
        /// Response and BaseWebException then return null.
        /// </summary>
        public WebExceptionImpl(WebException except)
        {
            backingfield = except;
        }

        public override IWebResponse Response
        {
            get
            {
                if (backingfield == null || backingfield.Response == null)
                    return null;
                
                // A new wrapper is built on each read, all around the same response.
                return new WebResponseImpl(backingfield.Response as HttpWebResponse);
            }
        }

        override public WebException BaseWebException
        {
            get
            {
                return backingfield;
            }
        }
    }
}
