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
    /// <summary>
    /// Kept so that LoseConnection can reopen the host at the same address the client was given.
    /// </summary>
    private readonly int port;
    private ServiceHost host;
    private readonly KNmMaocs maocs = new KNmMaocs();

    public KNmMaocsTests()
    {
        // Binding to port 0 makes the system pick a free port; the listener is stopped only so the
        // host can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServerService.Open(port);
        maocs.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // The client goes first, so its channel is closed while the host is still up; tests that
        // already disposed it expect this second Dispose not to throw.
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
        // A bare string instead of an object array is expected to surface as a COMException rather
        // than reach the server.
        Assert.Throws<COMException>(() => maocs.ProgramLogin("ana", out output, out error));
    }

    [Fact]
    public void GenericSendsTheDataAndDBNullAsOneEmptyString()
    {
        object output;
        string error;
        Login("ana", out output, out error);
        Assert.Equal(2, maocs.Generic(new object[] { "a", 1 }, out output));
        Assert.Equal(new object[] { "a", 1 }, output);
        // The test expects DBNull.Value to arrive as { "" }, which the server echoes back.
        maocs.Generic(DBNull.Value, out output);
        Assert.Equal(new object[] { "" }, output);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServersDate()
    {
        object output;
        string error;
        Login("ana", out output, out error);
        // The server answers DateTime.Now on this machine, so a two-minute window leaves room for
        // call latency.
        Assert.InRange(maocs.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ProgramCallsReachTheServer()
    {
        object output;
        string error;
        Login("ana", out output, out error);
        Assert.Equal(3, maocs.GenerarRMT(new object[] { "a", "b", "c" }));
        maocs.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "ana", out output);
        Assert.Equal(new object[] { "P01", "P02" }, output);
        maocs.ActualizarSalidas("P01");
        maocs.AsignaEmpresa(new object[] { "01" });
    }

    [Fact]
    public void EjecutarSQLGivesTheServersAnswer()
    {
        object output;
        string error;
        Login("ana", out output, out error);
        Assert.Equal(0, maocs.EjecutarSQL(new object[] { "select 1" }, out output, out error));
        Assert.Equal(new object[] { "select 1" }, output);
        Assert.Equal("", error);
    }

    [Fact]
    public void MidasProviderCalls()
    {
        object output;
        string error;
        Login("ana", out output, out error);
        object owner = "owner";
        int errors, records;
        // The server returns null and stores "delta" under "orders" for this session; the client
        // is expected to turn the null into DBNull.Value.
        Assert.Equal(DBNull.Value, maocs.AS_ApplyUpdates("orders", "delta", -1, out errors, ref owner));
        object parameters = new object[] { "x" };
        Assert.Equal("delta", maocs.AS_GetRecords("orders", -1, out records, 0, "select", ref parameters, ref owner));
        Assert.Equal(1, records);
        Assert.Equal("orders", maocs.AS_GetProviderNames());
        // A Params value that is neither an array nor DBNull comes back replaced by "".
        parameters = 5;
        maocs.AS_GetRecords("orders", -1, out records, 0, "select", ref parameters, ref owner);
        Assert.Equal("", parameters);
        parameters = DBNull.Value;
        Assert.Equal("delta", maocs.AS_GetRecords("orders", -1, out records, 0, null, ref parameters, ref owner));
        // DBNull.Value is sent as { "" }, and the server returns element 0, so the result is "".
        Assert.Equal("", maocs.AS_DataRequest("orders", DBNull.Value));
        Assert.Equal("d", maocs.AS_DataRequest("orders", new object[] { "d", 2 }));
        Assert.Equal("orders", maocs.AS_GetParams("orders", ref owner));
        Assert.Equal("row", maocs.AS_RowRequest("orders", "row", 1, ref owner));
        parameters = 7;
        maocs.AS_Execute("orders", "update", ref parameters, ref owner);
    }

    [Fact]
    public void AFaultBecomesACOMExceptionWithItsText()
    {
        // The server throws a FaultException without a login, and the client is expected to
        // rethrow its text in a COMException.
        Assert.StartsWith("No session", Assert.Throws<COMException>(() => maocs.ActualizarSalidas("P01")).Message);
        Assert.StartsWith("No session", Assert.Throws<COMException>(() => maocs.AsignaEmpresa(new object[] { "01" })).Message);
        object owner = "";
        Assert.StartsWith("No session", Assert.Throws<COMException>(() => maocs.AS_Execute("orders", "", ref owner, ref owner)).Message);
    }

    private void LoseConnection()
    {
        // Closing the host drops the session, so the reopened host starts with no login and no
        // stored providers.
        host.Close();
        host = AppServerService.Open(port);
    }

    [Fact]
    public void AfterAConnectionLossSomeCallsLogInAgainAndOthersReportIt()
    {
        object output;
        string error;
        Login("ana", out output, out error);
        LoseConnection(); // Mono reports it as a timeout: the SQL and the delta are not sent again
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => maocs.EjecutarSQL(new object[] { "select 1" }, out output, out error)).Message);
        // This succeeds only if the client logged in again, because the new session refuses calls
        // until ProgramLogin sets its user.
        Assert.Equal(0, maocs.EjecutarSQL(new object[] { "select 1" }, out output, out error));
        Assert.Equal(new object[] { "select 1" }, output);
        LoseConnection();
        object owner = "", parameters = DBNull.Value;
        int records, errors;
        Assert.Throws<COMException>(() => maocs.AS_ApplyUpdates("orders", "delta", -1, out errors, ref owner));
        Assert.Equal(DBNull.Value, maocs.AS_ApplyUpdates("orders", "delta", -1, out errors, ref owner));
        LoseConnection();
        // No exception is expected, but the new session has no "orders" entry, so the server's
        // lookup yields null.
        Assert.Null(maocs.AS_GetRecords("orders", -1, out records, 0, "select", ref parameters, ref owner));
        LoseConnection();
        // Unlike EjecutarSQL and AS_ApplyUpdates, Generic is expected to report the loss on this
        // call.
        var lost = Assert.Throws<COMException>(() => maocs.Generic(new object[] { "a" }, out output));
        Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
        maocs.Dispose(); // does not throw after the loss
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        object output;
        string error;
        Login("ana", out output, out error);
        maocs.Dispose();
        // The call after Dispose must fail, which shows the channel is closed rather than
        // reopened.
        Assert.Throws<COMException>(() => maocs.EjecutarSQL(new object[] { "select 1" }, out output, out error));
    }
}
