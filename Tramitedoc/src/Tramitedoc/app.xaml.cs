/*
 * Parses the startup arguments and opens one window chosen by the parsed action. The application
 * shuts down when nothing is opened. "TraDoc" shows the main window without blocking. "VerifConf"
 * first asks a message processor, obtained through getInstance from the same parameters, whether
 * verification can go ahead. Only a true answer shows the progress window modally.
 */
using LogUtil;
using System;
using System.Reflection;
using System.Windows;
using Tramitedoc.logic.util;
using Tramitedoc.logic.webSocket;
using WpfCylariaTradoc;

namespace Tramitedoc
{
    public partial class App : Application
    {
        //Variables globales
        public Log log = new Log(
            MethodBase.GetCurrentMethod().DeclaringType.ToString());

        private void app_startup(object sender, StartupEventArgs e)
        {
            Parametros param = new Parametros();
            // Nothing opens unless the arguments parse; with no window shown, the application then
            // shuts down.
            if (param.processParameters(e.Args))
            {
                // The null test must come before Trim, or Trim would throw. An action of only
                // spaces counts as missing.
                if (param.getAccion() != null && param.getAccion().Trim().Length > 0)
                {
                    // Equals is case-sensitive, so "tradoc" or "TRADOC" falls through to the
                    // shutdown branch.
                    if (param.getAccion().Equals("TraDoc"))
                    {
                        showFormTradoc(param);
                    }
                    else if (param.getAccion().Equals("VerifConf"))
                    {
                        showFormVerifConf(param);
                    }
                    else
                    {
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    Application.Current.Shutdown();
                }
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        private void showFormTradoc(Parametros param)
        {
            WpfPrincipal frmPrincipal = new WpfPrincipal(param);
            // Show returns at once, and the application keeps running while this window stays
            // open.
            frmPrincipal.Show();
        }

        private void showFormVerifConf(Parametros param)
        {
            ProcessMsgWebSocketVerifConf processMsg = ProcessMsgWebSocketVerifConf.getInstance(param);
            bool rptSocket = processMsg.getRptWebSocket();

            //Si ya se puede hacer la verificacion, mostramos el formulario
            if (rptSocket == true)
            {
                WpfProgressBarVerifConf fPrincipalVerif = new WpfProgressBarVerifConf(param);
                // ShowDialog blocks here until the progress window closes.
                fPrincipalVerif.ShowDialog();
            }
            else
            {
                Application.Current.Shutdown();
            }

        }

    }
}
