/*
 * Code-behind for the calibration completion page; it only builds its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class CalibrationCompleteView : UserControl
    {
        public CalibrationCompleteView()
        {
            InitializeComponent();
        }
    }
}
