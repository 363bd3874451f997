// Does what the Delphi client does through COM with KNmRpacdBD.KNmRpacd.
// Usage: Example.exe <host:port> <service> <user> <password>
using System;
using System.Linq;
using System.Text;
using KNmRpacdBD;

class Program
{
    /// <summary>
    /// Renders a reply for printing: arrays recursively in braces, byte arrays decoded as UTF-8,
    /// anything else by Convert.ToString, so null prints as nothing. Example: {"ana", {1, 2}}
    /// prints as {ana, {1, 2}}.
    /// </summary>
    static string Show(object value)
    {
        if (value is object[])
            return "{" + string.Join(", ", ((object[])value).Select(Show)) + "}";
        if (value is byte[])
            return Encoding.UTF8.GetString((byte[])value);
        return Convert.ToString(value);
    }

    static int Main(string[] args)
    {
        // The using block disposes the client and closes its channel, also on the early return
        // after a refused login.
        using (KNmRpacd server = new KNmRpacd())
        {
            server.Set_Appserver(args[0], args[1]);
            object dataOut, ownerData = "cliente", parameters = "";
            string error;
            // Only 1 counts as a refusal here. The login must come before the other calls, since
            // its input is what the client replays after a dropped connection.
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("ProgramLogin refused: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Show(dataOut));

            server.AsignaEmpresa(new object[] { "EMP01" });
            int code = server.Generic(new object[] { "NOMINA", "2026-12" }, out dataOut);
            Console.WriteLine("Generic: " + code + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

            int errors, records;
            // ownerData travels by ref through the Midas calls and may come back changed.
            object applied = server.AS_ApplyUpdates("dspEmpleados", Encoding.UTF8.GetBytes("empleado 1001, Ana"), 0, out errors, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + (applied is DBNull ? "DBNull" : Show(applied)) + ", errors " + errors);
            object data = server.AS_GetRecords("dspEmpleados", -1, out records, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Show(data) + ", records " + records);
            Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Show(server.AS_GetParams("dspEmpleados", ref ownerData)));
            Console.WriteLine("AS_RowRequest: " + Show(server.AS_RowRequest("dspEmpleados", "1001", 1, ref ownerData)));
            Console.WriteLine("AS_DataRequest: " + Show(server.AS_DataRequest("dspEmpleados", new object[] { "1001", "1002" })));
            // AS_GetRecords has reset parameters to "", so it is set again; AS_Execute returns its
            // result only through ownerData, printed next.
            parameters = "1001";
            server.AS_Execute("dspEmpleados", "DELETE FROM empleados WHERE id = :id", ref parameters, ref ownerData);
            Console.WriteLine("AS_Execute: " + Show(ownerData));

            server.BuscarPathProgramaArreglo(new object[] { "KNmNomina" }, "/auto", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "EMP01", "2026", "12" }));
            // The error text is appended right after the data, with no separator.
            code = server.EjecutarSQL(new object[] { "UPDATE empleados SET activo = 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + code + " " + Show(dataOut) + error);
            server.ActualizarSalidas("KNmNomina");
            Console.WriteLine("ActualizarSalidas: done");
        }
        return 0;
    }
}
