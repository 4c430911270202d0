/*
 * Abstract read-only view of a datagram socket's local and remote endpoints, with addresses as
 * HostName values and ports as strings.
 */
using Windows.Networking;

namespace APIHelperInterface
{
	public abstract class IDatagramSocketInformation
	{
		public abstract HostName LocalAddress { get; }

		public abstract string LocalPort { get; }

		public abstract HostName RemoteAddress { get; }

		public abstract string RemotePort { get; }
	}
}
