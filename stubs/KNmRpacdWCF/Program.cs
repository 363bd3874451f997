// Stand-in for the Kactus application server, not a rebuilt one: it hosts the library's own
// contract IKNmRpacdWCF over net.tcp and answers each call from what it is sent and from what
// earlier calls stored, in memory. Usage: KNmRpacdWCF.exe <port>
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmRpacdBD.ServiceReference;

namespace KNmRpacdWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession,
        IncludeExceptionDetailInFaults = true)]
    public class KNmRpacdWCFService : IKNmRpacdWCF
    {
        static readonly Dictionary<string, object> providers = new Dictionary<string, object>();
        string user;
        string company;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmRpacdWCFService));
            host.AddServiceEndpoint(typeof(IKNmRpacdWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KNmRpacdWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("KNmRpacdWCF listening on net.tcp://localhost:" + args[0] + "/KNmRpacdWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        void Call(string operation, params object[] values)
        {
            Console.WriteLine("{0} [{1}/{2}] {3}({4})", DateTime.Now.ToString("HH:mm:ss"), user, company,
                operation, string.Join(", ", values.Select(Text)));
            if (user == null)
                throw new FaultException(operation + ": no hay una sesión iniciada con ProgramLogin");
        }

        static string Text(object value)
        {
            if (value is object[])
                return "{" + string.Join(", ", ((object[])value).Select(Text)) + "}";
            if (value is byte[])
                return "byte[" + ((byte[])value).Length + "]";
            return Convert.ToString(value);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("{0} ProgramLogin({1})", DateTime.Now.ToString("HH:mm:ss"), pDataIN[0]);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = pDataIN[0].ToString();
            pStError = "";
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (providers)
                providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            object data;
            lock (providers)
                providers.TryGetValue(ProviderName, out data);
            RecsOut = data == null ? 0 : 1;
            return data;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers)
                return string.Join(",", providers.Keys.OrderBy(name => name));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return "Params de " + ProviderName + " para " + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            return ProviderName + " fila " + Text(Row) + " tipo " + RequestType;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return ProviderName + " recibió " + Text(Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params);
            OwnerData = ProviderName + " ejecutó " + CommandText + " con " + Text(Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = new object[] { user, company, Text(pDataIN) };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            Console.WriteLine("Salida de " + pStCodProg + " anotada para " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)("\\\\Kactus\\" + company + "\\" + program + ".exe " + pStParams + " " + pStTipUsua + " " + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pStError = "";
            pDataOUT = new object[] { company, user, pDataIN[0] + " ejecutada" };
            return 0;
        }
    }
}
