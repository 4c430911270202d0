/*
 * Event data for a received datagram: both endpoint addresses, the sender's port, and the payload
 * as either a DataReader or a raw input stream.
 */
using System;

using Windows.Networking;
using Windows.Storage.Streams;

namespace APIHelperInterface
{
	public abstract class IDatagramSocketMessageReceivedEventArgs : EventArgs
	{
		public abstract HostName LocalAddress { get; }
		public abstract HostName RemoteAddress { get; }

		public abstract string RemotePort { get; }

		public abstract DataReader GetDataReader();

		public abstract IInputStream GetDataStream();
	}
}
