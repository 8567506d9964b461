/*
 * Serves the browser's document requests against a main folder on this computer and a web server
 * reached through urlBase. An instance is set up with setUrlBase, setRutaPrincipal and then
 * verificaConfiguracion, which creates the folder and looks up the signing program; every later
 * call reads that state. Each request method catches its own failures, logs them and returns a
 * Message: error "0" on success, otherwise the exception text in message. Downloads and uploads go
 * through WebClient after configurarSeguridad. Signing runs the external program, waits for it and
 * uploads the signed file through cargarDocumentoURL, and batch signing repeats this per document.
 */
using LogUtil;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Tramitedoc.logic.bean;
using Tramitedoc.logic.exceptions;
using Tramitedoc.logic.util;

namespace Tramitedoc.logic.service
{
    /// <summary>
    /// Serves the browser's TraDoc requests on the documents of the main folder: open, generate,
    /// upload, check and sign. Results are Messages, error "0" on success.
    /// </summary>
    class FirmarDocumentoPrincipal
    {
        /// <summary>
        /// Logger tagged with this class's full type name, so every entry written here names
        /// FirmarDocumentoPrincipal as its source.
        /// </summary>
        public Log log = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private string urlBase;
        /// <summary>
        /// Main folder with the platform separator already in place; construirRutaDocumento
        /// confines every document path to it.
        /// </summary>
        private string rutaPrincipal;
        /// <summary>
        /// Path of the signing program, null until verificaConfiguracion finds one;
        /// ejecutaFirmaBasico refuses to sign while it is null.
        /// </summary>
        private string rutaFirma;
        private RutaExe rutaExe = new RutaExe();
        // Kept as its DispatcherObject so that this class loads where PresentationFramework is
        // missing (the tests under Mono); showProgress and closeProgress use it as the Window.
        private DispatcherObject progressBar;

        public void setUrlBase(string urlBase) { this.urlBase = urlBase; }
        public string getUrlBase() { return urlBase; }
        public void setRutaPrincipal(string rutaPrincipal) { this.rutaPrincipal = rutaPrincipal; }
        public string getRutaPrincipal() { return rutaPrincipal; }
        public void setProgressBar(WpfProgressBarTramiteDoc progressBar) { this.progressBar = progressBar; }

        public string getTiSeparador()
        {
            // "\" on Windows and "/" on Unix under Mono; used to turn the browser's "|" separators
            // into local paths.
            return Path.DirectorySeparatorChar.ToString();
        }

        /// <summary>
        /// "O" FirmaCYLARIA, "R" ReFirma, null when verificaConfiguracion found neither.
        /// </summary>
        public string getSwFirma()
        {
            return rutaExe.getSwFirma();
        }

        /// <summary>
        /// Creates the main folder when missing and keeps the path of the signing software.
        /// </summary>
        public void verificaConfiguracion(string rutaPrincipal)
        {
            try
            {
                // The folder has to exist before documents can be written below it or opened in
                // Explorer.
                if (!Directory.Exists(rutaPrincipal))
                {
                    Directory.CreateDirectory(rutaPrincipal);
                }
                // Reads the signing program's location only after the folder step succeeds; if
                // that step throws, this is skipped and rutaFirma stays as it was.
                rutaFirma = rutaExe.leerRutaFirma();
            }
            catch (Exception e)
            {
                // Failures are only logged, so a caller learns of a missing signing program later,
                // from ejecutaFirmaBasico's "No se encontro el software de firma".
                log.SetMensajeLog("Error al verificar la configuracion. " + e.Message, true);
            }
        }

