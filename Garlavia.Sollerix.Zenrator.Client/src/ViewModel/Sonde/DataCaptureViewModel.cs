/*
 * Collects snapshot rows of the current parameter readings and keeps them newest-first, tracking
 * whether they have been saved since the last change. CaptureData builds a row from each
 * parameter's latest point in the order CapturedColumns sorts them, and SaveData passes that same
 * order to the writer so the columns line up. The Clear, Save and New Log commands lead to
 * ClearData, SaveData and CreateNewLog. Events tell the owning page about captures, clears,
 * new-log requests and stability-check changes. CaptureData does nothing until the owner sets
 * AllParameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Captures rows of the live readings (by hand, or on every displayed reading in auto-capture
    /// mode) and saves them as an .hlf log. Each captured row holds a timestamp point followed by
    /// the latest point of every parameter in captured-column order.
    /// </summary>
    public class DataCaptureViewModel : ViewModelBase
    {
        /// <summary>
        /// Chooses which stability flag CaptureData consults, and is passed on to SaveCapturedData.
        /// </summary>
        private readonly bool _isDepthProfile;
        private readonly IDialogService _dialogService;
        private readonly ObservableCollection<List<DataPoint>> _capturedDataArray = new ObservableCollection<List<DataPoint>>();
        private SaveDataCaptureViewModel _saveDataCaptureVM;
        private bool _useStabilityCheck;
        private bool _inAutoCaptureMode;
        /// <summary>
        /// Starts true so that an untouched, empty capture never asks before exit. Each capture
        /// clears it, and a successful save or a clear sets it again.
        /// </summary>
        private bool _dataSaved = true;
        private RelayCommand _captureCmd;
        private RelayCommand _clearCmd;
        private RelayCommand _saveCmd;
        private RelayCommand _newLogCmd;

        public event EventHandler<DataCaptureEventArgs> DataCapturedEvent;
        public event EventHandler ClearDataEvent;
        public event EventHandler CreateNewLogEvent;
        public event EventHandler<StabilityArgs> ChangeStabilityEvent;

        public DataCaptureViewModel(bool isDepthProfile, bool isManual)
            : base(GlobalSettings.Instance.MonitoringLogger)
        {
            DisplayName = UIStrings.Monitoring_DataCapture;
            _isDepthProfile = isDepthProfile;
            // A depth profile set to automatic captures on its own from the start.
            _inAutoCaptureMode = false;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
        }

        #region Properties

        public ObservableCollection<ParameterViewModel> AllParameters { get; set; }

        public SaveDataCaptureViewModel SaveDataCaptureVM
        {
            get { return _saveDataCaptureVM ?? (_saveDataCaptureVM = new SaveDataCaptureViewModel()); }
        }

        public bool UseStabilityCheck
        {
            get { return _useStabilityCheck; }
            set
            {
                // Only a real change notifies, so setting the same value twice does not raise
                // ChangeStabilityEvent again.
                if (_useStabilityCheck != value)
                {
                    _useStabilityCheck = value;
                    OnPropertyChanged("UseStabilityCheck");
                    EventHandler<StabilityArgs> handler = ChangeStabilityEvent;
                    if (handler != null)
                    {
                        handler(this, new StabilityArgs { UsesStabilityCheck = value });
                    }
                }
            }
        }

        public bool InAutoCaptureMode
        {
            get { return _inAutoCaptureMode; }
            set
            {
                _inAutoCaptureMode = value;
                OnPropertyChanged("InAutoCaptureMode");
            }
        }

        public bool IsRealTimeStable { get; set; }

        public bool IsDepthProfileStable { get; set; }

        /// <summary>
        /// Newest row first.
        /// </summary>
        public IList<List<DataPoint>> CapturedDataArray
        {
            get { return _capturedDataArray; }
        }

        /// <summary>
        /// Leaving asks first while captured rows have not been saved.
        /// </summary>
        public bool PromptOnExit
        {
            get { return !_dataSaved && _capturedDataArray.Count > 0; }
        }

        #endregion

        #region Commands

        public ICommand CaptureCmd
        {
            // Each command is created on first read and then reused, so bindings keep one
            // instance. The button path counts as manual and so skips the stability check.
            get { return _captureCmd ?? (_captureCmd = new RelayCommand(param => CaptureData(true))); }
        }

        public ICommand ClearAllCmd
        {
            // Clear and Save are enabled only while rows exist. RelayCommand re-evaluates this
            // when the CommandManager requeries.
            get { return _clearCmd ?? (_clearCmd = new RelayCommand(param => ClearData(), param => _capturedDataArray.Count > 0)); }
        }

        public ICommand SaveCmd
        {
            get { return _saveCmd ?? (_saveCmd = new RelayCommand(param => SaveData(), param => _capturedDataArray.Count > 0)); }
        }

        public ICommand NewLogCmd
        {
            get { return _newLogCmd ?? (_newLogCmd = new RelayCommand(param => CreateNewLog())); }
        }

        #endregion

        /// <summary>
        /// Adds one row of the latest readings. An automatic capture with the stability check on
        /// is skipped while the readings are unstable.
        /// </summary>
        public void CaptureData(bool manual)
        {
            if (AllParameters == null || AllParameters.Count == 0)
            {
                return;
            }
            // Only the flag for the current capture kind counts; for example, a depth profile
            // ignores IsRealTimeStable.
            bool stable = _isDepthProfile ? IsDepthProfileStable : IsRealTimeStable;
            // Only automatic captures are held back. A manual capture is taken even with unstable
            // readings, and with the check off every automatic capture goes through.
            if (!manual && UseStabilityCheck && !stable)
            {
                return;
            }

            List<ParameterViewModel> columns = CapturedColumns();
            List<DataPoint> row = new List<DataPoint>(columns.Count + 1);
            // Column 0 of every row is the capture time, so a parameter's point sits at its
            // captured-column index plus one.
            row.Add(DataPoint.CreateDataPoint(DateTime.Now));
            foreach (ParameterViewModel param in columns)
            {
                // A parameter with no reading yet gets an empty point, so the later columns do not
                // shift left.
                row.Add(param.LatestDataPoint ?? new DataPoint());
            }
            // Inserting at the front keeps the newest row first.
            _capturedDataArray.Insert(0, row);
            _dataSaved = false;

            EventHandler<DataCaptureEventArgs> handler = DataCapturedEvent;
            if (handler != null)
            {
                handler(this, new DataCaptureEventArgs { Manual = manual });
            }
        }

        /// <summary>
        /// The parameters in the order their points are stored in a captured row.
        /// </summary>
        public List<ParameterViewModel> CapturedColumns()
        {
            // Sorting a copy leaves AllParameters in its own order while captures use the
            // comparer's column order.
            List<ParameterViewModel> columns = new List<ParameterViewModel>(AllParameters);
            columns.Sort(new ParameterViewModelCapturedColComparer());
            return columns;
        }

        private void ClearData()
        {
            ConfirmPopupViewModel confirm = new ConfirmPopupViewModel();
            confirm.DisplayName = UIStrings.Monitoring_ClearAllCapturedData;
            confirm.Message = UIStrings.Monitoring_ClearAllCapturedData;
            // Both Cancel and a null dialog result keep the rows; only an explicit true clears
            // them.
            if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, confirm) != true)
            {
                return;
            }
            _capturedDataArray.Clear();
            // Nothing is left to lose, so PromptOnExit turns false.
            _dataSaved = true;
            EventHandler handler = ClearDataEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Asks for the file (unless a depth profile already named it) and writes the rows.
        /// </summary>
        private void SaveData()
        {
            if (string.IsNullOrEmpty(SaveDataCaptureVM.FileName) || string.IsNullOrEmpty(SaveDataCaptureVM.FilePath))
            {
                if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, SaveDataCaptureVM) != true)
                {
                    return;
                }
                // The folder chosen in the dialog becomes FilePath, which lets the check above
                // pass on the next save, so later saves write without asking.
                SaveDataCaptureVM.FilePath = SaveDataCaptureVM.SavePath;
            }
            UIServices.SetBusyState();
            // The saved flag takes the write's result, so a failed write keeps PromptOnExit true
            // while rows remain.
            _dataSaved = SaveDataCaptureVM.SaveCapturedData(_capturedDataArray, CapturedColumns(), _isDepthProfile);
        }

        private void CreateNewLog()
        {
            EventHandler handler = CreateNewLogEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
