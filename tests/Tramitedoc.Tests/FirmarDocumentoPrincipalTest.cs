using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Tramitedoc.logic.bean;
using Tramitedoc.logic.service;
using Xunit;

namespace Tramitedoc.Tests
{
    /// <summary>
    /// The TraDoc requests, called with what ProcessMsgWebSocketTradoc.processMessage hands over
    /// (processMessage itself touches WPF).
    /// </summary>
    [Collection("servidor")]
    public class FirmarDocumentoPrincipalTest
    {
        /// <summary>
        /// Shared by every test class in the "servidor" collection, so the server and its folders
        /// outlive each test.
        /// </summary>
        private readonly ServidorFixture fixture;
        private readonly FirmarDocumentoPrincipal firmador;
        private readonly string sep = Path.DirectorySeparatorChar.ToString();

        /// <summary>
        /// xUnit builds a new instance for every test, so this setup runs before each one.
        /// </summary>
        public FirmarDocumentoPrincipalTest(ServidorFixture fixture)
        {
            this.fixture = fixture;
            // Writes under HKEY_LOCAL_MACHINE, which needs administrator rights. Rewriting the
            // value here also undoes the blank path left by
            // ejecutarFirma_sinSoftwareDeFirmaEsError.
            RegistryKey firma = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FirmaCYLARIA");
            firma.SetValue("exeFirmaCylaria", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FirmaCylaria.exe"));
            firmador = crearFirmador();
        }

        private FirmarDocumentoPrincipal crearFirmador()
        {
            FirmarDocumentoPrincipal nuevo = new FirmarDocumentoPrincipal();
            nuevo.setUrlBase(fixture.param.getUrlBase());
            // Turns the "|" or "%7C" separators of the rutaPri parameter into local ones, as the
            // request handling does before serving.
            nuevo.setRutaPrincipal(fixture.param.getRutaPrincipal().Replace("%7C", nuevo.getTiSeparador()).Replace("|", nuevo.getTiSeparador()));
            nuevo.verificaConfiguracion(nuevo.getRutaPrincipal());
            return nuevo;
        }

        private string documentoLocal(string rutaDoc, string contenido)
        {
            // Goes through construirRutaDocumento, so test documents obey the same containment
            // rule as real ones.
            string ruta = firmador.construirRutaDocumento(rutaDoc.Replace("|", sep));
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            File.WriteAllText(ruta, contenido);
            return ruta;
        }

        private void documentoServidor(string ruta, string contenido)
        {
            // A file written here is served at urlBase plus the same relative path, for example
            // "exp/ver.docx".
            string archivo = Path.Combine(fixture.carpetaServidor, ruta);
            Directory.CreateDirectory(Path.GetDirectoryName(archivo));
            File.WriteAllText(archivo, contenido);
        }

        /// <summary>Whether the stand-in explorer.exe, which runs apart, recorded ruta within 10 s.</summary>
        private bool abierto(string ruta)
        {
            for (int i = 0; i < 100; i++)
            {
                // Requires a whole line equal to ruta, so a longer path containing it does not
                // count.
                if (File.Exists(fixture.registroExplorer) && Array.IndexOf(File.ReadAllLines(fixture.registroExplorer), ruta) >= 0)
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact]
        public void verRutaPrincipal_abreLaCarpetaPrincipal()
        {
            firmador.abrirRutaDocsBasico(firmador.getRutaPrincipal());

            Assert.True(abierto(firmador.getRutaPrincipal()));
        }

        [Fact]
        public void verDocumento_descargaYAbreElDocumento()
        {
            documentoServidor("exp/ver.docx", "del servidor");
            string ruta = firmador.construirRutaDocumento("exp|ver.docx".Replace("|", sep));

            // borrarArchivo is true, so the download happens even if an earlier run left a local
            // copy.
            Message rpta = firmador.abrirDocumentoBasico(firmador.getUrlBase() + "exp/ver.docx", ruta, true);

            Assert.Equal("0", rpta.error);
            Assert.Equal("del servidor", File.ReadAllText(ruta));
            Assert.True(abierto(ruta));
            // The server answers 404 for the missing file, WebClient throws, and the error stays
            // "1". ".x" makes sure no local copy could stand in for the download.
            Assert.Equal("1", firmador.abrirDocumentoBasico(firmador.getUrlBase() + "exp/no-existe.docx", ruta + ".x", true).error);
        }

        [Fact]
        public void abrirDocumentoPC_abreElLocalONombraElQueFalta()
        {
            string ruta = documentoLocal("pc|local.docx", "local");

            Assert.Equal("0", firmador.abrirDocFromPCBasico(ruta).error);
            Assert.True(abierto(ruta));
            Message falta = firmador.abrirDocFromPCBasico(ruta + ".no");
            Assert.Equal("1", falta.error);
            Assert.Contains(ruta + ".no", falta.message);
        }

        [Fact]
        public void generarDocumento_guardaLaCopiaEditadaSalvoQueSePuedaRemplazar()
        {
            documentoServidor("gen/plantilla.docx", "plantilla");
            string ruta = documentoLocal("gen|plantilla.docx", "editado");

            // false keeps the existing edited copy, so the template is not downloaded.
            Assert.Equal("0", firmador.abrirGeneraDocBasico(firmador.getUrlBase() + "gen/plantilla.docx", ruta, false).error);
            Assert.Equal("editado", File.ReadAllText(ruta));
            // true deletes the copy first, so the file now holds the server's template.
            Assert.Equal("0", firmador.abrirGeneraDocBasico(firmador.getUrlBase() + "gen/plantilla.docx", ruta, true).error);
            Assert.Equal("plantilla", File.ReadAllText(ruta));
        }

        [Fact]
        public void cargarDocumento_elServidorGuardaElDocumento()
        {
            // The "á" checks that non-ASCII bytes survive the multipart upload and the server's
            // Latin-1 parsing unchanged.
            string ruta = documentoLocal("car|subir.docx", "contenido á subido");

            Message rpta = firmador.cargarDocumentoURL(firmador.getUrlBase() + "subidos/subir.docx", ruta);

            Assert.Equal("0", rpta.error);
            Assert.Equal("Documento recibido /subidos/subir.docx", rpta.message);
            Assert.Equal(File.ReadAllBytes(ruta), File.ReadAllBytes(Path.Combine(fixture.carpetaServidor, "subidos", "subir.docx")));
            // The missing source makes copyFile fail before any upload, giving error "1".
            Assert.Equal("1", firmador.cargarDocumentoURL(firmador.getUrlBase() + "subidos/otro.docx", ruta + ".no").error);
        }

        [Fact]
        public void verificaSiExisteDoc_siNoYBloqueado()
        {
            string ruta = documentoLocal("ver|existe.docx", "x");

            Assert.Equal("SI", firmador.verificaSiExisteDocBasico(ruta, true));
            Assert.Equal("NO", firmador.verificaSiExisteDocBasico(ruta + ".no", true));
            // Holding an exclusive handle here makes the exclusive open inside
            // verificaSiExisteDocBasico fail.
            using (File.Open(ruta, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Equal("BLOQUEADO", firmador.verificaSiExisteDocBasico(ruta, true));
                // Without verBloqueo, no open is attempted, so the held file still reports "SI".
                Assert.Equal("SI", firmador.verificaSiExisteDocBasico(ruta, false));
            }
        }

        [Fact]
        public void verificarDirectorio_okOErrorQueLoNombra()
        {
            Assert.Equal("0", firmador.verificarSiExisteDirectorio(firmador.getRutaPrincipal()).error);
            Message falta = firmador.verificarSiExisteDirectorio(firmador.getRutaPrincipal() + "-no");
            Assert.Equal("1", falta.error);
            Assert.Contains(firmador.getRutaPrincipal() + "-no", falta.message);
        }

        [Fact]
        public void construirRutaDocumento_rechazaRutasFueraDeLaPrincipal()
        {
            // The path resolves to the parent of the main folder and is refused before any file
            // access.
            Assert.Throws<ArgumentException>(() => firmador.construirRutaDocumento(".." + sep + "fuera.docx"));
        }

        [Fact]
        public void ejecutarFirma_firmaYSubeElDocumento()
        {
            string ruta = documentoLocal("fir|firmar.docx", "documento");

            Message rpta = firmador.ejecutaFirmaBasico(firmador.getUrlBase() + "firmados/firmar.docx", ruta, "4", new[] { "Mesa de partes", "555", "12", "www.sgd.pe" });

            Assert.Equal("0", rpta.error);
            // "O" shows the FirmaCYLARIA registry entry written by the constructor was found.
            Assert.Equal("O", firmador.getSwFirma());
            Assert.Contains("FIRMADO tipoFirma=4 recepcion=Mesa de partes|555|12|www.sgd.pe", File.ReadAllText(Path.Combine(fixture.carpetaServidor, "firmados", "firmar.docx")));
        }

        [Fact]
        public void firmaMasiva_firmaLosDemasYDevuelveLaFallaDelQueFalta()
        {
            documentoLocal("mas|dos.docx", "dos");
            List<EjecutarFirma> documentos = new List<EjecutarFirma>
            {
                new EjecutarFirma("masivos/uno.docx", "mas|uno.docx", "1", "Mesa", "555", "12", "web"),
                new EjecutarFirma("masivos/dos.docx", "mas%7Cdos.docx", "1", "Mesa", "555", "12", "web")
            };

            Message rpta = firmador.ejecutaFirmaMasiva(documentos, "{}", "7");

            Assert.Equal("1", rpta.error);
            // The message carries the exit code of the failed signing, "...termino con codigo 1".
            Assert.Contains("1", rpta.message);
            Assert.False(File.Exists(Path.Combine(fixture.carpetaServidor, "masivos", "uno.docx")));
            // "dos" uses the "%7C" form and tipoFirma "1", so it is signed with four empty
            // reception values, giving "|||".
            Assert.Contains("FIRMADO tipoFirma=1 recepcion=|||", File.ReadAllText(Path.Combine(fixture.carpetaServidor, "masivos", "dos.docx")));
        }

        [Fact]
        public void ejecutarFirma_sinSoftwareDeFirmaEsError()
        {
            // Blanks FirmaCYLARIA and removes ReFirma so that crearFirmador finds no signing
            // program.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FirmaCYLARIA").SetValue("exeFirmaCylaria", "");
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ReFirma", false);
            FirmarDocumentoPrincipal sinFirma = crearFirmador();
            string ruta = documentoLocal("fir|sin.docx", "documento");

            Message rpta = sinFirma.ejecutaFirmaBasico(sinFirma.getUrlBase() + "firmados/sin.docx", ruta, "1", new[] { "", "", "", "" });

            Assert.Null(sinFirma.getSwFirma());
            Assert.Equal("1", rpta.error);
            // The document is left untouched because the call fails before the program runs.
            Assert.Equal("documento", File.ReadAllText(ruta));
        }
    }
}