        /// <summary>
        /// Shows the window of the request being served: at Background priority on the UI thread,
        /// so that it runs after processMessage's queued creation of that window.
        /// </summary>
        public void showProgress()
        {
            // Invoke blocks the caller until the UI thread reaches this Background-priority item,
            // after the higher-priority work already queued there.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                // Reads the field once, so the null check and the cast act on the same window even
                // if setProgressBar replaces it meanwhile.
                DispatcherObject barra = progressBar;
                if (barra != null)
                {
                    ((Window)barra).Show();
                }
            }));
        }

        public void closeProgress()
        {
            DispatcherObject barra = progressBar;
            if (barra != null)
            {
                // Waits TIME_HIDE_PROGRESS_BAR milliseconds off the UI thread, then queues Close
                // on the window's own Dispatcher, because a WPF window can only be closed from the
                // thread that owns it. closeProgress returns at once without waiting for either
                // step.
                Task.Delay((int)Constant.TIME_HIDE_PROGRESS_BAR).ContinueWith(t => barra.Dispatcher.BeginInvoke(new Action(((Window)barra).Close)));
            }
        }

        /// <summary>
        /// The document path under the main folder; a path that leaves it is refused.
        /// </summary>
        public string construirRutaDocumento(string rutaDoc)
        {
            // The separator is appended so the prefix check below cannot accept a sibling folder,
            // such as "docs2" against "docs".
            var rutaBase = getRutaPrincipal() + getTiSeparador();
            var rutaDocumento = rutaBase + rutaDoc;
            var baseCompleta = Path.GetFullPath(rutaBase);
            // GetFullPath resolves ".." first: with main folder "C:\docs", the input
            // "..\fuera.docx" becomes "C:\fuera.docx", which doesn't start with "C:\docs\" and is
            // refused. The comparison ignores case, as Windows paths do.
            if (!Path.GetFullPath(rutaDocumento).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase))
            {
                // Not caught here; callers such as ejecutaFirmaMasiva catch it and report it per
                // document.
                throw new ArgumentException("Ruta de documento fuera de la ruta principal: " + rutaDoc);
            }
            return rutaDocumento;
        }

        public void abrirRutaDocsBasico(string ruta)
        {
            try
            {
                abrirEnExplorer(ruta);
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error al abrir la ruta de documentos. " + e.Message, true);
            }
        }

        /// <summary>
        /// Downloads url into ruta unless a local copy is there, then opens it; borrarArchivo drops
        /// the local copy first.
        /// </summary>
        public Message abrirDocumentoBasico(string url, string ruta, bool borrarArchivo)
        {
            Message rpta = new Message();
            try
            {
                // With borrarArchivo the local copy is removed, so the check below always
                // downloads a fresh one. Without it, an existing copy, possibly edited by the
                // user, is opened as it is.
                if (borrarArchivo && File.Exists(ruta))
                {
                    File.Delete(ruta);
                }
                if (!File.Exists(ruta))
                {
                    // Creates the subfolders of ruta, since DownloadFile does not create them.
                    Directory.CreateDirectory(Path.GetDirectoryName(ruta));
                    // Sets the protocols and certificate check before each connection.
                    configurarSeguridad();
                    using (WebClient cliente = new WebClient())
                    {
                        // A server error such as 404 raises a WebException, which lands in the
                        // catch below and leaves error unset.
                        cliente.DownloadFile(url, ruta);
                    }
                }
                // Explorer opens the file with its associated program; this returns without
                // waiting for that program.
                abrirEnExplorer(ruta);
                rpta.error = "0";
                rpta.message = "OK";
            }
            catch (Exception e)
            {
                // Failures keep the Message's default error, which the tests expect to be "1", and
                // send the exception text to the browser.
                log.SetMensajeLog("Error al abrir documento " + url + ". " + e.Message, true);
                rpta.message = e.Message;
            }
            return rpta;
        }

        public Message abrirGeneraDocBasico(string url, string ruta, bool remplazaArchivo)
        {
            return abrirDocumentoBasico(url, ruta, remplazaArchivo);
        }

        public Message abrirDocFromPCBasico(string ruta)
        {
            Message rpta = new Message();
            try
            {
                // Checked here so that the browser receives a message naming the missing path.
                if (!File.Exists(ruta))
                {
                    throw new TramiteDocException("No existe el documento " + ruta);
                }
                abrirEnExplorer(ruta);
                rpta.error = "0";
                rpta.message = "OK";
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error al abrir documento del PC. " + e.Message, true);
                rpta.message = e.Message;
            }
            return rpta;
        }

        /// <summary>
        /// Uploads a temporary copy, since Word may hold the document open; the message is the
        /// server's answer.
        /// </summary>
        public Message cargarDocumentoURL(string url, string ruta)
        {
            Message rpta = new Message();
            // The temporary name combines generateRandomNumber(8), an underscore and the file
            // name, so repeated uploads of the same document don't collide in the temp folder.
            string rutaTemporal = Path.Combine(Path.GetTempPath(), Util.getInstance().generateRandomNumber(8) + "_" + Path.GetFileName(ruta));
            try
            {
                string copia = Util.getInstance().copyFile(ruta, rutaTemporal);
                // copyFile reports failure as text instead of throwing; that text becomes the
                // exception and so the message returned.
                if (!copia.Equals("OK"))
                {
                    throw new TramiteDocException(copia);
                }
                configurarSeguridad();
                using (WebClient cliente = new WebClient())
                {
                    // UploadFile posts the copy as a multipart form; the server's response bytes
                    // are decoded as UTF-8 and returned as the message.
                    rpta.message = Encoding.UTF8.GetString(cliente.UploadFile(url, rutaTemporal));
                }
                // error is set only after the upload returns, so a failed upload keeps the message
                // from the catch.
                rpta.error = "0";
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error al cargar documento " + url + ". " + e.Message, true);
                rpta.message = e.Message;
            }
            finally
            {
                // Runs on success and on failure, including when the copy never got made.
                Util.getInstance().delFile(rutaTemporal);
            }
            return rpta;
        }

        /// <summary>
        /// "SI" when the document exists, "NO" when it doesn't, "BLOQUEADO" when verBloqueo and it
        /// can't be opened for exclusive use.
        /// </summary>
        public string verificaSiExisteDocBasico(string ruta, bool verBloqueo)
        {
            string rpta = "NO";
            if (File.Exists(ruta))
            {
                rpta = "SI";
                if (verBloqueo)
                {
                    try
                    {
                        // Opening for read-write with FileShare.None fails whenever another handle
                        // is open, as when Word holds the document. It also fails for other
                        // reasons, such as a read-only file, and those also report "BLOQUEADO".
                        using (File.Open(ruta, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        {
                        }
                    }
                    catch (Exception e)
                    {
                        log.SetMensajeLog("Documento bloqueado " + ruta + ". " + e.Message, true);
                        rpta = "BLOQUEADO";
                    }
                }
            }
            return rpta;
        }

        public Message verificarSiExisteDirectorio(string rutaDir)
        {
            Message rpta = new Message();
            // On success the message is "OK"; otherwise the Message keeps its default error and
            // the message names the missing folder.
            if (Directory.Exists(rutaDir))
            {
                rpta.error = "0";
                rpta.message = "OK";
            }
            else
            {
                rpta.message = "No existe el directorio " + rutaDir;
                log.SetMensajeLog(rpta.message, true);
            }
            return rpta;
        }

        /// <summary>
        /// Runs the signing software on ruta and waits; on success uploads the signed document to url.
        /// </summary>
        public Message ejecutaFirmaBasico(string url, string ruta, string tipoFirma, string[] rParams)
        {
            Message rpta = new Message();
            try
            {
                // rutaFirma is filled only by verificaConfiguracion, so an instance that skipped
                // it fails here.
                if (rutaFirma == null)
                {
                    throw new TramiteDocException("No se encontro el software de firma");
                }
                // Each part is quoted so that spaces survive. Path "C:\d\a.docx", type "4" and
                // values {"Mesa","555"} give "C:\d\a.docx" 4 "Mesa" "555", each value in its own
                // quotes.
                string argumentos = "\"" + ruta + "\" " + tipoFirma;
                foreach (string parametro in rParams)
                {
                    argumentos += " \"" + parametro + "\"";
                }
                using (Process firma = Process.Start(rutaFirma, argumentos))
                {
                    // Blocks the calling thread for as long as the signing program runs; there is
                    // no timeout.
                    firma.WaitForExit();
                    // Any non-zero exit code counts as failure, and the document is then not
                    // uploaded.
                    if (firma.ExitCode != 0)
                    {
                        throw new TramiteDocException("El software de firma termino con codigo " + firma.ExitCode);
                    }
                }
                // The result is the upload's Message, so success requires both a clean exit and a
                // successful upload.
                rpta = cargarDocumentoURL(url, ruta);
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error al firmar documento " + ruta + ". " + e.Message, true);
                rpta.message = e.Message;
            }
            return rpta;
        }

        /// <summary>
        /// Signs every document as EJECUTAR_FIRMA does; the result is the first failure, or "0".
        /// </summary>
        public Message ejecutaFirmaMasiva(List<EjecutarFirma> efm, string parametros, string nroOperacion)
        {
            log.SetMensajeLog("ejecutaFirmaMasiva nrOperacion: " + nroOperacion + " parametros: " + parametros, false);
            Message rpta = new Message();
            // Starts as success and is replaced only by the first failure; later failures are
            // logged but not returned.
            rpta.error = "0";
            rpta.message = "OK";
            foreach (EjecutarFirma ef in efm)
            {
                Message retValM = new Message();
                try
                {
                    // The browser may send the separator as "|" or as "%7C": "mas%7Cdos.docx"
                    // becomes "mas\dos.docx" on Windows, which is then confined to the main
                    // folder.
                    string rutaDocumento = construirRutaDocumento(ef.rutaDoc.Replace("%7C", getTiSeparador()).Replace("|", getTiSeparador()));
                    // Only type "4" passes the four reception values; any other type passes four
                    // empty strings, so the argument count is always the same.
                    string[] rParams = ef.tipoFirma.Equals("4") ? new string[4] { ef.deMesaPartes, ef.fonoInstitucion, ef.anexo, ef.pagWeb } : new string[4] { "", "", "", "" };
                    // urlDoc is relative and joined to urlBase by concatenation.
                    retValM = ejecutaFirmaBasico(getUrlBase() + ef.urlDoc, rutaDocumento, ef.tipoFirma, rParams);
                }
                catch (Exception e)
                {
                    log.SetMensajeLog("Error en firma masiva. " + e.Message, true);
                    retValM.message = e.Message;
                }
                // Keeps looping after a failure, so the remaining documents are still signed.
                if (rpta.error.Equals("0") && !retValM.error.Equals("0"))
                {
                    rpta = retValM;
                }
            }
            return rpta;
        }

        private void abrirEnExplorer(string ruta)
        {
            // Quoted so that paths with spaces reach Explorer as one argument.
            Process.Start("explorer.exe", "\"" + ruta + "\"");
        }

        private void configurarSeguridad()
        {
            // A process-wide setting that also applies to every other connection opened later in
            // this program.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // Installs ValidarCertificado's check for every later HTTPS connection in the process,
            // not only this one.
            ServicePointManager.ServerCertificateValidationCallback = ValidarCertificado.ValidateServerCertificate;
        }
    }
}
