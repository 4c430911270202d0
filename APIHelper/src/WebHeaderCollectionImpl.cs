/*
 * Exposes a .NET WebHeaderCollection through IWebHeaderCollection. Every member reads or writes
 * the wrapped collection directly, so wrappers over the same collection all see the same headers.
 */
using APIHelperInterface;
using System;
using System.Net;

namespace APIHelper
{
    public class WebHeaderCollectionImpl : IWebHeaderCollection
    {
        /// <summary>
        /// Public so HttpWebRequestImpl can take the inner collection back out when a wrapper is
        /// assigned to a request's Headers.
        /// </summary>
        public WebHeaderCollection backingfield { get; set; }

        public WebHeaderCollectionImpl(WebHeaderCollection headers)
        {
            backingfield = headers;
        }

        public override string[] AllKeys
        {
            get
            {
                return backingfield.AllKeys;
            }
        }

        public override int Count
        {
            get
            {
                return backingfield.Count;
            }
        }

        /// <summary>
        /// Indexing by HttpRequestHeader or by name reaches the same entries; a missing header
        /// reads as null.
        /// </summary>
        public override string this[HttpRequestHeader header]
        {
            get
            {
                return backingfield[header];
            }
            set
            {
                backingfield[header] = value;
            }
        }

        public override string this[string name]
        {
            get
            {
                return backingfield[name];
            }
            set
            {
                backingfield[name] = value;
            }
        }

        public override String ToString()
        {
            return backingfield.ToString();
        }
    }
}
