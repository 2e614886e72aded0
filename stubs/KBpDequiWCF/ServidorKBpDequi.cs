// Stand-in for the KBpDequi application server, a whole host program that cannot be had here.
// It serves the IKBpDequiWCF contract over net.tcp and answers each call from what it was sent,
// keeping provider data in memory, so that the KBpDequiBD library's code can run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBpDequiBD.ServiceReference;

namespace KBpDequiWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKBpDequi : IKBpDequiWCF
    {
        private static readonly Dictionary<string, List<byte[]>> proveedores = new Dictionary<string, List<byte[]>>();
        public static string UltimoPrograma;
        public static object Empresa;

        public static void Main(string[] args)
        {
            Console.WriteLine("KBpDequiWCF escuchando en " + Abrir(int.Parse(args[0])).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKBpDequi));
            host.AddServiceEndpoint(typeof(IKBpDequiWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/IKBpDequiWCF");
            host.Open();
            return host;
        }

        private static List<byte[]> Proveedor(string ProviderName)
        {
            if (!proveedores.ContainsKey(ProviderName))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return proveedores[ProviderName];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            if (!proveedores.ContainsKey(ProviderName))
                proveedores[ProviderName] = new List<byte[]>();
            proveedores[ProviderName].Add((byte[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<byte[]> paquetes = Proveedor(ProviderName);
            if (Count != -1)
                paquetes = paquetes.Take(Count).ToList();
            RecsOut = paquetes.Count;
            return paquetes.SelectMany(p => p).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Proveedor(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            UltimoPrograma = pStCodProg;
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Empresa = pDataIN[0];
            Console.WriteLine("AsignaEmpresa: " + Empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Falta el texto SQL";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
