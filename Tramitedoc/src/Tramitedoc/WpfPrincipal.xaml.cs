/*
 * Shows the main window at the bottom right of the work area and, once it has loaded, puts an icon
 * in the notification area and starts the socket message processor with the socket address, base
 * URL and document root taken from the parameters.
 */
#region

using LogUtil;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Tramitedoc.logic.util;
using Tramitedoc.logic.webSocket;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace Tramitedoc
{
    /// <summary>
    ///     Interaction logic for WpfPrincipal.xaml
    /// </summary>
    public partial class WpfPrincipal
    {
        private Parametros param;
        private readonly NotifyIcon nIcon = new NotifyIcon();
        public WpfPrincipal(Parametros param)
        {
            this.param = param;
            // InitializeComponent runs first because positionLowerRight reads the Width and Height
            // set by the markup.
            InitializeComponent();
            positionLowerRight();
        }

        private void wpfPrincipal_Loaded(object sender, RoutedEventArgs e)
        {
            Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/Tramitedoc;component/img/tradoc.ico")).Stream;
            nIcon.Icon = new System.Drawing.Icon(iconStream);
            nIcon.Text = "Sistema de gestión documental";
            nIcon.Visible = true;
            new ProcessMsgWebSocketTradoc(new ManageWebSocket(param.getUrlws() + "APPCLIENT").getWebSocket(), param.getUrlBase(), param.getRutaPrincipal());
        }
        
        /// <summary>
        /// For a 1920 by 1040 work area and a 400 by 200 window, Left becomes 1520 and Top becomes
        /// 840.
        /// </summary>
        private void positionLowerRight()
        {
            //now position the window
            //bottom right of working area (excluding taskbar)
            Left = SystemParameters.WorkArea.Width - Width;
            Top = SystemParameters.WorkArea.Height - Height;
        }
    }
}
