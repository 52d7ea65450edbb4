using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmMaocsBD;
using Xunit;

/// <summary>
/// Each test drives KNmMaocs as the desktop application does, against the stand-in server hosted
/// here on a free localhost port.
/// </summary>
public class KNmMaocsTests : IDisposable
{
    private readonly int port;
    private ServiceHost host;
    private readonly KNmMaocs maocs = new KNmMaocs();

    public KNmMaocsTests()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServerService.Open(port);
        maocs.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        maocs.Dispose();
        host.Close();
    }

    private int Login(string user, out object output, out string error)
    {
        return maocs.ProgramLogin(new object[] { user, "secret" }, out output, out error);
    }

    [Fact]
    public void LoginIsAcceptedOrRefused()
    {
        object output;
        string error;
        Assert.Equal(1, Login("", out output, out error));
        Assert.Contains("empty", error);
        Assert.Equal(0, Login("ana", out output, out error));
        Assert.Equal(new object[] { "ana" }, output);
        Assert.Throws<COMException>(() => maocs.ProgramLogin("ana", out output, out error));
    }
}
