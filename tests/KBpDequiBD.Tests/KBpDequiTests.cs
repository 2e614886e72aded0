/*
 * Runs KBpDequi against an in-process ServidorKBpDequi host on a free loopback port. xUnit builds
 * the class anew for each fact and calls Dispose after it, so every fact gets its own host and
 * client. The helpers log in, store and read provider packets, and restart the host. The server's
 * provider table and its UltimoPrograma and Empresa fields are static, so they are shared by all
 * hosts. That is why each fact uses its own provider name and why stored data survives Reiniciar.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBpDequiBD;
using KBpDequiWCF;
using Xunit;

namespace KBpDequiBD.Tests
{
    public class KBpDequiTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KBpDequi kb = new KBpDequi();
        private object pDataOUT;
        private string pStError;
        private object OwnerData;
        private int RecsOut;
        private int ErrorCount;

        public KBpDequiTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped right away so that
            // the service host can bind the same number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKBpDequi.Abrir(puerto);
            kb.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            kb.Dispose();
            // Abort tears the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        private void Login(string usuario)
        {
            // Every fact that talks to a provider logs in first, so the client has a session to
            // work in.
            Assert.Equal(0, kb.ProgramLogin(new object[] { usuario }, out pDataOUT, out pStError));
        }

        private void Reiniciar()
        {
            // Closing and reopening on the same port ends the client's PerSession session but
            // keeps the static packet data.
            host.Close();
            host = ServidorKBpDequi.Abrir(puerto);
        }

        private void Aplicar(string proveedor, params byte[] delta)
        {
            // The stub returns null here, and the tests expect the client to hand back
            // DBNull.Value instead.
            Assert.Equal(DBNull.Value, kb.AS_ApplyUpdates(proveedor, delta, 0, out ErrorCount, ref OwnerData));
        }

        private object Leer(string proveedor)
        {
            object Params = DBNull.Value;
            // Count -1 returns every stored packet, joined into one byte array.
            return kb.AS_GetRecords(proveedor, -1, out RecsOut, 0, null, ref Params, ref OwnerData);
        }

        [Fact]
        public void ProgramLogin_DevuelveDatosDelServidor_OElRechazo()
        {
            Login("ana");
            Assert.Equal("ana", ((object[])pDataOUT)[0]);
            Assert.IsType<DateTime>(((object[])pDataOUT)[1]);

            Assert.Equal(1, kb.ProgramLogin(new object[] { "" }, out pDataOUT, out pStError));
            Assert.Equal("Falta el usuario", pStError);
        }

        [Fact]
        public void AS_GetProviderNames_ListaLosProveedores()
        {
            Login("ana");
            Aplicar("Nombres", 1);
            Assert.Contains("Nombres", ((string)kb.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_ApplyUpdates_ElServidorGuardaElDelta()
        {
            Login("ana");
            Aplicar("Cambios", 1, 2);
            Aplicar("Cambios", 3);
            // The deltas {1,2} and {3} are concatenated in the order they were stored, giving
            // {1,2,3}.
            Assert.Equal(new byte[] { 1, 2, 3 }, Leer("Cambios"));
            Assert.Equal(0, ErrorCount);
        }

        [Fact]
        public void LecturaDeRegistros_ParamsDBNullOValorSueltoVanComoArreglo()
        {
            Login("ana");
            Aplicar("Lectura", 1);
            Aplicar("Lectura", 2);

            object Params = DBNull.Value;
            // Count 1 keeps only the first packet, so the result is {1} and RecsOut is 1.
            Assert.Equal(new byte[] { 1 }, kb.AS_GetRecords("Lectura", 1, out RecsOut, 0, null, ref Params, ref OwnerData));
            Assert.Equal(1, RecsOut);
            // Whether Params started as DBNull.Value or as a lone value, the test expects it to
            // read "" after the call.
            Assert.Equal("", Params);

            Params = 7;
            Assert.Equal(new byte[] { 1, 2 }, kb.AS_GetRecords("Lectura", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
            Assert.Equal(2, RecsOut);
            Assert.Equal("", Params);

            // The stub answers AS_GetParams with the number of packets stored under the provider,
            // here 2.
            Assert.Equal(2, kb.AS_GetParams("Lectura", ref OwnerData));
            Assert.Equal("fila", kb.AS_RowRequest("Lectura", "fila", 5, ref OwnerData));
            // The stub echoes the row back and puts RequestType into OwnerData.
            Assert.Equal(5, OwnerData);
        }

        [Fact]
        public void AS_Execute_DevuelveOwnerDataDelServidor()
        {
            Login("ana");
            object Params = "p";
            kb.AS_Execute("Lectura", "UPDATE", ref Params, ref OwnerData);
            Assert.Equal("UPDATE", OwnerData);
        }

        [Fact]
        public void DBNull_VaComoArregloConUnVacio()
        {
            Login("ana");
            Assert.Equal(2, kb.AS_DataRequest("Datos", new object[] { "a", "b" }));
            // The stub returns the length of Data. DBNull.Value counting as 1 shows that it
            // arrives as a one-element array.
            Assert.Equal(1, kb.AS_DataRequest("Datos", DBNull.Value));

            Assert.Equal(2, kb.Generic(new object[] { "a", 3 }, out pDataOUT));
            Assert.Equal(new object[] { "a", 3 }, pDataOUT);
            Assert.Equal(1, kb.Generic(DBNull.Value, out pDataOUT));
            // Generic echoes its input, which shows that DBNull.Value went out as an array holding
            // one empty string.
            Assert.Equal(new object[] { "" }, pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Login("ana");
            // Server and test share one machine clock, so a one-minute window on either side is
            // enough.
            Assert.InRange(kb.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LlamadasDePrograma_LlegaAlServidor()
        {
            Login("ana");
            kb.ActualizarSalidas("NM001");
            // The host runs in-process, so the fact can read the stub's static fields directly.
            Assert.Equal("NM001", ServidorKBpDequi.UltimoPrograma);

            kb.AsignaEmpresa(new object[] { "E7" });
            Assert.Equal("E7", ServidorKBpDequi.Empresa);

            kb.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "U", "ana", out pDataOUT);
            // The stub appends .exe to each program code, keeping the order.
            Assert.Equal(new object[] { "NM001.exe", "NM002.exe" }, pDataOUT);

            // The stub answers GenerarRMT with the array's length.
            Assert.Equal(3, kb.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveCodigoDatosYError()
        {
            Login("ana");
            Assert.Equal(0, kb.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "SELECT 1" }, pDataOUT);
            Assert.Equal("", pStError);

            Assert.Equal(1, kb.EjecutarSQL(new object[] { "" }, out pDataOUT, out pStError));
            Assert.Equal("Falta el texto SQL", pStError);
        }

        [Fact]
        public void FallaDelServidor_EsCOMExceptionConSuMensaje()
        {
            Login("ana");
            // The stub raises a FaultException for an unknown provider, and the test expects the
            // same message inside a COMException.
            COMException ex = Assert.Throws<COMException>(() => Leer("NoExiste"));
            Assert.Equal("Proveedor desconocido: NoExiste", ex.Message);
        }

        [Fact]
        public void SesionPerdida_SeReconectaYRepiteLaLlamada()
        {
            Login("ana");
            Aplicar("Reconexion", 9);
            Reiniciar();
            // After the restart the read still succeeds and finds packet {9}, which is kept in the
            // static table.
            Assert.Equal(new byte[] { 9 }, Leer("Reconexion"));
            Assert.Equal(1, RecsOut);
        }

        [Fact]
        public void SesionPerdida_ReingresoRechazadoEsCOMException()
        {
            // This login is rejected with return 1, and its rejection is not asserted. After the
            // restart, the test expects the repeated login to fail with the same pStError text,
            // raised as a COMException.
            kb.ProgramLogin(new object[] { "" }, out pDataOUT, out pStError);
            Reiniciar();
            COMException ex = Assert.Throws<COMException>(() => Leer("Reconexion"));
            Assert.Equal("Falta el usuario", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login("ana");
            kb.Dispose();
            // After Dispose, any call is expected to fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kb.BuscarFechaServidor()).Message);
        }
    }
}
