/*
 * Opens a WebSocket and then waits inside its own constructor until a stop condition is met, after
 * which it closes the socket, so getInstance returns only after that wait. An APP_INSTALL message
 * is answered with OK and keeps the wait going. TERMINATE_APP, any other action or the one-shot
 * timer ends it. getRptWebSocket then reports whether the wait ended through a message (true) or
 * through the timer (false).
 */
#region

using System;
using System.Threading;
using LogUtil;
using Newtonsoft.Json;
using Tramitedoc.logic.bean;
using Tramitedoc.logic.service;
using Tramitedoc.logic.util;
using WebSocketSharp;
using System.Reflection;

#endregion

namespace Tramitedoc.logic.webSocket
{
    /// <summary>
    ///     Clase para procesar los elementos de verificacion de los prerequisitos (conf)
    /// </summary>
    internal class ProcessMsgWebSocketVerifConf
    {
        private WebSocket ws;
        public  LogUtil.Log log = new LogUtil.Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private static ProcessMsgWebSocketVerifConf instancia = null;
        /// <summary>
        /// Volatile because it is set from the socket and timer threads and polled by the waiting
        /// loop.
        /// </summary>
        private volatile Boolean isDestroyApp = false;

        /// <summary>
        /// Set only by the timer callback.
        /// </summary>
        private Boolean isDestroyForTimer = false;
        private Timer timerVerifConf;

        /// <summary>
        /// The timer is armed before the socket wait starts, so it bounds how long construction
        /// blocks.
        /// </summary>
        private ProcessMsgWebSocketVerifConf(Parametros param)
        {
            timerVerifConf = new Timer(callBack, null, Constant.TIME_VERIFICAR_IS_USER_SESSION_ACTIVA, Timeout.Infinite);
            initWebSocket(new ManageWebSocket(param.getUrlws() + "APPCLIENT").getWebSocket());
        }

        /// <summary>
        /// Lazy single instance with no locking; later calls return the first instance and ignore
        /// their parameter.
        /// </summary>
        public static ProcessMsgWebSocketVerifConf getInstance(Parametros param)
        {
            if (instancia == null)
            {
                instancia = new ProcessMsgWebSocketVerifConf(param);
            }

            return instancia;
        }

        private void initWebSocket(WebSocket ws)
        {
            try
            {
                this.ws = ws;

                if (ws != null)
                {
                    
                        ws.OnMessage += (sender, e) => processMessage(e.Data);
                    
                }

                // Spins without sleeping until isDestroyApp is set; the finally block then closes
                // the socket. With a null socket only the timer can end the loop.
                while (true)
                {
                    if (isDestroyApp)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (ws != null)
                {
                    try
                    {
                        ws.Close();
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        private void processMessage(string message)
        {
            string nroOperacion = null;
            log.SetMensajeLog(message, false);
            var msg = ProcessResponse.deserealizeJsonMessage(message);
            switch (msg.accion)
            {
                case "APP_INSTALL":
                    nroOperacion = msg.nrOperacion;
                    // Replies with a null operation number and returns before the flag is touched.
                    ws.Send(prepareToMessage(new Message("BROWSER", "0", "OK", "CSHARP", "APP_INSTALL", null)));
                    return;
                case "TERMINATE_APP":
                    isDestroyApp = true;
                    return;
            }
            // Any action other than APP_INSTALL ends the wait.
            isDestroyApp = true;
        }

        public bool getRptWebSocket()
        {
            return !this.isDestroyForTimer;
        }
        private string prepareToMessage(Message msg)
        {
            return ProcessResponse.serealizeMessageJson(msg);
        }

        private void callBack(object state)
        {
            this.isDestroyForTimer = true;
            this.isDestroyApp = true;
        }
    }
}
