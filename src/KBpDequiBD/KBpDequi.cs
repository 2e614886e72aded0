/*
 * Exposes a COM object that forwards Midas app-server calls and several program-specific
 * operations to a sessionful WCF service channel. Set_Appserver has to run first: it stores its
 * two arguments and builds the channel through ServiceWrapper. ProgramLogin then saves its input
 * so that InicializaServer can later rebuild the channel and log in again with the same values.
 * Several methods answer a CommunicationException by calling InicializaServer and retrying once;
 * most other failures are rethrown as a COMException carrying either the fault text or the
 * exception type name plus a message. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KBpDequiBD
{
    /// <summary>
    /// COM clients reach this class through the ProgId and the auto-dual class interface. It holds
    /// one channel at a time, and that channel is replaced whenever Set_Appserver runs.
    /// </summary>
    [Guid("DFA03C6A-C3DE-4DDD-80B2-3FBB396DD786")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KBpDequiBD.KBpDequi")]
    public class KBpDequi : IKBpDequi, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A forwarding method called before then gets a
        /// NullReferenceException inside its try block, and its catch-all handler turns that into a
        /// COMException.
        /// </summary>
        private ServiceReference.IKBpDequiWCF com;
        /// <summary>
        /// Login input saved by the most recent ProgramLogin call and replayed by InicializaServer
        /// on reconnect.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Receives the server's error text from the replayed login, and InicializaServer throws
        /// that text when the login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused by InicializaServer so a
        /// reconnect targets the same service.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Appended to the exception type name on timeouts, and in some methods on communication
        /// failures, so the user is told that the idle time ran out and to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KBpDequi()
        {
        }

        /// <summary>
        /// Rebuilds the channel, then replays the saved login. Only a result of 1 counts as failure
        /// and is thrown with the server's text; any other result, including the 0 that
        /// ProgramLogin returns on a communication failure, lets the caller go on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call builds a new channel from the two values. The values are kept first so
            // that a later reconnect uses the same endpoint.
            com = new ServiceWrapper<ServiceReference.IKBpDequiWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards the call to the service and maps a null result to DBNull.Value, so the COM
        /// caller receives a database null instead of an empty reference. On a
        /// CommunicationException it reconnects and retries once, and anything the retry throws
        /// leaves this method without being wrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object m_return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (m_return == null)
                    return DBNull.Value;
                return m_return;
            }
            catch (FaultException ex)
            {
                // A service fault passes its own message through, without the type-name prefix
                // that the other handlers add.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The reconnect replays the saved login, so it relies on Set_Appserver and
                // ProgramLogin having run earlier on this instance.
                InicializaServer();
                object m_return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (m_return == null)
                    return DBNull.Value;
                return m_return;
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
        /// Normalizes the inputs before the call. A null CommandText becomes "", a DBNull Params
        /// becomes "" wrapped as {""}, a scalar such as 5 becomes {5}, and an object[] passes
        /// through unchanged. After success, Params is set to "", so whatever the service returns
        /// through the ref array is not handed back to the COM caller.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull) Params = "";
            object[] Paramt;
            object m_return;
            if (Params is object[] && !(Params is DBNull))
                Paramt = (object[])Params;
            else
            {
                Paramt = new object[1];
                Paramt[0] = Params;
            }

            try
            {
                m_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Paramt, ref OwnerData);
                Params = "";
                return m_return;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                m_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Paramt, ref OwnerData);
                Params = "";
                return m_return;
            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here also triggers a reconnect and a
                // single retry.
                InicializaServer();
                m_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Paramt, ref OwnerData);
                Params = "";
                return m_return;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull becomes a one-element array holding "". Any other value must already be an
        /// object[]. The cast sits outside the try block, so an InvalidCastException reaches the
        /// caller as it is, not as a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Datat;
            if (!(Data is DBNull))
                Datat = (object[])Data;
            else
            {
                Datat = new object[1];
                Datat[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Datat);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datat);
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
        /// Same forward, reconnect and retry-once pattern as AS_ApplyUpdates, minus the DBNull
        /// mapping. AS_GetParams and AS_RowRequest below follow it too.
        /// </summary>
        public object AS_GetProviderNames()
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

        public object AS_GetParams(string ProviderName, ref object OwnerData)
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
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
        /// Nothing is retried here; a CommunicationException becomes a COMException carrying only
        /// its own message. Params and OwnerData are passed by reference, so the values the service
        /// sets flow back to the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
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

        /// <summary>
        /// The input is saved before the call, so even a failed login changes what InicializaServer
        /// later replays. p_data_in must be an object[]; a failed cast lands in the catch-all
        /// handler.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataOUTt;
                int j = com.ProgramLogin((object[])p_data_in, out pDataOUTt, out p_txtError);
                p_data_out = pDataOUTt;
                return j;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts don't throw here. Instead they report 0,
                // with p_data_out set to 0 and the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes {""}, and any other input is cast to object[] outside the try
        /// block. There is no reconnect: communication failures and timeouts both produce the type
        /// name followed by the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINt;
            if (pDataIN is DBNull)
            {
                pDataINt = new object[1];
                pDataINt[0] = "";
            }
            else pDataINt = (object[])pDataIN;
            try
            {
                object[] pDataOUTt;
                int j = com.Generic(pDataINt, out pDataOUTt);
                pDataOUT = pDataOUTt;
                return j;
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
                // From this method on, the handlers put two spaces between the type name and the
                // message text.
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
        /// The cast of pArrPrograma is inside the try block, so a non-array argument becomes a
        /// COMException through the catch-all handler.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUTt;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTt);
                pDataOUT = pDataOUTt;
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
        /// Of the methods declared after AS_Execute, this is the only one that reconnects and
        /// retries on a CommunicationException. The retry casts pDataIN again and overwrites both
        /// out values.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataOUTt;
            int j;
            try
            {
                j = com.EjecutarSQL((object[])pDataIN, out pDataOUTt, out pStError);
                pDataOUT = pDataOUTt;
                return j;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                j = com.EjecutarSQL((object[])pDataIN, out pDataOUTt, out pStError);
                pDataOUT = pDataOUTt;
                return j;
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
        /// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
        /// The else binds to the inner if, so nothing happens when no channel was ever created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }
    }

    /// <summary>
    /// COM-visible interface for the program-specific operations; the Midas app-server methods
    /// reach COM through Midas.IAppServer.
    /// </summary>
    [ComVisible(true)]
    [Guid("29828ED8-741B-4ED1-A718-EA775A57505A")]
    public interface IKBpDequi
    {
        /// <summary>
        /// Must be called before any other member, because it is what creates the channel the other
        /// members use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// A result of 1 is what InicializaServer treats as a failed login when it replays the
        /// saved input.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
