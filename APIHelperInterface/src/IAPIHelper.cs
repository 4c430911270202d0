/*
 * Abstract factory that gives code platform services without naming concrete types: datagram
 * sockets, timers, message dialogs, page navigation, HTTP requests, host names and running
 * actions, each supplied by a subclass.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.UI.Core;

namespace APIHelperInterface
{
	public abstract class IAPIHelper
	{
		/// <summary>
		/// Four timeout tiers that the constructor defaults to 5000, 10000, 30000 and 45000;
		/// callers can change any of them after construction through the public setters.
		/// </summary>
		public int ShortTimeout { get; set; }
		public int StandardTimeout { get; set; }
		public int LongTimeout { get; set; }
		public int ExtraLongTimeout { get; set; }

		/// <summary>
		/// The constructor leaves this null, so it is null until a caller assigns it.
		/// </summary>
		public CoreDispatcher Dispatcher { get; set; }

		protected IAPIHelper()
		{
			ShortTimeout = 5000;
			StandardTimeout = 10000;
			LongTimeout = 30000;
			ExtraLongTimeout = 45000;

			Dispatcher = null;
		}

		public abstract IDatagramSocket CreateDatagramSocket();

		public abstract ITimer CreateTimer();

		public abstract IReadOnlyList<HostName> GetHostNames();

		public abstract IMessageDialog CreateMessageDialog();

		public abstract IPageNavigation CreatePageNavigation(Dictionary<string, System.Type> pageTypes);

		public abstract IHttpWebRequest CreateHttpWebRequest(string location);

		/// <summary>A request for location, taken relative to baseUrl unless it is absolute.</summary>
		public abstract IHttpWebRequest CreateRequest(string location, string baseUrl);

		public abstract Task RunAsync(System.Action a);
	}
}
