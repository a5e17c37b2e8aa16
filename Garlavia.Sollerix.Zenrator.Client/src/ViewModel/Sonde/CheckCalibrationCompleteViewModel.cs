/*
 * Drives the screen shown after a sensor calibration check. The constructor takes the sensor, the
 * standard and measured readings and a success flag, and from these decides which result panels
 * are visible. The user picks the next-calibration interval in hours or days; it is converted to
 * seconds and stored on the sensor. A save command then writes the interval and a calibration
 * store through GlobalSettings.Instance.HepiCom and returns to the calibration overview. Parameter
 * names, units and difference figures come from the sensor's current calibration or its filtered
 * parameter list, and the last constructed instance is kept in a static field so login changes can
 * refresh its login-dependent properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    internal class CheckCalibrationCompleteViewModel : WorkspaceViewModel
    {
        //static variable to hold instance so application can refresh properties after a log-in or log-out
        static CheckCalibrationCompleteViewModel _checkCalibrationCompleteVM;

        /// <summary>
        /// The sensor supplies the interval, the calibration list and the parameters; every
        /// interval read or write goes through it.
        /// </summary>
        private SensorViewModel _sensor;
        /// <summary>
        /// Taken from CurrentCalibration once at construction and may be null. PrimaryParameter,
        /// SecondaryParameters, CanCalibrate and CancelCheck read this field, while
        /// SaveCalibrationCheck reads the sensor's property again.
        /// </summary>
        private CalibrationViewModel _calibration;
        /// <summary>
        /// Mirrors the instructions-expanded setting persisted under key.
        /// </summary>
        private bool _isExpanded;
        /// <summary>
        /// Each command field is created on the first read of its property and reused afterwards.
        /// </summary>
        private RelayCommand _saveAndRecalCmd;
        private RelayCommand _saveExtendCmd;
        private RelayCommand _saveKeepCmd;
        private RelayCommand _saveCmd;
        private RelayCommand _loginCmd;
        /// <summary>
        /// Settings key under which the expanded state is stored as "1" or "0".
        /// </summary>
        private readonly string key = "CalCompleteShowInstructions";
        private bool _isSuccess;
        private Visibility _checkCompleted; 
        private Visibility _checkFailed = Visibility.Hidden;
        private ParameterViewModel _primaryParameter;
        private ObservableCollection<ParameterViewModel> _secondaryParameters; 
        /// <summary>
        /// Unit used to show and edit the interval. Writing the field directly, as the constructor
        /// does, leaves the stored seconds untouched, whereas the CalibrationIntervalType setter
        /// rescales them.
        /// </summary>
        private CalibrationDateTypeEnum _calibrationIntervalType;
        /// <summary>
        /// Created on first read of UserComboVM.
        /// </summary>
        private ComboBoxUserViewModel _userComboVM;

        public CheckCalibrationCompleteViewModel(
            Garlavia.Sollerix.Zenrator.Client.ViewModel.Common.SensorViewModel sensor, 
            float standard, 
            float measured,
            bool success)
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            _sensor = sensor;
            _calibration = _sensor.CurrentCalibration;

            Standard = standard;
            Measured = measured;

            // With no calibration list at all, only the save and complete panels are shown,
            // whatever the success flag says.
            if (_sensor.AllCalibrations == null) { 
                FailureVisibility = Visibility.Hidden;
                SuccessVisibility = Visibility.Hidden;
                CanCalVisibility = Visibility.Hidden;
                SaveVisibility = Visibility.Visible;
                CompleteVisibility = Visibility.Visible;
            }
            else if (success)
            {
                FailureVisibility = Visibility.Hidden;
                SaveVisibility = Visibility.Hidden;
                SuccessVisibility = Visibility.Visible;
                CompleteVisibility = Visibility.Visible;

                // CanCalVisibility is Visible only when the list holds at least one calibration.
                if (_sensor.AllCalibrations == null ||
                    (_sensor.AllCalibrations != null && _sensor.AllCalibrations.Count == 0))
                {
                    CanCalVisibility = Visibility.Hidden;
                }
                else
                {
                    CanCalVisibility = Visibility.Visible;
                }
            }
            else
            {
                // A failed check hides the complete panel as well as the success and save panels.
                SuccessVisibility = Visibility.Hidden;
                SaveVisibility = Visibility.Hidden;
                FailureVisibility = Visibility.Visible;
                CompleteVisibility = Visibility.Hidden;
            }

            // This must run after _sensor is set because it reads CalibrationInterval from the
            // sensor. For example, 86400 s (exactly 24 h) and 0 s both give Days.
            _calibrationIntervalType = GetInitialIntervalType();

            // A stored value other than "0" expands the instructions. When the key is missing it
            // is created as "0", and _isExpanded keeps its default of false.
            if (SystemSettingsRepository.DoesKeyExist(key))
            {
                int val = Convert.ToInt32(SystemSettingsRepository.GetKeyValue(key));
                _isExpanded = (val == 0) ? false : true;
            }
            else
            {
                SystemSettingsRepository.SaveKeyValPair(key, "0");
            }

            PromptOnExit = true;
            PromptOnTabChange = true;
            // Replaces any earlier instance as the target of UpdateLoginProperties.
            _checkCalibrationCompleteVM = this;
        }


        #region Commands

        /// <summary>
        /// Saves the check with userFail true, then asks the parent overview to start a new
        /// calibration.
        /// </summary>
        public ICommand SaveAndRecalibrateNowCmd
        {
            get
            {
                if (_saveAndRecalCmd == null)
                    _saveAndRecalCmd = new RelayCommand(param => SaveFailedCalibrationCheckRequest());
                return _saveAndRecalCmd;
            }
        }

        /// <summary>
        /// SaveAndExtendDateCmd and SaveCmd pass userFail false, and SaveAndKeepDateCmd passes
        /// true. The flag is captured in the lambda when the command is first built.
        /// </summary>
        public ICommand SaveAndExtendDateCmd
        {
            get
            {
                if (_saveExtendCmd == null)
                {
                    bool userFail = false;
                    _saveExtendCmd = new RelayCommand(param => SaveCalibrationCheckRequest(userFail));
                }
                return _saveExtendCmd;
            }
        }
        public ICommand SaveAndKeepDateCmd
        {
            get
            {
                if (_saveKeepCmd == null)
                {
                    bool userFail = true;
                    _saveKeepCmd = new RelayCommand(param => SaveCalibrationCheckRequest(userFail));
                }
                return _saveKeepCmd;
            }
        }

        public ICommand SaveCmd
        {
            get
            {
                if (_saveCmd == null)
                {
                    bool userFail = false;
                    _saveCmd = new RelayCommand(param => SaveCalibrationCheckRequest(userFail));
                }
                return _saveCmd;
            }
        }

        public ICommand LoginCmd
        {
            get
            {
                if (_loginCmd == null)
                    _loginCmd = new RelayCommand(param => Login());
                return _loginCmd;
            }
        }

        /// <summary>
        /// Returns true on every path, including when the cancel request throws. The device cancel
        /// is sent only while GlobalSettings.Instance.Calibrating is set, and the flag is cleared
        /// before sending, so it stays false even if the call fails.
        /// </summary>
        public bool CancelCheck()
        {
            try
            {
                Logger.Info("Calibration Check Complete Canceled");

                if (GlobalSettings.Instance.Calibrating)
                {
                    GlobalSettings.Instance.Calibrating = false;
                    GlobalSettings.Instance.HepiCom.CancelCalibration(_sensor.Sensor, _calibration.CalNumber);
                }
            }
            catch (Exception e)
            {
                // Failures are logged at debug level with the stack trace only and are not shown
                // to the user.
                Logger.Debug(string.Format("Unable To cancel calibration check. \nException: {0}", e.StackTrace));
            }

            return true;
        }

        #endregion

        #region public properties


        public string Title
        {
            get { return string.Format("{0} - {1}", UIStrings.Calibration_CheckCalibrationU, _sensor.Name); }
        }

        public Visibility FailureVisibility { get; set; }
        public Visibility SuccessVisibility { get; set; }
        public Visibility SaveVisibility { get; set; }
        public Visibility CompleteVisibility { get; set; }
        public Visibility CanCalVisibility { get; set; }

        public bool IsSuccess
        {
            get { return _isSuccess; }
            set
            {
                _isSuccess = value;
                OnPropertyChanged("IsSuccess");
            }
        }

        /// <summary>
        /// Hidden when the user may already change intervals, so the login control shows only while
        /// a login is required.
        /// </summary>
        public Visibility LoginVisibility
        {
            get
            {
                if (CanChange)
                {
                    return Visibility.Hidden;
                }
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Re-evaluated on every read, so Login and UpdateLoginProperties only need to raise change
        /// notifications for the view to pick up a new login state.
        /// </summary>
        public bool CanChange
        {
            get
            {
                return !UserLogin.NeedsLogin(ProtectedFeatureEnum.CalibrationIntervals);
            }
        }

        public Visibility CheckCompletedVisibility
        {
            get { return _checkCompleted; }
            set
            {
                _checkCompleted = value;
                OnPropertyChanged("CheckCompletedVisibility");
            }
        }

        public Visibility CheckFailed
        {
            get { return _checkFailed; }
            set
            {
                _checkFailed = value;
                OnPropertyChanged("CheckFailed");
            }
        }

        /// <summary>
        /// Resolved on first read and cached. It is the calibration's primary parameter if a
        /// calibration was current at construction, otherwise the first filtered sensor parameter.
        /// If neither exists it stays null and is looked up again on the next read.
        /// </summary>
        public ParameterViewModel PrimaryParameter
        {
            get
            {
                if(_primaryParameter == null)
                {
                    if(_calibration == null)
                    {
                        if (_sensor.Parameters.AllFilteredParameters != null && _sensor.Parameters.AllFilteredParameters.Count > 0)
                        {
                            _primaryParameter = _sensor.Parameters.AllFilteredParameters[0];
                        }
                    }
                    else
                    {
                        _primaryParameter = _calibration.PrimaryParameter;
                    }
                }

                return _primaryParameter;
            }
        }

        /// <summary>
        /// Uses the same caching as PrimaryParameter. Without a calibration it needs at least two
        /// filtered parameters: index 0 is taken as primary and removed, so [A, B, C] leaves [B,
        /// C].
        /// </summary>
        public ObservableCollection<ParameterViewModel> SecondaryParameters
        {
            get
            {
                if(_secondaryParameters == null)
                {
                    if (_calibration == null)
                    {
                        if (_sensor.Parameters.AllFilteredParameters != null && _sensor.Parameters.AllFilteredParameters.Count > 1)
                        {
                            ObservableCollection<ParameterViewModel> secondaryParams = _sensor.Parameters.AllFilteredParameters;
                            // RemoveAt acts on the collection returned by AllFilteredParameters
                            // itself; no copy is made here.
                            secondaryParams.RemoveAt(0);
                            _secondaryParameters = secondaryParams;
                        }
                    }
                    else
                    {
                        _secondaryParameters = _calibration.SecondaryParameters;
                    }
                }

                return _secondaryParameters;
            }
        }

        public SensorViewModel Sensor
        {
            get { return _sensor; }
        }

        public string StepName
        {
            get { return UIStrings.CalibrationCheckComplete_InstructionTitle; }
        }

        public string StepInstruction
        {
            get { return UIStrings.CalibrationCheckComplete_InstructionDetails; }
        }

        /// <summary>
        /// The setter persists the state under key immediately, so the next instance starts with
        /// the same expansion.
        /// </summary>
        public bool ExpandInstructions
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                SystemSettingsRepository.SaveKeyValPair(key, (value == true) ? "1" : "0");
            }
        }

        /// <summary>
        /// This and the following text properties read PrimaryParameter for the parameter name and
        /// units.
        /// </summary>
        public string FailureString
        {
            get { return string.Format(UIStrings.Calibration_ReadingCouldNotStabilize, PrimaryParameter.Name); }
        }

        public string DifferenceString
        {
            // For example, standard 10 and measured 9.5 format as a difference of 0.5 in the
            // parameter's units followed by (5%).
            get { return string.Format("{0} {1:0.##} {2} ({3:0.##}%)", UIStrings.Calibration_Difference, Difference, PrimaryParameter.Units, PercentDiff); }
        }

        public string StandardHeader
        {
            get { return string.Format("{0} ({1})", UIStrings.Calibration_Standard, PrimaryParameter.Units); }
        }

        public string MeasuredHeader
        {
            get { return string.Format("{0} ({1})", UIStrings.Calibration_Measured, PrimaryParameter.Units); }
        }

        /// <summary>
        /// True only when a calibration was current at construction.
        /// </summary>
        public bool CanCalibrate
        {
            get
            {
                if(_calibration != null)
                {
                    return true;
                }
                return false;
            }
        }

        // Linked to the CalibrationInterval.
        public DateTime NextCalibrationDate
        {
            // Computed from the clock on every read, so it moves forward over time. For example,
            // an interval of 172800 s gives now plus two days.
            get { return DateTime.Now.AddSeconds(CalibrationInterval); }
        }

        public string NextCalibrationString
        {
            get { return string.Format("{0} {1}", UIStrings.Calibration_NextCalibration, NextCalibrationDate); }
        }

        // Linked to the SensorViewModel's CalibrationInterval, which is used to send the "calibration due" notification to the sonde.            
        // This property is linked to the UI control and receives/sends the date/time info to the Zenrator sensor.
        // We only allow one notification to be in effect for all parameters in a calibration process, so the interval
        // is defined at the sensor level, not at the parameter level.
        public uint CalibrationInterval
        {
            get { return _sensor.CalibrationInterval; }
            set
            {
                _sensor.CalibrationInterval = value;
                // Raised so the displayed date and text follow the new interval.
                OnPropertyChanged("NextCalibrationDate");
                OnPropertyChanged("NextCalibrationString");
            }
        }

        /// <summary>
        /// Shows the stored seconds in the chosen unit, truncated toward zero. For example, 129600
        /// s (36 h) reads 36 in Hours but 1 in Days. Any unit other than Hours is handled as Days.
        /// </summary>
        public int CalibrationIntervalConverted
        {
            get
            {
                TimeSpan time = TimeSpan.FromSeconds(CalibrationInterval);
                switch (CalibrationIntervalType)
                {
                    case (CalibrationDateTypeEnum.Hours):
                        {
                            return (int)time.TotalHours;
                        }
                    case (CalibrationDateTypeEnum.Days):
                        {
                            return (int)time.TotalDays;
                        }
                    default:
                        {
                            return (int)time.TotalDays;
                        }
                }
            }
            // Converts the entered number back to whole seconds and stores them on the sensor
            // through CalibrationInterval. For example, 3 in Days stores 259200.
            set
            {
                TimeSpan time;
                switch(CalibrationIntervalType)
                {
                    case CalibrationDateTypeEnum.Hours:
                    {
                        time = TimeSpan.FromHours(value);
                        break;
                    }
                    case CalibrationDateTypeEnum.Days:
                    {
                        time = TimeSpan.FromDays(value);
                        break;
                    }
                    default:
                    {
                        time = TimeSpan.FromDays(value);
                        break;
                    }
                }

                CalibrationInterval = (uint)time.TotalSeconds;
                OnPropertyChanged("NextCalibrationDate");
                OnPropertyChanged("NextCalibrationString");
            }
        }

        public CalibrationDateTypeEnum CalibrationIntervalType
        {
            get { return _calibrationIntervalType; }
            // Keeps the displayed number and changes only its unit, so the stored seconds are
            // rescaled. For example, 2 days (172800 s) switched to Hours becomes 2 hours (7200 s).
            // The number has to be read before _calibrationIntervalType changes because
            // CalibrationIntervalConverted converts using the current type.
            set 
            {
                //Get value before changing measurement...
                int oldConvertedVal = CalibrationIntervalConverted;
                _calibrationIntervalType = value;
                TimeSpan time;

                switch(_calibrationIntervalType)
                {
                    case CalibrationDateTypeEnum.Hours:
                        {
                            time = TimeSpan.FromHours(oldConvertedVal);
                            break;
                        }
                    case CalibrationDateTypeEnum.Days:
                        {
                            time = TimeSpan.FromDays(oldConvertedVal);
                            break;
                        }
                    default:
                        {
                            time = TimeSpan.FromDays(oldConvertedVal);
                            break;
                        }
                }

                CalibrationInterval = (uint)time.TotalSeconds;
                OnPropertyChanged("NextCalibrationDate");
                OnPropertyChanged("NextCalibrationString");
            }
        }

        /// <summary>
        /// Integer view of the unit enum. Values are cast directly, and the conversions handle
        /// anything other than Hours as Days.
        /// </summary>
        public int CalibrationIntervalTypeInt
        {
            get { return (int)CalibrationIntervalType; }
            set
            {
                CalibrationIntervalType = (CalibrationDateTypeEnum)value;
                OnPropertyChanged("NextCalibrationDate");
            }
        }

        #endregion

        #region Combobox Selected Username Property

        /// <summary>
        /// Created on first read; the new view model subscribes to the user repository's events in
        /// its own constructor.
        /// </summary>
        public ComboBoxUserViewModel UserComboVM
        {
            get 
            {
                if(_userComboVM == null)
                {
                    _userComboVM = new ComboBoxUserViewModel();
                }
                return _userComboVM;
            }
        }

        #endregion

        #region Calibration Check Observable Collection

        /// <summary>
        /// Builds a new one-row collection on every read from the current Measured and Standard.
        /// </summary>
        public ObservableCollection<CheckCalibrationResult> AllCheckCalResults
        {
            get
            {
                ObservableCollection<CheckCalibrationResult> obs = new ObservableCollection<CheckCalibrationResult>();
                CheckCalibrationResult newResult = new CheckCalibrationResult();
                newResult.Measured = Measured;
                newResult.Standard = Standard;
                obs.Add(newResult);
                return obs;
            }
        }

        public float Measured { get; set; }
        public float Standard { get; set; }
        /// <summary>
        /// Absolute value, so the sign of the error is not kept.
        /// </summary>
        public float Difference { get { return Math.Abs(Measured - Standard); } }
        public float PercentDiff 
        { 
            get 
            {
                // A zero standard returns 0 instead of dividing by zero. For example, standard 10
                // and measured 12 give a difference of 2 and 20 percent.
                if(Standard == 0) { return 0; }
                return ((Difference / Standard) * 100); 
            } 
        }
        /// <summary>
        /// Sent with the calibration store; it stays null if the user never sets it.
        /// </summary>
        public string Comments { get; set; }

        #endregion

        #region private functions

        /// <summary>
        /// Runs the save and returns to the calibration overview through the grandparent workspace
        /// only when the save succeeded. The cursor is set back to the arrow in either case.
        /// </summary>
        private void SaveCalibrationCheckRequest(bool userFail)
        {
            UIServices.SetBusyState();

            bool saved = SaveCalibrationCheck(userFail);

            //After saving the check, show the calibration overview
            if (saved && ParentVM != null && ParentVM.ParentVM != null)
            {
                ((MainCalibrationWorkspaceViewModel)ParentVM.ParentVM).ShowCalibrationOverview();
            }
            GlobalSettings.Instance.MainWindow.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Returns to the overview without saving anything.
        /// </summary>
        private void DoneCalibrationCheckRequest()
        {
            if (ParentVM != null && ParentVM.ParentVM != null)
            {
                ((MainCalibrationWorkspaceViewModel)ParentVM.ParentVM).ShowCalibrationOverview();
            }
        }

        /// <summary>
        /// Returns true once the interval write, the store command and the sensor refresh have all
        /// completed. Any exception stops the sequence, is logged, is shown in a blocking popup and
        /// yields false.
        /// </summary>
        private bool SaveCalibrationCheck(bool userFail)
        {
            try
            {
                // The interval is written to the sensor's current calibration number, or to 0 if
                // there is none. The store command itself always uses calibration number 0, which
                // the calibration log reports as a check.
                byte calnum = 0;

                // Background device traffic is held back during the save. If an exception is
                // thrown, this flag is reset to false in the catch block.
                GlobalSettings.Instance.MinimizeCommunicationToDevice = true;

                // The calibrating flag is cleared before any device call, so it stays cleared even
                // if the save fails.
                GlobalSettings.Instance.Calibrating = false;

                // Save the notification date if there's any calibration
                if (_sensor.AllCalibrations != null && _sensor.AllCalibrations.Count > 0)
                {
                    if (_sensor.CurrentCalibration != null)
                    {
                        calnum = _sensor.CurrentCalibration.CalNumber;
                    }
                    // Skipped when the sensor has no calibrations, so no interval is written in
                    // that case.
                    GlobalSettings.Instance.HepiCom.SaveCalibrationInterval(_sensor.Sensor, calnum, CalibrationInterval);
                }

                calnum = 0;

                Logger.Info(string.Format("Sending Device Calibration Store Command (0x86) for calibration check. Device Address={0}, Component Number={1}, Calibration Number={2}", _sensor.Sensor.DeviceAddress, _sensor.Sensor.ComponentNumber, calnum));
                Logger.Info(string.Format("UserID={0}", GlobalSettings.Instance.CurrentUser));

                GlobalSettings.Instance.HepiCom.SaveCalibration(_sensor.Sensor, calnum, GlobalSettings.Instance.CurrentUser, Comments, userFail);

                // Reached only if the store call returned without throwing.
                _sensor.NewCalibrationStored();

                GlobalSettings.Instance.MinimizeCommunicationToDevice = false;
                return true;
            }
            catch (Exception e)
            {
                GlobalSettings.Instance.MinimizeCommunicationToDevice = false;
                Logger.Error(string.Format("Unable To save calibration check. \nException: {0}", e.StackTrace));
                // The user sees e.Message, while the log gets the stack trace.
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.Calibration_CalibrationFailed, e.Message);
                return false;
            }
        }

        private void SaveFailedCalibrationCheckRequest()
        {
            bool userFail = true;

            SaveCalibrationCheck(userFail);

            // The exact type comparison means the calibrate command runs only when the direct
            // parent is a CalibrationOverviewViewModel and not a subclass of it.
            if(ParentVM.GetType() == typeof(CalibrationOverviewViewModel))
            {
                //Send user straight to new calibration
                ((CalibrationOverviewViewModel)ParentVM).CalibrateCmd.Execute(null);
            }
        }

        /// <summary>
        /// After the login prompt, the notifications make the view re-read LoginVisibility and
        /// CanChange.
        /// </summary>
        private void Login()
        {
            UserLogin.Login(false);
            OnPropertyChanged("LoginVisibility");
            OnPropertyChanged("CanChange");
        }

        #endregion

        /*! \fn GetInitialIntervalType
         *  \brief Used to set the initial time interval type (hours/days) of the check complete screen.
         *  \desc Will show the time interval type based on the interval's physical number of hours/days. For example,
         *        if a parameter's interval time was 22 hours, hours would be displayed. However, if the
         *        interval time were 48 hours, days would be displayed. The calibration check complete screen
         *        uses the interval time gained from the sensor's current calibration interval.
         */
        private CalibrationDateTypeEnum GetInitialIntervalType()
        {
            CalibrationDateTypeEnum type;

            TimeSpan span = TimeSpan.FromSeconds(CalibrationInterval);

            // A zero interval falls to Days rather than Hours because of the second condition.
            if((span.TotalHours < 24) && (span.TotalHours != 0))
            {
                type = CalibrationDateTypeEnum.Hours;
            }
            else
            {
                type = CalibrationDateTypeEnum.Days;
            }

            return type;
        }
        
        /// <summary>
        /// Acts only on the most recently constructed instance and does nothing before one exists.
        /// </summary>
        public static void UpdateLoginProperties()
        {
            if(_checkCalibrationCompleteVM != null)
            {
                _checkCalibrationCompleteVM.OnPropertyChanged("LoginVisibility");
                _checkCalibrationCompleteVM.OnPropertyChanged("CanChange");
            }
        }

        /// <summary>
        /// Event-handler shape that forwards to UpdateLoginProperties; sender and e are not used.
        /// </summary>
        public static void OnLoginStatusChanged(object sender, EventArgs e)
        {
            UpdateLoginProperties();
        }
    }
}
