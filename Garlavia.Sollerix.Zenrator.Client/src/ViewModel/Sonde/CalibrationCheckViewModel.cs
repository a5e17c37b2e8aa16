/*
 * Runs a calibration-check screen for one sensor. A dispatcher timer polls the live values of a
 * primary parameter and any secondary parameters from the sonde. A background worker keeps asking
 * the device for calibration-check progress until the device reports 100 percent. The stabilize
 * command moves the view from the start page to the progress view and starts that worker, and the
 * back command cancels it and returns. A shared _Stabilizing flag makes the timer skip polling
 * while a check request is in progress. When the loop ends with calibration still active and no
 * cancel pending, the parent workspace gets the result and the primary parameter's last live
 * value.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
    using Garlavia.Sollerix.Zenrator.Client.Settings;
    using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
    using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Threading;
    using Garlavia.Sollerix.Zenrator.Client.DataAccess;
    class CalibrationCheckViewModel : WorkspaceViewModel
    {
        #region Private Variables
        private SensorViewModel _sensor;
        /// <summary>
        /// True until the first timer tick has set up the parameter group on the sonde and
        /// lengthened the timer interval.
        /// </summary>
        private bool _firstTime = true;
        /// <summary>
        /// Current calibration of the sensor, taken at construction; when it is null, the primary
        /// and secondary parameters come from the sensor's filtered parameter list instead.
        /// </summary>
        private CalibrationViewModel _calibration;
        #endregion

        #region Constructors
        #endregion
        public CalibrationCheckViewModel(SensorViewModel sensor)
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            _sensor = sensor;
            _calibration = _sensor.CurrentCalibration;

            // create timer to update the live parameter values
            _updateParameterValuesTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 50), DispatcherPriority.Normal, Timer_UpdateData, Dispatcher.CurrentDispatcher);
            // restore whether the instructions are expanded
            if (SystemSettingsRepository.DoesKeyExist(key))
            {
                // ExpandInstructions stores "1" or "0", and any nonzero value counts as expanded.
                int setting = Convert.ToInt32(SystemSettingsRepository.GetKeyValue(key));
                _isExpanded = !(setting == 0);
            }
            else
            {
                // Only the stored setting is written here; _isExpanded keeps its field initializer
                // value for this instance.
                SystemSettingsRepository.SaveKeyValPair(key, "0");
            }

            PromptOnExit = true; // Ask to save setup
            PromptOnTabChange = true; // Ask to switch tabs

        }

        /// <summary>
        /// Asks any running stabilize worker to cancel and stops the live-value timer before base
        /// disposal; cancelling only sets CancellationPending, which the loop checks once per pass.
        /// </summary>
        protected override void OnDispose()
        {
            if (_pbworker != null)
            {
                _pbworker.CancelAsync();
            }
            StopUpdatingParameterValues();
            
            base.OnDispose();
        }
        #region Commands
        private RelayCommand _stabilizeCmd;
        public ICommand StabilizeCmd
        {
            get
            {
                // Created on first access; every later access returns the same command instance.
                if (_stabilizeCmd == null)
                {
                    _stabilizeCmd = new RelayCommand(
                        (param) => ShowStabilizing());
                }

                return _stabilizeCmd;
            }
        }
        private RelayCommand _backCmd;
        public ICommand BackCmd
        {
            get
            {
                if (_backCmd == null)
                {
                    _backCmd = new RelayCommand(
                        (param) => BackCommand());
                }

                return _backCmd;
            }
        }
        #endregion
        /// <summary>
        /// Stops live polling and clears the global Calibrating and MinimizeCommunicationToDevice
        /// flags. Clearing Calibrating also stops a still-running stabilize loop from reporting
        /// completion. Always returns true.
        /// </summary>
        public bool CancelCheck()
        {
            Logger.Info("Calibration check Canceled");
            StopUpdatingParameterValues();
            GlobalSettings.Instance.Calibrating = false;
            GlobalSettings.Instance.MinimizeCommunicationToDevice = false;
            return true;
        }
        #region Properties
        public String Title
        {
            get
            {
                // Gives the check caption, a dash, then the sensor name.
                return string.Format("{0} - {1}", UIStrings.Calibration_CheckCalibrationU, _sensor.Name);
            }
        }
        private ParameterViewModel _primaryParameter;
        /// <summary>
        /// Resolved once and cached: taken from the calibration when there is one, otherwise the
        /// sensor's first filtered parameter, whose ParentSensor is then set. If neither exists it
        /// stays null, and the next access tries again because the cache is still empty.
        /// </summary>
        public ParameterViewModel PrimaryParameter
        {
            get
            {
                if (_primaryParameter == null)
                {
                    if (_calibration == null)
                    {
                        if (_sensor.Parameters.AllFilteredParameters != null && _sensor.Parameters.AllFilteredParameters.Count > 0)
                        {
                            _primaryParameter = _sensor.Parameters.AllFilteredParameters[0];
                            _primaryParameter.ParentSensor = _sensor.Sensor;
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
        private ObservableCollection<ParameterViewModel> _secondaryParameters;
        /// <summary>
        /// Without a calibration this needs at least two filtered parameters and takes all of them
        /// after the first; with only one, it stays null. Example: a filtered list A, B, C gives
        /// primary A and secondary B, C.
        /// </summary>
        public ObservableCollection<ParameterViewModel> SecondaryParameters
        {
            get
            {
                if (_secondaryParameters == null)
                {
                    if (_calibration == null)
                    {
                        if (_sensor.Parameters.AllFilteredParameters != null && _sensor.Parameters.AllFilteredParameters.Count > 1)
                        {
                            // A copy of the sensor's filtered list, so that RemoveAt(0) leaves the
                            // sensor's list (and the primary parameter of a later check) as it is.
                            ObservableCollection<ParameterViewModel> secondary = new ObservableCollection<ParameterViewModel>(_sensor.Parameters.AllFilteredParameters);
                            secondary.RemoveAt(0);
                            foreach (ParameterViewModel pvm in secondary)
                            {
                                pvm.ParentSensor = _sensor.Sensor;
                            }
                            _secondaryParameters = secondary;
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
        private bool _isStabilizing;
        public bool IsStabilizing
        {
            get { return _isStabilizing; }
            set
            {
                _isStabilizing = value;
                OnPropertyChanged("IsStabilizing");
            }
        }
        private bool _isStartPage = true;
        public bool IsStartPage
        {
            get
            {
                return _isStartPage;
            }
            set
            {
                _isStartPage = value;
                OnPropertyChanged("IsStartPage");
            }
        }
        private Visibility _shortInstructionsVisibility = Visibility.Visible;
        public Visibility ShortInstructionsVisibility
        {
            get
            {
                return _shortInstructionsVisibility;
            }
            set
            {
                _shortInstructionsVisibility = value;
                OnPropertyChanged("ShortInstructionsVisibility");
            }
        }
        private Visibility _stabilizingVisibility = Visibility.Hidden;
        public Visibility StabilizingVisibility
        {
            get { return _stabilizingVisibility; }
            set
            {
                _stabilizingVisibility = value;
                OnPropertyChanged("StabilizingVisibility");
            }
        }
        public SensorViewModel Sensor
        {
            get { return _sensor; }
        }
        public string StepName
        {
            get { return UIStrings.CalibrationCheck_InstructionTitle; }
        }
        public string StepInstruction
        {
            get
            {
                return UIStrings.CalibrationCheck_InstructionDetails;
            }
        }
        /// <summary>
        /// Settings key shared by the constructor and ExpandInstructions.
        /// </summary>
        string key = "CalCheckShowInstructions";
        private bool _isExpanded = true;

        /// <summary>
        /// Saves each change at once and raises no property change notification.
        /// </summary>
        public bool ExpandInstructions
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                int v = 0;
                if (value)
                {
                    v = 1;
                }

                SystemSettingsRepository.SaveKeyValPair(key, v.ToString());
            }
        }
        /// <summary>
        /// Only the left corners are rounded at first; StartStabilizing switches to a uniform
        /// radius of 8 once progress passes 90 percent.
        /// </summary>
        private CornerRadius _progressBarCornerRadius = new CornerRadius(8, 0, 0, 8);
        public CornerRadius ProgressBarCornerRadius
        {
            get { return _progressBarCornerRadius; }
            set
            {
                _progressBarCornerRadius = value;
                OnPropertyChanged("ProgressBarCornerRadius");
            }
        }
        private int _stabilizingPercent;
        public int StabilizingPercent
        {
            get { return _stabilizingPercent; }
            set
            {
                _stabilizingPercent = value;
                OnPropertyChanged("StabilizingPercent");
            }
        }
        public float Standard { get; set; }
        private DispatcherTimer _updateParameterValuesTimer;
        private BackgroundWorker _pbworker;
        /// <summary>
        /// True only while a CalibrationCheck request is in progress on the worker thread;
        /// Timer_UpdateData skips polling while it is set, so the two exchanges with the device do
        /// not run together.
        /// </summary>
        private bool _Stabilizing;

        public bool HasServices
        {
            get
            {
                // False when the sensor is null, has no service list, or the list is empty.
                if (Sensor != null && Sensor.AllServices != null && Sensor.AllServices.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Operations
        /// <summary>
        /// Switches the view to the progress panel and starts a new worker running
        /// StartStabilizing. Each call makes a new worker, so _pbworker always refers to the latest
        /// one.
        /// </summary>
        private void ShowStabilizing()
        {
            StabilizingVisibility = Visibility.Visible;
            ShortInstructionsVisibility = Visibility.Hidden;
            IsStabilizing = true;
            IsStartPage = false;
            _pbworker = new BackgroundWorker();
            _pbworker.WorkerReportsProgress = true;
            _pbworker.WorkerSupportsCancellation = true;
            _pbworker.DoWork += new DoWorkEventHandler(StartStabilizing);
            _pbworker.RunWorkerAsync();
            _pbworker.RunWorkerCompleted += StabilizeCompleted;
        }

        private void BackCommand()
        {
            ShowStartPage();
        }

        /// <summary>
        /// Requests cancellation of the current worker. The loop sees it on its next pass, and
        /// because cancellation is then pending it skips the completion screen.
        /// </summary>
        private void ShowStartPage()
        {
            _pbworker.CancelAsync();
            StabilizingVisibility = Visibility.Hidden;
            ShortInstructionsVisibility = Visibility.Visible;
            IsStabilizing = false;
            IsStartPage = true;
        }
        #endregion
        /// <summary>
        /// Repeats the device check until a response reports 100 percent. Example: responses of 20,
        /// 15, 60 and 100 show 20, 20, 60 and 100, with a one-second wait after each of the first
        /// three.
        /// </summary>
        private void StartStabilizing(object sender, EventArgs e)
        {
            // The worker running this loop, not a later one started after Back.
            BackgroundWorker worker = (BackgroundWorker)sender;
            bool _success = true;
            // Stays set after this method ends; in this class only CancelCheck clears it.
            GlobalSettings.Instance.MinimizeCommunicationToDevice = true;
            StabilizingPercent = 0;
            try
            {
                byte percent = 0;
                THEPIDevCalCheckResponse response;
                do
                {
                    // Checked once at the top of each pass, so a cancel made during a request or a
                    // wait takes effect on the next pass.
                    if (worker.CancellationPending == true)
                    {
                        Logger.Warn(string.Format("Calibration Check Canceled."));
                        _success = false;
                        break;
                    }
                    _Stabilizing = true;
                    response = GlobalSettings.Instance.HepiCom.CalibrationCheck(_sensor.Sensor, PrimaryParameter.ID, Standard);
                    _Stabilizing = false;
                    percent = response.CalProgress;
                    // The shown progress only rises, so a lower response never moves the bar back.
                    if (percent > StabilizingPercent)
                        StabilizingPercent = percent;
                    if (StabilizingPercent > 90)
                        ProgressBarCornerRadius = new CornerRadius(8);
                    // No wait after a 100 percent response, so completion follows at once.
                    if (StabilizingPercent < 100)
                        Thread.Sleep(1000);
                } while (percent < 100);
            }
            catch (Exception exc)
            {
                // Any exception from the request ends the loop, and the parent workspace is asked
                // to cancel the current calibration.
                Logger.Info(string.Format("Cancelling Calibration Check due to Exception: {0}. ", exc.Message));
                ((MainCalibrationWorkspaceViewModel)ParentVM).CancelCurrentCalibration();
            }
            // Completion is shown only while calibration is still flagged and no cancel is
            // pending.
            if (GlobalSettings.Instance.Calibrating && !worker.CancellationPending)
            {
                ShowCalcheckComplete(_success);
            }
            else
            {
                // Clears the flag in case an exception left it set during a request, so the timer
                // can poll again.
                _Stabilizing = false;
            }
        }
        private void StabilizeCompleted(object sender, RunWorkerCompletedEventArgs e)
        { }

        private void ShowCalcheckComplete(bool result)
        {
            // Polling stops before the primary parameter's last live value is handed to the parent
            // workspace.
            StopUpdatingParameterValues();
            ((MainCalibrationWorkspaceViewModel)ParentVM).ShowCalibrationCheckComplete(Sensor, Standard, PrimaryParameter.LiveValue, result);
        }
        /// <summary>
        /// The first tick, after 50 ms, sets up the group and then moves to 1000 ms. Errors are
        /// logged at debug level and the timer keeps running. If setup throws, _firstTime stays
        /// true and setup is tried again on the next tick.
        /// </summary>
        private void Timer_UpdateData(object sender, EventArgs a)
        {
            if (!_Stabilizing)
            {
                try
                {
                    if (_firstTime)
                    {
                        SetupParamIDGroup(); // query sonde for current params to create parameter Value request group
                        _updateParameterValuesTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000); // reuse timer and change interval for live update
                        _firstTime = false;
                    }
                    UpdateLiveData();
                }
                catch (Exception e)
                {
                    Logger.Debug(string.Format("Error updating data. \nException: {0}", e.StackTrace));
                }
            }
        }

        /// <summary>
        /// The group holds the primary first, then the secondaries in collection order;
        /// UpdateLiveData uses that order to map each reply by index.
        /// </summary>
        private void SetupParamIDGroup()
        {
            if (PrimaryParameter != null)
            {
                List<ParameterViewModel> CalCheckList = new List<ParameterViewModel>();
                CalCheckList.Add(PrimaryParameter);
                if (SecondaryParameters != null)
                {
                    foreach (var param in SecondaryParameters)
                    {
                        CalCheckList.Add(param);
                    }
                }

                GlobalSettings.Instance.HepiCom.SetupParamGroupOnSonde(CalCheckList);
            }
        }

        /// <summary>
        /// Reply 0 goes to the primary and reply i to SecondaryParameters[i-1], and replies beyond
        /// the secondary count are ignored. Example: with 3 secondaries and 5 replies, replies 1 to
        /// 3 update the secondaries and reply 4 is dropped.
        /// </summary>
        private void UpdateLiveData()
        {
            if (PrimaryParameter != null)
            {
                ushort numberOfParameters = 0;
                THEPISysParamValRep[] paramVals = null;
                GlobalSettings.Instance.HepiCom.GetParameterGroupValuesFromSonde(ref numberOfParameters, ref paramVals);

                if (SecondaryParameters != null && paramVals != null && paramVals.Length > 0)
                {
                    PrimaryParameter.LiveValue = paramVals[0].ParamVal;
                    EvaluateParameterstatus(PrimaryParameter, paramVals[0]);
                    PrimaryParameter.UpdateUI();
                    for (int i=1;i< paramVals.Length; i++)
                    {
                        if (i != 0 && (i - 1) < SecondaryParameters.Count)
                        {
                            SecondaryParameters[i-1].LiveValue = paramVals[i].ParamVal;
                            EvaluateParameterstatus(SecondaryParameters[i-1], paramVals[i]);
                            SecondaryParameters[i-1].UpdateUI();
                        }
                    }
                }
                _sensor.UpdateExternalDependencyValues();
                // Sets the primary again after the external dependency update; this is the only
                // place the primary is set when there are no secondary parameters.
                if (paramVals != null && paramVals.Length >= 1)
                {
                    PrimaryParameter.LiveValue = paramVals[0].ParamVal;
                    PrimaryParameter.UpdateUI();
                }
            }

        }

        private void EvaluateParameterstatus(ParameterViewModel pvm, THEPISysParamValRep raw)
        {
            // A nonzero status is only logged; the value has already been applied.
            if (raw.ParamStatus != 0)
                Logger.Info("Parameter status not zero - Parameter ID:" + pvm.ID.ToString() + " parameter status value: " + raw.ParamStatus.ToString());
        }

        /// <summary>
        /// Setting the field to null makes later calls from OnDispose, CancelCheck or
        /// ShowCalcheckComplete do nothing.
        /// </summary>
        private void StopUpdatingParameterValues()
        {
            if (_updateParameterValuesTimer != null)
            {
                _updateParameterValuesTimer.Stop();
                _updateParameterValuesTimer = null;
            }
        }
    }
}
