/*
 * Exposes to COM clients a proxy that forwards the MIDAS IAppServer calls and a set of bridge
 * calls to a WCF service reached over net.tcp through the channel held in com. Set_Appserver must
 * run first to build that channel, and ProgramLogin next, because the login input it keeps in
 * g_data_in is what later recovery replays. When a call fails with a CommunicationException or
 * TimeoutException, some methods run InicializaServer, which rebuilds the channel from the stored
 * address and replays that login, then repeat the call once. Other methods, and all other
 * failures, surface as a COMException carrying the fault's text or the exception's type name with
 * a message. Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmRpacdBD
{
    /// <summary>
    /// COM binds to this interface by its Guid and by the order of its members, so changing either
    /// changes the interface that existing clients were built against.
    /// </summary>
    [Guid("D65A9E91-14F0-40E7-ACB4-BC603409D090")]
    [ComVisible(true)]
    public interface IAppServerBridge
    {
        void Set_Appserver(String serverAddress, String serviceName);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes every public member, the Midas methods included, through a generated class
    /// interface whose layout follows the class's public members; clients create the object by this
    /// ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual),
    ComVisible(true),
    ProgId("KNmRpacdBD.KNmRpacd"),
    Guid("AC23D1D2-D6E9-442E-8B6C-83A72A514C6F")]
    public class KNmRpacd : IDisposable, IAppServerBridge, Midas.IAppServer
    {
        /// <summary>
        /// Null until Set_Appserver assigns it; every forwarding method calls through it, so a call
        /// made earlier fails with a NullReferenceException that the catch-all clause turns into a
        /// COMException.
        /// </summary>
        KNmRpacdBD.ServiceReference.IKNmRpacdWCF com;
        /// <summary>
        /// Fixed inactivity text used in most COMException messages for communication failures and
        /// timeouts that are not retried, in place of the exception's own message.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login input kept by ProgramLogin for InicializaServer to replay; it is stored before the
        /// server answers, so a refused login also replaces it.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Outputs of the replayed login; g_Txterror becomes the COMException text when that login
        /// returns 1.
        /// </summary>
        private Object g_data_out;
        private String g_Txterror;
        private String g_serverAddress;
        private String g_serviceName;

        public KNmRpacd()
        {

        }

        /// <summary>
        /// Reconnects to the last address and replays the last login. A return of 1 throws, which
        /// ends the caller's catch block before it repeats its call; since ProgramLogin also
        /// returns 1 for a server that is still unreachable, that case ends as a COMException with
        /// the failure's message.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_serverAddress, g_serviceName);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Records the address for InicializaServer and replaces any existing channel; the old one
        /// is aborted rather than closed, because Close throws on a faulted channel. It does not
        /// log in; InicializaServer follows it with ProgramLogin.
        /// </summary>
        public void Set_Appserver(String serverAddress, String serviceName)
        {
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;

            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<KNmRpacdBD.ServiceReference.IKNmRpacdWCF>(serverAddress, serviceName).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #region "Implementación Midas.IAppserver"

        /// <summary>
        /// FaultException derives from CommunicationException, so its clause must stay first: a
        /// fault is an answer from the server and is reported, while other communication failures
        /// and timeouts reconnect, log in again and repeat the call once. An exception from the
        /// repeated call, InicializaServer's COMException included, leaves the method unchanged,
        /// since sibling catch clauses don't catch what a catch block throws.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object data_out;

            try
            {

                data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is returned as DBNull.Value, which COM interop passes as a Null
                // variant rather than Empty.
                if (data_out == null)
                    return DBNull.Value;
                else
                    return data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data_out == null)
                    return DBNull.Value;
                else
                    return data_out;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data_out == null)
                    return DBNull.Value;
                else
                    return data_out;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /// <summary>
        /// The server takes Params as an object array: DBNull becomes "" and then {""}, a single
        /// value such as "1001" becomes {"1001"}, and an array passes as it is. After a successful
        /// call the caller's Params is set to "", so whatever the server returns in arParams is
        /// dropped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] arParams = Params is object[] ? (object[])Params : new object[] { Params };
            try
            {
                object MyData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arParams, ref OwnerData);
                Params = "";
                return MyData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object MyData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arParams, ref OwnerData);
                Params = "";
                return MyData;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object MyData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arParams, ref OwnerData);
                Params = "";
                return MyData;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull, sent as {""}, or an object array; any other value fails this cast
        /// outside the try, so it reaches the caller as an InvalidCastException rather than a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data_in = (Data is DBNull ? new object[] { "" } : (object[])Data);
            try
            {
                return com.AS_DataRequest(ProviderName, data_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication failure reconnects and repeats here; a timeout is reported
                // with the inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data_in);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_DataRequest, this method and the two after it retry only after a
        /// CommunicationException.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(string ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Nothing here is retried, and a communication failure is reported with its own message,
        /// unlike the other Midas methods; the command's results come back only through the ref
        /// arguments.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion


        /// <summary>
        /// Returns the server's code, of which InicializaServer treats 1 as a refusal; p_data_in
        /// must be an object array. A communication failure or timeout does not throw but returns 1
        /// with the exception's message and p_data_out set to 0.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;

                object[] pDataOut;
                int iCodeError = com.ProgramLogin((object[])p_data_in, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return iCodeError;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }


        }

        /// <summary>
        /// A DBNull input is sent as {""}. Nothing is retried: communication failures and timeouts
        /// both report the exception's type name followed directly by the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;
            if (pDataIN is DBNull)
                dataIN = new object[] { "" };
            else
                dataIN = (object[])pDataIN;
            try
            {
                object[] pDataOut;
                int iCodeError = com.Generic(dataIN, out pDataOut);
                pDataOUT = pDataOut;
                return iCodeError;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the ones down to AsignaEmpresa forward without retrying and join the
        /// exception's type name and message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
               com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array; the cast sits inside the try, so a value of
        /// another type becomes a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrProgOut;
              
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrProgOut);
                pDataOUT = arrProgOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries like AS_ApplyUpdates after a communication failure or timeout. InicializaServer
        /// replays only the login, not AsignaEmpresa, so the repeated call runs on a session where
        /// no company has been assigned.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOut;
                int i = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return i;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] pDataOut;
                int i = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return i;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataOut;
                int i = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return i;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region "IDispose"
        /// <summary>
        /// com is not cleared, so a later call goes to the closed channel rather than to null.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }
        #endregion
    }
}
