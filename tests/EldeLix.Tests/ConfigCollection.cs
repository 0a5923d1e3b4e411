using System.Net;
using System.Net.Sockets;
using HostStandIn;
using Microsoft.AspNetCore.Builder;

namespace EldeLix.Tests;

/// <summary>
/// Tests that read or write the config folder beside the test binaries, or that set the HTTP
/// services' shared access key, run one at a time, beside one stand-in server.
/// </summary>
[CollectionDefinition("config", DisableParallelization = true)]
public class ConfigCollection : ICollectionFixture<StandInFixture>
{
}

/// <summary>
/// The stand-in for the live platform and the music API at localhost on a free port.
/// </summary>
public class StandInFixture : IAsyncLifetime
{
    private WebApplication app;

    public string BaseUrl { get; private set; } = "";

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async Task InitializeAsync()
    {
        BaseUrl = $"http://localhost:{FreePort()}";
        app = StandInServer.Build(["--urls", BaseUrl]);
        await app.StartAsync();
    }

    public async Task DisposeAsync() => await app.DisposeAsync();
}
