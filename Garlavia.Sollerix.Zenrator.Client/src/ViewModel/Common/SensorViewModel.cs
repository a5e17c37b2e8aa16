using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Component = Garlavia.Sollerix.Zenrator.Client.Model.Component;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{ 
    public class SensorViewModel : ViewModelBase
    {
        #region "Member Variables"

        /// <summary>
        /// The only instance of the sensor object that we want to use.
        /// </summary>
        private readonly Component _sensor;

       /// <summary>
       /// An index which defines which sonde this sensor belongs to. Also can be considered the device address.  
       /// </summary>
        private int deviceIndex = -1;

       /// <summary>
       /// Indicates whether this is a sonde.
       /// </summary>
        private readonly bool _isSonde;

       /// <summary>
       /// Used to indicate whether to be selected.
       /// </summary>
        private bool _isSelected;

        /// <summary>
        /// ViewModel collection of calibrations.
        /// </summary>
        private ObservableCollection<CalibrationViewModel> _calibrations;

       /// <summary>
       /// ViewModel collection of calibration history.
       /// </summary>
        private ObservableCollection<CalibrationHistoryViewModel> _calibrationHistory;

        /// <summary>
        /// ViewModel collection of services.
        /// </summary>
        private ObservableCollection<ServiceViewModel> _services;

        /// <summary>
        /// ViewModel collection of setups.
        /// </summary>
        private ObservableCollection<SetupViewModel> _setups;

        /// <summary>
        /// ViewModel collection of the predefined setups for this sensor.
        /// </summary>
        private ObservableCollection<PredefinedCompSetupViewModel> _predefinedCompSetups;

        /// <summary>
        /// A worker thread that does its business of getting calibrations in the back ground and fetching the relevant
        /// data.
        /// </summary>
        private BackgroundWorker _getCalibrationsWorker = null;

       /// <summary>
       /// Indicates whether checked.
       /// </summary>
        private bool _isChecked;

        /// <summary>
        /// This is used to store the last calibration that was done on this particular sonde.
        /// </summary>
        private String _lastCalType = string.Empty;

        /// <summary>
        /// Ensures that the last cal type is only refrehsed after this time. Basically throttles the refersh operation.
        /// </summary>
        private DateTime _lastCalTypeRefreshTime = DateTime.Now;

        //Here a serie of VM for the sensors tabs
        private ObservableCollection<ParameterViewModel> _externalDependencies = new ObservableCollection<ParameterViewModel>();

        private ParameterListViewModel _parameters;

        private ushort _lastCalibrationIndex;

        /// <summary>
        /// The parent VM. For certain tasks, we need to keep a hook on our parent.
        /// </summary>
        private ViewModelBase _parentVM;

        /// <summary>
        /// Compelte list of all external dependencies for the sensor.
        /// </summary>
        private ObservableCollection<ParameterViewModel> _allDependencies;

        private bool _externalDependenciesLoaded;

        #endregion

        #region "Constructors / Destructor"

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sensor"></param>
        /// <param name="isSonde"></param>
        public SensorViewModel(Component sensor, bool isSonde= true) :
            base(GlobalSettings.Instance.SensorsLogger) 
        {
            _sensor = sensor;
            _isSonde = isSonde;
            // _isSonde is forced to false whenever the current device is anything other than a
            // sonde, whatever the caller passed in.
            if (GlobalSettings.Instance.IsCurrentDevice && GlobalSettings.Instance.CurrentDevice.DeviceType != DeviceTypeEnum.Sonde)
            {
                _isSonde = false;
            }
            if (_sensor != null)
            {
                // Status changes on the component raise property notifications for the status
                // bindings.
                _sensor.StatusChanged += new EventHandler<EventArgs>(_sensor_StatusChanged);
                deviceIndex = _sensor.DeviceIndex;
                GetCalibrations();
                GetServices();
                GetSetups();
                GetCompPredefinedSetups();
                if (_isSonde && !GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    // This reads the calibration state from the device right after GetCalibrations
                    // starts its worker. _calibrations may not be filled yet, so the worker's
                    // completion names LastCalibrationType again from the full list.
                    ReloadCalibrationData();
                }
            }
        }

        /// <summary>
        /// Reloads all the calibration values from the sonde.
        /// </summary>
        public void ReloadCalibrationsFromSonde()
        {
            // Property notifications here fire before the worker has finished; completion raises
            // its own notifications later.
            GetCalibrations();
            OnPropertyChanged("CalibrationDate");
            OnPropertyChanged("CalibrationFormattedStringInterval");
            OnPropertyChanged("LastCalibrationType");
            OnPropertyChanged("NextCalibrationDate");
            OnPropertyChanged("LastCalibrationType");
            OnPropertyChanged("CalibrationFormattedStringInterval");
            OnPropertyChanged("NextCalibrationDateTime");
        }

        /// <summary>
        /// Releases all resources used 
        /// </summary>
        override protected void OnDispose() 
        {            
            // Only the setup view models are disposed; the others hold nothing that is released
            // here.
            if (AllSetups != null)
            {
                foreach (SetupViewModel s in this.AllSetups)
                {
                    s.Dispose();
                }
            }            

            base.OnDispose();
        }
        #endregion

        #region "Member Methods"

        /// <summary>
        /// Gets Services from the DB and creates appropriate ViewModel wrappers around them.
        /// </summary>
        private void GetServices()
        {
            TService[] tService = null;
            if (GlobalSettings.Instance.ConfigParser != null)
            {
                GlobalSettings.Instance.ConfigParser.RetServicesOfComponent(_sensor.DeviceFamily, _sensor.DeviceModel, _sensor.ComponentNumber, ref tService);
                if (tService != null)
                {
                    // Services are reused and cleared, while setups are always replaced, so
                    // bindings to AllServices keep the same collection.
                    if (_services == null)
                    {
                        _services = new ObservableCollection<ServiceViewModel>();
                    }
                    else
                    {
                        _services.Clear();
                    }
                    foreach (TService service in tService)
                    {
                        ServiceViewModel serviceVM = new ServiceViewModel(service, _sensor);
                        _services.Add(serviceVM);
                    }
                }
            }
        }

        /// <summary>
        /// Gets Setups from the DB and creates appropriate ViewModel wrappers around them.
        /// </summary>
        private void GetSetups()
        {
            TSetup[] tSetup = null;
            if (GlobalSettings.Instance.ConfigParser != null)
            {
                GlobalSettings.Instance.ConfigParser.RetSetupsOfComponent(_sensor.DeviceFamily, _sensor.DeviceModel, _sensor.ComponentNumber, ref tSetup);
                if (tSetup != null)
                {
                    _setups = new ObservableCollection<SetupViewModel>();
                    // setup number starts at 1
                    byte setupNum = 1;
                    foreach (TSetup service in tSetup)
                    {
                        TSetup setup = service;
                        SetupViewModel serviceVM = null;

                        // Setups past the end of InitialSetupState keep their config defaults;
                        // setupNum is 1-based, so it is compared with the length using <= and the
                        // array is read at setupNum - 1.
                        if (_sensor.InitialSetupState != null && setupNum <= _sensor.InitialSetupState.Length)
                        {
                            if (setup.renderScreenType != 1)
                            {
                                if (setup.inputDesc.inputs != null)
                                {
                                    for (byte j = 0; j < setup.inputDesc.inputs.Length; j++)
                                    {
                                        // The sensor can report fewer inputs than the config
                                        // describes; the extra config inputs keep their default
                                        // values.
                                        if (j < _sensor.InitialSetupState[setupNum - 1].Inputs.Length)
                                        {
                                            // This writes into the inputs array of the config
                                            // setup, which the copied struct shares, so the
                                            // reported state also lands in the array the parser
                                            // returned.
                                            setup.inputDesc.inputs[j].inputVal = _sensor.InitialSetupState[setupNum - 1].Inputs[j];
                                        }
                                    }
                                }
                                serviceVM = new SetupViewModel(setup);
                            }
                            else
                            {
                                // this is a DO setup. the number of inputs is variable and is depdendent on the number of do points.
                                // also, the template inputs that are there in the config need to be repeated for each do point.
                                TSetup newSetup = setup;
                                // The input count comes from the sensor's reported state, not from
                                // the config, so the length of the new inputs array follows the
                                // device.
                                newSetup.inputDesc.noOfInputs = _sensor.InitialSetupState[setupNum - 1].NumInputs;
                                newSetup.inputDesc.inputs = new TInput[newSetup.inputDesc.noOfInputs];
                                int templateInputsCountMinOne = service.inputDesc.noOfInputs - 1;
                                for (int i = 0; i < newSetup.inputDesc.noOfInputs; i++)
                                {
                                    // The DO setup builds one input per DO point from the config
                                    // template, skipping template input 0 and cycling through
                                    // template inputs 1..N-1. With 4 template inputs the modulus
                                    // is 3, so point inputs 0,1,2,3,4,5 take template inputs
                                    // 1,2,3,1,2,3. The template therefore needs at least two
                                    // inputs, or the modulus is zero and this line throws.
                                    newSetup.inputDesc.inputs[i] = service.inputDesc.inputs[i % templateInputsCountMinOne + 1];
                                    // The reported Inputs array is read at every index up to
                                    // NumInputs, so it has to hold at least NumInputs values.
                                    newSetup.inputDesc.inputs[i].inputVal = _sensor.InitialSetupState[setupNum - 1].Inputs[i];
                                }

                                serviceVM = new SetupViewModel(newSetup);
                            }
                        }
                        else
                        {
                            serviceVM = new SetupViewModel(service);
                        }
                        serviceVM.DevAddress = _sensor.DeviceAddress;
                        serviceVM.CompNum = _sensor.ComponentNumber;
                        // Setup numbers go up in config order starting at 1, the same count used
                        // to index InitialSetupState above.
                        serviceVM.SetupNum = (byte)setupNum;
                        serviceVM.DevModel = this.DevModel;
                        serviceVM.DevFamily = this.DevFamily;
                        _setups.Add(serviceVM);
                        setupNum++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Predefined Component Setups from the config parser and creates a viewmodel around it.
        /// </summary>
        private void GetCompPredefinedSetups()
        {
            TComponentSetupPredefined[] tCompSetupPredefined = null;
            if (GlobalSettings.Instance.ConfigParser != null)
            {
                GlobalSettings.Instance.ConfigParser.RetSetupsPredefinedOfComponent
                    (_sensor.DeviceFamily, _sensor.DeviceModel, _sensor.ComponentNumber, ref tCompSetupPredefined);
                if (tCompSetupPredefined != null)
                {
                    // The collection stays null when no predefined setup has entries, so
                    // AllCompPredefinedSetups can return null.
                    _predefinedCompSetups = null;
                    foreach (TComponentSetupPredefined compPred in tCompSetupPredefined)
                    {
                        PredefinedCompSetupViewModel predVM = new PredefinedCompSetupViewModel(compPred, _sensor.DeviceAddress);
                        // Component setups that have no predefined entries are skipped.
                        if (predVM.PredefinedSetups.Count > 0)
                        {
                            if (_predefinedCompSetups == null)
                            {
                                _predefinedCompSetups = new ObservableCollection<PredefinedCompSetupViewModel>();
                            }
                            _predefinedCompSetups.Add(predVM);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets Calibrations from the DB.
        /// </summary>
        private void GetCalibrations()
        {
            //calibrsations can take a while, so do it in a worker thread
            _getCalibrationsWorker = new BackgroundWorker();
            _getCalibrationsWorker.WorkerReportsProgress = false;
            _getCalibrationsWorker.WorkerSupportsCancellation = false;
            _getCalibrationsWorker.DoWork += new DoWorkEventHandler(StartGetCalibrations);
            _getCalibrationsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_getCalibrationsWorker_RunWorkerCompleted);
            if (!_getCalibrationsWorker.IsBusy)
            {
                _getCalibrationsWorker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Called when getting calibartions has completed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _getCalibrationsWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (LastCalibrationIndex > 0 && LastCalibrationIndex - 1 < AllCalibrations.Count)
            {
                LastCalibrationType = _calibrations[LastCalibrationIndex - 1].Name;
            }
            OnPropertyChanged("LastCalibrationType");
            OnPropertyChanged("ShortCalibrationDate");
            OnPropertyChanged("CalibrationExpiration");
        }

        /// <summary>
        /// Called to get the calibrations from the database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StartGetCalibrations(object sender, EventArgs e)
        {
            TCalib[] calibrations = null;
            if (GlobalSettings.Instance.ConfigParser != null)
            {
                GlobalSettings.Instance.ConfigParser.RetCalibrationsOfComponent
                     (_sensor.DeviceFamily, _sensor.DeviceModel, _sensor.ComponentNumber, ref calibrations);
                if (calibrations != null)
                {
                    // This runs on the worker thread and swaps in a new collection instead of
                    // clearing the old one, so the UI keeps the old list until the property
                    // notifications after completion.
                    _calibrations = new ObservableCollection<CalibrationViewModel>();
                    // calNumber is the calibration's position among all of the component's
                    // calibrations, as the device reports their states, hidden ones included.
                    byte calNumber = 0;
                    foreach (TCalib calibration in calibrations)
                    {
                        CalibrationViewModel calibrationVM = new CalibrationViewModel(calibration, _sensor);
                        if (_sensor.InitialCalStates != null && _sensor.InitialCalStates.Length > calNumber && _sensor.InitialCalStates[calNumber].CalInput != null)
                        {
                            foreach (TValue v in _sensor.InitialCalStates[calNumber].CalInput)
                            {
                                calibrationVM.PreviousInputs.Add(v.floatVal);
                            }
                        }
                        // Calibrations whose access level is above the current user's are left
                        // out. CalNumber is 1-based over all of them: the first one gets 1.
                        calNumber++;
                        calibrationVM.CalNumber = calNumber;
                        if (calibration.accessConfiguration <= (int)GlobalSettings.Instance.AccessLevel)
                        {
                            _calibrations.Add(calibrationVM);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true if he parameter identified by the given param id, is in the list of visible parameters for this sensor.
        /// </summary>
        /// <param name="paramID"></param>
        /// <returns></returns>
        private bool ParameterIsInList(ushort paramID)
        {
            foreach (MergedParameters p in AllMergedParameters)
            {
                if (p.CurrentParameter != null && paramID == p.CurrentParameter.ID)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Id of the sensor.
        /// </summary>
        public long ID
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.ID;
                }
                return 0L;
            }
        }

        public bool IsSonde
        {
            get { return _isSonde; }
        }

        public bool IsInBootLoader
        {
            get { return _sensor.IsInBootLoader; }
        }

        public bool IsSelected 
        {
            get
            {
                return _isSelected;
            }
            set 
            {
                if (value == _isSelected)
                {
                    return;
                }
                
                _isSelected = value;
            } 
        }

        /// <summary>
        /// Indicates whether this component/sensor is checked.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (value == _isChecked)
                {
                    return;
                }
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Name of the sensor.
        /// </summary>
        public string Name
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.Name;
                }
                return string.Empty;
            }
            set
            {
                if (value == _sensor.Name)
                {
                    return;
                }
                _sensor.Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The Model name of this sensor.
        /// </summary>
        public string Model
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.Model;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The model abbreviation of the sensor.
        /// </summary>
        public string ComModuleType
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.ModelAbbreviation;
                }
                return string.Empty;
            }
        }

        public string SerialNumber
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.SerialNumber;
                }
                return "";
            }
            set
            {
                _sensor.SerialNumber = value;
            }
        }

        public bool HasParameters
        {
            get
            {
              if (Parameters != null && Parameters.AllFilteredParameters != null && Parameters.AllFilteredParameters.Count > 0)
              {
                  return true;
              }  
                return false;
            }
        }

        /// <summary>
        /// File name before it has been extracted.
        /// </summary>
        public string FirmwareFileName
        {
            get;
            set;
        }

        public string LocalFirmwareFilePath
        {
            get;
            set;
        }

        public bool FirmwareFileIsValid
        {
            get;
            set;
        }

        /// <summary>
        /// The version number on the unit.
        /// </summary>
        public ushort Version
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.Version;
                }
                return 0;
            }
            set
            {
                if (_sensor != null && _sensor.Version != value)
                {
                    _sensor.Version = value;
                }
            }
        }

        public ushort VersionOnServer
        {
            get;
            set;
        }

        public ushort VersionInstalling
        {
            get;
            set;
        }

        public byte StatusByte
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.StatusBits;
                }
                return 0;
            }
            set
            {
                if (_sensor != null && _sensor.StatusBits != value)
                {
                    _sensor.StatusBits = value;
                }
            }
        }

        /// <summary>
        /// Version number in xx.xx format.
        /// </summary>
        public string Software
        {
            get
            {
                if (_sensor != null)
                {
                    byte firmwareMajor = _sensor.FirmwareMajor;
                    byte firmwareMinor = _sensor.FirmwareMinor;
                    // A major and minor of 0.0 means no firmware is reported, and it is shown as
                    // "---".
                    if (firmwareMajor == 0 && firmwareMinor == 0)
                    {
                        return "---";
                    }
                    return string.Format("{0}.{1}", firmwareMajor, firmwareMinor);
                }
                return string.Empty;

            }
        }

        public string SoftwareVersion
        {
            get
            {
                if (_sensor != null)
                {
                    string softwareString;
                    byte firmwareMajor = _sensor.FirmwareMajor;
                    byte firmwareMinor = _sensor.FirmwareMinor;
                    if (_sensor.IsInBootLoader)
                    {
                        // In bootloader mode the stored Version is also set to 0, so any server
                        // version above 0 shows as an update available.
                        firmwareMajor = 0;
                        firmwareMinor = 0;
                        Version = 0;
                        softwareString = "---";
                    }
                    else
                    {
                        softwareString = string.Format("{0}.{1}", firmwareMajor, firmwareMinor);
                    }
                    // it's possible to have a newer version installed than the one on the server - R&D can flash their own version
                    if (VersionOnServer > Version)
                    {
                        softwareString += " (" + UIStrings.Settings_UpdateAvailable + ")";
                    }
                    return softwareString;
                }
                return string.Empty;

            }
        }

        public string SoftwareOnServer
        {
            get
            {
                if (_sensor != null)
                {
                    byte firmwareMajor = Component.GetFirmwareMajor(VersionOnServer);
                    byte firmwareMinor = Component.GetFirmwareMinor(VersionOnServer);
                    // This appears to be a special case that indicates there's not a firmware update for this sensor in the config parser
                    if (firmwareMajor == 0 && firmwareMinor == 0)
                    {
                        return "---";
                    }
                    return string.Format("{0}.{1}", firmwareMajor, firmwareMinor);
                }
                return string.Empty;

            }
        }


        /// <summary>
        /// Version of firmware being installed.
        /// </summary>
        public string SoftwareJustInstalled
        {
            get
            {
                if (_sensor != null)
                {
                    byte firmwareMajor = Component.GetFirmwareMajor(VersionInstalling);
                    byte firmwareMinor = Component.GetFirmwareMinor(VersionInstalling);
                    // This appears to be a special case that indicates there's not a firmware update for this sensor in the config parser
                    if (firmwareMajor == 0 && firmwareMinor == 0)
                    {
                        return "---";
                    }
                    return string.Format("{0}.{1}", firmwareMajor, firmwareMinor);
                }
                return string.Empty;

            }
        }

        public byte DevAddress
        {

            get
            {
                if (_sensor != null)
                {
                    return _sensor.DeviceAddress;
                }
                return 0;
            }
            set
            {
                if (_sensor != null && _sensor.DeviceAddress != value)
                {
                    _sensor.DeviceAddress = value;
                    OnPropertyChanged("DevAddress");

                }
            }
        }

        public byte DevFamily
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.DeviceFamily;
                }
                return 0;
            }
        }

        public byte DevModel
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.DeviceModel;
                }
                return 0;
            }
        }

        /// <summary>
        /// The minimum wait time before parameters of the device type are considred ready. (example lcorder id is only
        /// available after min stable time has passed since sonde started).
        /// </summary>
        public UInt32 DevParamMinWarmupTime
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.DevParamMinStableTime;
                }
                // 30 is the fallback used when there is no sensor.
                return 30; // a default
            }
        }

        /// <summary>
        /// This is exposed as a visibility property so that we can change the Visibility
        /// when we change the Sonde for the Service Sensors tab.
        /// </summary>
        public Visibility ShowServiceDate
        {
            get
            {
                if (this.IsSonde)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Date of last service.
        /// </summary>
        public DateTime LastServiceDate
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.LastServiceDate;
                }
                return DateTime.Now;
            }
            set
            {
                // Future dates are clamped to today, and the notification is raised so the view
                // shows the clamped value. Either way the value is written to the device.
                if (value > DateTime.Today)
                {
                    _sensor.LastServiceDate = DateTime.Today;
                    OnPropertyChanged("LastServiceDate");
                }
                else
                {
                    _sensor.LastServiceDate = value;
                } 
                SaveMaintenanceInfoToSonde();
                OnPropertyChanged("NextServiceDateString");
            }
        }

        public string LastServiceDateString
        {
            get
            {
                if (Utility.IsZeroSecondsUTC((LastServiceDate)))
                {
                    return string.Empty;
                }
                return LastServiceDate.ToShortDateString();
            }
        }

        public string NextServiceDateString
        {
            get
            {
                // if the maintenance interval is zero then this sensor doesn't
                // have any scheduled maintenance and so we can't compute the next
                // maintenance date
                if (MaintenanceIntervalConverted == 0)
                {
                    return UIStrings.Sensors_MaintenanceIsNotScheduled;
                }

                DateTime nextMaintenance = LastServiceDate.AddDays(MaintenanceIntervalConverted);
                return UIStrings.Sensors_NextMaintenance + " " + nextMaintenance.ToString("d");
            }
        }

        /// <summary>
        /// Maintenance interval in seconds.
        /// </summary>
        public UInt32 MaintenanceInterval
        {
            get
            {
                return _sensor.MaintenanceInterval;
            }
            set
            {
                _sensor.MaintenanceInterval = value;
                SaveMaintenanceInfoToSonde();
                OnPropertyChanged("NextServiceDateString");
            }
        }

        /// <summary>
        /// Converted version of maintenance interval.
        /// </summary>
        public Int32 MaintenanceIntervalConverted
        {
            get
            {
                // The interval is stored in seconds and truncated to whole days: 129600 s gives 1
                // day.
                return (int)TimeSpan.FromSeconds(_sensor.MaintenanceInterval).TotalDays;
            }
            set
            {
                TimeSpan convertedSpan = TimeSpan.FromDays(value);
                // Days are converted to seconds: 30 days is stored as 2592000. The change is then
                // written to the device at once.
                _sensor.MaintenanceInterval = (UInt32)convertedSpan.TotalSeconds;
                SaveMaintenanceInfoToSonde();
                OnPropertyChanged("NextServiceDateString");
            }
        }

        /// <summary>
        /// Date when the unit was manufactured.
        /// </summary>
        public DateTime ManufactureDate
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.ManufactureDate;
                }
                return DateTime.Now;
            }
            set
            {
                _sensor.ManufactureDate = value;
            }
        }

        public string ManufactureDateString
        {
            get
            {
                if (Utility.IsZeroSecondsUTC((ManufactureDate)))
                {
                    return string.Empty;
                }
                return ManufactureDate.ToShortDateString();
            }
        }

        /// <summary>
        /// Slot number.
        /// </summary>
        public int Slot
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.Slot;
                }
                return 0;
            }
            set
            {
                if (_sensor != null && _sensor.Slot != value)
                {
                    _sensor.Slot = value;
                    OnPropertyChanged("Slot");
                }
            }
        }

        /// <summary>
        /// Status of sensor.
        /// </summary>
        public StatusEnum Status
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.Status;
                }
                return StatusEnum.Good;
            }
            set
            {
                if (_sensor != null && _sensor.Status != value)
                {
                    _sensor.Status = value;
                    OnPropertyChanged("Status");
                    OnPropertyChanged("StatusImage");
                }
            }
        }

        /// <summary>
        /// Diagnostic code.
        /// </summary>
        public byte DiagCode
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.DiagCode;
                }
                return 0;
            }
            set
            {
                if (_sensor != null && _sensor.DiagCode != value)
                {
                    _sensor.DiagCode = value;
                }
            }
        }

        /// <summary>
        /// Diagnostic title.
        /// </summary>
        public string StatusTitle
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.StatusTitle;
                }
                if (GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    return UIStrings.UpdateFirmware_BootloaderMode;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Diagnostic message.
        /// </summary>
        public string DiagMessage
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.DiagMessage;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Status as a string.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.StatusMessage;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Status image as a user control.
        /// </summary>
        public UserControl  StatusImage
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.StatusImage;
                }
                if (GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    return new ErrorImage();
                }
                return null;
            }
        }

        public string AlertCountString {get
            {
                // This always shows a count of 1 when the status is not Good; it is not a real
                // count of alerts.
                if (_sensor.Status != StatusEnum.Good)
                {
                    return string.Format("{0}({1})", UIStrings.Common_Alerts.ToUpper(), 1);
                }
                return string.Empty;
            }}

        public ObservableCollection<ParameterViewModel> AllParameters 
        {
            get
            {
                if (Parameters != null)
                {
                    if (Parameters.AllParameters != null)
                    {
                        return Parameters.AllParameters;
                    }
                }
                return new ObservableCollection<ParameterViewModel>();
            }
        }

        public ObservableCollection<MergedParameters> AllMergedParameters
        {
            get
            {
                if (Parameters != null)
                {
                    return Parameters.AllMergedParameters;
                }
                return null;
            }
        } 

        /// <summary>
        /// ViewModel collection of parameters.
        /// </summary>
        public ParameterListViewModel Parameters
        {
            get
            {
                if (_parameters == null)
                {
                    // Created lazily on first access; it throws if there is no sensor.
                    _parameters = new ParameterListViewModel(_sensor.DeviceFamily, _sensor.DeviceModel, _sensor.ComponentNumber);
                }
                return _parameters;
            }
        }

        public string CalibrationDateStatus
        {
            get
            {
                // In bootloader mode the calibration data from the device is not reliable, so only
                // the mode is shown.
                if (IsInBootLoader)
                {
                    return UIStrings.UpdateFirmware_BootloaderMode;
                }
                if (Utility.IsZeroSecondsUTC((CalibrationDate)))
                {
                    // A zero date with calibrations defined means the sensor needs calibrating;
                    // with none defined, none is needed.
                    if (_calibrations != null && _calibrations.Count > 0)
                    {
                        return UIStrings.Calibration_Necessary;
                    }
                    return UIStrings.No_Calibration_Necessary;                    
                }
                return UIStrings.Overview_Calibrated + " " + CalibrationDate.ToString("d");
            }
        }

        /// <summary>
        /// Calibration date.  Check if zero first before using.
        /// </summary>
        public DateTime CalibrationDate
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.CalibrationDate;
                }
                return DateTime.MinValue;
            }
            set
            {
                if (value == _sensor.CalibrationDate)
                {
                    return;
                }
                _sensor.CalibrationDate = value;
                OnPropertyChanged("CalibrationDate");
                OnPropertyChanged("CalibrationDateTime");
                OnPropertyChanged("ShortCalibrationDate");
                OnPropertyChanged("LongCalibrationTime");
                OnPropertyChanged("LongCalibrationTime");
            }
        }

        public string CalibrationDateTime
        {
            get
            {
                if (Utility.IsZeroSecondsUTC(CalibrationDate))
                {
                    return string.Empty;
                }
                return CalibrationDate.ToString("g");
            }
        }

        public string ShortCalibrationDate
        {
            get
            {
                // When the sensor display is active an empty cell is shown instead of the
                // no-calibration text.
                if (Utility.IsZeroSecondsUTC(CalibrationDate))
                {
                    if (GlobalSettings.Instance.SensorDisplayActive)
                    {
                        return string.Empty;
                    }
                    return UIStrings.No_Calibration_Necessary;
                }
                return CalibrationDate.ToString("d");
            }
        }

        public string LongCalibrationTime
        {
            get
            {
                if (Utility.IsZeroSecondsUTC(CalibrationDate))
                {
                    return string.Empty;
                }
                return CalibrationDate.ToString("T");
            }
        }

        /// <summary>
        /// Calibration expiration date.  Check if zero first before using.
        /// </summary>
        public DateTime NextCalibrationDate
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.CalibrationExpiration;
                }
                return DateTime.Now;
            }
            set
            {
                _sensor.CalibrationExpiration = value;
                OnPropertyChanged("NextCalibrationDate");
                OnPropertyChanged("CalibrationInterval");
            }
        }

        public string NextCalibrationDateTime
        {
            get
            {
                // The next date is hidden whenever the last calibration date is zero, because the
                // expiry is derived from it.
                if (Utility.IsZeroSecondsUTC(CalibrationDate))
                {
                    return string.Empty;
                }
                return NextCalibrationDate.ToString("g");
            }
        }

        public string ShortNextCalibrationDate
        {
            get
            {
                if (Utility.IsZeroSecondsUTC(CalibrationDate))
                {
                    return string.Empty;
                }
                return NextCalibrationDate.ToString("d");
            }
        }

        public string LongNextCalibrationTime
        {
            get
            {
                if (Utility.IsZeroSecondsUTC(CalibrationDate))
                {
                    return string.Empty;
                }
                return NextCalibrationDate.ToString("T");
            }
        }

        public UInt32 CalibrationInterval
        {
            get
            {
                if (_sensor != null)
                {
                    return _sensor.CalibrationInterval;
                }
                return 0;
            }
            set
            {
                _sensor.CalibrationInterval = value;
            }
        }

        public string CalibrationFormattedStringInterval
        {
            get
            {
                // do not calculate the interval if the calibration date is not set
                if (Utility.IsZeroSecondsUTC(CalibrationDate))
                {
                    return string.Empty;
                }
                
                var ts = TimeSpan.FromSeconds(CalibrationInterval);
                String formatted = string.Empty;
                // One hour and one day have their own strings. Other values are rounded half up:
                // 5400 s gives 2 hours, and 129600 s gives 2 days.
                if (ts.TotalHours == 1)
                {
                    formatted = UIStrings.Calibration_1Hour;
                }
                else if (ts.TotalHours < 24)
                {
                    formatted = string.Format(UIStrings.Calibration_Hours, (int)(ts.TotalHours + 0.5));
                }
                else if (ts.TotalDays == 1)
                {
                    formatted = UIStrings.Calibration_1Day;
                }
                else
                {
                    formatted = string.Format(UIStrings.Calibration_Days, (int)(ts.TotalDays + 0.5));
                }
                return formatted;
            }
        }

        /// <summary>
        /// Last calibration type used.
        /// </summary>
        public String LastCalibrationType
        {
            get
            {
                // With no visible calibrations this reports Factory, whatever is stored.
                if (this.AllCalibrations != null && AllCalibrations.Count > 0)
                {
                    return _lastCalType;
                }
                return UIStrings.Calibration_Factory;
            }
            set
            {
                _lastCalType = value;
            }
        }

        /// <summary>
        /// Updates the last calibration type that was performed on this sensor. If the sensor is not connected, this won't do
        /// anything.
        /// </summary>
        public void UpdateLastCalibrationType()
        {
            // Device queries are throttled to one every 10 seconds; calls that come earlier keep
            // the cached _lastCalType.
            if (DateTime.Now >= _lastCalTypeRefreshTime)
            {
                THEPIDeviceReport report = GlobalSettings.Instance.HepiCom.GetLastCalibrationInfo(_sensor.DeviceAddress);
                // As in ReloadCalibrationData, a report without this component's state changes
                // nothing.
                if (report.ComponentState == null || _sensor.ComponentIndex >= report.ComponentState.Length)
                {
                    return;
                }
                // LastCalibrationIndex is 1-based and 0 means none. An index of 2 picks
                // _calibrations[1], the second visible calibration.
                LastCalibrationIndex = (byte)report.ComponentState[_sensor.ComponentIndex].LastCalibrationIndex;
                // Indexes past the visible list, for example calibrations hidden by the access
                // level, fall back to "none".
                if (LastCalibrationIndex > 0 && LastCalibrationIndex - 1 < AllCalibrations.Count)
                {
                    _lastCalType = _calibrations[LastCalibrationIndex - 1].Name;
                }
                else
                {
                    _lastCalType = "none";
                }
                _lastCalTypeRefreshTime = DateTime.Now.AddSeconds(10);
            }
        }

        
        /// <summary>
        /// Reloads the calibration data from the sonde.
        /// </summary>
        /// <returns>Boolean indicating if successful.</returns>
        public bool ReloadCalibrationData()
        {
            bool result = false;
            if (_sensor != null && GlobalSettings.Instance.IsCurrentDevice)
            {
                THEPIDeviceReport report;
                report = new THEPIDeviceReport();
                var deviceType = GlobalSettings.Instance.CurrentDevice.DeviceType;
                GlobalSettings.Instance.HepiCom.GetDeviceReport(_sensor.DeviceAddress, ref report, deviceType);
                                
                // Nothing is updated when the report has no state for this component's index, and
                // the method then returns false.
                if (report.ComponentState != null && _sensor.ComponentIndex < report.ComponentState.Length)
                {
                    CalibrationDate = report.ComponentState[_sensor.ComponentIndex].TimeStamp;
                    CalibrationInterval = report.ComponentState[_sensor.ComponentIndex].TimeInterval;
                    // The expiry is the timestamp plus the interval in seconds. A stamp at 08:00
                    // with an interval of 86400 expires at 08:00 the next day.
                    NextCalibrationDate = CalibrationDate.AddSeconds(CalibrationInterval);
                    LastCalibrationIndex = (byte)report.ComponentState[_sensor.ComponentIndex].LastCalibrationIndex;
                    if (LastCalibrationIndex > 0 && LastCalibrationIndex - 1 < AllCalibrations.Count)
                    {
                        LastCalibrationType = _calibrations[LastCalibrationIndex - 1].Name;
                    }
                    else
                    {
                        // Unlike UpdateLastCalibrationType, an unknown index gives an empty string
                        // here, not "none".
                        LastCalibrationType = string.Empty;
                    }
                    result = true;
                }
            }
            return result;
        }


        public UInt16 LastCalibrationIndex
        {
            get
            {
                return _lastCalibrationIndex;
            }
            set
            {
                _lastCalibrationIndex = value;
            }

        }

        public override ViewModelBase ParentVM
        {
            get
            {
                return _parentVM;
            }
            set
            {
                _parentVM = value;
            }
        }

        public Component Sensor
        {
            get
            {
                return _sensor;
            }
        }

        public ObservableCollection<CalibrationViewModel> AllCalibrations
        {
            get
            {
                if (_calibrations == null)
                {
                    _calibrations = new ObservableCollection<CalibrationViewModel>();
                }
                return _calibrations;
            }
        }

        public ObservableCollection<CalibrationViewModel> AllFilteredCalibrations
        {
            get
            {
                ObservableCollection<CalibrationViewModel> filtered = new ObservableCollection<CalibrationViewModel>();
                if (AllCalibrations != null)
                {
                    bool atLeastOneChecked = false;
                    foreach (var calibration in AllCalibrations)
                    {
                        // Only calibrations whose primary parameter is among this sensor's merged
                        // parameters are shown. This throws if Parameters gives null
                        // AllMergedParameters.
                        if (ParameterIsInList(calibration.PrimaryParameter.ID))
                        {
                            // The getter has side effects: it sets IsChecked on every calibration
                            // it shows, so the last used one, or else the first, ends up checked.
                            if (calibration.Name == LastCalibrationType)
                            {
                                calibration.IsChecked = true;
                                atLeastOneChecked = true;
                            }
                            else
                            {
                                calibration.IsChecked = false;
                            }
                            filtered.Add(calibration);
                        }
                    }
                    // This guarantees exactly one checked item when the filtered list is not
                    // empty.
                    if (!atLeastOneChecked && filtered.Count > 0)
                    {
                        filtered[0].IsChecked = true;
                    }
                    return filtered;
                }
                return filtered;
            }
        }

        public ObservableCollection<ServiceViewModel> AllServices
        {
            get
            {
                return _services;
            }
        }
       
        public ObservableCollection<SetupViewModel> AllSetups
        {
            get
            {
                if (_setups == null)
                {
                    _setups = new ObservableCollection<SetupViewModel>();
                }
                return _setups;
            }
        }

        public ObservableCollection<PredefinedCompSetupViewModel> AllCompPredefinedSetups
        {
            get
            {
                return _predefinedCompSetups;
            }
        }

        /// <summary>
        /// The current calibration for this CSensor.
        /// </summary>
        public CalibrationViewModel CurrentCalibration
        {
            get
            {
                if (AllCalibrations != null)
                {
                    CalibrationViewModel result = null;
                    CalibrationViewModel last = null;
                    int i = 0;
                    foreach (var calibration in AllCalibrations)
                    {
                        if (calibration.IsChecked)
                        {
                            result = calibration;
                            i++;
                        }
                        if (calibration.Name == this.LastCalibrationType)
                        {
                            last = calibration;
                        }
                    }
                    // if more than one are checked, can not determine whicih one is consider current.
                    // give preference to cals from the list of filtered cals.
                    if (i > 1)
                    {
                        foreach (var calibration in AllFilteredCalibrations)
                        {
                            if (calibration.IsChecked)
                            {
                                result = calibration;
                                i++;
                            }
                        }
                    }
                    // With none checked, the last used calibration is chosen, else the first, and
                    // it is marked checked so the next read finds it.
                    if (result == null && AllCalibrations != null && AllCalibrations.Count > 0)
                    {
                        if (last != null && last.Name != string.Empty)
                        {
                            result = last;
                        }
                        else
                        {
                            result = AllCalibrations[0]; // use the first
                        }
                        result.IsChecked = true;
                    }
                    return result;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns all the dependencies for this sensor.
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<ParameterViewModel> AllDependencies
        {
            get
            {
                // This is built once and cached; later changes to the repository or to the merged
                // parameters are not picked up.
                if (_allDependencies == null)
                {
                    // get the dependency object. this contains dependency Name, DependentOnDeviceFamily, DependentOnDeviceModel, DependentOnParamId
                    List<ParameterViewModel> dependencies = ExternalDependencyRepository.GetDependeciesForDevice(_sensor);
                    foreach (ParameterViewModel vm in dependencies)
                    {
                        vm.ParentVM = this;
                        vm.ParentSensor = this.Sensor;
                    }
                    _allDependencies = new ObservableCollection<ParameterViewModel>(dependencies);
                    // identify the dependent sensor and get the parameter id of the live value that we need to retrieve
                    // the live values are automatically updated by SensorsManager using the parameter IDs
                    for (int i = 0; i < _allDependencies.Count; i++)
                    {
                        // External parameters keep their repository IDs; only internal ones are
                        // mapped to live merged parameter IDs.
                        if (!_allDependencies[i].IsExternalParameter)
                        {
                            foreach (MergedParameters merged in GlobalSettings.Instance.AllMergedParameters)
                            {
                                // Matching is by display name, so a later merged parameter with
                                // the same name overwrites an earlier match.
                                if (_allDependencies[i].Name == merged.Name) // assuming the names are unque will not good though
                                {
                                    _allDependencies[i].Param.ID = merged.CurrentParameter.ID;
                                    _allDependencies[i].Units = merged.CurrentParameter.Units;
                                }
                            }
                        }
                    }
                }
                return _allDependencies;
            }
        }

        public ObservableCollection<ParameterViewModel> ExternalDependencies
        {
            get
            {
                // Every read reloads the dependencies and builds a new collection; on failure the
                // previous collection is returned and the next read tries again.
                try
                {
                    LoadExternalDependencies();
                    _externalDependenciesLoaded = true;
                }
                catch (Exception)
                {
                    _externalDependenciesLoaded = false;
                } 
                return _externalDependencies;
            }
            set
            {
                _externalDependencies = value;
            }
        }

        public ObservableCollection<ParameterViewModel> CurrentExternalDependencies
        {
            get
            {        
                if (!_externalDependenciesLoaded)
                {
                    //Attempt to load
                    return ExternalDependencies;
                }
                return _externalDependencies;
            }
        }

        /// <summary>
        /// Updates the external dependencies for the sensor/sonde.
        /// </summary>
        /// <returns></returns>
        public bool UpdateExternalDependencyValues()
        {
            // This always returns true; read failures are not reported here.
            bool result = true;
            for (int i = 0; i < this.AllDependencies.Count; i++)
            {
                if (!_allDependencies[i].IsExternalParameter)
                {
                    // The communicating flag is set around each single read, so other device
                    // traffic can run between the dependency reads.
                    GlobalSettings.Instance.CommunicatingWithConnectedDevice = true;
                    _allDependencies[i].LiveValue = GlobalSettings.Instance.HepiCom.GetParameterValue(_allDependencies[i].Param.ID);
                    _allDependencies[i].OnPropertyChanged("LiveValueString");
                    _allDependencies[i].OnPropertyChanged("LiveValue");
                    GlobalSettings.Instance.CommunicatingWithConnectedDevice = false;
                }
            }
            OnPropertyChanged("AllDependencies");
            return result;
        }

        public ObservableCollection<CalibrationHistoryViewModel> AllCalibrationHistory
        {
            get
            {
                FillCalibrationHistory();                
                return _calibrationHistory;
            }
        }

        private void FillCalibrationHistory()
        {
            // The history is filled only once; ResetCalibrationHistory sets it to null so the next
            // read fetches it again.
            if (_calibrationHistory == null)
            {
                _calibrationHistory = new ObservableCollection<CalibrationHistoryViewModel>();                
            }
            else
            {
                return;
            }

            // The busy cursor is set here and put back to the arrow at the end, so an exception in
            // between leaves the busy cursor showing.
            UIServices.SetBusyState();
            // only get the history that pertains to the sensors loaded from the sonde.
            // this is for the sonde
            if (_calibrations != null)
            {
                var x = (from c in CalibrationHistoryRepository.GetAllCalibrationHistory(this._sensor, _calibrations.ToList())
                         select new CalibrationHistoryViewModel(c)).ToList();
                _calibrationHistory = new ObservableCollection<CalibrationHistoryViewModel>(x);
            } 
            // else this is for a sensor
            else if (this.ID != 0)
            {
                var x = (from c in CalibrationHistoryRepository.GetAllCalibrationHistory(this._sensor, null)
                         select new CalibrationHistoryViewModel(c)).ToList();
                _calibrationHistory = new ObservableCollection<CalibrationHistoryViewModel>(x);                
            }
            // else this is the 'All Sensors' selection
            else
            {
                _calibrationHistory = new ObservableCollection<CalibrationHistoryViewModel>();                
                // this is for all the overview
                foreach (var sensor in GlobalSettings.Instance.SensorsList.AllSensors)
                {
                    foreach (var cal in sensor.AllCalibrationHistory)
                    {
                        _calibrationHistory.Add(cal);
                    }
                }                
            }
            GlobalSettings.Instance.MainWindow.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The sensor name width determines if the fixed width does not allow the text to be full displayed, then vary the 
        /// width of the name.
        /// </summary>
        public int SensorNameWidth
        {
            get
            {
                if (this.ID == 0)
                {
                    // The all-sensors entry, ID 0, gets a fixed width of 100; real sensors return
                    // 0.
                    return 100;
                }
                return 0;
            }
        }

        /// <summary>
        /// The calibration expiration date.
        /// </summary>
        public string CalibrationExpiration
        {
            get
            {
                if (IsInBootLoader)
                {
                    return String.Empty;
                }
                if (AllCalibrations != null && AllCalibrations.Count > 0)
                {
                    // Above 24 hours the value is shown in whole days; Convert rounds half to
                    // even, so 60 hours gives 2 days and 84 hours also gives 2 days.
                    if (_sensor.CalibrationHoursToNextCalibration > 24)
                    {
                        int days = (Convert.ToInt32(_sensor.CalibrationHoursToNextCalibration / 24));
                        if (days == 1)
                        {
                            return UIStrings.Overview_CalibrationExpires1Day;
                        }
                        return String.Format(UIStrings.Overview_CalibrationExpiresDays, days);
                    }
                    else if (_sensor.CalibrationHoursToNextCalibration > 0)
                    {
                        int hours = Convert.ToInt32(_sensor.CalibrationHoursToNextCalibration);
                        if (hours == 1)
                        {
                            return UIStrings.Overview_CalibrationExpires1Hour;
                        }
                        return String.Format(UIStrings.Overview_CalibrationExpiresHours, hours);
                    }
                    else
                    {
                        // When no hours are left, a zero calibration date means there has never
                        // been a calibration, which is shown as blank instead of expired.
                        if (Utility.IsZeroSecondsUTC(CalibrationDate))
                        {
                            return string.Empty;
                        }
                        else
                        {
                            return UIStrings.Overview_CalibrationExpired;
                        }
                    }
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Extended Depenedency rows height.  Will return zero is no dependencies in view.
        /// </summary>
        public GridLength ExtDepRowHeight
        {
            get
            {
                // The row is collapsed to zero height when there are no dependencies.
                if (this.AllDependencies.Count > 0)
                {
                    return GridLength.Auto;
                }
                else
                {
                    GridLength gridLength = new GridLength(0);
                    return gridLength;
                }
            }
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Called when a new calibration has been stored.  Should re-pull the calibration from
        /// the database.
        /// </summary>
        internal void NewCalibrationStored()
        {
            // This fills the history only when it was never loaded; history already cached is not
            // reloaded.
            if (_calibrationHistory == null)
            {
                FillCalibrationHistory();
            }
        }

       /// <summary>
        /// Returns a new SensorViewModel object that is a copy of this one.
       /// </summary>
       /// <returns></returns>
        public SensorViewModel NewSensorViewModel()
        {
            // The copy wraps the same Component and is always built with isSonde true, so it
            // fetches calibrations again and reads from the device.
            return new SensorViewModel(this._sensor);
        }

        /// <summary>
        /// Loads Extended Dependency.
        /// </summary>
        public bool LoadExternalDependencies()
        {
            bool result = false;
            List<ParameterViewModel> live = ExternalDependencyRepository.GetSystemExternalDependecies();
            
            Dictionary<ushort,ParameterViewModel> dict = new Dictionary<ushort, ParameterViewModel>();
            foreach (ParameterViewModel vm in live)
            {
                // Dictionary.Add throws on a duplicate parameter ID. The ExternalDependencies
                // getter catches that and marks the dependencies as not loaded.
                dict.Add(vm.Param.ID, vm);
            }

            _externalDependencies = new ObservableCollection<ParameterViewModel>();
            foreach (ParameterViewModel vm in AllDependencies)
            {
                // Only dependencies that have a live system value are kept, and each one is given
                // that value; while the system reports none (NaN), the value typed for it is kept.
                if (dict.ContainsKey(vm.Param.ID))
                {
                    if (!float.IsNaN(dict[vm.Param.ID].LiveValue))
                        vm.LiveValue = dict[vm.Param.ID].LiveValue;
                    _externalDependencies.Add(vm);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Resets the calibration history.
        /// </summary>
        public void ResetCalibrationHistory()
        {
            this._calibrationHistory = null;
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Saves the maintenance info for a single sonde
        /// </summary>
        private void SaveMaintenanceInfoToSonde()
        {
            DateTime singleDateTime = this.LastServiceDate;
            // Every setter for the service date or interval writes straight to the device through
            // this call, using the sensor name, the device address, the date and the interval in
            // seconds.
            GlobalSettings.Instance.HepiCom.SaveDateOfMaintenance(Name, this.DevAddress, singleDateTime, this.MaintenanceInterval);
        }

        /// <summary>
        /// Called to update the sensor view when the underlying sensor has been updated.
        /// </summary>
        void _sensor_StatusChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("AlertCountString");
            this.OnPropertyChanged("StatusImage");
            this.OnPropertyChanged("StatusTitle");
            this.OnPropertyChanged("DiagMessage");
            // refresh row heights (ie hide the diag msg rows, only show them if status is not good
            SensorsDisplayViewModel.UpdateRowHeightProperties();
        }
        #endregion
    }
}
