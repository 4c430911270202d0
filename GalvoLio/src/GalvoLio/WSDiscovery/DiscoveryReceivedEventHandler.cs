namespace GalvoLio.WSDiscovery
{
    using GalvoLio.DataModel;
    using WelreVik;

    /// <summary>
    /// Event that will be generated when a probeMatches is received on UDPListener.
    /// 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DiscoveryReceivedEventHandler(object sender, DiscoveryReceivedEventArgs e);

}
