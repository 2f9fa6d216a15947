/*
 * Exposes a COM object that passes each call on to a session-based WCF service channel typed as
 * IKSlEtapaWCF. It turns COM variants such as DBNull, single values and boxed arrays into the
 * object[] arguments the contract expects, and rethrows service failures as COMException for the
 * COM caller. Set_Appserver has to run first, because it builds the channel and stores host and
 * port. ProgramLogin stores its input so that InicializaServer can later rebuild the channel and
 * replay the login. After a CommunicationException, some members reconnect this way and retry
 * once; others only rethrow, and timeouts either retry or report a fixed inactivity message.
 * Dispose closes the channel, or aborts it when it has faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.Remoting.Messaging;

using System.Runtime.InteropServices;

using System.ServiceModel;
using System.Resources;
using System.Messaging;

using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;

using System.Runtime.Remoting.Channels.Tcp;

using KSlEtapaBD.ServiceReference;

using KactusDiscovery;

namespace KSlEtapaBD
{
    /// <summary>
    /// COM-visible contract for the operations this class adds beyond the Midas application-server
    /// members; the fixed Guid identifies it to COM clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("DFEEEDF7-6EF9-4BE1-A676-205EB9BC0588")]
    public interface IKSlEtapa
    {
        /// <summary>
        /// Call this before any other member: it builds the channel that every call uses, and
        /// without it the null channel ends in a COMException from the catch-all handlers.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns the service's result code; on a network failure or timeout it returns 0 with the
        /// error text in p_txtError instead of throwing.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out  string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// COM class registered under the fixed ProgId and Guid. AutoDual also exposes the
    /// Midas.IAppServer members, so late-bound clients can call them too.
    /// </summary>
    [ComVisible(true)]
    [Guid("44DC0525-CD3D-4960-849C-BEFD673B5A71")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSlEtapaBD.KSlEtapa")]
    public class KSlEtapa : IKSlEtapa, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service; Set_Appserver replaces it, both on the first call and on every
        /// reconnect done by InicializaServer.
        /// </summary>
        private IKSlEtapaWCF com;
        /// <summary>
        /// Fixed user-facing text added after the exception type name when a timeout or lost
        /// connection is reported instead of retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// g_data_in holds the last login input so a reconnect can replay it; g_data_out and
        /// g_Txterror only receive the replayed login's outputs.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild the channel without the caller
        /// supplying the address again.
        /// </summary>
        private string g_host;
        private string g_port;

        public KSlEtapa()
        {

        }

        /// <summary>
        /// Rebuilds the channel from the stored address, then replays the last login on the new
        /// session. It throws only when the login returns 1. ProgramLogin returns 0 on a network
        /// error or timeout, so such a failure does not stop the reconnect here; the caller's retry
        /// then fails on its own.
        /// </summary>
        private void InicializaServer()
        {

            this.Set_Appserver(g_host, g_port);
            // The login must follow the new channel: the contract needs a session, and a fresh
            // channel starts with no logged-in state.
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            this.com = new ServiceWrapper<IKSlEtapaWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Retries once after a lost connection or a timeout. The retry runs inside the catch
        /// block, so any exception it throws reaches the caller unwrapped, not as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object temp = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller gets a Null variant instead
                // of an empty reference.
                return ((temp == null)) ? System.DBNull.Value : temp;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                object temp = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ((temp == null)) ? System.DBNull.Value : temp;
            }
            catch (TimeoutException )
            {
                this.InicializaServer();
                object temp = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ((temp == null)) ? System.DBNull.Value : temp;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the variants before the call. A null CommandText becomes "". A DBNull Params
        /// becomes "" and is wrapped, so DBNull gives [""] and a single value 5 gives [5]; an array
        /// is passed as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] LstParams;

            if (CommandText == null)
                CommandText = "";

            if ((Params is System.DBNull))
                Params = "";

            if (Params is object[] && !(Params is System.DBNull))
                LstParams = (object[])Params;
            else
            {
                LstParams = new object[1];
                LstParams[0] = Params;
            }

            try
            {
                object Data = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref LstParams, ref OwnerData);
                // Params is reset to "" after the call, so values the service writes back into
                // LstParams are not passed back to the caller.
                Params = "";
                return Data;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException )
            {

                // Retries once after reconnecting, with the same already-normalized LstParams.
                this.InicializaServer();
                object Data = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref LstParams, ref OwnerData);
                Params = "";
                return Data;
            }
            catch (TimeoutException )
            {
                this.InicializaServer();
                object Data = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref LstParams, ref OwnerData);
                Params = "";
                return Data;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A DBNull Data becomes the one-element array [""]. Any other value is cast to object[]
        /// outside the try, so a non-array argument throws InvalidCastException to the caller
        /// unwrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] LstData;
            if (!(Data is System.DBNull))
                LstData = (object[])Data;
            else
            {
                LstData = new object[1];
                LstData[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, LstData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);

            }

            catch (CommunicationException )
            {

                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity message instead.
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, LstData);

            }
            catch (TimeoutException ex)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.TimeoutException" followed directly by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: one reconnect and retry on a communication error,
        /// inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }

            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by reference both on the first try and on the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref System.Object OwnerData)
        {

            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed on as given, with no array conversion, unlike the other provider calls.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect here: a communication error is rethrown with its own message, and a timeout
        /// with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException Comex)
            {
                throw new System.Runtime.InteropServices.COMException(Comex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Stores the input before calling, so even a failed login is what InicializaServer will
        /// replay later.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                // The cast sits inside the try, so a non-array argument comes back as a
                // COMException carrying only the exception message.
                object[] oLstPameterIN = (object[])p_data_in;
                object[] oLstPameterOut;
                int intResult = this.com.ProgramLogin(oLstPameterIN, out oLstPameterOut, out p_txtError);
                p_data_out = oLstPameterOut;
                return intResult;
            }

            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException comex)
            {
                // On a network failure or timeout, the output is set to the boxed integer 0, the
                // error text is passed back, and 0 is returned, so InicializaServer (which tests
                // for 1) does not throw.
                p_data_out = 0;
                p_txtError = comex.Message;
                return 0;
            }
            catch ( TimeoutException tiemoutex)
            {
                p_data_out = 0;
                p_txtError = tiemoutex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes [""]; any other value is cast outside the try, so a non-array
        /// throws unwrapped. Nothing is retried: communication errors and timeouts are both
        /// reported with the inactivity message.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] LstData;
            if ((pDataIN is System.DBNull))
            {
                LstData = new object[1];
                LstData[0] = "";
            }
            else
                LstData = (object[])pDataIN;

            try
            {
                object[] LstDataOut;
                int intResult = this.com.Generic(LstData, out LstDataOut);

                pDataOUT = LstDataOut;
                return intResult;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + Message);
            }
            catch (TimeoutException tiemoutex)
            {
                throw new System.Runtime.InteropServices.COMException(tiemoutex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never retried; all failures except service faults are reported as type name, two spaces,
        /// then the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }

            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tiemoutex)
            {
                throw new System.Runtime.InteropServices.COMException(tiemoutex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same error mapping as BuscarFechaServidor, with no reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }

            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }

            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tiemoutex)
            {
                throw new System.Runtime.InteropServices.COMException(tiemoutex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma becomes a COMException rather
        /// than escaping raw.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrData = (object[])pArrPrograma;
                object[] sdata;
                this.com.BuscarPathProgramaArreglo(arrData, pStParams, pStTipUsua, pStCodUsua, out sdata);
                pDataOUT = sdata;
            }

            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tiemoutex)
            {
                throw new System.Runtime.InteropServices.COMException(tiemoutex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's Int32 result unchanged; any failure is rethrown as COMException
        /// with no retry.
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrData = (object[])pDataIN;
                return this.com.GenerarRMT(arrData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tiemoutex)
            {
                throw new System.Runtime.InteropServices.COMException(tiemoutex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// One-way in effect: nothing is returned; a non-array input or any service error comes
        /// back as COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrData = (object[])pDataIN;
                this.com.AsignaEmpresa(arrData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tiemoutex)
            {
                throw new System.Runtime.InteropServices.COMException(tiemoutex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a lost connection or a timeout. The input is cast again inside each
        /// catch because the earlier local is out of scope there; an exception from the retry
        /// reaches the caller unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrData = (object[])pDataIN;
                int count = this.com.EjecutarSQL(arrData, out var sdata, out pStError);
                pDataOUT = sdata;
                return count;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                object[] arrData = (object[])pDataIN;
                int count = this.com.EjecutarSQL(arrData, out var sdata, out pStError);
                pDataOUT = sdata;
                return count;
            }
            catch (TimeoutException )
            {
                this.InicializaServer();
                object[] arrData = (object[])pDataIN;
                int count = this.com.EjecutarSQL(arrData, out var sdata, out pStError);
                pDataOUT = sdata;
                return count;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted WCF channel throws if Close is called, so Abort is used for that state; Close
        /// otherwise ends the session in an orderly way.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }



    }


}
