/*
 * Shared helper for network identity, random numbers and temporary-file handling. getInstance
 * creates the instance on its first call and returns the same one afterwards. The address and file
 * methods catch and log their errors. They answer with a status string ("OK", "NO_OK" or an error
 * message) instead of throwing, so callers must check the returned text.
 */
using LogUtil;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Tramitedoc.logic.util
{
    public class Util
    {
        private static Util instancia = null;
        private Log log = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        // One generator for every call: a new Random per call is seeded from the clock, so calls
        // in quick succession would return the same number.
        private readonly Random random = new Random();


        private Util()
        {
        }

        public static Util getInstance()
        {
            if (instancia == null)
            {
                instancia = new Util();
            }
            return instancia;
        }

        public string getLocalIPAddress()
        {
            string rpta = "NO_OK";

            try
            {
                var host = Dns.GetHostEntry(getHostName());

                // Each IPv4 address overwrites rpta, so the last one in the resolved list wins.
                // With no IPv4 address, the result stays "NO_OK".
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        rpta = ip.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Local IP Address Not Found!. " + e.Message, true);
                rpta = "NO_OK";
            }

            return rpta;
        }

        public string getUserCurrent()
        {
            return Environment.UserName;
        }

        public string getHostName()
        {
            return Dns.GetHostName();
        }

        public string generateRandomNumber(int length)
        {
            string rpta = "0";

            try
            {
                double power = Math.Pow(10, length);
                // NextDouble is in [0, 1), so the product stays below 10^length and is truncated,
                // and leading zeros are not kept. With length 4 and 0.0372, 372.0 becomes "372",
                // only three digits. Length 0 always gives "0".
                rpta = ((int) (random.NextDouble() * power)).ToString();
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error al obtener numero aleatorio, se retorno 0.toString(). " + e.Message, true);
                rpta = "0";
            }

            return rpta;
        }

        public string copyFile(string rutaDoc, string newRutaDoc) {
            string rpta = "NO_OK";
            try
            {
                // File.Copy is called without the overwrite flag, so it throws when newRutaDoc
                // already exists, and the error text is returned.
                System.IO.File.Copy(rutaDoc, newRutaDoc);
                rpta = "OK";
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error al copiar archivo temporal. " + e.Message, true);
                rpta = "Error al copiar archivo temporal. " + e.Message;
            }

            return rpta;
        }

        public string delFile(string rutaDoc)
        {
            string rpta = "NO_OK";
            try
            {
                // File.Delete does not throw for a file that does not exist, so a missing file
                // still gives "OK".
                System.IO.File.Delete(rutaDoc);
                rpta = "OK";
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error al borrar archivo temporal. " + e.Message, true);
                rpta = "Error al borrar archivo temporal. " + e.Message;
            }

            return rpta;
        }
    }
}
