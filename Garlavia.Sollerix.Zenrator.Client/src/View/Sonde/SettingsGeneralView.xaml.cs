/*
 * Keeps the SettingsGeneralViewModel from DataContext once Loaded runs. Until then the field is
 * null and each focus handler here does nothing. When the device name box loses focus, its text is
 * copied to DeviceName. When either time picker loses focus, the view model is asked to start its
 * delayed update timer.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class SettingsGeneralView : UserControl
    {
        SettingsGeneralViewModel viewModel;

        public SettingsGeneralView()
       {
            InitializeComponent();
        }

       private void UserControl_Loaded(object sender, RoutedEventArgs e)
       {
           viewModel = DataContext as SettingsGeneralViewModel;
       }

       private void txtDeviceName_LostFocus(object sender, RoutedEventArgs e)
       {
           if (viewModel != null)
           {
               TextBox _foo = (TextBox)sender;
               // The name is pushed only on focus loss, not on each keystroke.
               viewModel.DeviceName = _foo.Text;
           }
       }

        private void tsp24Hour_LostFocus(object sender, RoutedEventArgs e)
        {
            StartUpdateTimer();
        }

        private void tp12Hour_LostFocus(object sender, RoutedEventArgs e)
        {
            StartUpdateTimer();
        }

        private void StartUpdateTimer()
        {
            if (viewModel != null)
            {
                viewModel.StartUpdateTimerDelayed();
            }
        }

    }
}
