/*
 * Parses the first command-line argument into an action and its settings. The text after the first
 * ':' is split on '?' into key=value pairs. Two actions are accepted: "TraDoc" needs non-blank ws
 * and urlBase and a present rutaPri, and "VerifConf" needs a present browser and a non-blank ws.
 * Only a full match stores the values for the getters and returns true; otherwise the fields keep
 * their earlier values and the method returns false. Logging starts after parsing whenever no
 * exception escapes.
 */
using LogUtil;
using System;
using System.Collections.Generic;
using System.Reflection;
using Tramitedoc.logic.service;

namespace Tramitedoc.logic.util
{
    public class Parametros
    {
        public Log log = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public bool processParameters(string[] arg)
        {
            bool rpta = false;

            try
            {
                if (arg.Length > 0)
                {
                    Dictionary<string, string> datos = new Dictionary<string, string>();

                    string inCaja = arg[0];
                    int inIndTex = inCaja.IndexOf(":") + 1;
                    string iTextoAccion = inCaja.Substring(inIndTex, inCaja.Length - inIndTex);

                    foreach (String path in iTextoAccion.Split('?'))
                    {
                        // Split at the first '=' only, so a value may itself contain '='.
                        string[] paths = path.Split(new char[] { '=' }, 2);

                        // A pair without '=' is skipped. A repeated key makes Add throw a
                        // duplicate-key error.
                        for (int i = 0; i < paths.Length - 1; i++)
                        {
                            datos.Add(paths[0], paths[1]);
                        }
                    }

                    // The action name is compared case-sensitively. In the example above, rutaPri
                    // is "" and still passes, because only its presence is checked.
                    if (datos.TryGetValue("accion", out iTextoAccion) && iTextoAccion != null && iTextoAccion.Trim().Length > 0
                          && iTextoAccion.Equals("TraDoc"))
                    {
                        datos.TryGetValue("urlBase", out string urlBase);
                        datos.TryGetValue("rutaPri", out string rutaPri);
                        datos.TryGetValue("ws", out string ws);

                        if (ws != null && ws.Trim().Length > 0 && urlBase != null && urlBase.Trim().Length > 0
                            && rutaPri != null)
                        {
                            this.accion = "TraDoc";
                            this.urlws = ws;
                            this.urlBase = urlBase;
                            this.rutaPrincipal = rutaPri;
                            rpta = true;
                        }
                    }
                    else if (datos.TryGetValue("accion", out iTextoAccion) && iTextoAccion != null && iTextoAccion.Trim().Length > 0
                          && iTextoAccion.Equals("VerifConf"))
                    {
                        datos.TryGetValue("browser", out string browser);
                        datos.TryGetValue("ws", out string ws);

                        if (browser != null && ws != null && ws.Trim().Length > 0)
                        {
                            this.accion = "VerifConf";
                            this.browser = browser;
                            this.urlws = ws;
                            rpta = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The new exception keeps only the message, and logging is not started on this
                // path.
                throw new Exception(e.Message);
            }

            inicializadorLog();

            return rpta;
        }

        /// <summary>
        /// ServiceUtils creates the logs folder before ServiceLog.IniciaLog receives its path. A
        /// failure here is swallowed, so the parse result is still returned.
        /// </summary>
        private void inicializadorLog()
        {
            try
            {
                ServiceUtils util = new ServiceUtils();
                ServiceLog.IniciaLog(util.userFolderPathLogs, false);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// These are set only by a successful processParameters. Until then, and for fields the
        /// chosen action does not use, the getters return null.
        /// </summary>
        private string urlws;
        private string urlBase;
        private string rutaPrincipal;
        private string browser;
        private string accion;

        public string getUrlBase() { return urlBase; }
        public string getRutaPrincipal() { return rutaPrincipal; }
        public string getUrlws() { return urlws; }
        public string getBrowser() { return browser; }
        public string getAccion() { return accion; }
    }
}
