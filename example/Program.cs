// The COM caller's part: creates KNmComps, connects, logs in, makes each call once and prints
// what came back. Usage: Example.exe HOST PORT USER PASSWORD
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmCompsBD;
using Midas;

/// <summary>
/// Show turns a call's result into printable text: object arrays recurse into "{a, b}" with each
/// element shown the same way, byte arrays are decoded as UTF-8, and anything else goes through
/// Convert.ToString, so null prints as an empty string.
/// </summary>
static class Example
{
    static string Show(object value)
    {
        if (value is object[] items) return "{" + string.Join(", ", Array.ConvertAll(items, Show)) + "}";
        if (value is byte[] bytes) return "bytes '" + Encoding.UTF8.GetString(bytes) + "'";
        return Convert.ToString(value);
    }

    static void Call(string name, Func<object> call)
    {
        // Only COMException is caught, so a call that fails prints its message and the run goes on
        // to the next call, while any other exception type ends the program.
        try { Console.WriteLine(name + " -> " + Show(call())); }
        catch (COMException ex) { Console.WriteLine(name + " -> COMException: " + ex.Message); }
    }

    static void Main(string[] args)
    {
        var comps = new KNmComps();
        IKNmComps app = comps;
        IAppServer provider = comps;
        // owner and parameters are passed by ref to the provider calls, so whatever one call
        // writes back into them is what the next call sends; parameters starts as DBNull.Value.
        object dataOut, owner = "", parameters = DBNull.Value;
        string error;
        int count;

        // Set_Appserver and then ProgramLogin come first, because a KNmComps that has done neither
        // answers calls with a COMException.
        Call("Set_Appserver", () => { app.Set_Appserver(args[0], args[1]); return args[0] + ":" + args[1]; });
        Call("ProgramLogin", () => new object[] { app.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error), dataOut, error });
        Call("AsignaEmpresa", () => { app.AsignaEmpresa(new object[] { "EMPRESA01" }); return "EMPRESA01"; });
        Call("AS_ApplyUpdates", () => provider.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Ana;Luis"), 0, out count, ref owner));
        Call("AS_GetRecords", () => new object[] { provider.AS_GetRecords("Empleados", -1, out count, 0, "select * from empleados", ref parameters, ref owner), count, owner });
        Call("AS_DataRequest", () => provider.AS_DataRequest("Empleados", new object[] { "filtro" }));
        Call("AS_GetProviderNames", () => provider.AS_GetProviderNames());
        Call("AS_GetParams", () => provider.AS_GetParams("Empleados", ref owner));
        Call("AS_RowRequest", () => provider.AS_RowRequest("Empleados", "fila1", 1, ref owner));
        // AS_Execute returns nothing, so the lambda returns owner, where its answer comes back.
        Call("AS_Execute", () => { provider.AS_Execute("Empleados", "update empleados", ref parameters, ref owner); return owner; });
        Call("Generic", () => new object[] { app.Generic(new object[] { "consulta", 1 }, out dataOut), dataOut });
        Call("BuscarFechaServidor", () => app.BuscarFechaServidor());
        Call("BuscarPathProgramaArreglo", () => { app.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ADMIN", out dataOut); return dataOut; });
        Call("ActualizarSalidas", () => { app.ActualizarSalidas("NM001"); return "NM001"; });
        Call("GenerarRMT", () => app.GenerarRMT(new object[] { "RMT", 2026 }));
        Call("EjecutarSQL", () => new object[] { app.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error), dataOut, error });
        Call("procesar", () => new object[] { app.procesar(new object[] { "cierre" }, out dataOut, out error), dataOut, error });
        Call("testConex", () => new object[] { app.testConex(new object[0], out dataOut, out error), dataOut, error });
        Call("progreso", () => new object[] { app.progreso(new object[] { "cierre" }, out dataOut, out error), dataOut, error });
        // After Dispose the channel is closed, and further calls on comps raise COMException.
        comps.Dispose();
        Console.WriteLine("Dispose -> closed");
    }
}
