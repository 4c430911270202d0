/*
 * Builds DiscoveryServer instances that all receive the one API helper given to this factory's
 * constructor.
 */
using GalvoLio.DataModel;
using APIHelperInterface;

namespace GalvoLio.WSDiscovery
{
    public class DiscoveryServerFactory : IDiscoveryServerFactory
    {
        private IAPIHelper _apiHelper;

        public DiscoveryServerFactory( IAPIHelper apiHelper )
        {
            _apiHelper = apiHelper;
        }
        public IDiscoveryServer CreateDiscoveryServer(bool isWSScanOnly = false)
        {
            // Each call returns a new server, passing the flag through; it is false when omitted.
            return new DiscoveryServer( _apiHelper, isWSScanOnly );
        }
    }
}
