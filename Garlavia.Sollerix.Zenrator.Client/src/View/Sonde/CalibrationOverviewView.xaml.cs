/*
 * Code-behind for the calibration overview page that passes user actions to the
 * CalibrationOverviewViewModel held in DataContext. Choosing a sensor sets the model's
 * CurrentSensor and calls SelectedSensorChanged, and on load the first sensor is chosen if none is
 * current. Each external dependency text box carries a ParameterViewModel as its DataContext,
 * whose ID keys the value. When such a box loses focus, the model first hears about the value or
 * NaN, and the value is saved only if it parses with the current culture's decimal point.
 */
using System.Windows.Controls;
using System.Windows;
using System.Globalization;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class CalibrationOverviewView : UserControl
    {
        ParameterViewModel selectedExternalParameter = null;
        public CalibrationOverviewView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handle the selection changed event to update the view model with the current sensor
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The selection changed event args</param>
        private void lvSensors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the update when no view model is attached yet.
            if((CalibrationOverviewViewModel)this.DataContext != null)
            {
                (this.DataContext as CalibrationOverviewViewModel).CurrentSensor = (SensorViewModel)lvSensors.SelectedItem;
                (this.DataContext as CalibrationOverviewViewModel).SelectedSensorChanged();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Check if there is a current sensor for the calibtration
            if (((CalibrationOverviewViewModel)this.DataContext).CurrentSensor == null)
            {
                //Set the selection index of the sensor listing to the first sensor
                lvSensors.SelectedIndex = 0;
                //Update the model with the updated selection index
                ((CalibrationOverviewViewModel)this.DataContext).SelectedSensorChanged();
            }
        }
  
        private void btnCheckCal_Click(object sender, RoutedEventArgs e)
        {
     
        }

        private void ExternalDependancy_TextChanged(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Reports the value before the save check, so the model learns of text that won't be
            // saved. For example, "abc" sends NaN and saves nothing, while "2.5" sends 2.5 and
            // then saves 2.5.
            CheckExternalValue(sender);
            float val;
            if (float.TryParse(((TextBox)sender).Text,
                System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val))
            {
                if ((CalibrationOverviewViewModel)this.DataContext != null)
                {
                    ((CalibrationOverviewViewModel)this.DataContext).SaveExternalDependancy(((ParameterViewModel)((TextBox)sender).DataContext).ID, val);
                }
            }
        }

        /// <summary>
        /// Parses the box text with the same rules as saving; any text that fails, including an
        /// empty box, is reported to the model as NaN for that parameter's ID.
        /// </summary>
        private void CheckExternalValue(object sender)
        {
            float val;
            if (float.TryParse(((TextBox)sender).Text,
                System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out val))
            {
                if ((CalibrationOverviewViewModel)this.DataContext != null)
                {
                    ((CalibrationOverviewViewModel)this.DataContext).ExternalDependancyChanged(((ParameterViewModel)((TextBox)sender).DataContext).ID, val);
                }
            }
            else if ((CalibrationOverviewViewModel)this.DataContext != null)
                {
                    ((CalibrationOverviewViewModel)this.DataContext).ExternalDependancyChanged(((ParameterViewModel)((TextBox)sender).DataContext).ID, float.NaN);
                }
        }

        private void lvExtDependencies_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedExternalParameter = lvExtDependencies.SelectedItem as ParameterViewModel;
        }
    }
}
