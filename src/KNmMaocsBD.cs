/*
 * Exposes a COM-visible object whose calls are each forwarded to a session-based WCF channel, so
 * COM clients reach the remote service through plain variants. Set_Appserver must run first: it
 * stores host and port and builds the channel every method calls. Each method reshapes COM
 * arguments (DBNull, single values) into the object[] forms the contract takes, then turns WCF
 * failures into COMException. On CommunicationException some methods call InicializaServer, which
 * builds a new channel and replays the last ProgramLogin input before retrying once, so
 * ProgramLogin should have run before any reconnect. Dispose closes or aborts the current channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ValreviaDiscovery;

namespace KNmMaocsBD
{
    /// <summary>
    /// COM clients bind to this interface by its fixed GUID, so changing the GUID or the member
    /// order breaks clients that are already registered.
    /// </summary>
    [ComVisible(true)]
    [Guid("D2D5CA8E-C210-41D2-B520-C938BB16399F")]
    public interface IKNmMaocs
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel that all of them
        /// use.
        /// </summary>
        void Set_Appserver(string pStHost, string pStPort);

        /// <summary>
        /// A result of 1 is treated as a failed login when InicializaServer replays this call.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual makes COM generate a dual class interface from the public members, so COM clients
    /// see all of this class's public methods, including the Midas.IAppServer ones.
    /// </summary>
    [ComVisible(true)]
    [Guid("FBE7E128-8E57-49A5-A949-215AACAB4AC7")]
    [ProgId("KNmMaocsBD.KNmMaocs")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmMaocs : IKNmMaocs, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Null until Set_Appserver runs, and replaced on each reconnect; a call made before
        /// Set_Appserver fails inside the try and reaches the caller as a COMException.
        /// </summary>
        private ServiceReference.IKNmMaocsWCF service;
        /// <summary>
        /// Last input given to ProgramLogin, kept so that InicializaServer can log in again on a
        /// new channel, which the session-required contract needs.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login; only g_Txterror is read, and only when the
        /// replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Appended to the exception type name on timeouts and lost connections; some methods put
        /// two spaces between the type name and this text, and others join them with nothing in
        /// between.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// A null result is turned into DBNull.Value, which COM interop passes to the caller as a
        /// null variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var value = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return value == null ? DBNull.Value : value;
            }
            catch (FaultException e)
            {
                // Service faults are passed on with only their message and no exception type name.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After a reconnect and re-login the call is retried once. An exception thrown by
                // the retry is not handled by the catch clauses below it, so it reaches the caller
                // without being wrapped.
                InicializaServer();
                var value = service.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return value == null ? DBNull.Value : value;
            }
            catch (TimeoutException e)
            {
                // The channel is rebuilt for later calls, but this call is not retried.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// CommandText null becomes "". Params goes to the contract as an array: an array is used
        /// as it is, and any other value is wrapped, so Params = 5 gives {5} and DBNull gives {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull) 
            { 
                Params = "";  
            }

            object[] data;
            if (Params is object[])
            {
                data = (object[])Params;
            }
            else
            {
                data = new object[1];
                data[0] = Params;
            }
            try
            {
                var value = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data, ref OwnerData);
                // The caller's Params is set to "" after the call, and the array returned by the
                // service through data is not handed back.
                Params = "";
                return value;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var value = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data, ref OwnerData);
                Params = "";
                return value;
            }
            catch (TimeoutException)
            {
                // Unlike most other methods here, a timeout also triggers a reconnect and one
                // retry.
                InicializaServer();
                var value = service.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data, ref OwnerData);
                Params = "";
                return value;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A non-DBNull Data must already be an object[]. Because the cast runs before the try, a
        /// value that is not an array raises InvalidCastException directly instead of a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] data;
            if (!(Data is DBNull))
            {
                data = (object[])Data;
            }
            else
            {
                data = new object[1];
                data[0] = "";
            }

            try
            {
                return service.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException e)
            {
                // A timeout here does not rebuild the channel.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Follows the same pattern: a reconnect and a single retry on CommunicationException, and
        /// wrapped COMExceptions for the other failures.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return service.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetProviderNames();
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return service.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// This method never reconnects; a communication failure is reported as a COMException
        /// carrying the original message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                service.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The input is stored before the call so that even a failed attempt sets what
        /// InicializaServer will replay. The array cast sits inside the try, so input that is not
        /// an array ends as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                var data = (object[])p_data_in;
                object[] output;

                var result = service.ProgramLogin(data, out output, out p_txtError);
                p_data_out = output;

                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures do not throw here: they return 0 with the error text.
                // InicializaServer only throws on 1, so a replay that cannot connect lets the
                // caller go on to its retry.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }


        /// <summary>
        /// DBNull is sent as {""}. This cast also runs before the try, so input that is not an
        /// array escapes unwrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;
            if (pDataIN is DBNull)
            {
                data = new object[1];
                data[0] = "";
            }
            else
            {
                data = (object[])pDataIN;
            }

            try
            {
                object[] output;
                var result = service.Generic(data, out output);
                pDataOUT = output;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // This method does not reconnect, so a lost connection is reported with the
                // inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time as DateTime; every failure is wrapped with two spaces
        /// between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return service.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                service.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the array the service returns is handed back boxed as
        /// object.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                var data = (object[])pArrPrograma;
                object[] output;
                service.BuscarPathProgramaArreglo(data, pStParams, pStTipUsua, pStCodUsua, out output);
                pDataOUT = output;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The service's int result is returned unchanged; input that is not an array fails the
        /// cast inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                var data = (object[])pDataIN;
                return service.GenerarRMT(data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                var data = (object[]) pDataIN;
                service.AsignaEmpresa(data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// On a lost connection the method reconnects and retries with the same input; on a timeout
        /// it reconnects without retrying.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                var data = (object[])pDataIN;
                object[] output;
                var result = service.EjecutarSQL(data, out output, out pStError);
                pDataOUT = output;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                var data = (object[])pDataIN;
                object[] output;
                var result = service.EjecutarSQL(data, out output, out pStError);
                pDataOUT = output;
                return result;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then logs in again with the stored
        /// input, because a new session channel starts without the earlier login. A result of 1
        /// stops the caller's retry with the server's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            var valorRetorno = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (valorRetorno == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The values are kept so that InicializaServer can build an equivalent channel after a
        /// connection loss. Every call depends on service being set here first.
        /// </summary>
        public void Set_Appserver(string pStHost, string pStPort)
        {
            g_host = pStHost;
            g_port = pStPort;

            // The wrapper's Channel becomes the proxy that every method casts to IClientChannel or
            // calls through.
            var channelFactory = new ServiceWrapper<ServiceReference.IKNmMaocsWCF>(pStHost, pStPort);
            service = channelFactory.Channel;
            ((IClientChannel)service).Faulted += OnChannelFaulted;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

          
        /// <summary>
        /// A faulted channel is aborted rather than closed, since Close on a faulted WCF channel
        /// throws; channels in any other state are closed normally.
        /// </summary>
        public void Dispose()
        {
            if (service != null)
            {
                if (((IClientChannel)service).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)service).Abort();
                }
                else
                {
                    ((IClientChannel)service).Close();
                }
            }
        }
    }
}
