/*
 * Abstract header collection that can be indexed either by the HttpRequestHeader enum or by a
 * header name string.
 */
using System.Net;

namespace APIHelperInterface
{
	public abstract class IWebHeaderCollection
	{
		public abstract string[] AllKeys { get; }

		public abstract int Count { get; }

		public abstract string this[HttpRequestHeader header] { get; set; }

		public abstract string this[string name] { get; set; }
	}
}
