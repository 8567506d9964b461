using System.Windows;

namespace Tramitedoc
{
    /// <summary>
    /// Interaction logic for WpfProgressBarTramiteDoc.xaml
    /// </summary>
    public partial class WpfProgressBarTramiteDoc
    {
        public WpfProgressBarTramiteDoc()
        {
            InitializeComponent();
            // Must follow InitializeComponent because it reads Width and Height from the loaded
            // XAML.
            positionLowerRight();
        }

        private void positionLowerRight()
        {
            //now position the window
            //bottom right of working area (excluding taskbar)
            Left = SystemParameters.WorkArea.Width - Width;
            Top = SystemParameters.WorkArea.Height -  Height;
        }
    }
}
