/*
 * Declares the handler delegate for datagram message-received events and an abstract control that
 * exposes only the socket's quality of service.
 */
using Windows.Networking.Sockets;

namespace APIHelperInterface
{
	public delegate void IDatagramSocketMessageReceivedEventHandler(object sender, IDatagramSocketMessageReceivedEventArgs e);

	public abstract class IDatagramSocketControl
	{
		public abstract SocketQualityOfService QualityOfService { get; set; }
	}
}
