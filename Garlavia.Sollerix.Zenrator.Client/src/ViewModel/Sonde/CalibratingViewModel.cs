/*
 * Drives one sensor calibration as a WPF view model. The parent MainCalibrationWorkspaceViewModel
 * holds the calibration state and the current step; this class sends the device commands for each
 * step and exposes visibilities, enable flags and texts derived from that state for binding. Next
 * sends the entered standard for the step and moves to Stabilizing, a dispatcher timer polls live
 * values and asks the workspace to advance while stabilizing, Capture records the measured value
 * and moves to Saved, and Save stores the interval and calibration on the device. Every state
 * assignment on the workspace is followed by NextState, and UpdateUserInterface re-raises the
 * bound properties. Live readings come from two parameter groups, each set up on the device on
 * first use, and a ping goes out whenever no command has been sent for seven seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
 
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class CalibratingViewModel : WorkspaceViewModel
    {
        #region Private data

        /// <summary>
        /// Sensor being calibrated; its CurrentCalibration is captured once in the constructor, so
        /// later changes to the sensor's current calibration are not seen through _calibration.
        /// </summary>
        private SensorViewModel _sensor;
        private CalibrationViewModel _calibration;
        /// <summary>
        /// One blank result row per calibration step, numbered from 1; the bound CalibrationResults
        /// property returns the workspace's collection instead.
        /// </summary>
        private ObservableCollection<CalibrationStepData> _calibrationResults;
        /// <summary>
        /// Stays null when the sensor has no current calibration, so every use checks for null or
        /// goes through StopUpdatingParameterValues.
        /// </summary>
        private DispatcherTimer _updateParameterValuesTimer;
        private string _validateMessage = string.Empty;

        private Preferences _preferences;

        private bool _validationFailed;
        private bool _isExpanded;

        private RelayCommand _nextCmd;
        private RelayCommand _backCmd;
        private RelayCommand _captureCmd;
        private RelayCommand _saveCmd;
        private RelayCommand _loginCmd;
        private RelayCommand _cancelCmd;

        private Visibility _failureVisibility = Visibility.Hidden;
        private Visibility _successVisibility = Visibility.Hidden;
        private Visibility _finishedCalibratingVisibility = Visibility.Hidden;
        private Visibility _calibratingVisibility;
        private Visibility _externalVisibility = Visibility.Hidden;

        private ObservableCollection<ParameterViewModel> _secondaryParameters;
        private int _stabilizingPercent;

        private CornerRadius _progressBarCornerRadius = new CornerRadius(8, 0, 0, 8);

        private CalibrationDateTypeEnum _calibrationIntervalType;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first timer tick always pings; CommandSent moves it
        /// forward.
        /// </summary>
        private DateTime _pingSondeTime = new DateTime();
        /// <summary>
        /// Parameter IDs last sent to the slave group; an empty array means the group must be set
        /// up again on the next Stabilizing or default-state tick.
        /// </summary>
        private ushort[] parameterIDList = new ushort[] { };
        private ComboBoxUserViewModel _userComboVM;
        /// <summary>
        /// Standard value sent to the device for the current step; preset in the constructor only
        /// when the calibration accepts a single fixed input.
        /// </summary>
        private float _standard;
        /// <summary>
        /// Settings key that persists whether the instruction panel is expanded, stored as "1" or
        /// "0".
        /// </summary>
        private const string key = "CalInstructions";
               
        #endregion
        #region constructor
        public CalibratingViewModel(SensorViewModel sensor)
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            _sensor = sensor;
            _calibration = _sensor.CurrentCalibration;
            _calibrationResults = new ObservableCollection<CalibrationStepData>();

            if (_calibration != null)
            {
                // Equal minimum and maximum mean the standard is fixed, so it is preset here and
                // AllowStandardEntry stays false for the user.
                if (_calibration.InputMaximum == _calibration.InputMinimum)
                {
                    _standard = _calibration.InputMinimum;
                }

                for (int i = 0; i < _calibration.StepCount; i++)
                {
                    // Step numbers start at 1 to match CurrentStep; rows are read back with
                    // CurrentStep - 1.
                    CalibrationStepData data = new CalibrationStepData((byte)(i + 1), "", "");
                    _calibrationResults.Add(data);
                }


                // The timer period is the slave measurement interval in seconds plus 100 ms, e.g.
                // an interval of 2 gives a tick every 2.1 s.
                int interval = GlobalSettings.Instance.SlaveMeasurementInterval;
                // Bound to the dispatcher of the constructing thread, so Timer_UpdateData runs on
                // that thread and can touch bound properties directly.
                _updateParameterValuesTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, interval, 100), DispatcherPriority.Normal, Timer_UpdateData, Dispatcher.CurrentDispatcher);
                _updateParameterValuesTimer.Start();
            }

            // Reads CalibrationInterval from the sensor, so _sensor must already be set.
            _calibrationIntervalType = GetInitialIntervalType();

            if (SystemSettingsRepository.DoesKeyExist(key))
            {
                // Any non-zero stored value means expanded.
                int isExpanded = Convert.ToInt32(SystemSettingsRepository.GetKeyValue(key));
                _isExpanded = (isExpanded == 0) ? false : true;
            }
            else
            {
                // First run: store the collapsed default so later reads find the key.
                SystemSettingsRepository.SaveKeyValPair(key, "0");
            }

            _preferences = new Preferences();

            PromptOnExit = true;
            PromptOnTabChange = true;
        }
        #endregion

        #region public commands
        public ICommand LoginCmd
        {
            get
            {
                if (this._loginCmd == null)
                {
                    // Each command is created on first read and then reused, so bindings always
                    // see the same instance.
                    this._loginCmd = new RelayCommand(param => this.Login());
                }

                return this._loginCmd;
            }
        }
        public ICommand NextCmd
        {
            get
            {
                if (this._nextCmd == null)
                {
                    // Next is also the way out of the external-dependency screen;
                    // SendDeviceCalStepCmd handles that state without talking to the device.
                    this._nextCmd = new RelayCommand(param => this.SendDeviceCalStepCmd());
                }

                return this._nextCmd;
            }
        }

        public ICommand BackCmd
        {
            get
            {
                if (this._backCmd == null)
                {
                    this._backCmd = new RelayCommand(param => this.PrevScreen());
                }

                return this._backCmd;
            }
        }

        public ICommand CaptureCmd
        {
            get
            {
                if (this._captureCmd == null)
                {
                    this._captureCmd = new RelayCommand(param => this.CaptureData());
                }

                return this._captureCmd;
            }
        }  

        public ICommand SaveCmd
        {
            get
            {
                if (this._saveCmd == null)
                {
                    this._saveCmd = new RelayCommand(param => this.SaveCalibration());
                }

                return this._saveCmd;
            }
        }
        public ICommand CancelCmd
        {
            get
            {
                if (this._cancelCmd == null)
                {
                    // The toolbar cancel always asks for confirmation unless the calibration has
                    // already failed.
                    this._cancelCmd = new RelayCommand(param => this.CancelOperation(true));
                }

                return this._cancelCmd;
            }
        }

        #endregion

        #region events
        /// <summary>
        /// Raised by SetStep with the step number the user picked.
        /// </summary>
        public event EventHandler<StepClickedEventArg> StepChanged;
        #endregion

        #region Public functions

        /// <summary>
        /// Cancels the calibration and returns the workspace to the overview; a failed calibration
        /// is cancelled without the confirmation popup.
        /// </summary>
        public void CancelOperation(bool askToCancel)
        {
            if (ParentWorkSpace.CurrentState == CalibratingState.Failed)
            {
                askToCancel = false;
            }

            if (CancelCalibration(askToCancel))
            {
                // Checked before the state is overwritten, so CanceledStabilization records
                // whether the user abandoned a stabilization in progress.
                if (ParentWorkSpace.CurrentState == CalibratingState.Stabilizing)
                {
                    CanceledStabilization = true;
                }

                // Setting Overview and then calling NextState lets the workspace act on the
                // overview state as it does for any other transition.
                ParentWorkSpace.CurrentState = CalibratingState.Overview;
                ParentWorkSpace.NextState();
            }
        }

        #endregion

        #region Public properties
        public ObservableCollection<ParameterViewModel> AllExternalDependencies
        {
            get
            {
                return Sensor.ExternalDependencies;
            }
        }

        /// <summary>
        /// With a current calibration the title carries sensor name, calibration name and
        /// Auto/Manual mode; the UI string supplies the {0} slot for the sensor name.
        /// </summary>
        public string Title
        {
            get
            {
                if (_sensor.CurrentCalibration != null)
                {
                    return string.Format(UIStrings.Calibration_SensorCalibration.ToUpper() + " - {1} - {2}", _sensor.Name.ToUpper(), _sensor.CurrentCalibration.Name, AutoCalibrationModeString);  //"{0} CALIBRATION - {1} - {2}"
                }
                else
                {
                    return string.Format(UIStrings.Calibration_SensorCalibration.ToUpper(), _sensor.Name.ToUpper()); //"{0} CALIBRATION"
                }
            }
        }

        public ObservableCollection<CalibrationStepData> CalibrationResults
        {
            get
            {
                // Reads the workspace's collection, so the parent must be assigned before bindings
                // are evaluated.
                return ParentWorkSpace.CalibrationResults; 
            }
        }

        public bool CanceledStabilization { get; set; }

        public bool AllowStandardEntry
        {
            get
            {
                // Standard entry is open only on the standard screen and only when the calibration
                // accepts a range of inputs.
                if ((ParentWorkSpace.CurrentState == CalibratingState.Standard) && (_calibration.InputMaximum != _calibration.InputMinimum))
                {
                    return true;
                }
                return false;
            }
        }

        public bool EnableNextButton
        {
            get
            {
                // On the standard screen Next is enabled only for a valid standard; reading this
                // property also runs DataValid, which refreshes the validation message.
                return (ParentWorkSpace.CurrentState == CalibratingState.ExternalDependency) ||
                        ((ParentWorkSpace.CurrentState == CalibratingState.Standard) && DataValid());
            }
        }

        /// <summary>
        /// Cached after the first read, so a change to the stored AutoCalibrating setting is not
        /// seen until a new view model is created.
        /// </summary>
        private bool? _isAutoCalibrationMode = null;
        public bool AutoCalibrationMode
        {
            get
            {
                if (!_isAutoCalibrationMode.HasValue)
                {
                    if (SettingExists("AutoCalibrating"))
                    {
                        string boolAsString = GetSettingFromDB("AutoCalibrating");
                        // bool.Parse throws on any text other than true/false in either case,
                        // which would surface from the property getter.
                        bool retVal = bool.Parse(boolAsString);
                        _isAutoCalibrationMode = retVal;
                    }
                    else
                    {
                        _isAutoCalibrationMode = false;
                    }
                }

                return _isAutoCalibrationMode.Value;
            }
        }

        public string AutoCalibrationModeString
        {
            get
            {
                return AutoCalibrationMode ? UIStrings.ViewOptionsPopup_Auto: UIStrings.ViewOptionsPopup_Manual;
            }
        }


        public bool EnableSaveButton
        {
            get
            {
                return CanExecuteSave();
            }
        }

        public bool EnableBackButton
        {
            get
            {
                // Back is offered only from the standard, stable and saved screens.
                return ((ParentWorkSpace.CurrentState == CalibratingState.Standard) ||
                    (ParentWorkSpace.CurrentState == CalibratingState.Stable) ||
                     (ParentWorkSpace.CurrentState == CalibratingState.Saved));
            }
        }

        public bool IsStabilizing
        {
            get
            {
                return (ParentWorkSpace.CurrentState == CalibratingState.Stabilizing);
            }
        }

        public bool IsStable
        {
            get
            {
                return (ParentWorkSpace.CurrentState == CalibratingState.Stable);
            }
        }


        public SensorViewModel Sensor
        {
            get
            {
                return _sensor;
            }
        }

        public int NumberOfSteps
        {
            get
            {
                if (_calibration != null)
                {
                    return _calibration.StepCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        public byte CurrentStep
        {
            get
            {
                // The workspace owns the step; this is 1-based, as the CurrentStep - 1 indexing
                // throughout shows.
                return ParentWorkSpace.CurrentStep.Step;
            }
        }

        public void MoveToStep(byte step)
        {
            // Skips the workspace call when the requested step is already current.
            if (CurrentStep != step)
            {
                ParentWorkSpace.SetCalibrationStep(step);
            }
        }

        public string StepName
        {
            get
            {
                // The Count check keeps the 1-based step inside the Steps list; otherwise an empty
                // name is shown.
                if (_calibration != null && _calibration.Steps != null && CurrentStep <= _calibration.Steps.Count)
                {
                    return _calibration.Steps[CurrentStep - 1].Description;
                }
                else
                {
                    return "";
                }
            }
        }

        public string StepInstruction
        {
            get
            {
                if (_calibration != null && _calibration.Steps != null && CurrentStep <= _calibration.Steps.Count)
                {
                    return _calibration.Steps[CurrentStep - 1].Instruction;
                }
                else
                {
                    return "";
                }
            }
        }

        public string StepDescription
        {
            get
            {
                if (_calibration != null && _calibration.Steps != null && CurrentStep <= _calibration.Steps.Count)
                {
                    // Shows the name of the step's first input, and nothing when the step has no
                    // inputs.
                    if (_calibration.Steps[CurrentStep - 1].InputCount > 0 && _calibration.Steps[CurrentStep - 1].Inputs != null)
                    {
                        return _calibration.Steps[CurrentStep - 1].Inputs[0].Name;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        public bool ExpandInstructions
        {
            get
            {

                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                // Each toggle is written to the settings store at once, so the next calibration
                // screen opens in the same layout.
                SystemSettingsRepository.SaveKeyValPair(key, (_isExpanded ? "1" : "0"));
            }
        }

        public string Comments { get; set; }

        public Visibility FailureVisibility
        {
            get
            {
                return _failureVisibility;
            }
            set
            {
                _failureVisibility = value;
                OnPropertyChanged("FailureVisibility");
            }
        }

        public Visibility SuccessVisibility
        {
            get
            {
                return _successVisibility;
            }
            set
            {
                _successVisibility = value;
                OnPropertyChanged("SuccessVisibility");
            }
        }

        public Visibility FinishedCalibratingVisibility
        {
            get
            {
                return _finishedCalibratingVisibility;
            }
            set
            {
                _finishedCalibratingVisibility = value;
                OnPropertyChanged("FinishedCalibratingVisibility");
            }
        }

        public Visibility CalibratingVisibility
        {
            get
            {
                return _calibratingVisibility;
            }
            set
            {
                _calibratingVisibility = value;
                OnPropertyChanged("CalibratingVisibility");
            }
        }
        /// <summary>
        /// Visibility follows the workspace state; the setter only stores the value and raises the
        /// notification, so bindings re-read the state-derived value.
        /// </summary>
        public Visibility ExternalDependencyVisibility
        {
            get
            {
                if (ParentWorkSpace.CurrentState == CalibratingState.ExternalDependency)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Hidden;
                }
            }
            set
            {
                _externalVisibility = value;
                OnPropertyChanged("ExternalDependencyVisibility");
            }
        }

        public Visibility OverviewVisibility
        {
            get
            {
                // The overview panel stays visible on the standard screen as well.
                if (ParentWorkSpace.CurrentState == CalibratingState.Overview || ParentWorkSpace.CurrentState == CalibratingState.Standard)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Hidden;
                }
            }
        }

        public Visibility StabilizingVisibility
        {
            get
            {
                if (ParentWorkSpace.CurrentState == CalibratingState.Stabilizing)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Hidden;
                }
            }
        }

        public Visibility StableVisibility
        {
            get
            {
                if (ParentWorkSpace.CurrentState == CalibratingState.Stable)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Hidden;
                }
            }
        }

        public CalibrationViewModel Calibration
        {
            get
            {
                return _calibration;
            }
            set
            {
                _calibration = value;
            }
        }

        public string NextCalibrationString
        {
            get
            {
                return string.Format("{0} {1}", UIStrings.Calibration_NextCalibration, NextCalibrationDate);
            }
        }

        public string StandardHeader
        {
            get
            {
                // Both column headers dereference PrimaryParameter, which needs a non-null
                // _calibration.
                return string.Format("{0} ({1})", UIStrings.Calibration_Standard, PrimaryParameter.Units);
            }
        }

        public string MeasuredHeader
        {
            get
            {
                return string.Format("{0} ({1})", UIStrings.Calibration_Measured, PrimaryParameter.Units);
            }
        }     

        public ParameterViewModel PrimaryParameter
        {
            get
            {
                return _calibration.PrimaryParameter;
            }
        }

        public ObservableCollection<ParameterViewModel> SecondaryParameters
        {
            get
            {              
                // Re-read from the calibration on every get, so the field always mirrors the
                // current calibration's list.
                _secondaryParameters = _calibration.SecondaryParameters;
                return _secondaryParameters;
            }
        }

        // gets all parameters
        public ObservableCollection<ParameterViewModel> DependentParameters
        {
            get
            {
                return _sensor.Parameters.AllParameters;
            }
        }

        public int StabilizingPercent
        {
            get
            {
                return _stabilizingPercent;
            }
            set
            {
                _stabilizingPercent = value;
                OnPropertyChanged("StabilizingPercent");
            }
        }

        public DateTime NextCalibrationDate
        {
            get
            {
                // Computed from the current clock on each read, e.g. an interval of 86400 s gives
                // this time tomorrow.
                return DateTime.Now.AddSeconds(CalibrationInterval);
            }

        }

        public uint CalibrationInterval
        {
            get
            {
                return _sensor.CalibrationInterval;
            }
            set
            {
                // Written straight to the sensor, which SaveCalibration later sends to the device.
                _sensor.CalibrationInterval = value;

                OnPropertyChanged("NextCalibrationDate");
                OnPropertyChanged("NextCalibrationString");
            }
        }

        /// <summary>
        /// Interval in the unit chosen by CalibrationIntervalType, truncated toward zero: 129600 s
        /// reads as 36 in Hours and as 1 in Days.
        /// </summary>
        public int CalibrationIntervalConverted
        {
            get
            {
                TimeSpan calIVal = TimeSpan.FromSeconds(CalibrationInterval);
                // A zero interval is replaced by 90 days (7,776,000 s) and written back to the
                // sensor, so merely reading this property can change the stored interval.
                if (CalibrationInterval == 0)
                {
                    calIVal = TimeSpan.FromDays(90);
                    CalibrationInterval = (uint)calIVal.TotalSeconds;
                }

                switch (CalibrationIntervalType)
                {
                    case CalibrationDateTypeEnum.Hours:
                        return (int)calIVal.TotalHours;
                    default:
                        return (int)calIVal.TotalDays;
                }
            }
            set
            {
                TimeSpan calIVal;

                switch (CalibrationIntervalType)
                {
                    case CalibrationDateTypeEnum.Hours:
                        // Converts the entered count back to seconds in the current unit, e.g. 36
                        // in Hours becomes 129600 s.
                        calIVal = TimeSpan.FromHours(value);
                        break;
                    default:
                        calIVal = TimeSpan.FromDays(value);
                        break;
                }

                CalibrationInterval = (uint)calIVal.TotalSeconds;

                OnPropertyChanged("NextCalibrationDate");
                OnPropertyChanged("NextCalibrationString");
            }
        }

        public CalibrationDateTypeEnum CalibrationIntervalType
        {
            get
            {
                return _calibrationIntervalType;
            }
            set
            {
                // Must be read before the type changes: the number shown under the old unit is
                // kept and reinterpreted in the new unit, so 90 days becomes 90 hours (324000 s)
                // when switching to Hours.
                int calIVal = CalibrationIntervalConverted;

                _calibrationIntervalType = value;

                TimeSpan timeVal;

                switch (_calibrationIntervalType)
                {
                    case CalibrationDateTypeEnum.Hours:
                        timeVal = TimeSpan.FromHours(calIVal);
                        break;
                    default:
                        timeVal = TimeSpan.FromDays(calIVal);
                        break;
                }

                CalibrationInterval = (uint)timeVal.TotalSeconds;

                OnPropertyChanged("NextCalibrationDate");
                OnPropertyChanged("NextCalibrationString");
            }
        }

        public int CalibrationIntervalTypeInt
        {
            get
            {
                return (int)CalibrationIntervalType;
            }
            set
            {
                // Any integer is cast to the enum; values other than Hours fall into the Days
                // branches of the conversions.
                CalibrationIntervalType = (CalibrationDateTypeEnum)value;
                OnPropertyChanged("NextCalibrationDate");
            }
        }

        public ComboBoxUserViewModel UserComboVM
        {
            get
            {
                if (_userComboVM == null)
                {
                    _userComboVM = new ComboBoxUserViewModel();
                }

                return _userComboVM;
            }
        }

        public CornerRadius ProgressBarCornerRadius
        {
            get
            {
                return _progressBarCornerRadius;
            }
            set
            {
                _progressBarCornerRadius = value;
                OnPropertyChanged("ProgressBarCornerRadius");
            }
        }

        public string StandardTxt
        {
            get
            {
                return Standard.ToString(CultureInfo.CurrentCulture);
            }
            set
            {
                float result;
                // AllowDecimalPoint alone rejects signs, thousands separators and surrounding
                // spaces, so text such as "-1.5" or "1,000" leaves Standard unchanged.
                if (float.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out result))
                {
                    Standard = result;
                }
            }
        }

        public float Standard
        {
            get
            {
                return _standard;
            }
            set
            {
                // Only a real change revalidates and notifies, which keeps the text box from being
                // rewritten while the user types an equal value.
                if (_standard != value)
                {
                    _standard = value;

                    // Called for its side effects: it refreshes the validation message and flag;
                    // the result is read later through EnableNextButton.
                    DataValid();

                    OnPropertyChanged("Standard");
                    OnPropertyChanged("StandardTxt");
                }
            }
        }

        public string FailureString
        {
            get
            {
                if (ParentWorkSpace.CurrentState == CalibratingState.Failed)
                {
                    // After a failure a range error on the primary parameter asks for a restart;
                    // any other failure shows the error text stored by the workspace.
                    if (ParameterRangeError())
                    {
                        return UIStrings.Calibration_FailureRestartStatement;
                    }
                    else
                    {
                        return ParentWorkSpace.LastCalibrationError;
                    }
                }
                // Outside the failed state the text is the could-not-stabilize message for the
                // primary parameter.
                return string.Format(UIStrings.Calibration_ReadingCouldNotStabilize, PrimaryParameter.Name);
            }
        }

        public Visibility LoginVisibility
        {
            get
            {
                if (CanChange)
                {
                    return System.Windows.Visibility.Hidden;
                }
                else
                {
                    return System.Windows.Visibility.Visible;

                }
            }
        }

        public bool CanChange
        {
            get
            {
                // Interval fields are editable only when the calibration-intervals feature needs
                // no further login.
                return !UserLogin.NeedsLogin(ProtectedFeatureEnum.CalibrationIntervals);
            }
        }

        /// <summary>
        /// Validates the standard against the current step's input range, stores the message and
        /// flag, and notifies the bound message properties; it returns true when the value is in
        /// range.
        /// </summary>
        public bool DataValid()
        {
            _validateMessage = string.Empty;
            _validationFailed = false;

            float tmp;
            if ((float.TryParse(Standard.ToString(), out tmp)) && !StandardInRange())
            {
                // Example: a step with inputs 0 to 100 and a standard of 150 appends the
                // standard-range text followed by "0 - 100".
                _validateMessage += UIStrings.ValidationFeedback_Standard + ParentWorkSpace.CurrentStep.InputMinimum.ToString(CultureInfo.CurrentCulture) + " - " + ParentWorkSpace.CurrentStep.InputMaximum.ToString(CultureInfo.CurrentCulture);
                _validationFailed = true;
            }

            OnPropertyChanged("ValidateMessage");
            OnPropertyChanged("ShowValidationText");

            return (!_validationFailed);
        }

        public bool ValidationFailed
        {
            get
            {
                return _validationFailed;
            }
        }

        public Visibility ShowValidationText
        {
            get
            {
                // Always hidden, whatever DataValid or CanExecuteSave decide.
                return System.Windows.Visibility.Hidden;
            }
        }

        public string ValidateMessage
        {
            get
            {
                return _validateMessage;
            }
        }

        public MainCalibrationWorkspaceViewModel ParentWorkSpace
        {
            get
            {
                // Explicit cast of the parent view model, so a parent of another type throws here
                // and almost every property of this class depends on it.
                return (MainCalibrationWorkspaceViewModel)this.ParentVM;
            }
        }
        #endregion

        #region state machine methods and logic

        protected override void OnDispose()
        {
            // Stops polling before the base disposal, so no tick reaches the device after this
            // view model is gone.
            StopUpdatingParameterValues();
            base.OnDispose();
        }

        /// <summary>
        /// Returns true when the calibration was cancelled, either without asking or after the user
        /// confirmed.
        /// </summary>
        public bool CancelCalibration(bool askToCancel)
        {
            bool? popUpResult = true;
            
            if (askToCancel)
            {
                popUpResult = MainWindowViewModel.ShowBlockingPopupMessage(50000L, ExceptionTypes.confirm, UIStrings.Stop_Calibration_Question);
            }

            if (popUpResult.Value)
            {
                // Polling stops before the device cancel so a tick cannot send commands meanwhile.
                if (_updateParameterValuesTimer != null) _updateParameterValuesTimer.Stop();
                try
                {
                    Logger.Info("Calibration Canceled");
                    GlobalSettings.Instance.Calibrating = false;
                    // A failing device cancel is only logged; the method still reports success and
                    // the caller still moves to the overview.
                    GlobalSettings.Instance.HepiCom.CancelCalibration(_sensor.Sensor, _calibration.CalNumber);
                }
                catch (Exception e)
                {
                    Logger.Debug(string.Format("Unable To cancel calibration check. \nException: {0}", e.StackTrace));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises change notifications for every state-derived property, since their getters
        /// compute from the workspace state and have no setters that would notify, then refreshes
        /// each result row.
        /// </summary>
        public void UpdateUserInterface()
        {
            OnPropertyChanged("OverviewVisibility");
            OnPropertyChanged("StabilizingVisibility");
            OnPropertyChanged("StableVisibility");
            OnPropertyChanged("AllowStandardEntry");
            OnPropertyChanged("IsStabilizing");
            OnPropertyChanged("IsStable");
            OnPropertyChanged("CalibrationResults");
            OnPropertyChanged("SuccessVisibility");
            OnPropertyChanged("ExternalDependencyVisibility");
            OnPropertyChanged("EnableNextButton");
            OnPropertyChanged("EnableBackButton");
            OnPropertyChanged("EnableSaveButton");
            OnPropertyChanged("Standard");
            OnPropertyChanged("StepName");
            OnPropertyChanged("StepInstruction");
            OnPropertyChanged("StepDescription");
            OnPropertyChanged("FailureString");
            UpdateCalibrationResults();
        }

        public void UpdateCalibrationResults()
        {
            foreach (CalibrationStepData data in CalibrationResults)
            {
                data.UpdateInterface();
            }
        }
        public void SetStep(byte step)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            EventHandler<StepClickedEventArg> handler = StepChanged;
            if (handler != null)
            {
                handler(this, new StepClickedEventArg(step));
            }
        }

        /// <summary>
        /// Records the live primary reading as the measured value for the current step and moves to
        /// Saved; in manual mode it first asks the device for the step's progress code.
        /// </summary>
        public void CaptureData()
        {
            try
            {
                // Stays 0 in automatic mode, so the failure branch below can only trigger in
                // manual mode.
                byte StepProgress = 0;
                if (_preferences.IsManualCalChecked == true)
                {
                    GlobalSettings.Instance.HepiCom.SetManualCalibrationMode(_sensor.Sensor);
                    GlobalSettings.Instance.HepiCom.GetCalStepProgress(_sensor.Sensor, Calibration.CalNumber, CurrentStep, ref StepProgress);
                }

                // Stored before the progress check, so a failed step still shows what was
                // measured.
                CalibrationResults[CurrentStep - 1].Measured = PrimaryParameter.LiveValue.ToString();
                if (StepProgress > 0)
                {
                    // A non-zero progress value is a device diagnostic code; its text becomes the
                    // workspace error and the calibration fails.
                    GlobalSettings.Instance.Calibrating = false;
                    ParentWorkSpace.LastCalibrationError = UIStrings.GetDiagCodeString(StepProgress);
                    ParentWorkSpace.CurrentState = CalibratingState.Failed;
                    ParentWorkSpace.NextState();
                    return;
                }

                // Waits one measurement interval plus a second before reading the sonde group,
                // e.g. an interval of 2 blocks this thread for 3000 ms.
                int interval = (GlobalSettings.Instance.SlaveMeasurementInterval + 1) * 1000;
                System.Threading.Thread.Sleep(interval);
                GetSecondaryGroupDirectData();
                GlobalSettings.Instance.Calibrating = false;

                FinishedCalibratingVisibility = System.Windows.Visibility.Visible;
                CalibratingVisibility = System.Windows.Visibility.Hidden;
                SuccessVisibility = System.Windows.Visibility.Visible;
                FailureVisibility = System.Windows.Visibility.Hidden;

                ParentWorkSpace.CurrentState = CalibratingState.Saved; // moves to finished state
                ParentWorkSpace.NextState();

                OnPropertyChanged("CalibrationResults");
            }
            catch (Exception ex)
            {
                // Any exception leaves the state unchanged and is only logged.
                Logger.Debug(string.Format("Exception: {0}", ex.StackTrace));
            }
        }


        public bool ParameterRangeError()
        {
            // True when the primary parameter's status carries the range-error value;
            // FailureString uses it to choose the restart message.
            return ParameterStatusValues.CompareValues(PrimaryParameter.Param.Status, ParameterStatusValues.RangeError);
        }


        public bool StandardInRange()
        {
            // NaN fails the check explicitly; both bounds come from the workspace's current step
            // and are inclusive.
            return (!float.IsNaN(Standard) && (Standard >= this.ParentWorkSpace.CurrentStep.InputMinimum && Standard <= this.ParentWorkSpace.CurrentStep.InputMaximum));
        }
        # endregion

        #region private methods
        private void SendDeviceCalStepCmd()
        {
            try
            {
                // From the external-dependency screen Next only moves to the standard screen; no
                // device command is sent.
                if (ParentWorkSpace.CurrentState == CalibratingState.ExternalDependency)
                {
                    ParentWorkSpace.CurrentState = CalibratingState.Standard;
                    ParentWorkSpace.NextState();
                    return;
                }

                Logger.Info(string.Format("Sending Device Calibration Command (0x84). Device Address={0}, Component Number={1}, Calibration Number={2}, Step={3}, Input={4}",
                  _sensor.Sensor.DeviceAddress, _sensor.Sensor.ComponentNumber, _calibration.CalNumber, CurrentStep, Standard));

                // Sends the standard for the current 1-based step; any status other than no-error
                // moves the workspace to Failed.
                HEPI_ErrorCodesEnum status = GlobalSettings.Instance.HepiCom.DeviceCalibrationStep(_sensor.Sensor, _calibration.CalNumber, CurrentStep, Standard);

                if (status != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    ParentWorkSpace.CurrentState = CalibratingState.Failed;
                    ParentWorkSpace.NextState();                   
                    return;
                }

                // Only after the device accepts the step is the standard written into that step's
                // result row.
                CalibrationResults[CurrentStep - 1].Standard = Standard.ToString(CultureInfo.CurrentCulture);
                CalibrationResults[CurrentStep - 1].UpdateInterface();                
                ParentWorkSpace.CurrentState = CalibratingState.Stabilizing;
                ParentWorkSpace.NextState();
            }
            catch (Exception ex)
            {
                Logger.Debug(string.Format("Exception: {0}", ex.StackTrace));

                // With no current device, polling stops and the application restarts from its
                // start screen; otherwise the error is shown on the main window's dispatcher and
                // the calibration is cancelled without a prompt.
                if (GlobalSettings.Instance.IsCurrentDevice == false)
                {
                    StopUpdatingParameterValues();
                    GlobalSettings.Instance.MasterViewModel.RestartFromStartScreen();
                }
                else
                {
                    GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.Calibration_CalibrationFailed, ex.Message);
                    }));

                    CancelOperation(false);
                }
            }
        }

        // shows the user the standard screen on the calibration heading
        public void ShowStandardEntryScreen()
        {
            // Raises the global Calibrating flag; CaptureData, SaveCalibration and
            // CancelCalibration clear it again.
            GlobalSettings.Instance.Calibrating = true;

            FinishedCalibratingVisibility = System.Windows.Visibility.Hidden;
            CalibratingVisibility = System.Windows.Visibility.Visible;
            SuccessVisibility = System.Windows.Visibility.Hidden;
            FailureVisibility = System.Windows.Visibility.Hidden;
            OnPropertyChanged("Standard");
            UpdateUserInterface();

        }

        public void ShowSaveCalibrationScreen()
        {
            GlobalSettings.Instance.Calibrating = false;

            FinishedCalibratingVisibility = System.Windows.Visibility.Visible;
            CalibratingVisibility = System.Windows.Visibility.Hidden;
            SuccessVisibility = System.Windows.Visibility.Visible;
            FailureVisibility = System.Windows.Visibility.Hidden;
            ExternalDependencyVisibility = System.Windows.Visibility.Hidden;
            UpdateUserInterface();
        }

        // displays the result of the stabilization combination
        public void ShowStabilizedScreen()
        {
            // Copies the standard into the step's row once the reading has stabilized.
            CalibrationResults[CurrentStep - 1].Standard = Standard.ToString(CultureInfo.CurrentCulture);

            FinishedCalibratingVisibility = System.Windows.Visibility.Hidden;
            CalibratingVisibility = System.Windows.Visibility.Visible;
            SuccessVisibility = System.Windows.Visibility.Hidden;
            FailureVisibility = System.Windows.Visibility.Hidden;
            ExternalDependencyVisibility = System.Windows.Visibility.Hidden;
            UpdateUserInterface();
        }

        public void ShowExternalDependenciesScreen()
        {
            FinishedCalibratingVisibility = System.Windows.Visibility.Hidden;
            CalibratingVisibility = System.Windows.Visibility.Hidden;
            SuccessVisibility = System.Windows.Visibility.Hidden;
            FailureVisibility = System.Windows.Visibility.Hidden;
            ExternalDependencyVisibility = System.Windows.Visibility.Visible;
            UpdateUserInterface();
        }

        /// <summary>
        /// Sets only the four panel visibilities; it does not call UpdateUserInterface, so
        /// state-derived properties refresh only on the next notification.
        /// </summary>
        public void CalibrationFailed()
        {
            SuccessVisibility = System.Windows.Visibility.Hidden;
            FailureVisibility = System.Windows.Visibility.Visible;
            CalibratingVisibility = System.Windows.Visibility.Hidden;
            FinishedCalibratingVisibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Save is allowed in Finished only while the primary live value is a number, and always in
        /// Stable; as a side effect it rewrites the validation message and notifies the bound
        /// properties.
        /// </summary>
        private bool CanExecuteSave()
        {
            bool rv;
            if (ParentWorkSpace.CurrentState == CalibratingState.Finished)
            {
                if (!double.IsNaN(PrimaryParameter.LiveValue))
                {
                    _validateMessage = string.Empty;
                    _validationFailed = false;
                    rv = true;
                }
                else
                {
                    _validateMessage = UIStrings.ValidationFeedback_NaN;
                    _validationFailed = true;
                    rv = false;
                }
            }
            else if (ParentWorkSpace.CurrentState == CalibratingState.Stable)
            {
                _validateMessage = string.Empty;
                _validationFailed = false;
                rv = true;
            }
            else
            {
                // In every other state the previous validation message is left as it was.
                rv = false;
            }

            OnPropertyChanged("SuccessVisibility");
            OnPropertyChanged("ValidateMessage");
            OnPropertyChanged("ShowValidationText");

            return rv;
        }

        private void SaveCalibration()
        {
            try
            {

                // The busy cursor set here is put back to the arrow in the finally block, whether
                // saving succeeded or not.
                UIServices.SetBusyState();
                GlobalSettings.Instance.Calibrating = false;

                Logger.Info(string.Format("Sending Device Calibration Store Command (0x86). Device Address={0}, Component Number={1}, Calibration Number={2}",
                    _sensor.Sensor.DeviceAddress, _sensor.Sensor.ComponentNumber, _calibration.CalNumber));
                Logger.Info(string.Format("UserID={0}", GlobalSettings.Instance.CurrentUser));
                Logger.Info(string.Format("Comments={0}", Comments));

                // The interval is stored before the calibration itself, both under the same
                // calibration number.
                GlobalSettings.Instance.HepiCom.SaveCalibrationInterval(_sensor.Sensor, _calibration.CalNumber, CalibrationInterval);
                GlobalSettings.Instance.HepiCom.SaveCalibration(_sensor.Sensor, _calibration.CalNumber, GlobalSettings.Instance.CurrentUser, Comments, false);
                _sensor.NewCalibrationStored();

                // Previous inputs are updated only when there is one result row per step; rows
                // whose standard text does not parse keep their old value.
                if (_calibration.StepCount == CalibrationResults.Count)
                {
                    for (int i = 0; i < _calibration.StepCount; i++)
                    {
                        float standard = 0;
                        if (i < _calibration.PreviousInputs.Count && i < CalibrationResults.Count)
                        {
                            if (float.TryParse(CalibrationResults[i].Standard, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out standard))
                            {
                                _calibration.PreviousInputs[i] = standard;
                            }
                        }
                    }
                }
                GlobalSettings.Instance.MinimizeCommunicationToDevice = false;

                // After a successful save the workspace returns to the overview; on an exception
                // the state stays where it was.
                ParentWorkSpace.CurrentState = CalibratingState.Overview;
                ParentWorkSpace.NextState();
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Error Saving Calibration. \nException: {0}", e.StackTrace));
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.Calibration_CalibrationFailed, e.Message);
            }
            finally
            {
                GlobalSettings.Instance.MainWindow.Cursor = Cursors.Arrow;
            }
        }

        private void PrevScreen()
        {
            // The workspace chooses the previous state; this view then re-raises all its bindings.
            ParentWorkSpace.PreviousState();
            UpdateUserInterface();
        }

        private void Login()
        {
            UserLogin.Login(false);
            // Both properties depend on the login state, which UserLogin.Login may have changed.
            OnPropertyChanged("LoginVisibility");
            OnPropertyChanged("CanChange");
        }

        private CalibrationDateTypeEnum GetInitialIntervalType()
        {
            CalibrationDateTypeEnum retVal;
            TimeSpan timeVal = TimeSpan.FromSeconds(CalibrationInterval);
            // Intervals under a day open in hours and everything else in days: 43200 s (12 h)
            // gives Hours, 86400 s gives Days, and 0 gives Days.
            if ((timeVal.TotalHours < 24) && timeVal.TotalHours != 0)
            {
                retVal = CalibrationDateTypeEnum.Hours;
            }
            else
            {
                retVal = CalibrationDateTypeEnum.Days;
            }
            return retVal;
        }

        /// <summary>
        /// Runs on every timer tick; what it polls depends on the workspace state, and exceptions
        /// are logged as warnings so the timer keeps running.
        /// </summary>
        private void Timer_UpdateData(object sender, EventArgs a)
        {
            try
            {
                if ((ParentWorkSpace.CurrentState == CalibratingState.Stabilizing))
                {
                    // The slave group is set up before the first stability check and again
                    // whenever ResetSondeGroupList has emptied the list.
                    if (parameterIDList.Length == 0)
                    {
                        SetupParamIDGroup();
                    }

                    // every X seconds, see if its stabilized
                    ParentWorkSpace.NextState();
                }
                else if ((ParentWorkSpace.CurrentState == CalibratingState.Stable))
                {
                    // In Stable, values are polled only in manual calibration mode.
                    if (_preferences.IsManualCalChecked == true)
                    {
                        UpdateValues();
                    }
                }
                else if ((ParentWorkSpace.CurrentState == CalibratingState.Finished))
                {
                    UpdateValues();
                }
                else if ((ParentWorkSpace.CurrentState == CalibratingState.Failed) || (ParentWorkSpace.CurrentState == CalibratingState.Overview))
                {
                    // do nothing    
                }
                else
                {
                    // Every other state, such as Standard or ExternalDependency, ensures the slave
                    // group and polls values.
                    if (parameterIDList.Length == 0)
                    {
                        SetupParamIDGroup();
                    }
                    UpdateValues();
                }

                // CommandSent pushes this deadline 7 s ahead after every command, so with a 2.1 s
                // tick and regular polling the ping fires only in states that send nothing, such
                // as Failed or Overview.
                if (_pingSondeTime < DateTime.Now)
                {
                    GlobalSettings.Instance.HepiCom.PingSonde(GlobalSettings.Instance.HepiCom.USBPort, 0);
                    CommandSent();
                }
            }
            catch (Exception e)
            {
                GlobalSettings.Instance.LoggingLogger.Warn("Exception caught:-->" + e.Message + "\n" + e.StackTrace);
            }
        }

        public void CommandSent()
        {
            // Every device exchange calls this to postpone the keep-alive ping by 7 s.
            _pingSondeTime = DateTime.Now.AddSeconds(7);
        }

        /// <summary>
        /// Sends the slave the group laid out as primary, secondaries, then dependencies, e.g. 2
        /// secondaries and 3 dependencies give 6 IDs: primary at 0, secondaries at 1-2,
        /// dependencies at 3-5.
        /// </summary>
        private void SetupParamIDGroup()
        {
            if (PrimaryParameter != null)
            {
                int i = 0;
                parameterIDList = new ushort[SecondaryParameters.Count + 1 + Sensor.AllDependencies.Count];

                parameterIDList[i] = PrimaryParameter.ID;
                if (SecondaryParameters != null)
                {
                    foreach (ParameterViewModel pvm in SecondaryParameters)
                    {
                        i++;
                        parameterIDList[i] = pvm.ID;
                    }
                }

                if (Sensor.AllDependencies != null)
                {
                    foreach (ParameterViewModel pvm in Sensor.AllDependencies)
                    {
                        i++;
                        parameterIDList[i] = pvm.ID;
                    }
                }

                GlobalSettings.Instance.HepiCom.SetupParamIDGroupOnSlave(parameterIDList);
                CommandSent();
            }
        }
        /// <summary>
        /// On the standard screen everything is read from the slave; while stabilizing, stable or
        /// finished the primary and secondaries come from the sonde group and only dependencies
        /// from the slave.
        /// </summary>
        public void UpdateValues()
        {
            if (ParentWorkSpace.CurrentState == CalibratingState.Standard)
            {
                GetDependentGroupForSystemData(true);
            }
            if (ParentWorkSpace.CurrentState == CalibratingState.Stabilizing ||
                ParentWorkSpace.CurrentState == CalibratingState.Stable ||
                ParentWorkSpace.CurrentState == CalibratingState.Finished)
            {
                GetSecondaryGroupDirectData();
                GetDependentGroupForSystemData(false);
            }

            CommandSent();
        }

        public void ResetSondeGroupList()
        {
            // An empty list makes the next Stabilizing or default-state tick set up the slave
            // group again.
            parameterIDList = new ushort[] { };
        }

        /// <summary>
        /// Set after a group has been set up on the device, so each setup runs once until reset.
        /// </summary>
        bool _SetupSecondaryGroupForSystemData = false;
        bool _SetupSecondaryGroupForDirectData = false;
        bool _SetupDepenentGroupForSystem = false;
        /// <summary>
        /// Records which layout the dependent group was created with, so later reads know where the
        /// dependencies start.
        /// </summary>
        bool _DependentGroupHasAllParams = false;
        /// <summary>
        /// Clears the secondary-group flags so the next direct read sets up the sonde group again;
        /// the dependent-group flag is left unchanged.
        /// </summary>
        public void ResetGroupSetups()
        {
            _SetupSecondaryGroupForSystemData = false;
            _SetupSecondaryGroupForDirectData = false;
        }

        // quickly get value - don't bother evaluating status.
        public void UpdatePrimaryParameterStatus()
        {
            DeviceTypeEnum deviceType = GlobalSettings.Instance.CurrentDevice.DeviceType;
            DateTime date = DateTime.Now;
            ushort status = 0;
            THEPISysParamValRep[] values = new THEPISysParamValRep[] { };

            // Reads the slave group and takes only its first value, which every layout set up in
            // this class places in the primary parameter slot; statuses are not evaluated here.
            GlobalSettings.Instance.HepiCom.GetParameterValuesFromSlave(deviceType, ref date, ref status, ref values);

            if (values.Length > 0)
            {
                PrimaryParameter.Param.Status = values[0].ParamStatus;
                PrimaryParameter.LiveValue = values[0].ParamVal;
                PrimaryParameter.UpdateUI();
            }
        }

        /// <summary>
        /// Maps the sonde group's values in setup order: index 0 to the primary, then one value per
        /// secondary; secondaries beyond the returned values keep their old readings.
        /// </summary>
        private void GetSecondaryGroupDirectData()
        {
            short index = 0;

            if (!_SetupSecondaryGroupForDirectData)
            {
                // The flag is set only after setup returns, so a setup that throws is tried again
                // on the next read.
                SetupSecondaryGroupForDirectData();
                _SetupSecondaryGroupForDirectData = true;
            }

            ushort status = 0;
            THEPISysParamValRep[] values = new THEPISysParamValRep[] { };

            GlobalSettings.Instance.HepiCom.GetParameterGroupValuesFromSonde(ref status, ref values);

            if (values.Length > 0)
            {
                PrimaryParameter.Param.Status = values[index].ParamStatus;
                PrimaryParameter.LiveValue = values[index].ParamVal;
                PrimaryParameter.UpdateUI();
                index++;
            }

            foreach (ParameterViewModel pvm in SecondaryParameters)
            {
                if (index < values.Length)
                {
                    THEPISysParamValRep raw = values[index];
                    pvm.LiveValue = raw.ParamVal;
                    EvaluateParameterStatus(pvm, raw);
                    pvm.UpdateUI();
                    index++;
                }
            }
        }

        private void SetupSecondaryGroupForDirectData()
        {
            // The order added here is the order GetSecondaryGroupDirectData reads back.
            List<ParameterViewModel> secondaryParams = new List<ParameterViewModel>();
            // first column is the primary parameter
            secondaryParams.Add(Calibration.PrimaryParameter);

            // second column and on contains the secondary parameters
            foreach (ParameterViewModel param in SecondaryParameters)
            {
                secondaryParams.Add(param);
            }

            HEPI_ErrorCodesEnum status = GlobalSettings.Instance.HepiCom.SetupParamGroupOnSonde(secondaryParams);

            if (status != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                // The exception propagates to the caller, where the timer or capture handler logs
                // it.
                throw new Exception("Could not create Secondary Group Setup for Direct data");
            }
        }
        /// <summary>
        /// Gets the dependent parameter values to see if any calibration is required
        /// </summary>
        private void GetDependentGroupForSystemData(bool getAllParams)
        {
            if (!_SetupDepenentGroupForSystem)
            {
                // The layout chosen by the first call sticks until the flag is reset, whatever
                // later calls pass.
                SetupDepenentGroupForSystem(getAllParams);
                _SetupDepenentGroupForSystem = true;
                _DependentGroupHasAllParams = getAllParams;
            }

            THEPISysParamValRep[] values = new THEPISysParamValRep[] { };
            // Without a current device nothing is read, though the group setup above may already
            // have been sent.
            if (GlobalSettings.Instance.IsCurrentDevice == false) return;
            DeviceTypeEnum deviceType = GlobalSettings.Instance.CurrentDevice.DeviceType;
            DateTime date = DateTime.Now;
            ushort status = 0;         

            GlobalSettings.Instance.HepiCom.GetParameterValuesFromSlave(deviceType, ref date, ref status, ref values);

            int index = 0;
            if (getAllParams)
            {
                if (values.Length > 0)
                {
                    PrimaryParameter.Param.Status = values[index].ParamStatus;
                    PrimaryParameter.LiveValue = values[index].ParamVal;
                    PrimaryParameter.UpdateUI();
                    index++;
                }

                foreach (ParameterViewModel pvm in SecondaryParameters)
                {
                    if (index < values.Length)
                    {
                        THEPISysParamValRep raw = values[index];
                        pvm.LiveValue = raw.ParamVal;
                        EvaluateParameterStatus(pvm, raw);
                        pvm.UpdateUI();
                        index++;
                    }
                }
            }
            else
            {
                // Starts at the first dependency of the layout the group was set up with: after
                // the primary and secondaries in the all-parameters layout, else at 0.
                index = _DependentGroupHasAllParams ? SecondaryParameters.Count + 1 : 0;
            }
            // Dependencies are matched to values in order from the current index; any left without
            // a value keep their previous reading.
            foreach (ParameterViewModel pvm in Sensor.AllDependencies)
            {
                if (index < values.Length)
                {
                    THEPISysParamValRep raw = values[index];
                    pvm.LiveValue = raw.ParamVal;
                    EvaluateParameterStatus(pvm, raw);
                    pvm.UpdateUI();
                    index++;
                }
            }
        }
        /// <summary>
        /// Builds the slave group either with primary, secondaries and dependencies, or with
        /// dependencies alone, e.g. 2 secondaries and 3 dependencies give 6 or 3 IDs.
        /// </summary>
        private void SetupDepenentGroupForSystem(bool getAllParams)
        {
            int index = 0;
            ushort[] parameterIdList;
            if (getAllParams)
            {
                parameterIdList = new ushort[Sensor.AllDependencies.Count + SecondaryParameters.Count + 1];
            }
            else
            {
                parameterIdList = new ushort[Sensor.AllDependencies.Count];
            }
            if (getAllParams)
            {
                parameterIdList[0] = PrimaryParameter.ID;
                index++;

                foreach (ParameterViewModel param in SecondaryParameters)
                {
                    parameterIdList[index] = param.ID;
                    index++;
                }
            }

            foreach (ParameterViewModel param in Sensor.AllDependencies)
            {
                parameterIdList[index] = param.ID;
                index++;
            }

            // The ID list is sent as built; a non-zero status throws, so the caller does not mark
            // the group as set up.
            HEPI_ErrorCodesEnum status = GlobalSettings.Instance.HepiCom.SetupParamIDGroupOnSlave(parameterIdList);

            if (status != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                throw new Exception("Could not create Secondary Group Setup for System Data");
            }
        }

        /// <summary>
        /// Non-zero statuses are only logged; they change neither the value nor the UI.
        /// </summary>
        private void EvaluateParameterStatus(ParameterViewModel pvm, THEPISysParamValRep raw)
        {
            if (raw.ParamStatus != 0)
            {
                Logger.Info("Parameter status not zero - Parameter ID:" + pvm.ID.ToString() + " parameter status value: " + raw.ParamStatus.ToString());
            }
        }

        private void StopUpdatingParameterValues()
        {
            if (_updateParameterValuesTimer != null)
            {
                _updateParameterValuesTimer.Stop();
                // Clearing the field makes repeated calls harmless and lets CancelCalibration's
                // null check skip the stop.
                _updateParameterValuesTimer = null;
            }
        }

        #endregion
    }
}
