using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GalvoLio.DataModel;
using GalvoLio.WSDiscovery;
using ScannerDevice;
using Xunit;
using T = GalvoLio.DataModel.DiscoveredDevice.DeviceType;

/// <summary>WS-Discovery through DiscoveryServer as DeviceInfo and App use it, against the stand-in scanner.</summary>
public class DiscoveryTests
{
    static readonly APIHelper.APIHelper apiHelper = new APIHelper.APIHelper();

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static Device StartDevice(Options o)
    {
        Environment.SetEnvironmentVariable("GALVOLIO_WSD_ADDRESS", "127.0.0.1");
        o.HttpPort = FreePort();
        var d = new Device(o);
        try { d.Start(); }
        catch (Exception) { d.Dispose(); throw; }
        return d;
    }

    static IDiscoveryServer Server(bool wsScanOnly = false) =>
        new DiscoveryServerFactory(apiHelper).CreateDiscoveryServer(wsScanOnly);

    /// <summary>Runs a multicast search as DeviceInfo does; returns what Received gave once Stopped fired.</summary>
    static async Task<List<DiscoveredDevice>> Discover(IDiscoveryServer server)
    {
        var found = new List<DiscoveredDevice>();
        var stopped = new TaskCompletionSource<bool>();
        server.wsSearchType = "wsdp:Device";
        server.Received += (s, e) => { lock (found) found.Add(e.device); };
        server.Stopped += (s, e) => stopped.TrySetResult(true);
        Assert.True(await server.Start());
        Assert.Same(stopped.Task, await Task.WhenAny(stopped.Task, Task.Delay(30000)));
        return found;
    }

    [Fact]
    public async Task Start_FindsTheScannerOnce()
    {
        var o = new Options();
        using (StartDevice(o))
        {
            // The stand-in sends each match twice (SOAP-over-UDP): the repeat adds no device.
            var d = Assert.Single(await Discover(Server()));
            Assert.Equal(o.Name + " (localhost)", d.Name);
            Assert.Equal("127.0.0.1", d.Address);
            Assert.Equal(o.Uuid, d.ID);
            // The vendor extension's RESTScan already types it, so the metadata is not fetched.
            Assert.Equal(new[] { T.RESTScan }, d.DeviceTypes);
            Assert.False(((WSDiscoveredDevice)d).IsFixedIP);
        }
    }

    [Fact]
    public async Task Start_DropsAComputer()
    {
        using (StartDevice(new Options { Computer = true }))
        {
            Assert.Empty(await Discover(Server()));
        }
    }

    [Fact]
    public async Task SearchByAddress_FindsTheScannerOrNullWithinTheTimeout()
    {
        var o = new Options();
        using (var dev = StartDevice(o))
        {
            var d = (WSDiscoveredDevice)await Server().SearchByAddress(dev.HttpAddress, 5000);
            Assert.True(d.IsFixedIP);
            Assert.Equal(o.Uuid, d.ID);
            Assert.Equal(new[] { T.RESTScan }, d.DeviceTypes);
        }

        // A closed port, and a port that takes the connection but never answers.
        var sw = Stopwatch.StartNew();
        Assert.Null(await Server().SearchByAddress("127.0.0.1:" + FreePort(), 2000));
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            Assert.Null(await Server().SearchByAddress("127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port, 2000));
        }
        finally { silent.Stop(); }
        Assert.InRange(sw.ElapsedMilliseconds, 0, 6000);
    }

    [Fact]
    public async Task SearchByID_ResolvesAKnownEndpointId()
    {
        var o = new Options();
        using (StartDevice(o))
        {
            var d = await new DiscoveryServer(apiHelper).SearchByID(o.Uuid, 5000);
            Assert.Equal(o.Uuid, d.ID);
            Assert.Equal("127.0.0.1", d.Address);
            Assert.Null(await new DiscoveryServer(apiHelper).SearchByID("urn:uuid:" + Guid.NewGuid(), 1000));
        }
    }

    [Fact]
    public async Task Metadata_TakesNamesAsTheyAreAndAScannerWithoutOne()
    {
        // A brace in the friendly name is text, not a format item.
        var o = new Options { Name = "Scanner {1}" };
        using (var dev = StartDevice(o))
        {
            var t = new WSTransferDevice(apiHelper);
            await t.GetMetadata(o.Uuid, "http://" + dev.HttpAddress + Discovery.MetadataPath);
            Assert.Equal(o.Name, t.FriendlyName);
            Assert.Equal("SN0001", t.SerialNumber);
        }

        // No friendly name and no model: the scanner is still found, without a name.
        using (var dev = StartDevice(new Options { Name = "" }))
        {
            var d = await Server(true).SearchByAddress(dev.HttpAddress, 5000);
            Assert.Equal(new[] { T.WSScan }, d.DeviceTypes);
            Assert.Null(d.Name);
        }
    }

    [Fact]
    public async Task WSScanOnly_KeepsRESTScanOffInSearchAndRefresh()
    {
        var o = new Options();
        using (var dev = StartDevice(o))
        {
            var d = (WSDiscoveredDevice)await Server(true).SearchByAddress(dev.HttpAddress, 5000);
            // Untyped by the vendor extension, the device gets WSScan and its endpoint from the metadata.
            Assert.Equal(new[] { T.WSScan }, d.DeviceTypes);
            Assert.Equal("http://" + dev.HttpAddress + Discovery.ScanPath, d.ServiceEndpoint);

            // The stand-in's directed probe is not on port 80, which the reported address means.
            d.Address = dev.HttpAddress;
            await d.Refresh();
            Assert.True(d.IsOnline);
            Assert.Equal(new[] { T.WSScan }, d.DeviceTypes);
        }
    }
}
