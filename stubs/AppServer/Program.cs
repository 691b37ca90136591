// Stand-in for the application server, which can't be had here: a WCF ServiceHost that answers
// IKNmCompsWCF over net.tcp on this machine, with answers computed from what each call sends and
// what it holds (the session's user and company, the data packets applied, the exits recorded).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmCompsBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmCompsService : IKNmCompsWCF
    {
        static string validUser, validPassword;
        static readonly Dictionary<string, object> packets = new Dictionary<string, object>();
        public static readonly HashSet<string> Exits = new HashSet<string>();

        string user;
        string company = "";

        /// <summary>Opens the host at net.tcp://localhost:{port}/IKNmCompsWCF, where ServiceWrapper connects.</summary>
        public static ServiceHost Open(int port, string user, string password)
        {
            validUser = user;
            validPassword = password;
            var host = new ServiceHost(typeof(KNmCompsService));
            host.AddServiceEndpoint(typeof(IKNmCompsWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + nameof(IKNmCompsWCF));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Text(object value)
        {
            if (value is object[] items) return string.Join(",", items.Select(Text));
            if (value is byte[] bytes) return Encoding.UTF8.GetString(bytes);
            return Convert.ToString(value);
        }

        void RequireLogin()
        {
            if (user == null) throw new FaultException("No hay un usuario conectado");
        }

        object Packet(string providerName)
        {
            RequireLogin();
            lock (packets)
            {
                if (!packets.TryGetValue(providerName, out var packet))
                    throw new FaultException("El proveedor " + providerName + " no tiene datos");
                return packet;
            }
        }

        string Describe(string providerName, object arguments)
        {
            return providerName + "(" + Text(arguments) + "): " + Text(Packet(providerName));
        }

        int Answer(string operation, object[] dataIn, out object[] dataOut)
        {
            RequireLogin();
            dataOut = new object[] { operation, user, company, Text(dataIn) };
            return dataIn.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            lock (packets) packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var packet = Packet(ProviderName);
            RecsOut = Params.Length;
            OwnerData = CommandText + ";" + Text(Params);
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Describe(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (packets) return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Describe(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Describe(ProviderName, Text(Row) + "," + RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Describe(ProviderName, CommandText + "," + Text(Params));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string loginUser = Text(pDataIN[0]);
            if (loginUser == validUser && Text(pDataIN[1]) == validPassword)
            {
                user = loginUser;
                pDataOUT = new object[] { user };
                pStError = "";
                return 2;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos para " + loginUser;
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            return Answer("Generic", pDataIN, out pDataOUT);
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            lock (Exits) Exits.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(program => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + Text(program))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Answer("GenerarRMT", pDataIN, out _);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = Text(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            return Answer("EjecutarSQL", pDataIN, out pDataOUT);
        }

        public int procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Answer("procesar", pDataIn, out pDataOut);
        }

        public int testConex(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = new object[] { Dns.GetHostName() };
            pStError = user == null ? "No hay un usuario conectado" : "";
            return user == null ? 0 : 1;
        }

        public int progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pStError = "";
            return Answer("progreso", pDataIn, out pDataOut);
        }
    }
}
