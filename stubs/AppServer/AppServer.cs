// Stand-in for the application server, which is another program: it hosts IKNmMaocsWCF over
// net.tcp with one session per client, keeps each session's login, company and Midas provider data
// in memory, and writes one line per call. `AppServer.exe PORT` runs until it is killed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmMaocsBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKNmMaocsWCF
    {
        private string user;
        private object company;
        private readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKNmMaocsWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + nameof(IKNmMaocsWCF));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + args[0] + "/" + nameof(IKNmMaocsWCF));
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Show(object value)
        {
            var array = value as object[];
            return array != null ? "{" + string.Join(", ", array.Select(Show)) + "}" : value == null ? "null" : value.ToString();
        }

        private void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + " [" + (user ?? "-") + (company == null ? "" : "@" + company) + "] "
                + string.Join(" ", args.Select(Show)));
        }

        /// <summary>Logs the call and refuses it when this session has no accepted login.</summary>
        private void Call(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null)
            {
                throw new FaultException("No session: log in first (" + operation + ")");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            var name = Convert.ToString(pDataIN[0]);
            if (name == "")
            {
                pStError = "Login refused: the user is empty";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object records;
            providers.TryGetValue(ProviderName, out records);
            RecsOut = records == null ? 0 : 1;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
