/*
 * Shows a progress window while a background worker gathers the requirement values. It then hides
 * the window, opens the WpfVerificaConfig report modally with the browser and those values, and
 * shuts the application down once the report closes.
 */
using System.ComponentModel;
using System.Windows;
using LogUtil;
using Tramitedoc.logic.webSocket;
using Tramitedoc.logic.service;
using System;
using System.Linq;
using Tramitedoc.logic.util;

namespace WpfCylariaTradoc
{
    /// <summary>
    /// Interaction logic for WpfProgressBarVerifConf.xaml
    /// </summary>
    public partial class WpfProgressBarVerifConf 
    {
        private readonly BackgroundWorker _bw = new BackgroundWorker();
        private Parametros param;
        public WpfProgressBarVerifConf(Parametros param)
        {
            this.param = param;
            InitializeComponent();
            _bw.DoWork += requisitos;
            _bw.RunWorkerCompleted += BwRunWorkerCompleted;
        }

        private void WpfProgressBarVerifConf_Load(object sender, System.EventArgs e)
        {
            _bw.RunWorkerAsync();
        }

        private void BwRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Hide();
            // A failed gathering leaves dataPC unset; each of the report's eight checks then shows
            // as failed.
            if (e.Error != null)
            {
                dataPC = Enumerable.Repeat("error", 8).ToArray();
            }
            new WpfVerificaConfig(param.getBrowser(), dataPC).ShowDialog();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Static and written on the worker thread; read in the completed handler, which runs after
        /// DoWork finishes.
        /// </summary>
        private static string[] dataPC = null;
        private static void requisitos(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Splits the comma-separated text into one entry per check, so "SI,NO" gives two
            // entries.
            dataPC = ReqTraDoc.getInstance().ToString().Split(',');
        }

        
    }
}
