/*
 * Runs the KSlEtapa client against the in-memory KactusAppServer over net.tcp on one fixed local
 * port. The tests cover login, the MIDAS provider calls, the Kactus calls, reconnection, how
 * server faults arrive and how DBNull and scalar arguments are passed. xUnit builds a new instance
 * for each test and runs tests of one class one after another, so the field initializer opens a
 * fresh host on the same port and Dispose closes it. The server's tables are static, so rows
 * written by one test stay visible to later ones.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

using AppServer;
using Xunit;

namespace KSlEtapaBD.Tests
{
    public class KSlEtapaTests : IDisposable
    {
        private const int Puerto = 18524;
        private ServiceHost host = KactusAppServer.Iniciar(Puerto, "kactus", "secreto");

        public void Dispose()
        {
            this.host.Close();
        }

        /// <summary>
        /// Sessions on the old host are lost with it, but the static tables survive, so only the
        /// per-session login state goes away.
        /// </summary>
        private void Reiniciar()
        {
            this.host.Close();
            this.host = KactusAppServer.Iniciar(Puerto, "kactus", "secreto");
        }

        /// <summary>
        /// Asserting the login result here makes every test that uses this helper fail on a
        /// rejected login before its own checks run.
        /// </summary>
        private static KSlEtapa Conectar()
        {
            KSlEtapa etapa = new KSlEtapa();
            etapa.Set_Appserver("localhost", Puerto.ToString());
            object dataOut;
            string txtError;
            Assert.Equal(0, etapa.ProgramLogin(new object[] { "kactus", "secreto" }, out dataOut, out txtError));
            return etapa;
        }

        [Fact]
        public void ProgramLogin_AceptaElParCorrectoYRechazaOtro()
        {
            KSlEtapa etapa = new KSlEtapa();
            etapa.Set_Appserver("localhost", Puerto.ToString());
            object dataOut;
            string txtError;
            Assert.Equal(1, etapa.ProgramLogin(new object[] { "kactus", "mala" }, out dataOut, out txtError));
            Assert.Equal("Usuario o clave no válidos", txtError);
            Assert.Equal(0, etapa.ProgramLogin(new object[] { "kactus", "secreto" }, out dataOut, out txtError));
            Assert.Equal(new object[] { "kactus" }, dataOut);
        }

        [Fact]
        public void LlamadasMidas_GuardanLeenYBorranFilas()
        {
            Midas.IAppServer appServer = Conectar();
            int errorCount, recsOut;
            object ownerData = null, parametros = "";
            // The first row's second column is itself an array, and the assertion on filas[0]
            // below expects it back intact.
            object delta = new object[] { new object[] { "1", new object[] { "x", 2 } }, new object[] { "2", "Luis" } };

            // The stub returns null when every delta item is a row array, and the client is
            // expected to hand that back as DBNull.Value.
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("PROVEEDOR", delta, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // With Count -1 no Take is applied, so both rows written above come back, and
            // CommandText is not read by the stub.
            object[] filas = (object[])appServer.AS_GetRecords("PROVEEDOR", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            Assert.Equal(2, recsOut);
            Assert.Equal(new object[] { "x", 2 }, ((object[])filas[0])[1]);
            Assert.Equal("", parametros);
            Assert.Contains("PROVEEDOR", ((string)appServer.AS_GetProviderNames()).Split(','));
            // In the stub, AS_GetParams answers with the provider's row count, which is 2 here.
            Assert.Equal(2, appServer.AS_GetParams("PROVEEDOR", ref ownerData));
            Assert.Equal(new object[] { "2", "Luis" }, appServer.AS_RowRequest("PROVEEDOR", "2", 0, ref ownerData));
            // AS_DataRequest answers with the length of Data: three elements give 3.
            Assert.Equal(3, appServer.AS_DataRequest("PROVEEDOR", new object[] { 1, 2, 3 }));
            object clave = new object[] { "1" };
            // DELETE removes the rows whose first column equals Params[0], here "1", and writes
            // the removed count back into Params, so clave becomes 1 and the count drops from 2 to
            // 1.
            appServer.AS_Execute("PROVEEDOR", "DELETE", ref clave, ref ownerData);
            Assert.Equal(1, clave);
            Assert.Equal(1, appServer.AS_GetParams("PROVEEDOR", ref ownerData));
        }

        [Fact]
        public void LlamadasKactus_RespondenSegunSuEntrada()
        {
            KSlEtapa etapa = Conectar();
            object dataOut;
            string error;
            Assert.Equal(2, etapa.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "b", "a" }, dataOut);
            // Client and server share the clock of one machine, so a one-minute window on either
            // side is enough.
            Assert.InRange(etapa.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            etapa.BuscarPathProgramaArreglo(new object[] { "P01" }, "-x", "A", "U1", out dataOut);
            // The stub concatenates name, ".exe ", params, user type and user code with single
            // spaces: "P01" gives "P01.exe -x A U1".
            Assert.Equal(new object[] { "P01.exe -x A U1" }, dataOut);
            Assert.Equal(3, etapa.GenerarRMT(new object[] { 1, 2, 3 }));
            etapa.ActualizarSalidas("P01");
            int filas = etapa.EjecutarSQL(new object[] { "SALIDAS" }, out dataOut, out error);
            Assert.Equal(((object[])dataOut).Length, filas);
            // Contains rather than equality, because SALIDAS is static and may already hold rows
            // from earlier runs in the same process.
            Assert.Contains(new object[] { "P01" }, (object[])dataOut);
            etapa.AsignaEmpresa(new object[] { "E1" });
            etapa.EjecutarSQL(new object[] { "EMPRESAS" }, out dataOut, out error);
            // AsignaEmpresa stores the session's user next to the company code, so the row is
            // {"kactus", "E1"}.
            Assert.Contains(new object[] { "kactus", "E1" }, (object[])dataOut);
        }

        [Fact]
        public void Reconexion_CreaOtroCanalEIniciaSesionDeNuevo()
        {
            KSlEtapa etapa = Conectar();
            int errorCount, recsOut;
            object ownerData = null, parametros = "", dataOut;
            string error;
            etapa.AS_ApplyUpdates("RECONEXION", new object[] { new object[] { "1" } }, 0, out errorCount, ref ownerData);

            // The row written above must still be found after the restart, because the table is
            // static. The new session has no login until the client makes one, and the stub
            // rejects any call before login.
            this.Reiniciar();
            etapa.AS_GetRecords("RECONEXION", -1, out recsOut, 0, "", ref parametros, ref ownerData);
            Assert.Equal(1, recsOut);
            this.Reiniciar();
            // The same holds after a second restart, here through a Kactus call instead of a MIDAS
            // one.
            Assert.Equal(1, etapa.EjecutarSQL(new object[] { "RECONEXION" }, out dataOut, out error));
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            Midas.IAppServer appServer = Conectar();
            object ownerData = null;
            // The server's FaultException text from the unknown-provider check is expected
            // unchanged as the COMException message.
            Assert.Equal("Proveedor desconocido: NINGUNO", Assert.Throws<COMException>(() => appServer.AS_GetParams("NINGUNO", ref ownerData)).Message);

            KSlEtapa sinSesion = new KSlEtapa();
            sinSesion.Set_Appserver("localhost", Puerto.ToString());
            // No ProgramLogin was made on this client, so the server's session check fails with
            // its own message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => sinSesion.GenerarRMT(new object[0])).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KSlEtapa etapa = Conectar();
            etapa.Dispose();
            object dataOut;
            // After Dispose, a call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => etapa.Generic(new object[] { "a" }, out dataOut));
        }

        [Fact]
        public void DBNullYEscalares_SeConviertenEnArreglos()
        {
            KSlEtapa etapa = Conectar();
            int errorCount, recsOut;
            object ownerData = null, parametros = DBNull.Value, dataOut;
            etapa.AS_ApplyUpdates("ESCALARES", new object[] { new object[] { "1" }, new object[] { "2" } }, 0, out errorCount, ref ownerData);

            // With Params as DBNull, both rows are expected back, so the key the server sees must
            // match every row.
            etapa.AS_GetRecords("ESCALARES", -1, out recsOut, 0, "", ref parametros, ref ownerData);
            Assert.Equal(2, recsOut);
            parametros = "2";
            // A scalar "2" is expected to act as a one-element key array and select only the row
            // {"2"}.
            object[] filas = (object[])etapa.AS_GetRecords("ESCALARES", -1, out recsOut, 0, "", ref parametros, ref ownerData);
            Assert.Equal(new object[] { new object[] { "2" } }, filas);
            // The test expects parametros to come back as an empty string even though it was set
            // to "2" before the call.
            Assert.Equal("", parametros);
            Assert.Equal(1, etapa.AS_DataRequest("ESCALARES", DBNull.Value));
            // DBNull as Generic's input is counted as one element and echoed back as {""}.
            // Reversing a single element leaves it in place, so the server received a one-element
            // array holding an empty string.
            Assert.Equal(1, etapa.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }
    }
}
