/*
 * Passes choices from the sensor list and the predefined-settings combo box to the
 * SensorsDisplayViewModel held in DataContext. On load, if the view model has no current sensor,
 * the first list item is selected and reported. Each later sensor selection is passed on, and then
 * SelectCurrentPredefinedSetting is called. Closing the drop-down applies the chosen setting, but
 * only while a sensor is current.
 */
using System;
using System.Timers;
using System.Windows.Controls;
using System.Windows;
using log4net;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.UserControls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class SensorsDisplayView : UserControl
    {
        public SensorsDisplayView()
        {
            InitializeComponent();
        }

        private void lvSensors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The direct cast throws if DataContext holds some other type; a null DataContext
            // gives null and skips the block.
            if (lvSensors.SelectedItem != null && (SensorsDisplayViewModel)DataContext != null)
            {
                SensorsDisplayViewModel viewModel = ((SensorsDisplayViewModel)DataContext);
                viewModel.SelectedSensorChanged(lvSensors.SelectedItem);
                viewModel.SelectCurrentPredefinedSetting();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (((SensorsDisplayViewModel)DataContext).CurrentSensor == null) //Only assign selected first time through
            {
                lvSensors.SelectedIndex = 0;  //This is how we can have an item selected by default
                ((SensorsDisplayViewModel)DataContext).SelectedSensorChanged(lvSensors.SelectedItem);
            }
        }


        private void cboPredefinedSettings_DropDownClosed(object sender, EventArgs e)
        {
            SensorsDisplayViewModel viewModel = ((SensorsDisplayViewModel)DataContext);
            if (viewModel.CurrentSensor != null)
            {
                ComboBox cbSender = (ComboBox)sender;
                // DropDownClosed also fires when no new choice was made, so closing the list on
                // the same setting applies it again.
                if (cbSender.SelectedIndex != 0) //Don't need to do anything when user selects "------"
                {
                    PredefinedSetupViewModel setting = (PredefinedSetupViewModel)((ComboBox)sender).SelectedItem;
                    viewModel.SelectedPredefinedChanged(setting);
                }
            }
        }

    }
}
