/*
 * Code-behind for the calibration check page; once loaded it puts keyboard focus in the standard
 * entry box so a value can be typed immediately.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.UserControls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class CalibrationCheckView : UserControl
    {
        public CalibrationCheckView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtStandard); 
        }
    }
}
