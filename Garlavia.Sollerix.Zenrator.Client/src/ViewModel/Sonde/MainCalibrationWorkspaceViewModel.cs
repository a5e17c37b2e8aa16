/*
 * Hosts the calibration page. The overview view model is created once and lives as long as the
 * page. The calibrating, check and check-complete screens are built fresh each time, and
 * DisposeChildren disposes all of them before any switch, so after a switch at most one of them
 * exists. The Workspace setter activates each screen it shows. The calibrating screen drives the
 * state machine: it sets CurrentState and calls NextState, and PreviousState and
 * SetCalibrationStep lead into NextState too. The running calibration is the sensor's
 * CurrentCalibration, and CalibrationStepPosition reads its step. Calls that may come from the
 * check's worker thread go through the main window's Dispatcher.Invoke.
 */
using System;
using System.Collections.ObjectModel;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Host of the calibration page. It shows the calibration overview, a sensor being calibrated
    /// step by step (CalibratingViewModel, driven by the state machine here), a calibration check
    /// and its result screen.
    /// </summary>
    public class MainCalibrationWorkspaceViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// The step of the running calibration and the range its standard must lie in.
        /// </summary>
        public class CalibrationStepPosition
        {
            /// <summary>
            /// This is null when no calibration runs, and the getters below then give step 1 and a
            /// range from float.MinValue to float.MaxValue.
            /// </summary>
            private readonly CalibrationViewModel _calibration;

            public CalibrationStepPosition(CalibrationViewModel calibration)
            {
                _calibration = calibration;
            }

            /// <summary>
            /// Read live from the calibration each time, so SetCalibrationStep moves it without a
            /// new position object.
            /// </summary>
            public byte Step { get { return _calibration == null ? (byte)1 : (byte)_calibration.CurrentStep; } }

            public float InputMinimum { get { return _calibration == null ? float.MinValue : _calibration.InputMinimum; } }

            public float InputMaximum { get { return _calibration == null ? float.MaxValue : _calibration.InputMaximum; } }
        }

        private readonly CalibrationOverviewViewModel _calibrationOverviewVM;
        private WorkspaceViewModel _workspace;
        private CalibratingViewModel _calibratingVM;
        private CalibrationCheckViewModel _checkVM;
        private CheckCalibrationCompleteViewModel _checkCompleteVM;
        private CalibrationViewModel _calibration;
        /// <summary>
        /// Built around null, so Step is 1 and the range is unbounded before any calibration
        /// starts.
        /// </summary>
        private CalibrationStepPosition _currentStep = new CalibrationStepPosition(null);
        /// <summary>
        /// StartCalibrating replaces this list with one empty row per step.
        /// </summary>
        private ObservableCollection<CalibrationStepData> _calibrationResults = new ObservableCollection<CalibrationStepData>();

        public MainCalibrationWorkspaceViewModel()
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            DisplayName = UIStrings.NavBar_Calibration;
            _calibrationOverviewVM = new CalibrationOverviewViewModel();
            _calibrationOverviewVM.ParentVM = this;
            // Assigned to the field rather than through Workspace, so the overview is not
            // activated while the page is being built.
            _workspace = _calibrationOverviewVM;
            CurrentState = CalibratingState.Overview;
        }

        #region Properties

        public CalibrationOverviewViewModel CalibrationOverviewVM
        {
            get { return _calibrationOverviewVM; }
        }

        /// <summary>
        /// The screen shown inside the calibration page.
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get { return _workspace; }
            private set
            {
                _workspace = value;
                // Each switch, including back to the overview, activates the new screen.
                _workspace.Activated();
                OnPropertyChanged("Workspace");
            }
        }

        /// <summary>
        /// The calibrating screen writes the state it wants here and then calls NextState to carry
        /// it out.
        /// </summary>
        public CalibratingState CurrentState { get; set; }

        public CalibrationStepPosition CurrentStep
        {
            get { return _currentStep; }
        }

        public string LastCalibrationError { get; set; }

        /// <summary>
        /// One row per step of the running calibration.
        /// </summary>
        public ObservableCollection<CalibrationStepData> CalibrationResults
        {
            get { return _calibrationResults; }
        }

        /// <summary>
        /// Leaving the page is prompted while a calibration or a check is shown.
        /// </summary>
        public override bool PromptOnTabChange
        {
            // True for the calibrating, check and check-complete screens. The setter forwards to
            // the base class, but this getter never reads that value.
            get { return !(_workspace is CalibrationOverviewViewModel); }
            set { base.PromptOnTabChange = value; }
        }

        public override bool PromptOnExit
        {
            get { return !(_workspace is CalibrationOverviewViewModel); }
            set { base.PromptOnExit = value; }
        }

        #endregion

        #region Navigation

        public override void Activated()
        {
            base.Activated();
            // Child screens are not activated again here; only the overview refreshes when it is
            // the screen shown.
            if (_workspace == _calibrationOverviewVM)
            {
                _calibrationOverviewVM.Activated();
            }
        }

        public void ShowCalibrationOverview()
        {
            // Disposing first means no calibration or check survives the return to the overview.
            // The Calibrating flag is cleared, and the overview then reloads its selected sensor.
            DisposeChildren();
            CurrentState = CalibratingState.Overview;
            GlobalSettings.Instance.Calibrating = false;
            Workspace = _calibrationOverviewVM;
            _calibrationOverviewVM.SelectedSensorChanged();
        }

        public void StartCalibrating(SensorViewModel sensor)
        {
            DisposeChildren();
            // A sensor without a current calibration leaves this null. Then no result rows are
            // made, the step stays 1, and a Saved state goes straight to Finished.
            _calibration = sensor.CurrentCalibration;
            _calibrationResults = new ObservableCollection<CalibrationStepData>();
            if (_calibration != null)
            {
                // The calibration always restarts at step 1. For example, a StepCount of 3 gives
                // result rows numbered 1, 2 and 3.
                _calibration.CurrentStep = 1;
                for (int i = 0; i < _calibration.StepCount; i++)
                {
                    _calibrationResults.Add(new CalibrationStepData((byte)(i + 1), "", ""));
                }
            }
            _currentStep = new CalibrationStepPosition(_calibration);
            LastCalibrationError = string.Empty;

            _calibratingVM = new CalibratingViewModel(sensor);
            _calibratingVM.ParentVM = this;
            // A sensor with any external dependency opens on that screen, and otherwise on the
            // step's standard entry.
            CurrentState = sensor.ExternalDependencies != null && sensor.ExternalDependencies.Count > 0
                ? CalibratingState.ExternalDependency : CalibratingState.Standard;
            // The screen is activated before NextState shows its first sub-screen.
            Workspace = _calibratingVM;
            NextState();
        }

        public void ShowCalibrationCheck(SensorViewModel sensor)
        {
            DisposeChildren();
            GlobalSettings.Instance.Calibrating = true;
            _checkVM = new CalibrationCheckViewModel(sensor);
            _checkVM.ParentVM = this;
            Workspace = _checkVM;
        }

        /// <summary>
        /// Called by the calibration check when it finished; that runs on its worker thread, so
        /// the result screen is built on the UI thread. The result screen's parent is the
        /// overview, whose parent is this page.
        /// </summary>
        public void ShowCalibrationCheckComplete(SensorViewModel sensor, float standard, float measured, bool success)
        {
            // Invoke blocks the calling thread until the result screen has been built and shown.
            GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new Action(() =>
            {
                DisposeChildren();
                _checkCompleteVM = new CheckCalibrationCompleteViewModel(sensor, standard, measured, success);
                _checkCompleteVM.ParentVM = _calibrationOverviewVM;
                Workspace = _checkCompleteVM;
            }));
        }

        /// <summary>
        /// Reverts the sensor's current calibration on the device and reloads its calibration data.
        /// </summary>
        public void ResetCalibration(SensorViewModel sensor)
        {
            // Without a sensor or a current calibration there is nothing to revert, and the
            // overview is not refreshed.
            if (sensor == null || sensor.CurrentCalibration == null)
            {
                return;
            }
            try
            {
                UIServices.SetBusyState();
                GlobalSettings.Instance.HepiCom.CancelCalibration(sensor.Sensor, sensor.CurrentCalibration.CalNumber);
                // If the cancel throws, the reload is skipped, the failure is logged and the
                // overview still refreshes.
                sensor.NewCalibrationStored();
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Unable to reset calibration. \nException: {0}", e.Message));
            }
            _calibrationOverviewVM.SelectedSensorChanged();
        }

        /// <summary>
        /// Cancels a running calibration or check (without asking) and returns to the overview.
        /// May be called from the check's worker thread.
        /// </summary>
        public void CancelCurrentCalibration()
        {
            GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new Action(() =>
            {
                // Each child that exists is cancelled before ShowCalibrationOverview disposes it
                // and nulls its field.
                if (_calibratingVM != null)
                {
                    _calibratingVM.CancelCalibration(false);
                }
                if (_checkVM != null)
                {
                    _checkVM.CancelCheck();
                }
                if (_checkCompleteVM != null)
                {
                    _checkCompleteVM.CancelCheck();
                }
                ShowCalibrationOverview();
            }));
        }

        #endregion

        #region State machine

        /// <summary>
        /// The calibrating screen sets CurrentState to the state it wants and calls this to carry
        /// it out. Stabilizing is polled: each call reads the step's progress from the device.
        /// Saved moves on to the next step's standard, or to Finished after the last step.
        /// </summary>
        public void NextState()
        {
            // Once the children are disposed, only Overview can still be handled; every other
            // branch would call through a null _calibratingVM.
            if (_calibratingVM == null && CurrentState != CalibratingState.Overview)
            {
                return;
            }

            switch (CurrentState)
            {
                case CalibratingState.Overview:
                    ShowCalibrationOverview();
                    break;
                case CalibratingState.ExternalDependency:
                    _calibratingVM.ShowExternalDependenciesScreen();
                    break;
                case CalibratingState.Standard:
                    // The standard is prefilled from earlier inputs only when there is one for
                    // this step and the calibration's input range is not a single value. For
                    // example, at step 2 with three previous inputs, PreviousInputs[1] is used.
                    if (_calibration != null && _calibration.PreviousInputs.Count >= CurrentStep.Step &&
                        _calibration.InputMaximum != _calibration.InputMinimum)
                    {
                        _calibratingVM.Standard = _calibration.PreviousInputs[CurrentStep.Step - 1];
                    }
                    _calibratingVM.ShowStandardEntryScreen();
                    break;
                case CalibratingState.Stabilizing:
                    // The state stays Stabilizing until progress reaches 100 or the device reports
                    // a diagnostic code, so the screen calls NextState again to poll.
                    CheckStabilization();
                    break;
                case CalibratingState.Stable:
                    _calibratingVM.ShowStabilizedScreen();
                    break;
                case CalibratingState.Saved:
                    // With a StepCount of 3, a save at step 1 moves to step 2's standard through
                    // SetCalibrationStep, and a save at step 3 sets Finished.
                    if (_calibration != null && CurrentStep.Step < _calibration.StepCount)
                    {
                        SetCalibrationStep((byte)(CurrentStep.Step + 1));
                    }
                    else
                    {
                        CurrentState = CalibratingState.Finished;
                        _calibratingVM.ShowSaveCalibrationScreen();
                    }
                    break;
                case CalibratingState.Finished:
                    _calibratingVM.ShowSaveCalibrationScreen();
                    break;
                case CalibratingState.Failed:
                    // Only the flag and the screen's display change here; the calibrating screen
                    // stays shown.
                    GlobalSettings.Instance.Calibrating = false;
                    _calibratingVM.CalibrationFailed();
                    _calibratingVM.UpdateUserInterface();
                    break;
            }
        }

        /// <summary>
        /// Back: from a stable or captured reading to the same step's standard, from a standard to
        /// the previous step's (or, on the first step, to the external dependencies if any).
        /// </summary>
        public void PreviousState()
        {
            switch (CurrentState)
            {
                case CalibratingState.Stable:
                case CalibratingState.Saved:
                    // A stable or saved reading goes back to the same step's standard, and the
                    // NextState call at the end shows it.
                    CurrentState = CalibratingState.Standard;
                    break;
                case CalibratingState.Standard:
                    if (CurrentStep.Step > 1)
                    {
                        // SetCalibrationStep already calls NextState, so the return avoids showing
                        // the screen twice.
                        SetCalibrationStep((byte)(CurrentStep.Step - 1));
                        return;
                    }
                    // On step 1 with no dependencies the state stays Standard, and NextState shows
                    // step 1's entry again.
                    if (_calibratingVM.Sensor.ExternalDependencies != null && _calibratingVM.Sensor.ExternalDependencies.Count > 0)
                    {
                        CurrentState = CalibratingState.ExternalDependency;
                    }
                    break;
                // Other states ignore Back and call nothing.
                default:
                    return;
            }
            NextState();
        }

        /// <summary>
        /// Moves the running calibration to the given (1-based) step and shows its standard entry.
        /// </summary>
        public void SetCalibrationStep(byte step)
        {
            // Steps outside 1 to StepCount are ignored. With a StepCount of 3, steps 0 and 4
            // change nothing.
            if (_calibration == null || step < 1 || step > _calibration.StepCount)
            {
                return;
            }
            // The step is stored first so that CurrentStep.Step, read in NextState, already gives
            // the new step.
            _calibration.CurrentStep = step;
            _calibratingVM.ResetGroupSetups();
            CurrentState = CalibratingState.Standard;
            _calibratingVM.SetStep(step);
            NextState();
        }

        private void CheckStabilization()
        {
            byte diagCode = 0;
            // The device fills diagCode through the ref argument; any non-zero code ends the
            // calibration as Failed.
            byte progress = GlobalSettings.Instance.HepiCom.GetCalStepProgress(_calibratingVM.Sensor.Sensor,
                _calibration.CalNumber, CurrentStep.Step, ref diagCode);
            _calibratingVM.CommandSent();

            if (diagCode > 0)
            {
                // The diagnostic text is kept for the failure screen before the state switches to
                // Failed.
                LastCalibrationError = UIStrings.GetDiagCodeString(diagCode);
                CurrentState = CalibratingState.Failed;
                NextState();
                return;
            }

            // The displayed percentage only rises. With 60 shown and 55 read, 60 stays on screen.
            if (progress > _calibratingVM.StabilizingPercent)
            {
                _calibratingVM.StabilizingPercent = progress;
            }
            _calibratingVM.UpdateValues();

            if (progress >= 100)
            {
                // The percentage is reset for the next step. In auto mode the data is captured at
                // once; otherwise the stable screen waits for the user.
                _calibratingVM.StabilizingPercent = 0;
                if (_calibratingVM.AutoCalibrationMode)
                {
                    _calibratingVM.CaptureData();
                }
                else
                {
                    CurrentState = CalibratingState.Stable;
                    NextState();
                }
            }
        }

        #endregion

        private void DisposeChildren()
        {
            // Nulling each field after disposal lets NextState's guard and
            // CancelCurrentCalibration see that the screen is gone.
            if (_calibratingVM != null)
            {
                _calibratingVM.Dispose();
                _calibratingVM = null;
            }
            if (_checkVM != null)
            {
                _checkVM.Dispose();
                _checkVM = null;
            }
            if (_checkCompleteVM != null)
            {
                _checkCompleteVM.Dispose();
                _checkCompleteVM = null;
            }
        }

        /// <summary>
        /// DisposeChildren leaves the overview alone, since it lives for the whole page, so it is
        /// disposed separately here.
        /// </summary>
        protected override void OnDispose()
        {
            DisposeChildren();
            _calibrationOverviewVM.Dispose();
            base.OnDispose();
        }
    }
}
