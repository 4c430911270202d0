/*
 * Abstract HTTP request that a caller configures and then sends in one of two styles: the
 * Begin/End pair with a callback, or the Task-returning methods, with responses returned as
 * IWebResponse.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace APIHelperInterface
{
	public abstract class IHttpWebRequest
	{
		public abstract string Accept { get; set; }
		public abstract bool AllowReadStreamBuffering { get; set; }
		public abstract int ContinueTimeout { get; set; }
		public abstract string ContentType { get; set; }
		public abstract IWebHeaderCollection Headers { get; set; }
		/// <summary>
		/// Read-only, so callers can query whether a response has arrived but cannot set it.
		/// </summary>
		public abstract bool HaveResponse { get; }
		public abstract string Method { get; set; }
		public abstract object Proxy { get; set; }
		public abstract Uri RequestUri { get; }
		public abstract bool SupportsCookieContainer { get; }
		public abstract bool UseDefaultCredentials { get; set; }
		public abstract bool KeepAlive { get; set; }
		public abstract string UserAgent { get; set; }
		public abstract int Timeout { get; set; }

		public abstract void Abort();
		/// <summary>
		/// Asynchronous-pattern pairs: each Begin call returns an IAsyncResult, and that same
		/// object is passed to the matching End call to get the request stream or the response.
		/// </summary>
		public abstract IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state);
		public abstract IAsyncResult BeginGetResponse(AsyncCallback callback, object state);
		public abstract Stream EndGetRequestStream(IAsyncResult asyncResult);
		public abstract IWebResponse EndGetResponse(IAsyncResult asyncResult);
		/// <summary>
		/// Task-based counterparts of the Begin/End pairs above.
		/// </summary>
		public abstract Task<Stream> GetRequestStreamAsync();
		public abstract Task<IWebResponse> GetResponseAsync();
	}
}
