/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KNmComps implements by
 * forwarding each method to a WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmCompsBD
{
    /// <summary>
    /// Parameters are typed object rather than arrays so COM callers can pass variants; KNmComps
    /// casts them to object[] before sending.
    /// </summary>
    [ComVisible(true)]
    [Guid("F192CDD5-22CC-4D93-AE57-533AB259FA0D")]
    public interface IKNmComps
    {
        /// <summary>
        /// KNmComps stores valueA as the host and valueB as the port.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int procesar(object pDataIn, out object pDataOut, out string pStError);
        int testConex(object pDataIn, out object pDataOut, out string pStError);
        int progreso(object pDataIn, out object pDataOut, out string pStError);

    }
}
