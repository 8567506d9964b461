// Stand-in for the web system's server and the browser, which can't be had here.
// wss://localhost:9443/APPCLIENT relays the browser: each line typed on standard input is sent to
// the connected Tramitedoc, and each message from it is printed on standard output.
// http://localhost:9080/ is the document store: GET serves the file at that path under the folder
// given on the command line (404 when missing), POST stores the uploaded file there.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SgdServer
{
    public class ServidorSgd
    {
        private readonly string carpeta;
        private readonly WebSocketServer servidorWs = new WebSocketServer(IPAddress.Loopback, 9443, true);
        private readonly HttpServer servidorHttp = new HttpServer(IPAddress.Loopback, 9080);
        private readonly BlockingCollection<string> recibidos = new BlockingCollection<string>();

        public ServidorSgd(string carpeta)
        {
            this.carpeta = Path.GetFullPath(carpeta);
            string certificado = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.pfx");
            servidorWs.SslConfiguration.ServerCertificate = new X509Certificate2(certificado, "sgd");
            servidorWs.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            servidorWs.AddWebSocketService<AppClient>("/APPCLIENT", appClient => appClient.servidor = this);
            servidorHttp.OnGet += servirDocumento;
            servidorHttp.OnPost += recibirDocumento;
            servidorWs.Start();
            servidorHttp.Start();
        }

        public static void Main(string[] args)
        {
            ServidorSgd servidor = new ServidorSgd(args[0]);
            Console.WriteLine("wss://localhost:9443/APPCLIENT y http://localhost:9080/ sobre " + servidor.carpeta);
            string linea;
            while ((linea = Console.ReadLine()) != null)
            {
                if (linea.Trim().Length > 0)
                {
                    servidor.enviar(linea);
                }
            }
            servidor.detener();
        }

        public int getConectados()
        {
            return servidorWs.WebSocketServices["/APPCLIENT"].Sessions.Count;
        }

        /// <summary>Sends a message to the connected program, as the browser would.</summary>
        public void enviar(string mensaje)
        {
            servidorWs.WebSocketServices["/APPCLIENT"].Sessions.Broadcast(mensaje);
        }

        /// <summary>The next message from the program, or null after the wait.</summary>
        public string recibir(int milisegundos)
        {
            string mensaje;
            recibidos.TryTake(out mensaje, milisegundos);
            return mensaje;
        }

        public void detener()
        {
            servidorWs.Stop();
            servidorHttp.Stop();
        }

        private string rutaLocal(WebSocketSharp.Net.HttpListenerRequest request)
        {
            return Path.Combine(carpeta, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/'));
        }

        private void servirDocumento(object sender, HttpRequestEventArgs e)
        {
            string ruta = rutaLocal(e.Request);
            if (File.Exists(ruta))
            {
                e.Response.WriteContent(File.ReadAllBytes(ruta));
            }
            else
            {
                e.Response.StatusCode = 404;
                e.Response.WriteContent(Encoding.UTF8.GetBytes("No existe " + e.Request.Url.AbsolutePath));
            }
        }

        /// <summary>Stores the one file of a multipart form, as WebClient.UploadFile sends it.</summary>
        private void recibirDocumento(object sender, HttpRequestEventArgs e)
        {
            MemoryStream cuerpo = new MemoryStream();
            e.Request.InputStream.CopyTo(cuerpo);
            // Latin-1 maps each byte to one char, so string positions are byte positions.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string texto = latin1.GetString(cuerpo.ToArray());
            string limite = "--" + e.Request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            int inicio = texto.IndexOf("\r\n\r\n", texto.IndexOf(limite)) + 4;
            int fin = texto.IndexOf("\r\n" + limite, inicio);
            string ruta = rutaLocal(e.Request);
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            File.WriteAllBytes(ruta, latin1.GetBytes(texto.Substring(inicio, fin - inicio)));
            e.Response.WriteContent(Encoding.UTF8.GetBytes("Documento recibido " + e.Request.Url.AbsolutePath));
        }

        private class AppClient : WebSocketBehavior
        {
            public ServidorSgd servidor;

            protected override void OnMessage(MessageEventArgs e)
            {
                Console.WriteLine(e.Data);
                servidor.recibidos.Add(e.Data);
            }
        }
    }
}
