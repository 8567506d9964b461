/*
 * Receives JSON commands from a WebSocket, runs the matching document operation through a shared
 * FirmarDocumentoPrincipal helper, and sends back a JSON reply addressed to BROWSER that repeats
 * the action and the request's operation number. The constructor sets up the helper and a one-shot
 * timer before it attaches the message handler, so the helper exists before any message is
 * handled. The timer and the CONTINUE_APP command work together. Each firing sends a TERMINATE_APP
 * message and marks the session expired. Only a CONTINUE_APP received before the next firing
 * clears that mark; otherwise the next firing closes the application.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LogUtil;
using Newtonsoft.Json;
using Tramitedoc.logic.bean;
using Tramitedoc.logic.service;
using Tramitedoc.logic.util;
using WebSocketSharp;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

#endregion

namespace Tramitedoc.logic.webSocket
{
    /// <summary>
    ///     Clase para procesar los elementos que le llegan del socket
    /// </summary>
    internal class ProcessMsgWebSocketTradoc
    {
        /// <summary>
        /// Log named after this class's full type name.
        /// </summary>
        public  LogUtil.Log log = new LogUtil.Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Static, so it is shared by every instance; each construction with a non-null socket
        /// replaces it.
        /// </summary>
        private static FirmarDocumentoPrincipal firmarDocumentoPrincipal;
        private WebSocket ws;
        private Timer timerTradoc;
        /// <summary>
        /// Set by each timer firing that does not close the app and cleared by CONTINUE_APP; a
        /// firing that finds it still true closes the application.
        /// </summary>
        private static bool isUserSgdSessionExpired = false;

        /// <summary>
        /// With a null socket nothing is set up: no helper, no timer and no handler. Any exception
        /// during setup is logged and swallowed, which can leave the handler unattached.
        /// </summary>
        public ProcessMsgWebSocketTradoc(WebSocket ws, string urlBase, string rutaPri)
        {
            try
            {
                this.ws = ws;
                log.SetMensajeLog("ws: " + ws, false);
                if (ws != null)
                {
                    log.SetMensajeLog("ws !null: " + ws, false);
                    iniFirmaDocPr(urlBase, rutaPri);
                    // Attached after iniFirmaDocPr so the shared helper is ready when the first
                    // message arrives; each received text is handed to processMessage.
                    ws.OnMessage += (sender, e) => processMessage(e.Data);
                    log.SetMensajeLog("Despues de processMessage(e.Data)", false);
                }
                log.SetMensajeLog("Despues de processMessage(e.Data) despues del IF", false);
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Exception e: " + e, false);
            }
        }

        /// <summary>
        /// Builds the helper from the base URL and document root, then arms the session timer.
        /// </summary>
        private void iniFirmaDocPr(string urlBase, string rutaPri)
        {
            firmarDocumentoPrincipal = new FirmarDocumentoPrincipal();
            firmarDocumentoPrincipal.setUrlBase(urlBase);
            // %7C is the URL-encoded pipe, so both forms become the helper's separator; for
            // example, if getTiSeparador returns a backslash, exp%7Cdoc|a becomes exp\doc\a. The
            // same rewrite is applied to every rutaDoc handled below.
            firmarDocumentoPrincipal.setRutaPrincipal(rutaPri.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador()));
            // Passed the rewritten root as read back from the helper, so it must come after
            // setRutaPrincipal.
            firmarDocumentoPrincipal.verificaConfiguracion(firmarDocumentoPrincipal.getRutaPrincipal());
            log.SetMensajeLog(string.Format("Url base : {0} Ruta documentos : {1}", firmarDocumentoPrincipal.getUrlBase(), firmarDocumentoPrincipal.getRutaPrincipal()), false);
            log.SetMensajeLog("Constant.TIME_VERIFICAR_IS_USER_SESSION_ACTIVA: " + Constant.TIME_VERIFICAR_IS_USER_SESSION_ACTIVA, false);
            // Due time is Constant.TIME_VERIFICAR_IS_USER_SESSION_ACTIVA and the period is
            // Timeout.Infinite, so it fires once; callBack re-arms it whenever it does not close
            // the app.
            timerTradoc = new Timer(callBack, null, Constant.TIME_VERIFICAR_IS_USER_SESSION_ACTIVA, Timeout.Infinite);
            log.SetMensajeLog("timerTradoc: " + timerTradoc, false);
        }

        /// <summary>
        /// Handles one raw message: deserializes it, switches on accion and, for most actions,
        /// answers over the same socket. VER_RUTA_PRINCIPAL and CONTINUE_APP, for instance, send
        /// nothing back.
        /// </summary>
        private void processMessage(string message)
        {
            // A new progress window is created for every message and handed to the helper through
            // the UI dispatcher, since windows must be created on the UI thread; BeginInvoke only
            // queues it, so the switch below may start before the window exists.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                WpfProgressBarTramiteDoc myProgress = new WpfProgressBarTramiteDoc();
                firmarDocumentoPrincipal.setProgressBar(myProgress);
            }));
            
            string nroOperacion = null;
            string respuesta = null;
            Message retValM = null;
            log.SetMensajeLog("message: " + message, false);
            // msg carries accion, nrOperacion and a JSON string in message; the bulk actions read
            // the already-typed lists messageCD, messageVE and messageFM instead.
            var msg = ProcessResponse.deserealizeJsonMessage(message);
            log.SetMensajeLog("msg-INICIA: " + msg, false);
            switch (msg.accion)
            {
                case "VER_RUTA_PRINCIPAL":
                    log.SetMensajeLog("VER_RUTA_PRINCIPAL-msg.nrOperacion: " + msg.nrOperacion, false);
                    // Opens the document root and sends no reply.
                    firmarDocumentoPrincipal.abrirRutaDocsBasico(firmarDocumentoPrincipal.getRutaPrincipal());
                    break;
                case "SELECCIONAR_DIRECTORIO":
                    log.SetMensajeLog("VER_RUTA_PRINCIPAL-msg.nrOperacion: " + msg.nrOperacion, false);
                    nroOperacion = msg.nrOperacion;
                    respuesta = null;
                    if (respuesta != null)
                    {
                        ws.Send(prepareToMessage(new Message("BROWSER", "0", respuesta, "CSHARP", "SELECCIONAR_DIRECTORIO", nroOperacion)));
                    }
                    break;
                case "VER_DOCUMENTO":
                    nroOperacion = msg.nrOperacion;
                    log.SetMensajeLog("VER_DOCUMENTO-msg.nrOperacion: " + msg.nrOperacion, false);
                    // The inner message is JSON again, decoded into the document's URL part and
                    // its relative local path.
                    var ad = ProcessResponse.deserealizeJsonAbrirDocumento(msg.message);
                    ad.rutaDoc = ad.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                    // The URL is the base URL followed directly by urlDoc with nothing added
                    // between them, so base srv/ and urlDoc d/7 give srv/d/7.
                    var urlDocumento = firmarDocumentoPrincipal.getUrlBase() + ad.urlDoc;
                    var rutaDocumento = construirRutaDocumento(ad.rutaDoc);
                    retValM = firmarDocumentoPrincipal.abrirDocumentoBasico(urlDocumento, rutaDocumento, true);
                    // The helper's error code and message go back unchanged with the request's
                    // nrOperacion.
                    ws.Send(prepareToMessage(new Message("BROWSER", retValM.error, retValM.message, "CSHARP", "VER_DOCUMENTO", nroOperacion)));
                    break;
                case "ABRIR_DOCUMENTO_PC":
                    nroOperacion = msg.nrOperacion;
                    log.SetMensajeLog("ABRIR_DOCUMENTO_PC-msg.nrOperacion: " + msg.nrOperacion, false);
                    var adPC = ProcessResponse.deserealizeJsonAbrirDocumento(msg.message);
                    adPC.rutaDoc = adPC.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                    var rutaDocPC = construirRutaDocumento(adPC.rutaDoc);
                    // Opens a local file only, so no URL is built.
                    retValM = firmarDocumentoPrincipal.abrirDocFromPCBasico(rutaDocPC);
                    ws.Send(prepareToMessage(new Message("BROWSER", retValM.error, retValM.message, "CSHARP", "ABRIR_DOCUMENTO_PC", nroOperacion)));
                    break;
                case "CARGAR_DOCUMENTO":
                    nroOperacion = msg.nrOperacion;
                    var cd = ProcessResponse.deserealizeJsonCargarDocumento(msg.message);
                    cd.rutaDoc = cd.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                    var urlDocumentoCD = firmarDocumentoPrincipal.getUrlBase() + cd.urlDoc;
                    var rutaDocumentoCD = construirRutaDocumento(cd.rutaDoc);
                    // Shows the progress window for the download and closes it again before the
                    // reply is sent.
                    firmarDocumentoPrincipal.showProgress();
                    retValM = firmarDocumentoPrincipal.cargarDocumentoURL(urlDocumentoCD, rutaDocumentoCD);
                    firmarDocumentoPrincipal.closeProgress();
                    ws.Send(prepareToMessage(new Message("BROWSER", retValM.error, retValM.message, "CSHARP", "CARGAR_DOCUMENTO", nroOperacion)));
                    break;
                case "CARGAR_DOCUMENTO_MASIVO":
                    nroOperacion = msg.nrOperacion;
                    log.SetMensajeLog("CARGAR_DOCUMENTO_MASIVO", false);
                    log.SetMensajeLog("msg.message: " + msg.message, false);
                    // Every item is processed in list order under one progress window for the
                    // whole batch.
                    var cmData = msg.messageCD;
                    // Stays "0" unless an item fails; the last non-"0" code wins, so item codes 0,
                    // 2, 0, 5 give 5. An empty list gives "0" and an empty result list.
                    string respGlobalCM = "0";
                    List<MensajeRespuesta> lstCM = new List<MensajeRespuesta>();
                    firmarDocumentoPrincipal.showProgress();
                    try
                    {
                        foreach (CargarDocumento cD in cmData)
                        {
                            cD.rutaDoc = cD.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                            var urlDocumentoCM = firmarDocumentoPrincipal.getUrlBase() + cD.urlDoc;
                            var rutaDocumentoCM = construirRutaDocumento(cD.rutaDoc);
                            log.SetMensajeLog("CARGAR_DOCUMENTO_MASIVO - CMurlDoC: " + urlDocumentoCM + " - CMrutaDoC: " + rutaDocumentoCM, false);
                            retValM = firmarDocumentoPrincipal.cargarDocumentoURL(urlDocumentoCM, rutaDocumentoCM);
                            if (!retValM.error.Equals("0"))
                            {
                                respGlobalCM = retValM.error;
                            }
                            var mrC = new MensajeRespuesta();
                            mrC.message = retValM.message;
                            // One entry per item, in input order, holding only that item's
                            // message.
                            lstCM.Add(mrC);
                        }
                    }
                    finally
                    {
                        // Runs even if an item throws, so the progress window closes; the
                        // exception then leaves processMessage and no reply is sent.
                        firmarDocumentoPrincipal.closeProgress();
                    }
                    // The overall code goes in the error field, the message field stays empty, and
                    // the per-item results travel in the extra list.
                    string jsonCM = prepareToMessage(new Message("BROWSER", respGlobalCM, "", "CSHARP", "CARGAR_DOCUMENTO_MASIVO", nroOperacion, lstCM));
                    log.SetMensajeLog("CARGAR_DOCUMENTO_MASIVO - jsonCM: " + jsonCM, false);
                    ws.Send(jsonCM);
                    break;
                case "GENERAR_DOCUMENTO":
                    nroOperacion = msg.nrOperacion;
                    var gd = ProcessResponse.deserealizeJsonGenerarDocumento(msg.message);
                    gd.rutaDoc = gd.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                    var urlDocumentoGD = firmarDocumentoPrincipal.getUrlBase() + gd.urlDoc;
                    var rutaDocumentoGD = construirRutaDocumento(gd.rutaDoc);
                    // remplazaArchivo from the request is passed on unchanged to the helper.
                    retValM = firmarDocumentoPrincipal.abrirGeneraDocBasico(urlDocumentoGD, rutaDocumentoGD, gd.remplazaArchivo);
                    ws.Send(prepareToMessage(new Message("BROWSER", retValM.error, retValM.message, "CSHARP", "GENERAR_DOCUMENTO", nroOperacion)));
                    break;
                case "VERIFICAR_EXISTE_DOC":
                    nroOperacion = msg.nrOperacion;
                    var ved = ProcessResponse.deserealizeJsonVerificarExisteDoc(msg.message);
                    ved.rutaDoc = ved.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                    var rutaDocumentoVED = construirRutaDocumento(ved.rutaDoc);
                    respuesta = firmarDocumentoPrincipal.verificaSiExisteDocBasico(rutaDocumentoVED, ved.verBloqueo);
                    // The answer string goes back as the message with error code "0", whatever the
                    // answer is.
                    ws.Send(prepareToMessage(new Message("BROWSER", "0", respuesta, "CSHARP", "VERIFICAR_EXISTE_DOC", nroOperacion)));
                    break;
                case "VERIFICAR_EXISTE_DOC_MASIVO":
                    log.SetMensajeLog("VERIFICAR_EXISTE_DOC_MASIVO", false);
                    nroOperacion = msg.nrOperacion;
                    log.SetMensajeLog("msg.message: " + msg.message, false);
                    var vedData = msg.messageVE;
                    // Stays "SI" only while every path answers "SI"; otherwise it holds the last
                    // differing answer, so answers SI, X, SI give X. An empty list gives SI.
                    string respGlobalVE = "SI";
                    foreach (VerificarExisteDoc vE in vedData)
                    {
                        vE.rutaDoc = vE.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                        var rutaDocumentoVEM = construirRutaDocumento(vE.rutaDoc);
                        respuesta = firmarDocumentoPrincipal.verificaSiExisteDocBasico(rutaDocumentoVEM, vE.verBloqueo);
                        if (!respuesta.Equals("SI"))
                        {
                            respGlobalVE = respuesta;
                        }
                        log.SetMensajeLog("rutaDocVedu: " + rutaDocumentoVEM, false);
                        log.SetMensajeLog("retVal: " + respuesta, false);
                    }
                    string jsonVE = prepareToMessage(new Message("BROWSER", "0", respGlobalVE, "CSHARP", "VERIFICAR_EXISTE_DOC_MASIVO", nroOperacion));
                    log.SetMensajeLog("VERIFICAR_EXISTE_DOC_MASIVO - jsonVE: " + jsonVE, false);
                    ws.Send(jsonVE);
                    break;
                case "EJECUTAR_FIRMA":
                    nroOperacion = msg.nrOperacion;
                    var ef = ProcessResponse.deserealizeJsonEjecutarFirma(msg.message);
                    ef.rutaDoc = ef.rutaDoc.Replace("%7C", firmarDocumentoPrincipal.getTiSeparador()).Replace("|", firmarDocumentoPrincipal.getTiSeparador());
                    var urlDocumentoEF = firmarDocumentoPrincipal.getUrlBase() + ef.urlDoc;
                    var rutaDocumentoEF = construirRutaDocumento(ef.rutaDoc);
                    string tipoEF = ef.tipoFirma;
                    log.SetMensajeLog("EJECUTAR_FIRMA: Firma Recepcion-> deMesaPartes:" + ef.deMesaPartes + ",fonoInstitucion:" + ef.fonoInstitucion + ",anexo:" + ef.anexo + ",pagWeb:" + ef.pagWeb, false);
                    log.SetMensajeLog("EJECUTAR_FIRMA: Tipo-> ef.tipoFirma:" + ef.tipoFirma, false);
                    // Four empty strings are passed for every type except "4", which carries
                    // deMesaPartes, fonoInstitucion, anexo and pagWeb in that order.
                    var rParams = new string[4] { "", "", "", "" };
                    if (tipoEF.Equals("4"))
                    {
                        rParams = new string[4] { ef.deMesaPartes, ef.fonoInstitucion, ef.anexo, ef.pagWeb };
                        retValM = firmarDocumentoPrincipal.ejecutaFirmaBasico(urlDocumentoEF, rutaDocumentoEF, ef.tipoFirma, rParams);
                    }
                    else
                    {
                        retValM = firmarDocumentoPrincipal.ejecutaFirmaBasico(urlDocumentoEF, rutaDocumentoEF, ef.tipoFirma, rParams);
                    }
                    ws.Send(prepareToMessage(new Message("BROWSER", retValM.error, retValM.message, "CSHARP", "EJECUTAR_FIRMA", nroOperacion)));
                    
                    break;
                case "EJECUTAR_FIRMA_MASIVA":
                    nroOperacion = msg.nrOperacion;
                    log.SetMensajeLog("EJECUTAR_FIRMA_MASIVA", false);
                    var efm = msg.messageFM;
                    // The bulk signing gets the typed list, the raw message and the operation
                    // number, and returns one combined result.
                    retValM = firmarDocumentoPrincipal.ejecutaFirmaMasiva(efm, message, nroOperacion);
                    string jsonFM = prepareToMessage(new Message("BROWSER", retValM.error, retValM.message, "CSHARP", "EJECUTAR_FIRMA_MASIVA", nroOperacion));
                    log.SetMensajeLog("EjecutaFirmaMasiva - jsonFM: " + jsonFM, false);
                    ws.Send(jsonFM);
                    break;
                case "CONEXION":
                    nroOperacion = msg.nrOperacion;
                    log.SetMensajeLog("CONEXION", false);
                    // The reply's message field is itself JSON describing this machine: host name,
                    // current user, local IP address, getSwFirma and the document root.
                    string json = prepareToMessage(new Message("BROWSER", "0", ProcessResponse.serealizeDatosMaquinaActualJson(new DatosMaquinaActual(Util.getInstance().getHostName(), Util.getInstance().getUserCurrent(), Util.getInstance().getLocalIPAddress(), firmarDocumentoPrincipal.getSwFirma(), firmarDocumentoPrincipal.getRutaPrincipal())), "CSHARP", "CONEXION", nroOperacion));
                    log.SetMensajeLog("CONEXION-json: " + json, false);
                    ws.Send(json);
                    break;

                case "TERMINATE_APP":
                    log.SetMensajeLog("this.closeApplication() TERMINATE_APP", false);
                    // Closes without replying.
                    closeApplication();
                    break;
                case "CONTINUE_APP":
                    log.SetMensajeLog("CONTINUE_APP", false);
                    // Clears the expiry mark so the next timer firing sends another TERMINATE_APP
                    // instead of closing.
                    isUserSgdSessionExpired = false;
                    break;
                case "VERIFICAR_DIRECTORIO":
                    nroOperacion = msg.nrOperacion;
                    log.SetMensajeLog("VERIFICAR_DIRECTORIO-msg.nrOperacion: " + msg.nrOperacion, false);
                    var defD =  new { rutaDir = "" };
                    // DeserializeAnonymousType uses the anonymous object only as a shape, so only
                    // rutaDir is read from the inner JSON.
                    defD = JsonConvert.DeserializeAnonymousType(msg.message, defD);
                    var retConf = firmarDocumentoPrincipal.verificarSiExisteDirectorio(defD.rutaDir);
                    ws.Send(prepareToMessage(new Message("BROWSER", retConf.error, retConf.message, "CSHARP", "VERIFICAR_DIRECTORIO", nroOperacion)));
                    break;
                // Any unknown action also closes the application.
                default:
                    log.SetMensajeLog("opcion no disponible -- " + msg.accion, false);
                    log.SetMensajeLog("this.closeApplication() default", false);
                    closeApplication();
                    break;
            }
        }

        private string prepareToMessage(Message msg)
        {
             return ProcessResponse.serealizeMessageJson(msg);
        }

        /// <summary>
        /// Delegates to the helper; every caller passes the path after the separator rewrite.
        /// </summary>
        private string construirRutaDocumento(string rutaDoc)
        {
            return firmarDocumentoPrincipal.construirRutaDocumento(rutaDoc);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The first firing since the last CONTINUE_APP sends
        /// TERMINATE_APP with TERMINATE_APP as its operation number, re-arms the timer and sets the
        /// mark; a firing that finds the mark still set closes the application and does not re-arm.
        /// </summary>
        private void callBack(object state)
        {
            log.SetMensajeLog("callBack isUserSgdSessionExpired: " + isUserSgdSessionExpired, false);
            if (isUserSgdSessionExpired)
            {
                log.SetMensajeLog("callBack if this.closeApplication()", false);
                closeApplication();
            }
            else
            {
                log.SetMensajeLog("callBack else ", false);
                ws.Send(prepareToMessage(new Message("BROWSER", "0", "OK", "CSHARP", "TERMINATE_APP", "TERMINATE_APP")));
                // Re-armed for the same one-shot interval before the mark is set.
                timerTradoc.Change(Constant.TIME_VERIFICAR_IS_USER_SESSION_ACTIVA, Timeout.Infinite);
                isUserSgdSessionExpired = true;
            }
        }

        /// <summary>
        /// May be called from the timer thread or the socket thread, so Shutdown is queued on the
        /// UI dispatcher rather than called directly; the socket is closed first, and errors are
        /// only logged.
        /// </summary>
        private void closeApplication()
        {
            log.SetMensajeLog("closeApplication()", false);
            try
            {
                ws.Close();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Application.Current.Shutdown(); }));
            }
            catch (Exception e)
            {
                log.SetMensajeLog("cerrando aplicacion -- " + e.Message, false);
            }
        }
    }
}
