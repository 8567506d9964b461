/*
 * Reads installation paths from the Windows registry: the FirmaCYLARIA and ReFirma signer paths
 * under HKEY_LOCAL_MACHINE, and the current user's Personal shell folder under HKEY_CURRENT_USER.
 * leerRutaFirma picks the signer path and records its source in swFirma, which getSwFirma returns.
 * So getSwFirma reports the choice only after leerRutaFirma has run. The readers return null
 * instead of throwing.
 */
using LogUtil;
using System;
using System.Reflection;

namespace Tramitedoc.logic.util
{
    class RutaExe
    {
        public Log log = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());
        private const int KEY_READ = 131097;

        /// <summary>
        /// Returns the trimmed exeFirmaCylaria value. A missing key, a missing value or a non-string
        /// value is logged and gives null.
        /// </summary>
        public string leerFirmaCylaria()
        {
            string rpta = null;

            Microsoft.Win32.RegistryKey regLocal = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                string rutaRegistro = @"SOFTWARE\FirmaCYLARIA";
                Microsoft.Win32.RegistryKey regRespuesta = regLocal.OpenSubKey(rutaRegistro);
                string valor = (string)regRespuesta.GetValue("exeFirmaCylaria");
                string respuesta = valor != null ? valor.Trim() : null;

                regLocal.Close();
                regRespuesta.Close();

                rpta = respuesta;
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error en leer ruta Firma Cylaria. " + e.Message, true);
            }

            return rpta;
        }

        /// <summary>
        /// Reads InstallPath under SOFTWARE\ReFirma in the same way. A missing key or a non-string
        /// value throws and is logged, while a missing value just gives null with no log entry.
        /// </summary>
        public string leerReFirma()
        {
            string rpta = null;

            Microsoft.Win32.RegistryKey regLocal = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                string rutaRegistro = @"SOFTWARE\ReFirma";
                Microsoft.Win32.RegistryKey regRespuesta = regLocal.OpenSubKey(rutaRegistro);
                string valor = (string)regRespuesta.GetValue("InstallPath");
                string respuesta = valor != null ? valor.Trim() : null;

                regLocal.Close();
                regRespuesta.Close();

                rpta = respuesta;
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error en leer ruta ReFirma. " + e.Message, true);
            }

            return rpta;
        }

        /// <summary>
        /// FirmaCYLARIA is preferred over ReFirma, and an empty path counts as missing. swFirma
        /// records the source: "O", "R", or null when neither is found.
        /// </summary>
        public string leerRutaFirma()
        {
            string rpta = null;

            try
            {
                rpta = leerFirmaCylaria();

                // A FirmaCYLARIA value of only spaces trims to "" and counts as missing, so
                // ReFirma is tried next. For example, with no FirmaCYLARIA key and a ReFirma
                // InstallPath of "C:\ReFirma", the result is "C:\ReFirma" and swFirma becomes "R".
                if (rpta == null || rpta.Equals(""))
                {
                    rpta = leerReFirma();

                    if (rpta == null || rpta.Equals(""))
                    {
                        rpta = null;
                        swFirma = null;
                    }
                    else
                    {
                        swFirma = "R";

                    }
                }
                else
                {
                    swFirma = "O";
                }
            }
            catch (Exception e)
            {
                rpta = null;
            }

            return rpta;
        }

        /// <summary>
        /// Reads the current user's Documents folder path from the Personal value of Explorer's
        /// Shell Folders key. Failures are logged and give null.
        /// </summary>
        public string leerRutaSGD()
        {
            string rpta = null;

            Microsoft.Win32.RegistryKey regLocal = Microsoft.Win32.Registry.CurrentUser;

            try
            {
                string rutaRegistro = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
                Microsoft.Win32.RegistryKey regRespuesta = regLocal.OpenSubKey(rutaRegistro);
                string valor = (string)regRespuesta.GetValue("Personal");
                string respuesta = valor != null ? valor.Trim() : null;

                regLocal.Close();
                regRespuesta.Close();

                rpta = respuesta;
            }
            catch (Exception e)
            {
                log.SetMensajeLog("Error en leer ruta Personal Documents. " + e.Message, true);
            }

            return rpta;
        }

        private byte[] toByteEncodedString(string str)
        {
            byte[] rpta = new Byte[str.Length * 2];
            Buffer.BlockCopy(str.ToCharArray(), 0, rpta, 0, rpta.Length);

            return rpta;
        }

        public string getSwFirma()
        {
            return swFirma;
        }

        /// <summary>
        /// Starts as "O", so getSwFirma returns "O" before any leerRutaFirma call, even when
        /// neither program is installed.
        /// </summary>
        private string swFirma = "O";
    }
}
