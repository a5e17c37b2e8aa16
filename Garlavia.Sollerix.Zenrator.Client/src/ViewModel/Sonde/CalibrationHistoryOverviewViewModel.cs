/*
 * Backs a popup that lets the user pick one sensor from a shared list and shows that sensor's
 * calibration history. Choosing a sensor switches the history list that the view is bound to.
 */
using System.Collections.ObjectModel;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Popup listing the calibration history of the chosen sensor (CalibrationHistoryPopup).
    /// </summary>
    public class CalibrationHistoryOverviewViewModel : DialogViewModelBase
    {
        private readonly ObservableCollection<SensorViewModel> _sensors;
        private SensorViewModel _currentSensor;

        public CalibrationHistoryOverviewViewModel(ObservableCollection<SensorViewModel> sensors)
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            DisplayName = UIStrings.Calibration_CalibrationHistory;
            _sensors = sensors;
            // A null or empty sensor list leaves no sensor chosen, and CalibrationHistory then
            // hands out an empty list instead of null.
            if (_sensors != null && _sensors.Count > 0)
            {
                _currentSensor = _sensors[0];
            }
        }

        public int WindowWidth { get { return 720; } }

        public int WindowHeight { get { return 500; } }

        public ObservableCollection<SensorViewModel> AllSensors
        {
            get { return _sensors; }
        }

        public SensorViewModel CurrentSensor
        {
            get { return _currentSensor; }
            set
            {
                _currentSensor = value;
                OnPropertyChanged("CurrentSensor");
                // The history comes from the chosen sensor, so its binding is told to re-read
                // whenever the sensor changes.
                OnPropertyChanged("CalibrationHistory");
            }
        }

        /// <summary>
        /// The history rows of the chosen sensor, read from the device on first use.
        /// </summary>
        public ObservableCollection<CalibrationHistoryViewModel> CalibrationHistory
        {
            // Each read with no sensor makes a fresh empty collection, so rows added to it are not
            // kept between reads.
            get { return _currentSensor == null ? new ObservableCollection<CalibrationHistoryViewModel>() : _currentSensor.AllCalibrationHistory; }
        }
    }
}
