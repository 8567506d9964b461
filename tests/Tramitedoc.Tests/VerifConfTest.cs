/*
 * Runs against the shared "servidor" fixture. The tests cover the VerifConf handshake over the
 * socket, the report that ReqTraDoc builds from registry values, and the file download from the
 * local HTTP server.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Win32;
using Tramitedoc.logic.bean;
using Tramitedoc.logic.service;
using Tramitedoc.logic.util;
using Tramitedoc.logic.webSocket;
using Xunit;

namespace Tramitedoc.Tests
{
    [Collection("servidor")]
    public class VerifConfTest
    {
        private readonly ServidorFixture fixture;

        public VerifConfTest(ServidorFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task getInstance_contestaAppInstallYTerminaConTerminateApp()
        {
            Parametros param = new Parametros();
            Assert.True(param.processParameters(new[] { "tramitedoc:accion=VerifConf?browser=Chrome%2070?ws=wss://localhost:9443/" }));

            // getInstance runs on a pool thread because it does not return until TERMINATE_APP
            // arrives, and the test must keep driving the server meanwhile.
            Task<ProcessMsgWebSocketVerifConf> verificacion = Task.Run(() => ProcessMsgWebSocketVerifConf.getInstance(param));
            // The program listens once its socket is open; until then a message can be missed.
            string respuesta = null;
            // There are at most 60 rounds of 250 ms each, about 15 seconds, before the test gives
            // up on a reply.
            for (int i = 0; i < 60 && respuesta == null; i++)
            {
                // APP_INSTALL is sent only once a client is connected, and it is sent again each
                // round until a reply comes back.
                if (fixture.servidor.getConectados() > 0)
                {
                    fixture.servidor.enviar("{\"accion\":\"APP_INSTALL\"}");
                }
                respuesta = fixture.servidor.recibir(250);
            }

            Message msg = ProcessResponse.deserealizeJsonMessage(respuesta);
            Assert.Equal("APP_INSTALL", msg.accion);
            Assert.Equal("0", msg.error);
            Assert.Equal("OK", msg.message);
            fixture.servidor.enviar("{\"accion\":\"TERMINATE_APP\"}");
            // WhenAny returns whichever task finishes first, so this fails if getInstance has not
            // returned within 10 seconds of TERMINATE_APP.
            Assert.Same(verificacion, await Task.WhenAny(verificacion, Task.Delay(10000)));
            Assert.True((await verificacion).getRptWebSocket());
        }

        [Fact]
        public void reporte_leeOfficeAdobeYFirmaDelRegistro()
        {
            // Creating keys under LocalMachine needs write access to that hive.
            RegistryKey word = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\Word.Application\CurVer");
            word.SetValue("", "Word.Application.16");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\Software\Adobe\Acrobat\Exe").SetValue("", @"C:\Program Files\Adobe\Acrobat Reader DC\Reader\AcroRd32.exe");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FirmaCYLARIA").SetValue("installPath", @"C:\Program Files\FirmaCYLARIA");

            // The report is one comma-separated string of 8 fields, and the first field is the
            // host name, a slash, then the user name.
            string[] campos = ReqTraDoc.getInstance().ToString().Split(',');

            Assert.Equal(8, campos.Length);
            Assert.Equal(Dns.GetHostName() + "/" + Environment.UserName, campos[0]);
            Assert.Equal("Office 2016", campos[1]);
            Assert.Equal("Adobe Acrobat Reader DC Reader", campos[2]);
            Assert.Equal("Firma CYLARIA", campos[3]);

            // With CurVer set to the .13 value, field 1 becomes "Version no reconocida". Deleting
            // the subtree makes field 2 read "error", while field 3 still comes from the
            // installPath value.
            word.SetValue("", "Word.Application.13");
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Classes\Software\Adobe");

            campos = ReqTraDoc.getInstance().ToString().Split(',');

            Assert.Equal("Version no reconocida", campos[1]);
            Assert.Equal("error", campos[2]);
            Assert.Equal("Firma CYLARIA", campos[3]);
        }

        [Fact]
        public void descargaArchivo_verdaderoSoloSiElServidorLoSirve()
        {
            // Files written into carpetaServidor are served at port 9080, as the first assertion
            // shows.
            File.WriteAllText(Path.Combine(fixture.carpetaServidor, "tsl-pe.xml"), "<tsl/>");
            RequisitosTramiteDoc requisitos = new RequisitosTramiteDoc();

            Assert.True(requisitos.descargaArchivo("http://localhost:9080/tsl-pe.xml"));
            // A path the server does not have yields false rather than an exception.
            Assert.False(requisitos.descargaArchivo("http://localhost:9080/no-existe.xml"));
        }
    }
}
