/*
 * Exposes a COM object that forwards each IAppServer and IKNmComps call to a sessionful WCF
 * service channel, turning most service errors into COMException for the COM caller. Set_Appserver
 * must run first, since it builds the channel, and ProgramLogin records its input in g_data_in.
 * When a communication failure hits one of the reconnecting methods, InicializaServer rebuilds the
 * channel from the saved host and port, replays that login, and the call is sent once more.
 * Variant inputs are reshaped into object arrays before sending, and some methods replace DBNull
 * with a one-element array holding an empty string.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmCompsBD
{
    /// <summary>
    /// AutoDual publishes all public members as a dual class interface, so late-bound callers using
    /// the ProgId reach the IAppServer methods by name as well.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("7B43CD66-7398-4F27-B4E6-01736877A1C6")]
    [ProgId("KNmCompsBD.KNmComps")]
    public class KNmComps : IKNmComps, IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception type name when a timeout or communication failure is
        /// reported. Some methods add no separator and others add two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel to the service; it is null until Set_Appserver runs, so a call made earlier
        /// fails with NullReferenceException, which the catch-all clauses turn into COMException.
        /// </summary>
        KNmCompsBD.ServiceReference.IKNmCompsWCF com;

        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can log in again with it
        /// after a reconnect.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Receives the error text of the replayed login and becomes the COMException message when
        /// that login returns 1.
        /// </summary>
        private string g_Txterror;

        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Leaves the channel unset, so the caller must call Set_Appserver before any other method.
        /// </summary>
        public KNmComps()
        {
            
        }

        /// <summary>
        /// Called from catch clauses after a communication failure: it rebuilds the channel, then
        /// replays the saved login. A result of 1 throws COMException with the login's error text.
        /// ProgramLogin returns 0 when the login itself hits a communication or timeout failure, so
        /// that case does not throw here and the caller's retry goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// This aborts the previous channel and replaces it. Service state tied to the old session
        /// does not carry over to the new one.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {

            g_host = valueA;
            g_port = valueB;

            // Abort rather than Close, so a faulted channel is dropped at once without the
            // exception Close raises on a faulted channel.
            if (com != null) ((IClientChannel)com).Abort();
            com =
                new KactusDiscovery.ServiceWrapper<KNmCompsBD.ServiceReference.IKNmCompsWCF>(valueA, valueB).Channel;
        }



        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IAppServer Members


        /// <summary>
        /// Sends the update delta and retries once after a communication failure. If the resend
        /// also fails, that exception leaves the method unwrapped, because an exception thrown
        /// inside a catch clause is not handled by its sibling clauses.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnValue;

            try
            {
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a Null variant
                // rather than an Empty one.
                return (returnValue == null) ? DBNull.Value : returnValue;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // ahead of the next one. A fault reported by the service is passed on as a
                // COMException instead of causing a reconnect and a resend.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and log in again, then send the same delta and OwnerData a second
                // time.
                InicializaServer();
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (returnValue == null) ? DBNull.Value : returnValue;
            }
            catch (TimeoutException tex)
            {
                // The server may have applied the delta already, so it is not sent again.
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error, such as the NullReferenceException raised before Set_Appserver
                // has run, is reported as its type name followed directly by its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }           
        }

        /// <summary>
        /// Fetches records, reshaping Params into the object array the service contract requires.
        /// Unlike AS_ApplyUpdates, a timeout here is also retried once after a reconnect.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service is never sent a null CommandText.
            if (CommandText == null) CommandText = "";

            if (Params is DBNull) Params = "";

            // DBNull has already become "" above and so is sent as {""}. An object array is sent
            // as it is, and any other value, null included, is wrapped; for example, Params = 7 is
            // sent as {7}.
            object[] arrayTmp;
            if (Params is object[] && !(Params is DBNull))
                arrayTmp = (object[])Params;
            else
            {
                arrayTmp = new object[1];
                arrayTmp[0] = Params;
            }
            object returnValue;

            try
            {
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayTmp, ref OwnerData);
                // The caller's Params comes back as an empty string; whatever the service returned
                // by reference in arrayTmp is not copied back.
                Params = "";
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayTmp, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (TimeoutException)
            {
                // The timeout path also reconnects, replays the login and reruns the same request.
                InicializaServer();
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayTmp, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }     
         
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrayTmp;
            // The cast runs before the try. Data that is neither DBNull nor an object array
            // therefore reaches the caller as an InvalidCastException rather than a COMException,
            // and a null Data is sent as null.
            if (!(Data is DBNull))
                arrayTmp = (object[])Data;
            else
            {
                arrayTmp = new object[1];
                arrayTmp[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrayTmp);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // One reconnect and resend on communication failure; a timeout below is reported
                // without a retry.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrayTmp);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }   

        }

        /// <summary>
        /// Uses the same error handling as AS_DataRequest: one reconnect and retry on communication
        /// failure, and none on timeout.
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData passes by reference through both the first attempt and the retry.
        /// </summary>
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards Row and RequestType unchanged, with the same single reconnect and retry on
        /// communication failure.
        /// </summary>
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only IAppServer method here that never reconnects. A communication failure is
        /// reported as COMException with that failure's own message.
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKNmComps Members

        /// <summary>
        /// Logs in over the current channel and is also replayed by InicializaServer. Communication
        /// and timeout failures do not throw: they return 0, set p_data_out to a boxed 0 and put
        /// the failure text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                // Saved before the call, so a later reconnect can replay this login even if this
                // attempt fails.
                g_data_in = p_data_in;
                object[] arrayTmp_p_data_out;
                // An input that is not an object array fails the cast here and ends in the last
                // clause as a COMException carrying only the message.
                int valorReturn = com.ProgramLogin((object[])p_data_in, out arrayTmp_p_data_out, out p_txtError);
                p_data_out = arrayTmp_p_data_out;
                return valorReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {                
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }


        #endregion
        #region IKNmComps Members

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrayTemporalpDataIN;

            // DBNull becomes {""}. Any other non-array input fails the cast outside the try and
            // reaches the caller as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                arrayTemporalpDataIN = new object[1];
                arrayTemporalpDataIN[0] = "";
            }
            else
                arrayTemporalpDataIN = (object[])pDataIN;


            try
            {
                object[] arrayTmp_Objeto;

                int valorReturn = com.Generic(arrayTemporalpDataIN, out arrayTmp_Objeto);

                pDataOUT = arrayTmp_Objeto;

                return valorReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                // No reconnect here; a communication failure is reported with the inactivity
                // message.
                throw new COMException(ce.GetType().FullName +Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion
        #region IKNmComps Members


        /// <summary>
        /// Returns the service's DateTime. The error messages from here to the end of the class put
        /// two spaces between the exception type name and the text.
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the code and gets no result. Failures are reported as COMException and never
        /// retried.
        /// </summary>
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
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The service's out array is handed back as pDataOUT. pArrPrograma must be an object array
        /// or null; any other type fails the cast inside the try and is reported by the catch-all.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrayTmp_Objeto;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrayTmp_Objeto);
                pDataOUT = arrayTmp_Objeto;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's int unchanged. The input cast sits inside the try, so a wrong type
        /// comes back as a COMException.
        /// </summary>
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
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region IKNmComps Members


        /// <summary>
        /// Has no result and no retry; any failure surfaces as a COMException.
        /// </summary>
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
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// This is the only IKNmComps method besides the login path that reconnects. It retries
        /// once on a communication fault, with the same single-retry rule as the IAppServer
        /// methods. A timeout is not retried, as the server may have run the statement already.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrayTmp_Objeto;
                // pStError and pDataOUT carry the service's own error text and output only when
                // the call returns normally.
                int returnValue = com.EjecutarSQL((object[])pDataIN, out arrayTmp_Objeto, out pStError);
                pDataOUT = arrayTmp_Objeto;
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws COMException and the
                // statement is not sent again.
                InicializaServer();
                // An invalid input would already have failed in the try block and gone to the
                // general catch.
                object[] arrayTmp_Objeto;
                int returnValue = com.EjecutarSQL((object[])pDataIN, out arrayTmp_Objeto, out pStError);
                pDataOUT = arrayTmp_Objeto;
                return returnValue;

            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        #endregion

        #region IKNmComps Members

        /// <summary>
        /// Forwards the input array and returns the service's code, output array and error text.
        /// There is no reconnect, and a communication failure is reported with the inactivity
        /// message.
        /// </summary>
        public int procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrayTmp_Objeto;
                int returnValue = com.procesar((object[])pDataIn, out arrayTmp_Objeto, out pStError);
                pDataOut = arrayTmp_Objeto;
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }
        #endregion

        #region IKNmComps Members


        /// <summary>
        /// A communication failure is neither retried nor turned into a result code; it surfaces as
        /// a COMException like any other error.
        /// </summary>
        public int testConex(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrayTmp_Objeto;
                int returnValue = com.testConex((object[])pDataIn, out arrayTmp_Objeto, out pStError);
                pDataOut = arrayTmp_Objeto;
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }

        #endregion

        #region IKNmComps Members


        /// <summary>
        /// Uses the same forwarding and error handling as procesar and testConex, with no retry on
        /// any failure.
        /// </summary>
        public int progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrayTmp_Objeto;
                int returnValue = com.progreso((object[])pDataIn, out arrayTmp_Objeto, out pStError);
                pDataOut = arrayTmp_Objeto;
                return returnValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Close is used only when the channel is not faulted, because Close throws on a faulted
        /// channel; in that case Abort tears it down instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }
}
