/*
 * Builds a one-line report on this machine's signing setup: host and user, the Word and Adobe
 * versions and the FirmaCYLARIA key from the registry, the DNS names of signing certificates in
 * the current user's store, and whether three fixed TSL and CRL addresses answer. ToString runs
 * the eight checks in a fixed order and joins the results with commas. Each check catches its own
 * failure and puts "error" in its slot, so one failing check does not stop the others.
 */
using LogUtil;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Tramitedoc.logic.util;
using System.Net;
using Microsoft.Win32;
using System.Net.Cache;

namespace Tramitedoc.logic.service
{
    class RequisitosTramiteDoc
    {
        public Log log = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Reads the default value of the Acrobat Exe key (an empty value name selects the
        /// default). Keeps only the path segments that contain Adobe, Acrobat or Reader in any
        /// case, joined by spaces. For example, "C:\Program Files\Adobe\Acrobat
        /// DC\Acrobat\Acrobat.exe" gives "Adobe Acrobat DC Acrobat Acrobat.exe".
        /// </summary>
        private string getAdobeVersion()
        {
            string rpta = "";

            try
            {
                string adobe = getRegSystem(@"SOFTWARE\Classes\Software\Adobe\Acrobat\Exe", "");
                // When the key or value is missing, adobe is null and Split throws, so the catch
                // reports "error".
                string[] paths = adobe.Split('\\');

                for (int i = 0; i < paths.Length; i++)
                {
                    if (paths[i].ToLower().Contains("adobe")
                        || paths[i].ToLower().Contains("acrobat")
                        || paths[i].ToLower().Contains("reader"))
                    {
                        rpta += " " + paths[i];
                    }
                }

                // If no segment matched, the whole trimmed registry value is reported instead.
                if ("".Equals(rpta))
                {
                    rpta = adobe.Trim();
                }

                rpta = rpta.Trim();
            }
            catch (Exception e)
            {
                rpta = "error";
                log.SetMensajeLog("Error al obtener version Adobe. " + e.Message, true);
            }

            return rpta;
        }

        private string getMsWordVersion()
        {
            string rpta = "";

            try
            {
                // CurVer holds a value such as "Word.Application.16". Splitting on '.' gives three
                // parts, and the third, 16, maps to "Office 2016" below.
                string word = getRegSystem(@"SOFTWARE\Classes\Word.Application\CurVer", "");
                string[] paths = word.Split('.');

                if (paths.Length == 3)
                {

                    string ofc = paths[2];

                    // A non-numeric third part makes Int32.Parse throw, which ends in "error". A
                    // number with no case, such as 13, gives "Version no reconocida".
                    switch (Int32.Parse(ofc))
                    {
                        case 8:
                            rpta = "Office 98";
                            break;
                        case 9:
                            rpta = "Office 2000";
                            break;
                        case 10:
                            rpta = "Office XP";
                            break;
                        case 11:
                            rpta = "Office 2003";
                            break;
                        case 12:
                            rpta = "Office 2007";
                            break;
                        case 14:
                            rpta = "Office 2010";
                            break;
                        case 15:
                            rpta = "Office 2013";
                            break;
                        case 16:
                            rpta = "Office 2016";
                            break;
                        default:
                            rpta = "Version no reconocida";
                            break;
                    }
                }
                else
                {
                    // A value that does not split into exactly three parts is reported as read.
                    rpta = word;
                }
            }
            catch (Exception e)
            {
                rpta = "error";
                log.SetMensajeLog("Error al obtener version Word. " + e.Message, true);
            }

            return rpta;
        }

        private string getReFirmaVersion()
        {
            string rpta = "";

            try
            {
                rpta = getRegSystem(@"SOFTWARE\FirmaCYLARIA", "installPath");

                // Only the presence of installPath matters: any value yields "Firma CYLARIA". When
                // the key or value is missing, rpta is null, so calling Equals on it throws and
                // the catch returns "error".
                if (!(rpta.Equals(null)))
                {
                    rpta = "Firma CYLARIA";
                }
                else
                {
                    rpta = "error";
                }
            }
            catch (Exception e)
            {
                rpta = "error";
                log.SetMensajeLog("Error al obtener version Firma. " + e.Message, true);
            }

            return rpta;
        }

        private string getDatosPC()
        {
            string rpta = "";

            try
            {
                // Gives the host name and user name joined by a slash, for example "PC01/user1".
                rpta = System.Net.Dns.GetHostName() + "/" + System.Environment.UserName;
            }
            catch (Exception e)
            {
                rpta = "error";
                log.SetMensajeLog("Error al obtener Datos PC. " + e.Message, true);
            }

            return rpta;
        }

        private string getInfCertificadosDigitales()
        {
            string rpta = "";
            X509Store store = null;

            try
            {
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection colDigi = new X509Certificate2Collection();

                foreach (X509Certificate2 certificado in store.Certificates)
                {
                    // Keeps certificates that have a private key and allow non-repudiation,
                    // following ValidarCertificado.paraFirmaDigital.
                    if (ValidarCertificado.paraFirmaDigital(certificado))
                    {
                        colDigi.Add(certificado);
                    }
                }

                rpta = rptaInfCertDig(colDigi);

            }
            catch (Exception e)
            {
                rpta = "error";
                log.SetMensajeLog("Error al obtener Informacion de los certificados digitales. " + e.Message, true);
            }
            finally
            {
                // The store is closed even after a failure, and an error while closing is ignored
                // so it cannot replace the result.
                if (store != null)
                {
                    try
                    {
                        store.Close();
                    }
                    catch (Exception e)
                    {

                    }
                }
            }

            return rpta;
        }

        /// <summary>
        /// Lists the DNS name of each certificate, separated by Environment.NewLine, and an empty
        /// collection gives "". A separator is added only once rpta is non-empty. So names "", "b"
        /// give "b", while "a", "", "c" give "a", an empty line, then "c".
        /// </summary>
        private string rptaInfCertDig(X509Certificate2Collection certs)
        {
            string rpta = "";

            try
            {
                foreach (X509Certificate2 cert in certs)
                {
                    if (!(rpta.Equals("")))
                    {
                        rpta += Environment.NewLine;
                    }

                    string name = cert.GetNameInfo(X509NameType.DnsName, false);
                    name = (name != null && name.Trim().Length > 0) ? name : "";

                    rpta += name;
                }
            }
            catch (Exception e)
            {
                rpta = "error";
                log.SetMensajeLog("Error al recuperar los certificados digitales. " + e.Message, true);
            }

            return rpta;
        }

        /// <summary>
        /// Returns the label when descargaArchivo gets HTTP 200 from the fixed address, and "error"
        /// otherwise. The two methods below work the same way.
        /// </summary>
        private string getInfConexionTSLRENIEC()
        {
            string rpta = "";

            if (descargaArchivo("http://crl.reniec.gob.pe/tsl/tsl-pe.xml"))
            {
                rpta = "TSL RENIEC";
            }
            else
            {
                rpta = "error";
            }

            return rpta;
        }

        private string getInfConexionTSLINDECOPI()
        {
            string rpta = "";

            if (descargaArchivo("https://iofe.indecopi.gob.pe/TSL/tsl-pe.xml"))
            {
                rpta = "TSL INDECOPI";
            }
            else
            {
                rpta = "error";
            }

            return rpta;
        }

        private string getInfConexionCRLRENIEC()
        {
            string rpta = "";

            if (descargaArchivo("http://crl.reniec.gob.pe/crl/link.html"))
            {
                rpta = "CRL RENIEC";
            }
            else
            {
                rpta = "error";
            }

            return rpta;
        }

        /// <summary>
        /// Opens regKey under HKEY_LOCAL_MACHINE and returns the trimmed string stored under
        /// valKey; an empty name reads the default value. A missing key or a non-string value
        /// throws, which is logged and gives null. A missing value gives null with no log entry.
        /// </summary>
        private string getRegSystem(string regKey, string valKey)
        {
            string rpta = null;
            RegistryKey regLocal = null;
            RegistryKey regRespuesta = null;

            try
            {
                regLocal = Registry.LocalMachine;
                regRespuesta = regLocal.OpenSubKey(regKey);
                valKey = (string)regRespuesta.GetValue(valKey);
                string respuesta = valKey != null ? valKey.Trim() : null;

                regLocal.Close();
                regRespuesta.Close();
                rpta = respuesta;
            }
            catch (Exception e)
            {
                rpta = null;
                log.SetMensajeLog("Error al obtener Registro del sistema. " + e.Message, true);
            }
            finally
            {
                // The keys may already be closed by the try block. Closing them again is harmless,
                // and errors while closing are ignored.
                if (regLocal != null)
                {
                    try
                    {
                        regLocal.Close();
                    }
                    catch (Exception e){ }
                }

                if (regRespuesta != null)
                {
                    try
                    {
                        regRespuesta.Close();
                    }
                    catch (Exception e) { }
                }
            }

            return rpta;
        }

        /// <summary>
        /// Returns true only when a GET to url answers 200 OK within the time limits. Any exception
        /// gives false, including the WebException that GetResponse throws for error statuses.
        /// </summary>
        public bool descargaArchivo(string url)
        {
            // This sets the allowed TLS versions for every later request in the process, not only
            // this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            HttpWebResponse response = null;
            bool ok = false;

            try
            {
                // The url is unescaped before the Uri is built, so percent-escapes in it are
                // decoded first.
                Uri uriAccess = new Uri(Uri.UnescapeDataString(url));
                HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(uriAccess);
                // The no-cache header and the NoCacheNoStore policy make the check reach the
                // server rather than a local cache.
                httpRequest.Headers.Add("Cache-Control", "no-cache");
                httpRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                // Both limits are 5 seconds, so each of the three address checks in ToString can
                // block for several seconds.
                httpRequest.Timeout = 5000;
                httpRequest.ReadWriteTimeout = 5000;
                response = (HttpWebResponse)httpRequest.GetResponse();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ok = true;
                }
            } catch (Exception ee)
            {
                ok = false;
            } finally
            {
                try
                {
                    if(response != null)
                    {
                        response.Close();
                    }
                }catch (Exception e) { }
            }

            return ok;
        }

        /// <summary>
        /// Runs every check in turn, touching the registry, the certificate store and the network,
        /// so the call can take several seconds. Values are joined as they are, so a comma inside a
        /// value or the newlines between certificate names end up inside the result.
        /// </summary>
        public override string ToString()
        {
            string pc = getDatosPC();
            string word = getMsWordVersion();
            string adobe = getAdobeVersion();
            string reFirma = getReFirmaVersion();
            string datosDigi = getInfCertificadosDigitales();
            string tslReniec = getInfConexionTSLRENIEC();
            string tslIndecopi = getInfConexionTSLINDECOPI();
            string crlReniec = getInfConexionCRLRENIEC();

            List<string> datos = new List<string>();
            datos.Add(pc);
            datos.Add(word);
            datos.Add(adobe);
            datos.Add(reFirma);
            datos.Add(datosDigi);
            datos.Add(tslReniec);
            datos.Add(tslIndecopi);
            datos.Add(crlReniec);

            return (string.Join(",", datos));
        }
    }
}
