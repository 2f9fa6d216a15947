// Stand-in for the Kactus application server: answers IKSlEtapaWCF over net.tcp from in-memory tables, so that KSlEtapa can run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using KactusDiscovery;
using KSlEtapaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusAppServer : IKSlEtapaWCF
    {
        private static Dictionary<string, List<object[]>> tablas = new Dictionary<string, List<object[]>>();
        private static string g_usuario, g_clave;
        private string usuario;

        public static ServiceHost Iniciar(int puerto, string usuario, string clave)
        {
            g_usuario = usuario;
            g_clave = clave;
            ServiceHost host = new ServiceHost(typeof(KactusAppServer));
            var endpoint = host.AddServiceEndpoint(typeof(IKSlEtapaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KSlEtapaWCF");
            KnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Servidor Kactus escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Verificar()
        {
            if (this.usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        private static List<object[]> Tabla(string nombre)
        {
            if (!tablas.ContainsKey(nombre))
                throw new FaultException("Proveedor desconocido: " + nombre);
            return tablas[nombre];
        }

        private static void Agregar(string nombre, object[] fila)
        {
            lock (tablas)
            {
                if (!tablas.ContainsKey(nombre))
                    tablas[nombre] = new List<object[]>();
                tablas[nombre].Add(fila);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "Usuario o clave no válidos";
            if (!Equals(pDataIN[0], g_usuario) || !Equals(pDataIN[1], g_clave))
                return 1;
            this.usuario = g_usuario;
            pDataOUT = new object[] { g_usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Verificar();
            List<object> errores = new List<object>();
            foreach (object item in (object[])Delta)
            {
                if (item is object[])
                    Agregar(ProviderName, (object[])item);
                else
                    errores.Add(item);
            }
            ErrorCount = errores.Count;
            return (errores.Count == 0) ? null : errores.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Verificar();
            object clave = Params[0];
            object[] filas = Tabla(ProviderName).Where(f => "".Equals(clave) || Equals(f[0], clave)).ToArray<object>();
            if (Count >= 0)
                filas = filas.Take(Count).ToArray();
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Verificar();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            this.Verificar();
            return string.Join(",", tablas.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Verificar();
            return Tabla(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Verificar();
            return Tabla(ProviderName).FirstOrDefault(f => Equals(f[0], Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Verificar();
            if (CommandText != "DELETE")
                throw new FaultException("Comando desconocido: " + CommandText);
            object clave = ((object[])Params)[0];
            lock (tablas)
                Params = Tabla(ProviderName).RemoveAll(f => Equals(f[0], clave));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Verificar();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Verificar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Verificar();
            Agregar("SALIDAS", new object[] { pStCodProg });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Verificar();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams + " " + pStTipUsua + " " + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Verificar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Verificar();
            Agregar("EMPRESAS", new object[] { this.usuario, pDataIN[0] });
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Verificar();
            string nombre = (string)pDataIN[0];
            pDataOUT = null;
            pStError = "Tabla desconocida: " + nombre;
            if (!tablas.ContainsKey(nombre))
                return -1;
            pDataOUT = tablas[nombre].ToArray<object>();
            pStError = "";
            return pDataOUT.Length;
        }
    }
}
