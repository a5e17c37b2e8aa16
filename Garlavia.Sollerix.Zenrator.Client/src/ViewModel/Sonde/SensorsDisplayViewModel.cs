using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// The sensors page (SensorsDisplayView): the sonde's sensors and, for the chosen one, its
    /// parameters, services, setups, predefined settings, alerts and calibration.
    /// </summary>
    public class SensorsDisplayViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// The page on screen, for the row-height refresh raised by a sensor's status change.
        /// </summary>
        private static SensorsDisplayViewModel _current;

        private SensorViewModel _currentSensor;

        public SensorsDisplayViewModel()
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            DisplayName = UIStrings.NavBar_Sensors;
            _current = this;
            GlobalSettings.Instance.SensorDisplayActive = true;
        }

        public ObservableCollection<SensorViewModel> AllSensors
        {
            get { return GlobalSettings.Instance.SensorsList.AllSensors; }
        }

        public SensorViewModel CurrentSensor
        {
            get { return _currentSensor; }
            set
            {
                _currentSensor = value;
                OnPropertyChanged("CurrentSensor");
                OnPropertyChanged("AlertRowHeight");
            }
        }

        /// <summary>
        /// The alert rows are shown only while the chosen sensor's status is not good.
        /// </summary>
        public GridLength AlertRowHeight
        {
            get
            {
                return _currentSensor != null && _currentSensor.Status != StatusEnum.Good
                    ? GridLength.Auto : new GridLength(0);
            }
        }

        public static void UpdateRowHeightProperties()
        {
            if (_current != null)
            {
                _current.OnPropertyChanged("AlertRowHeight");
            }
        }

        public void SelectedSensorChanged(object item)
        {
            SensorViewModel sensor = item as SensorViewModel;
            if (sensor == null)
            {
                return;
            }
            UIServices.SetBusyState();
            sensor.ParentVM = this;
            GlobalSettings.Instance.SensorsList.CurrentSensor = sensor;
            CurrentSensor = sensor;
        }

        /// <summary>
        /// Shows the blank entry in every predefined-settings list of the chosen sensor: the sonde
        /// does not report which predefined setting its setups came from.
        /// </summary>
        public void SelectCurrentPredefinedSetting()
        {
            if (_currentSensor == null || _currentSensor.AllCompPredefinedSetups == null)
            {
                return;
            }
            foreach (PredefinedCompSetupViewModel compSetup in _currentSensor.AllCompPredefinedSetups)
            {
                compSetup.SelectedPredefinedIndex = 0;
            }
        }

        /// <summary>
        /// Writes the chosen predefined setting's inputs to the sensor's setup, then resets the
        /// sonde as a setup change does.
        /// </summary>
        public void SelectedPredefinedChanged(PredefinedSetupViewModel setting)
        {
            if (setting == null || _currentSensor == null)
            {
                return;
            }
            try
            {
                UIServices.SetBusyState();
                GlobalSettings.Instance.HepiCom.DeviceSetup(_currentSensor.Name, setting.DeviceAddress, setting.ComponentNumber,
                    setting.SetupNumber, new List<PredefinedInputViewModel>(setting.PredefinedInputs));
                if (GlobalSettings.Instance.ConnectedDeviceType != DeviceTypeEnum.ComModule)
                {
                    GlobalSettings.Instance.HepiCom.SystemReset();
                    GlobalSettings.Instance.SensorsList.ReloadDevice0WarmupTime();
                }
            }
            catch (Exception ex)
            {
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.ExceptionTitle_Error, ex.Message);
            }
            OnPropertyChanged("CurrentSensor");
        }

        protected override void OnDispose()
        {
            GlobalSettings.Instance.SensorDisplayActive = false;
            if (_current == this)
            {
                _current = null;
            }
            base.OnDispose();
        }
    }
}
