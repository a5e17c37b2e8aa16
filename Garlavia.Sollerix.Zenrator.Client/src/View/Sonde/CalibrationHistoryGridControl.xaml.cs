/*
 * Code-behind for the calibration history grid control; the code only builds the XAML-defined
 * component when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class CalibrationHistoryGridControl : UserControl
    {
        public CalibrationHistoryGridControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
