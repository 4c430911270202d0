/*
 * Builds an IDiscoveryServer for a flag that defaults to false.
 */
namespace GalvoLio.WSDiscovery
{
    public interface IDiscoveryServerFactory
    {
        IDiscoveryServer CreateDiscoveryServer(bool isWSScanOnly = false);
    }
}
