/*
 * Opens a WebSocketSharp client connection to the given URL when constructed, allowing only TLS
 * 1.2 for secure connections and logging open, error and close events. The handlers are attached
 * before Connect, so the first connection's open event is logged. getWebSocket then hands out that
 * socket.
 */
using LogUtil;
using System;
using System.Reflection;
using System.Security.Authentication;
using WebSocketSharp;

namespace Tramitedoc.logic.webSocket
{
    class ManageWebSocket
    {
        public ManageWebSocket(string urlWebSocket)
        {
            log = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());
            ws = new WebSocket(urlWebSocket);
            ws.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            ws.OnOpen += (sender, e) => log.SetMensajeLog(string.Format("Conexion websocket OK -- {0}", urlWebSocket), false); //Connection open event. 
            ws.OnError += (sender, e) => log.SetMensajeLog(string.Format("Error websocket -- {0}", e.Message), false); //Occurred error event. (e.Message)
            ws.OnClose += (sender, e) => log.SetMensajeLog(string.Format("Conexion cerrada websocket {0}", urlWebSocket), false); //Connection close event.

            ws.Connect();
        }

        public WebSocket getWebSocket() { return ws; }
        public Log log;

        private WebSocket ws;
    }
}
