/*
 * Runs the stub service inside the test process and drives a KNmRpacd against it, checking both
 * what each call forwards and how failures reach the caller. xUnit builds a new instance per test,
 * so every test opens a host, connects and logs in afresh, and Dispose tears both down. The two
 * classes use different ports because xUnit may run them in parallel; the providers dictionary is
 * static and shared by both, and each test uses its own provider name. DropSessions aborts the
 * host and reopens it on the same port, which ends every session and its stored user and company,
 * while provider data stays.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmRpacdBD;
using KNmRpacdWCF;
using Xunit;

namespace KNmRpacdBD.Tests
{
    // Each test: the stand-in's service hosted here, and a KNmRpacd joined to it as the client does.
    public abstract class ServerTests : IDisposable
    {
        readonly int port;
        protected ServiceHost host;
        protected readonly KNmRpacd server = new KNmRpacd();
        protected object ownerData = "", dataOut;
        protected string error;

        protected ServerTests(int port)
        {
            this.port = port;
            host = KNmRpacdWCFService.Open(port);
            // Only connects; each test logs in itself when it needs a session.
            server.Set_Appserver("localhost:" + port, "KNmRpacdWCF");
        }

        protected int Login(string user, string password)
        {
            return server.ProgramLogin(new object[] { user, password }, out dataOut, out error);
        }

        /// <summary>
        /// The client's channel is left pointing at the ended session, so its next call fails with
        /// a communication error.
        /// </summary>
        protected void DropSessions()
        {
            host.Abort();
            host = KNmRpacdWCFService.Open(port);
        }

        public void Dispose()
        {
            server.Dispose();
            host.Abort();
        }
    }

    public class MemberTests : ServerTests
    {
        public MemberTests() : base(18731) { }

        [Fact]
        public void ProgramLogin_accepts_a_user_and_refuses_an_empty_password()
        {
            Assert.Equal(0, Login("ana", "clave"));
            Assert.Equal("ana", ((object[])dataOut)[0]);
            Assert.Equal(1, Login("ana", ""));
            Assert.Equal("Usuario o clave vacíos", error);
            // With no host listening, the login cannot reach the server, and ProgramLogin reports
            // that as 1 with the exception's message instead of throwing.
            host.Abort();
            Assert.Equal(1, Login("ana", "clave"));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void A_providers_applied_packet_is_given_back_named_and_its_params_asked()
        {
            Login("ana", "clave");
            byte[] packet = Encoding.UTF8.GetBytes("empleado 1001");
            int errors, records;
            object parameters = DBNull.Value, owner = "cliente";
            // The stub answers null, which the bridge turns into DBNull.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspDatos", packet, 0, out errors, ref ownerData));
            // The null command text and DBNull params are normalised before sending; the packet
            // stored by AS_ApplyUpdates comes back, and RecsOut is 1.
            Assert.Equal(packet, server.AS_GetRecords("dspDatos", -1, out records, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, records);
            Assert.Contains("dspDatos", (string)server.AS_GetProviderNames());
            // A separate owner value is passed because the stub echoes OwnerData into its answer.
            Assert.Equal("Params de dspDatos para cliente", server.AS_GetParams("dspDatos", ref owner));
        }

        [Fact]
        public void AS_Execute_AS_RowRequest_and_AS_DataRequest_reach_the_provider()
        {
            Login("ana", "clave");
            object parameters = "1001";
            server.AS_Execute("dspEmp", "DELETE", ref parameters, ref ownerData);
            // AS_Execute returns nothing; the stub's answer arrives through ownerData.
            Assert.Equal("dspEmp ejecutó DELETE con 1001", ownerData);
            Assert.Equal("dspEmp fila 7 tipo 2", server.AS_RowRequest("dspEmp", "7", 2, ref ownerData));
            Assert.Equal("dspEmp recibió {a, b}", server.AS_DataRequest("dspEmp", new object[] { "a", "b" }));
            // DBNull is sent as {""}, which the stub's Text renders as "{}".
            Assert.Equal("dspEmp recibió {}", server.AS_DataRequest("dspEmp", DBNull.Value));
        }

        [Fact]
        public void The_bridge_calls_answer_for_the_user_and_the_company_set()
        {
            Login("ana", "clave");
            server.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, server.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP01", "{x}" }, dataOut);
            server.Generic(DBNull.Value, out dataOut);
            Assert.Equal("{}", ((object[])dataOut)[2]);
            // The server and the test share the machine's clock, so a minute on either side is
            // enough.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.BuscarPathProgramaArreglo(new object[] { "KNmNomina" }, "/p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "\\\\Kactus\\EMP01\\KNmNomina.exe /p A ana" }, dataOut);
            Assert.Equal(2, server.GenerarRMT(new object[] { "EMP01", "2026" }));
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "EMP01", "ana", "SELECT 1 ejecutada" }, dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacía", error);

            // ActualizarSalidas returns nothing, so its effect is read from the stub's console
            // output; the writer is synchronized because the service may write from another
            // thread, and finally restores the console.
            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(written));
            try { server.ActualizarSalidas("KNmNomina"); }
            finally { Console.SetOut(console); }
            Assert.Contains("Salida de KNmNomina anotada para ana", written.ToString());
        }

        [Fact]
        public void A_call_after_Dispose_fails_as_a_COMException()
        {
            Login("ana", "clave");
            // Dispose closes the channel but leaves it in place, so Generic fails on it and wraps
            // the error.
            server.Dispose();
            Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
        }
    }

    public class FailureTests : ServerTests
    {
        public FailureTests() : base(18732) { }

        [Fact]
        public void A_dropped_session_logs_in_again_and_repeats_the_call()
        {
            Login("ana", "clave");
            int errors, records;
            object parameters = "";
            // The packet goes into the static providers dictionary, which outlives the dropped
            // sessions.
            server.AS_ApplyUpdates("dspCaida", "paquete", 0, out errors, ref ownerData);
            DropSessions();
            // This call meets the ended session, so AS_GetRecords reconnects, replays the stored
            // login and repeats the call.
            Assert.Equal("paquete", server.AS_GetRecords("dspCaida", -1, out records, 0, "", ref parameters, ref ownerData));
            DropSessions();
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // The repeated call ran on a session where the replayed login set the user back to
            // ana; the company was never assigned again.
            Assert.Equal("ana", ((object[])dataOut)[1]);
        }

        [Fact]
        public void A_refused_login_again_reaches_the_caller_with_the_servers_text()
        {
            Login("ana", "clave");
            // The refused login still replaces the stored credentials, so the replay after the
            // drop sends an empty password and InicializaServer's COMException carries the stub's
            // refusal text.
            Login("ana", "");
            DropSessions();
            COMException refused = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacíos", refused.Message);
        }

        [Fact]
        public void A_server_fault_reaches_the_caller_with_its_message()
        {
            // No login happened, so the stub raises a fault; the bridge passes its message on
            // without a type name.
            COMException fault = Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal("Generic: no hay una sesión iniciada con ProgramLogin", fault.Message);
        }

        [Fact]
        public void A_communication_failure_in_Generic_gives_the_inactivity_message()
        {
            Login("ana", "clave");
            // Generic does not reconnect, so the ended session surfaces as the type name followed
            // by the inactivity text.
            DropSessions();
            COMException failure = Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", failure.Message);
        }
    }
}
