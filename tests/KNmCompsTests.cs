using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmCompsBD;
using Midas;
using Xunit;

/// <summary>
/// Each test uses KNmComps as a COM caller does, against the stand-in server opened in-process on
/// a free loopback port, logged in as admin.
/// </summary>
public class KNmCompsTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    readonly KNmComps comps = new KNmComps();
    object dataOut, owner = "";
    string error;
    int count;

    public KNmCompsTests()
    {
        // Port 0 makes the system pick a free port, and the listener is stopped again so the host
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KNmCompsService.Open(port, "admin", "secreto");
        comps.Set_Appserver("localhost", port.ToString());
        // The login result is not checked here; tests rely on being logged in as admin from the
        // start.
        comps.ProgramLogin(new object[] { "admin", "secreto" }, out dataOut, out error);
    }

    public void Dispose()
    {
        comps.Dispose();
        host.Close();
    }

    /// <summary>
    /// Closing the host ends every session on it. The new host accepts only the given password, so
    /// a replayed login with "secreto" fails when the password differs.
    /// </summary>
    void RestartServer(string password)
    {
        host.Close();
        host = KNmCompsService.Open(port, "admin", password);
    }

    [Fact]
    public void DisposeClosesTheChannelToTheServer()
    {
        Assert.Equal(1, comps.testConex(new object[0], out dataOut, out error));
        comps.Dispose();
        Assert.Throws<COMException>(() => comps.testConex(new object[0], out dataOut, out error));
    }

    [Fact]
    public void ProgramLoginReturnsTheServerAnswerAndTheErrorOfAWrongPassword()
    {
        Assert.Equal(2, comps.ProgramLogin(new object[] { "admin", "secreto" }, out dataOut, out error));
        Assert.Equal(new object[] { "admin" }, dataOut);
        Assert.Equal("", error);
        // A wrong password gives 1 and the error "Usuario o clave incorrectos para admin", hence
        // the check for "admin".
        Assert.Equal(1, comps.ProgramLogin(new object[] { "admin", "mala" }, out dataOut, out error));
        Assert.Contains("admin", error);
    }

    [Fact]
    public void ProviderCallsReachTheServer()
    {
        IAppServer provider = comps;
        object parameters = DBNull.Value;
        Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Ana"), 0, out count, ref owner));
        Assert.Equal(0, count);
        // The stored delta comes back unchanged. owner becomes CommandText + ";" + the parameter
        // text, and DBNull parameters add no text, so owner is "sel;".
        Assert.Equal(Encoding.UTF8.GetBytes("Ana"), provider.AS_GetRecords("Empleados", -1, out count, 0, "sel", ref parameters, ref owner));
        Assert.Equal("sel;", owner);
        Assert.Equal("Empleados(x): Ana", provider.AS_DataRequest("Empleados", new object[] { "x" }));
        Assert.Contains("Empleados", (string)provider.AS_GetProviderNames());
        // owner still holds "sel;" from the previous call, so that is what is described back.
        Assert.Equal("Empleados(sel;): Ana", provider.AS_GetParams("Empleados", ref owner));
        Assert.Equal("Empleados(fila,1): Ana", provider.AS_RowRequest("Empleados", "fila", 1, ref owner));
        provider.AS_Execute("Empleados", "upd", ref parameters, ref owner);
        // parameters was set to "" by AS_GetRecords, so the text after "upd," is empty, and the
        // answer comes back through owner.
        Assert.Equal("Empleados(upd,): Ana", owner);
    }

    [Fact]
    public void GetRecordsSendsParamsAsAnArrayAndClearsThem()
    {
        comps.AS_ApplyUpdates("Cargos", new byte[] { 1 }, 0, out count, ref owner);
        // RecsOut is the length of the array the server receives: DBNull becomes a one-element
        // array with empty text (1, "c;"), 5 is wrapped in one element (1, "c;5"), and {1, 2} is
        // sent as it is (2, "c;1,2"). In every case parameters comes back as "".
        foreach (var (sent, recsOut, text) in new[] { (DBNull.Value, 1, "c;"), ((object)5, 1, "c;5"), (new object[] { 1, 2 }, 2, "c;1,2") })
        {
            object parameters = sent;
            comps.AS_GetRecords("Cargos", -1, out count, 0, "c", ref parameters, ref owner);
            Assert.Equal(recsOut, count);
            Assert.Equal(text, owner);
            Assert.Equal("", parameters);
        }
        object none = DBNull.Value;
        // A null CommandText still reaches the server and yields ";".
        comps.AS_GetRecords("Cargos", -1, out count, 0, null, ref none, ref owner);
        Assert.Equal(";", owner);
    }

    [Fact]
    public void CallsReconnectAndReplayTheLoginAfterTheServerRestarts()
    {
        IAppServer provider = comps;
        provider.AS_ApplyUpdates("Sedes", Encoding.UTF8.GetBytes("Norte"), 0, out count, ref owner);
        // Each call runs right after a restart, so it is the first call on a dead session and
        // passes only if it reconnects and replays the login. "Sedes" survives the restarts
        // because packets is static.
        foreach (var call in new Func<object>[] {
            () => { object p = DBNull.Value; return provider.AS_GetRecords("Sedes", -1, out count, 0, "", ref p, ref owner); },
            () => provider.AS_ApplyUpdates("Sedes", Encoding.UTF8.GetBytes("Norte"), 0, out count, ref owner),
            () => provider.AS_DataRequest("Sedes", DBNull.Value),
            () => provider.AS_GetProviderNames(),
            () => provider.AS_GetParams("Sedes", ref owner),
            () => provider.AS_RowRequest("Sedes", "", 0, ref owner),
            () => comps.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error) })
        {
            RestartServer("secreto");
            Assert.NotNull(call());
        }
        // The server holds the delta past the send timeout: the timeout is reported, not sent again.
        lock (typeof(KNmCompsService).GetField("packets", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
        {
            var timeout = Assert.Throws<COMException>(() => provider.AS_ApplyUpdates("Sedes", Encoding.UTF8.GetBytes("Sur"), 0, out count, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", timeout.Message);
        }
        // The replayed login still sends "secreto", which the new host rejects, and its error text
        // becomes the COMException message.
        RestartServer("otra");
        var ex = Assert.Throws<COMException>(() => comps.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Contains("Usuario o clave incorrectos", ex.Message);
    }

    [Fact]
    public void GenericSendsTheArrayAndDBNullAsAnEmptyString()
    {
        // The result is the number of elements sent (2). dataOut holds the operation, the user,
        // the company ("" before AsignaEmpresa) and the joined text.
        Assert.Equal(2, comps.Generic(new object[] { "a", 1 }, out dataOut));
        Assert.Equal(new object[] { "Generic", "admin", "", "a,1" }, dataOut);
        // The count of 1 shows that DBNull arrives as a one-element array.
        Assert.Equal(1, comps.Generic(DBNull.Value, out dataOut));
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServerClock()
    {
        // Client and server run on the same machine, so one minute either side allows for the
        // call's delay.
        Assert.InRange(comps.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ProgramPathsAndExitsReachTheServer()
    {
        comps.BuscarPathProgramaArreglo(new object[] { "NM1", "NM2" }, "", "A", "ADMIN", out dataOut);
        Assert.Equal(new object[] { "/A/ADMIN/NM1", "/A/ADMIN/NM2" }, dataOut);
        comps.ActualizarSalidas("NM9");
        // Exits is public and static, so the test reads it directly.
        Assert.Contains("NM9", KNmCompsService.Exits);
    }

    [Fact]
    public void AsignaEmpresaSetsTheCompanyAndGenerarRMTAnswers()
    {
        // The company is the joined text of the array, "E01" for one element.
        comps.AsignaEmpresa(new object[] { "E01" });
        comps.Generic(new object[] { "a" }, out dataOut);
        Assert.Equal("E01", ((object[])dataOut)[2]);
        // GenerarRMT answers with the number of elements sent, 2.
        Assert.Equal(2, comps.GenerarRMT(new object[] { "rmt", 2026 }));
    }

    [Fact]
    public void EjecutarSQLReturnsTheServerResult()
    {
        Assert.Equal(1, comps.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "EjecutarSQL", "admin", "", "select 1" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void ProcessCallsReturnTheServerResult()
    {
        Assert.Equal(1, comps.procesar(new object[] { "cierre" }, out dataOut, out error));
        Assert.Equal("procesar", ((object[])dataOut)[0]);
        Assert.Equal(1, comps.testConex(new object[0], out dataOut, out error));
        Assert.Equal(new object[] { Dns.GetHostName() }, dataOut);
        // Two elements give 2, and dataOut[3] joins them with a comma.
        Assert.Equal(2, comps.progreso(new object[] { "a", "b" }, out dataOut, out error));
        Assert.Equal("a,b", ((object[])dataOut)[3]);
    }

    [Fact]
    public void ErrorsReachTheCallerAsCOMExceptions()
    {
        // A string in place of the array fails and reaches the caller as a COMException.
        Assert.Throws<COMException>(() => comps.ProgramLogin("admin", out dataOut, out error));
        // The text of the server's FaultException becomes the COMException message.
        var fault = Assert.Throws<COMException>(() => comps.AS_GetParams("Ninguno", ref owner));
        Assert.Equal("El proveedor Ninguno no tiene datos", fault.Message);
        // A KNmComps that has neither a server set nor a login fails on its first call.
        Assert.Throws<COMException>(() => new KNmComps().Generic(new object[0], out dataOut));
        Assert.Throws<COMException>(() => new KNmComps().AS_GetProviderNames());
        // With the host closed and nothing to reconnect to, the failure reaches the caller as a
        // COMException with the timeout text.
        host.Close();
        var transport = Assert.Throws<COMException>(() => comps.procesar(new object[0], out dataOut, out error));
        Assert.Contains("El tiempo de inactividad ha sido superado", transport.Message);
    }
}
