/*
 * Shows the results of a configuration check of the PC in a window, using a browser string and a
 * string array passed to the constructor. The constructor only stores the inputs and subscribes to
 * Loaded, and the Loaded handler then fills the controls. For each array slot, the handler hides
 * that check's icons, then sets the label and shows one icon. The value "error" is the failure
 * marker: it turns the label red and shows an error icon. The close button handler just closes the
 * window.
 */
using LogUtil;
using MahApps.Metro.Controls;
using System;
using System.Net.WebSockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfCylariaTradoc
{
    public partial class WpfVerificaConfig : MetroWindow
    {
        /// <summary>
        /// Read by fixed index in the Loaded handler, from 0 through 7, so it needs at least eight
        /// elements or the handler throws IndexOutOfRangeException. Slots 0–3 and 5–7 are compared
        /// with Equals directly, so a null in any of them throws NullReferenceException; only slot
        /// 4 is null-checked.
        /// </summary>
        private string[] dataPC;
        private string browser;

        public WpfVerificaConfig(string browser, string[] dataPC)
        {
            InitializeComponent();
            this.browser = browser;
            this.dataPC = dataPC;
            // The controls are filled when the window loads, not here; the fields are set first,
            // so the handler always sees both inputs.
            this.Loaded += frmVerificaConfig_Load;
        }

        private void frmVerificaConfig_Load(Object sender, EventArgs e)
        {
            // The error icon starts hidden and is shown only on the failure branch, so a valid
            // browser string leaves no icon visible.
            this.errornavegador.Visibility = Visibility.Hidden;

            // A null browser or the exact, case-sensitive string "error" takes the fallback
            // message.
            if (browser != null && !browser.Equals("error"))
            {
                // The browser string arrives percent-escaped and is decoded for display, e.g.
                // "Chrome%2065" becomes "Chrome 65".
                this.lblNavegador.Content = Uri.UnescapeDataString(browser);
            }
            else
            {
                this.lblNavegador.Content = "Browser Desconocido ver. Instale Chrome";
                this.errornavegador.Visibility = Visibility.Visible;
            }

            string checkOther;
            
            // verificando si diferentes SO y ver
            checkOther = dataPC[0];
            this.errorDatosPc.Visibility = Visibility.Hidden;

            // Any value other than "error", including an empty string, is shown as is with no
            // icon.
            if (!checkOther.Equals("error"))
            {
                this.lblDatosPc.Content = checkOther;
            }
            else
            {
                this.lblDatosPc.Foreground = Brushes.Red;
                this.lblDatosPc.Content = "ERROR en obtener los datos PC";
                this.errorDatosPc.Visibility = Visibility.Visible;
            }


            // verificando Word
            checkOther = dataPC[1];
            // All three icons are hidden first; the switch below shows at most one of them.
            this.okWord.Visibility = Visibility.Hidden;
            this.errorWord.Visibility = Visibility.Hidden;
            this.warningWord.Visibility = Visibility.Hidden;

            if (!checkOther.Equals("error"))
            {
                // This suffix is appended straight onto the version name, e.g. "Office 2003"
                // becomes "Office 2003,Office antiguo actualizar Office", shown in orange with the
                // warning icon.
                String msw = ",Office antiguo actualizar Office";
                switch (checkOther)
                {
                    case "Office 98":
                        checkOther += msw;
                        this.lblVersWord.Foreground = Brushes.DarkOrange;
                        this.lblVersWord.Content = checkOther;
                        this.warningWord.Visibility = Visibility.Visible;
                        break;
                    case "Office 2000":
                        checkOther += msw;
                        this.lblVersWord.Foreground = Brushes.DarkOrange;
                        this.lblVersWord.Content = checkOther;
                        this.warningWord.Visibility = Visibility.Visible;
                        break;
                    case "Office XP":
                        checkOther += msw;
                        this.lblVersWord.Foreground = Brushes.DarkOrange;
                        this.lblVersWord.Content = checkOther;
                        this.warningWord.Visibility = Visibility.Visible;
                        break;
                    case "Office 2003":
                        checkOther += msw;
                        this.lblVersWord.Foreground = Brushes.DarkOrange;
                        this.lblVersWord.Content = checkOther;
                        this.warningWord.Visibility = Visibility.Visible;
                        break;
                    case "Office 2007":
                        checkOther += msw;
                        this.lblVersWord.Foreground = Brushes.DarkOrange;
                        this.lblVersWord.Content = checkOther;
                        this.warningWord.Visibility = Visibility.Visible;
                        break;
                    // Versions 2010, 2013 and 2016 keep the label's default color and show the ok
                    // icon.
                    case "Office 2010":
                        this.lblVersWord.Content = checkOther;
                        this.okWord.Visibility = Visibility.Visible;
                        break;
                    case "Office 2013":
                        this.lblVersWord.Content = checkOther;
                        this.okWord.Visibility = Visibility.Visible;
                        break;
                    case "Office 2016":
                        this.lblVersWord.Content = checkOther;
                        this.okWord.Visibility = Visibility.Visible;
                        break;
                    // This value, and any value not listed in the switch, leaves the label content
                    // unchanged and all three icons hidden.
                    case "Version no reconocida":
                        break;
                }
            }
            else
            {
                // In this slot "error" is reported as Office not installed, not as a failed
                // lookup.
                this.lblVersWord.Foreground = Brushes.Red;
                this.lblVersWord.Content = "Office no instalado";
                this.errorWord.Visibility = Visibility.Visible;
            }


            // verificando Adobe
            checkOther = dataPC[2];
            // This check and the ones after it have no warning state, only ok or error.
            this.okAdobe.Visibility = Visibility.Hidden;
            this.errorAdobe.Visibility = Visibility.Hidden;

            if (!checkOther.Equals("error"))
            {
                // Any value other than "error" counts as success and is shown with the ok icon.
                this.lblAdobe.Content = checkOther;
                this.okAdobe.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblAdobe.Foreground = Brushes.Red;
                this.lblAdobe.Content = "Adobe R. no instalado";
                this.errorAdobe.Visibility = Visibility.Visible;
            }

            // verificando soft Firma
            checkOther = dataPC[3];
            this.okSoftFirma.Visibility = Visibility.Hidden;
            this.errorSoftFirma.Visibility = Visibility.Hidden;
            if (!checkOther.Equals("error"))
            {
                this.lblSoftFirma.Content = checkOther;
                this.okSoftFirma.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblSoftFirma.Foreground = Brushes.Red;
                this.lblSoftFirma.Content = "Firma no instalada";
                this.errorSoftFirma.Visibility = Visibility.Visible;
            }

            // verificando Certificado Digital
            checkOther = dataPC[4];
            this.errorCertDigit.Visibility = Visibility.Hidden;

            // Only this slot tolerates null, empty or whitespace-only values; they are treated the
            // same as "error". This check has no ok icon, so success shows only the label text.
            if (checkOther != null && checkOther.Trim().Length > 0 && !checkOther.Equals("error"))
            {
                this.lblCertiDig.Content = checkOther;
            }
            else
            {
                this.lblCertiDig.Foreground = Brushes.Red;
                this.lblCertiDig.Content = "No se encontró el(los) Certificado(s) Digital(es)";
                this.errorCertDigit.Visibility = Visibility.Visible;
            }

            // verificando tsl-pe.xml de reniec
            checkOther = dataPC[5];
            this.okTslReniec.Visibility = Visibility.Hidden;
            this.errorTslReniec.Visibility = Visibility.Hidden;
            // Slots 5 and 6 hold the results of the two TSL checks; each shows its returned text
            // with the ok icon, or "TSL no responde" on "error".
            if (!checkOther.Equals("error"))
            {
                this.lblTslReniec.Content = checkOther;
                this.okTslReniec.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblTslReniec.Foreground = Brushes.Red;
                this.lblTslReniec.Content = "TSL no responde";
                this.errorTslReniec.Visibility = Visibility.Visible;
            }

            // verificando tsl-pe.xml de indecopi
            checkOther = dataPC[6];
            this.okTslIndecopi.Visibility = Visibility.Hidden;
            this.errorTslIndecopi.Visibility = Visibility.Hidden;
            if (!checkOther.Equals("error"))
            {
                this.lblTslIndecopi.Content = checkOther;
                this.okTslIndecopi.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblTslIndecopi.Foreground = Brushes.Red;
                this.lblTslIndecopi.Content = "TSL no responde";
                this.errorTslIndecopi.Visibility = Visibility.Visible;
            }

            // verificando link.html crl
            checkOther = dataPC[7];
            this.okCrlReniec.Visibility = Visibility.Hidden;
            this.errorCrlReniec.Visibility = Visibility.Hidden;
            // Slot 7 is the CRL check, with the same ok/error pattern as the TSL checks.
            if (!checkOther.Equals("error"))
            {
                this.lblCrlReniec.Content = checkOther;
                this.okCrlReniec.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblCrlReniec.Foreground = Brushes.Red;
                this.lblCrlReniec.Content = "CRL no responde";
                this.errorCrlReniec.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The signature matches a routed event such as a button Click; it only closes the window
        /// and does not change the stored fields.
        /// </summary>
        private void btn_cerrar(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
