/*
 * Builds and holds the sensor view models shown in a sensor list, wrapping each component from a
 * ComponentRepository in a SensorViewModel and tracking the selection through each item's
 * IsSelected flag. The constructor and ReloadSensorDataFromSonde both go through CreateAllSensors,
 * which rebuilds AllSensors, clears the cached slave and combined list, and wires every parameter
 * to its sensor and to ParentVM. Selection drives the command predicates. CanCalibrate and
 * CanCheckCal need a selected sensor that is not in its boot loader and whose external
 * dependencies all have live values. The three commands hand the selected sensor to SondeVM,
 * reached through GlobalSettings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.Code;

using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    // Abstracts the ViewModel used for a list of sensors. In other words, since we use
    // the same handling for our SensorList to display on TuneUI
    // as well as our DevicesListUI on SondeControl, we do not need to
    // repeat the implementation for each class.
    public class SensorListViewModel : ViewModelBase
    {
        private ComponentRepository _sensorRepository;
        private RelayCommand _sensorDetailsCmd;
        private RelayCommand _checkCalCmd;
        private RelayCommand _calibrateCmd;

        /// <summary>
        /// Lazily built caches. CreateAllSensors sets both to null, so they are rebuilt from the
        /// current repository and list on their next read.
        /// </summary>
        SensorViewModel slave;
        List<SensorViewModel> allSensorsPlusSlave;

        #region Constructor
        public SensorListViewModel() : base(GlobalSettings.Instance.SensorsLogger)
        {
            _sensorRepository = new ComponentRepository();
            CreateAllSensors();
        }
        #endregion Constructor

        #region Public Methods

        // Creates all the Sensor Objects.
        public void CreateAllSensors()
        {
            GlobalSettings.Instance.SystemBusy = true;
            List<SensorViewModel> sens = _sensorRepository.GetComponents()
                .Select<Component, SensorViewModel>(component =>
                {
                    // The second argument is passed as true for every component. Slave is built
                    // with the same value.
                    return new SensorViewModel(component, true); // Create the corresponding view model.
                }).ToList();

            AllSensors = new ObservableCollection<SensorViewModel>(sens);
            // Without clearing these, Slave and AllSensorsPlusSlave would keep returning objects
            // from an earlier load after a rebuild.
            allSensorsPlusSlave = null;
            slave = null;
            foreach (SensorViewModel item in AllSensors)
            {
                if (item.AllParameters != null)
                {
                    foreach (ParameterViewModel p in item.AllParameters)
                    {
                        p.ParentSensor = item.Sensor;
                        // ParentVM is whatever the setter last stored. On the call from the
                        // constructor it is still null, so parameters get their parent only once
                        // ParentVM is assigned and its setter pushes it again.
                        p.ParentVM = ParentVM;
                    }
                }
            }
            GlobalSettings.Instance.SystemBusy = false;
        }

        public void ReloadSensorDataFromSonde()
        {
            // Replaces the repository before rebuilding, so both the sensor list and a later Slave
            // read come from this new instance rather than the one held until now.
            _sensorRepository = new ComponentRepository();
            CreateAllSensors();
        }

        public void ReloadDevice0WarmupTime()
        {
            _sensorRepository.ReloadDeviceZeroWarmupTime();
        }


        #endregion Public Methods

        #region Commands

        public ICommand SensorDetailsCmd
        {
            get
            {
                // Each command is created once on first read and then reused. The second lambda is
                // the can-execute predicate, so this one is enabled only while a sensor is
                // selected.
                if (_sensorDetailsCmd == null)
                    _sensorDetailsCmd = new RelayCommand(
                        param => this.ShowSensorDetails(), param => this.IsSensorSelected);

                return _sensorDetailsCmd;
            }
        }

        public ICommand CalibrateCmd
        {
            get
            {
                if (_calibrateCmd == null)
                    _calibrateCmd = new RelayCommand(
                        param => this.StartCalibrating(), param => this.CanCalibrate);

                return _calibrateCmd;
            }
        }

        public ICommand CheckCalCmd
        {
            get
            {
                if (_checkCalCmd == null)
                    _checkCalCmd = new RelayCommand(
                        param => this.ShowCheckCalibration(), param => this.CanCheckCal);

                return _checkCalCmd;
            }
        }

        #endregion Commands

        #region Properties

        /// <summary>
        /// Gets the object for the sensor slave
        /// </summary>
        public SensorViewModel Slave
        {
            get
            {
                if(slave == null)
                {
                    // Created from the repository's Slave component the first time it is read
                    // after a rebuild, then kept until CreateAllSensors clears it.
                    slave = new SensorViewModel(_sensorRepository.Slave, true);
                }
                return slave;
            }
        }

        /// <summary>
        /// Gets all of the Sensors from the controller, including the virtual slave
        /// </summary>
        public List<SensorViewModel> AllSensorsPlusSlave
        {
            get
            {
                // Stays null while AllSensors is null. Otherwise it is a copy with Slave inserted
                // at index 0, so sensors [A, B] give [Slave, A, B]. The copy does not follow later
                // changes to AllSensors.
                if (allSensorsPlusSlave == null && AllSensors != null)
                {
                    allSensorsPlusSlave = AllSensors.ToList();
                    allSensorsPlusSlave.Insert(0, Slave);
                }

                return allSensorsPlusSlave;
            }

        }

        public ObservableCollection<SensorViewModel> AllSensors { get; private set; }

        //Gets the current selected Sensor
        public SensorViewModel CurrentSensor
        {
            get
            {
                // Returns the first item flagged as selected, or null when none is.
                foreach (var item in AllSensors)
                {
                    if (item.IsSelected)
                        return item;
                }

                return null;
            }

            set
            {
                // Matches by ID, so value must be non-null. Every item sharing value's ID is
                // selected and all others are cleared.
                foreach (SensorViewModel item in AllSensors)
                {
                    if (item.ID == value.ID)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        ViewModelBase _parentVM;
        public override ViewModelBase ParentVM
        {
            get
            {
                return _parentVM;
            }
            set
            {
                // Pushes the new parent to every parameter of every loaded sensor, so parameters
                // created earlier with a null parent pick it up.
                _parentVM = value;
                // Like CreateAllSensors, this loop skips sensors whose AllParameters is null.
                foreach (SensorViewModel s in AllSensors)
                {
                    if (s.AllParameters == null)
                        continue;
                    foreach (ParameterViewModel p in s.AllParameters)
                    {
                        p.ParentVM = ParentVM;
                    }
                }
            }
        }

        public bool EnableCalibrateButton
        {
            get
            {
                if (CurrentSensor != null)
                {
                    // With no selection or an empty dependency list this returns true. Any
                    // external dependency whose LiveValue is NaN makes it false. For example,
                    // dependencies {external, NaN} and {external, 3.2} give false, while a NaN on
                    // a non-external item alone still gives true.
                    if (CurrentSensor.CurrentExternalDependencies.Count > 0)
                    {
                        bool isReady = true;
                        foreach (var item in CurrentSensor.CurrentExternalDependencies)
                        {
                            if (item.IsExternalParameter && (float.IsNaN(item.LiveValue)))
                            {
                                isReady = false;
                            }
                        }
                        return isReady;
                    }
                }

                // Default return true, as most parameters don't have external dependencies.
                return true;
            }
        }

        public bool IsSensorSelected
        {
            get
            {
                if (CurrentSensor == null)
                    return false;

                return true;
            }
        }

        public bool CanCalibrate
        {
            get
            {
                if (CurrentSensor == null)
                {
                    return false;
                }

                // A sensor in its boot loader can neither be calibrated nor checked, whatever its
                // calibrations or parameters.
                if (CurrentSensor.IsInBootLoader)
                {
                    return false;
                }

                // Needs at least one calibration entry and a ready EnableCalibrateButton. A null
                // AllCalibrations counts as none.
                return (CurrentSensor.AllCalibrations != null
                    && CurrentSensor.AllCalibrations.Count > 0
                    && EnableCalibrateButton);
            }
        }

        public bool CanCheckCal
        {
            get
            {
                if (CurrentSensor == null)
                {
                    return false;
                }

                if (CurrentSensor.IsInBootLoader)
                {
                    return false;
                }

                // Unlike CanCalibrate, checking needs parameters rather than calibration entries.
                return (CurrentSensor.HasParameters && EnableCalibrateButton);
            }
        }

        #endregion Properties

        #region Private Methods

        private void ShowCheckCalibration()
        {
            GlobalSettings.Instance.MasterViewModel.SondeVM.ShowCalibrationCheck(CurrentSensor);
        }

        private void StartCalibrating()
        {
            // Calibration starts only when UserLogin grants the SensorCalibration feature.
            // Otherwise the command does nothing.
            if (UserLogin.GetAccess(ProtectedFeatureEnum.SensorCalibration))
            {
                GlobalSettings.Instance.MasterViewModel.SondeVM.StartCalibrating(CurrentSensor);
            }
        }

        #endregion Private Methods

        #region Public Methods
        // Goes to the sensor details page.
        public void ShowSensorDetails()
        {
            // CurrentSensor may be null when this is called directly rather than through
            // SensorDetailsCmd, whose predicate requires a selection.
            GlobalSettings.Instance.MasterViewModel.SondeVM.ShowSensorsDisplay(CurrentSensor);
        }

        #endregion Public Methods
    }
}
