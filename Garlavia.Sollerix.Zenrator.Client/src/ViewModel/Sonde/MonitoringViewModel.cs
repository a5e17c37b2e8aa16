/*
 * Runs live monitoring of the connected device and turns its readings into on-screen rows and
 * exported text. The constructor builds the parameter lists from the global sensor list, wires up
 * events from a DataCaptureViewModel, and creates two dispatcher timers: one polls values, the
 * other pings the device. On the first poll tick, the parameter IDs are registered with the
 * device. After that, about once a second AddDataToArray feeds every value into its parameter and,
 * every MonitoringInterval seconds, puts a new row at the top of CurDataArray. The save commands
 * write tab-separated headers and rows from CurDataArray, or from the rows selected in tableView,
 * to the clipboard or a file.
 */
using log4net;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Derived classes can react to each displayed row by overriding HandleDataChange. Other
    /// objects listen through DataChanged, DataCaptured, DataCleared and CreateNewLog. Both
    /// constructors read GlobalSettings.Instance.CurrentDevice, so a current device must be set
    /// before this view model is created.
    /// </summary>
    public class MonitoringViewModel : WorkspaceViewModel
    {
        #region Data Field
        /// <summary>
        /// When true, the next update tick registers the parameter IDs with the device and resets
        /// the poll and display schedule. Activated sets it back to true.
        /// </summary>
        private bool _firstTime = true;
        protected const string CsvExt = ".csv";
        protected const string Delim = "\t";
        /// <summary>
        /// Ping period in seconds. It is passed as the seconds argument of every ping-timer
        /// TimeSpan.
        /// </summary>
        private const int DEVICE_PING_TIME = 9;

        /// <summary>
        /// Number of seconds between displayed rows. The MonitoringInterval setter keeps it at 1 or
        /// more.
        /// </summary>
        private int _monitoringInterval = 1;
        protected DataCaptureViewModel _dataCaptureVM;
        private DispatcherTimer _updateDataTimer;
        private DispatcherTimer _pingDeviceTimer;
        private DeviceTypeEnum _deviceType;
        /// <summary>
        /// Time of the next device poll. After each poll it moves forward by exactly one second
        /// from its old value, not from the current time, so polls that fall behind catch up on
        /// later ticks.
        /// </summary>
        private DateTime _nextTimeToUpdateData;
        /// <summary>
        /// Time of the next displayed row. After each row it moves forward by MonitoringInterval
        /// seconds.
        /// </summary>
        private DateTime _nextTimeToDisplayData;
        /// <summary>
        /// Time stamp expected for the next device reading. AddDataToArray uses it to line readings
        /// up on one-second steps. It starts at the default DateTime value, so the first reading
        /// always uses the device's own time.
        /// </summary>
        private DateTime _nextSondeTimeStamp;
        /// <summary>
        /// Result of the last SetupParamIDGroup call. While it is false, no readings are fetched,
        /// but auto capture can still fire.
        /// </summary>
        private bool _paramsSetup;
        /// <summary>
        /// True only when the depth-profile constructor built this object. It picks the
        /// "DepthProfile" settings key in CustomSort and controls whether DataChanged fires for
        /// polls that add no row.
        /// </summary>
        private bool _isDepthProfile;
        /// <summary>
        /// Counts rows added to CurDataArray. Nothing in this class reads it.
        /// </summary>
        private int _dataPts;
        /// <summary>
        /// Full path of the last file written by SaveMonitorFile. It is empty when the dialog was
        /// cancelled.
        /// </summary>
        protected string _saveFilePath;
        private RelayCommand _allToCbCommand;
        private RelayCommand _allToFileCommand;
        private RelayCommand _selectedToCbCommand;
        private RelayCommand _selectedToFileCommand;

        /// <summary>
        /// Public fields that the owning view is expected to fill in. GetSelectedData reads
        /// tableView.SelectedItems, so tableView must be set before a "selected" save command runs.
        /// </summary>
        public GridView viewLayout;
        public ListView tableView;

        /// <summary>
        /// Byte sequence that GetByteOrderMask decodes as UTF-8 and puts at the start of clipboard
        /// text. Both constructors set it.
        /// </summary>
        protected byte[] BOM;

        // A field, not an event, so that RealtimeViewModel can raise it.
        public EventHandler ViewOptionsChanged;

        /// <summary>
        /// Raised after each new row is added. It is also raised on non-display polls, but only in
        /// depth-profile mode. The event arguments are null.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Forwarded from the DataCaptureViewModel, with this view model as sender.
        /// </summary>
        public event EventHandler<DataCaptureEventArgs> DataCaptured;

        public event EventHandler DataCleared;

        public event EventHandler CreateNewLog;

        /// <summary>
        /// Backing list for CurDataArray. Each entry is one displayed row: index 0 holds the
        /// time-stamp point, followed by the displayed parameters' points.
        /// </summary>
        private ObservableCollection<List<DataPoint>> _curDataArray;
        /// <summary>
        /// Parameters in AllParameters order. It is built together with _paramFilteredListAllUnits
        /// on first access to AllParameters.
        /// </summary>
        private ObservableCollection<ParameterViewModel> _paramFilteredList;
        /// <summary>
        /// Parameters whose order matches the ID list sent to the device. Device values are matched
        /// to these entries by position.
        /// </summary>
        private ObservableCollection<ParameterViewModel> _paramFilteredListAllUnits;
        private bool _useStabilityCheck;
        #endregion

        #region Constructor
        /// <summary>
        /// Real-time constructor. The order matters: the first read of AllParameters (inside
        /// GetTableParameters) builds both parameter lists, and AllParametersAllUnits then returns
        /// the list that was already built. The timers are created last, after all lists and
        /// handlers exist.
        /// </summary>
        public MonitoringViewModel(ILog log, bool useStabilityCheck)
            : base(log)
        {
            base.DisplayName = UIStrings.NavBar_Monitoring;
            bool isDepthProfile = false;  // This constructor is only for Real Time
            this._isDepthProfile = isDepthProfile;

            // We need to cache the device type because if we end up 
            // disconnecting at the end from the device and the ping
            // timer has not been stopped (dirty shutdown), the current
            // device will change to Unknown and could caused problems
            this._deviceType = GlobalSettings.Instance.CurrentDevice.DeviceType;

            // The table list is built first because CustomSort checks whether each graph parameter
            // is in ParameterTableList when it assigns column positions.
            this.ParameterTableList = this.GetTableParameters(isDepthProfile);
            this.ParameterGraphList = this.CustomSort(this.GetGraphParameters(isDepthProfile));
            this._dataCaptureVM = new DataCaptureViewModel(isDepthProfile, false);
            this._dataCaptureVM.AllParameters = this.AllParametersAllUnits;
            this._dataCaptureVM.UseStabilityCheck = useStabilityCheck;
            this.UseStabilityCheck = useStabilityCheck;

            // Numbering starts at 1 because position 0 of each data row holds the time-stamp
            // point. The export methods use IndexInParameterList to pick a parameter's point from
            // a row.
            byte i = 1;
            foreach (ParameterViewModel param in this.AllParameters)
            {
                // Make sure data collection is starting fresh
                param.ClearData();
                param.IndexInParameterList = i;
                i++;
            }

            _dataCaptureVM.DataCapturedEvent += OnDataCaptured;
            _dataCaptureVM.ClearDataEvent += OnDataCleared;
            _dataCaptureVM.CreateNewLogEvent += OnCreateNewLog;
            _dataCaptureVM.ChangeStabilityEvent += OnChangeStability;

            // This DispatcherTimer constructor starts the timer at once, so the first update tick
            // comes about 50 ms later on the creating thread's dispatcher. That first tick
            // switches the interval to 200 ms.
            this._updateDataTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 50), DispatcherPriority.Normal, Timer_UpdateData, Dispatcher.CurrentDispatcher);
            // Starts pinging every DEVICE_PING_TIME seconds on the same dispatcher.
            this._pingDeviceTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, DEVICE_PING_TIME), DispatcherPriority.Normal, Timer_PingDevice, Dispatcher.CurrentDispatcher);

            BOM = new byte[] { 0xef, 0xbb, 0xbf };
        }

        /// <summary>
        /// Depth-profile constructor. It differs from the real-time one in that it copies the save
        /// file name and path, the manual flag and the stability setting from the depth-profile
        /// settings view model.
        /// </summary>
        public MonitoringViewModel(ILog log, DepthProfileSettingsViewModel depthProfileSettingsVM)
            : base(log)
        {
            base.DisplayName = UIStrings.NavBar_Monitoring;
            bool isDepthProfile = true;
            this._isDepthProfile = isDepthProfile;

            // We need to cache the device type because if we end up 
            // disconnecting at the end from the device and the ping
            // timer has not been stopped (dirty shutdown), the current
            // device will change to Unknown and could caused problems
            this._deviceType = GlobalSettings.Instance.CurrentDevice.DeviceType;

            this.ParameterTableList = this.GetTableParameters(isDepthProfile);
            this.ParameterGraphList = this.CustomSort(this.GetGraphParameters(isDepthProfile));
            // The second argument tells the capture view model whether depth-profile capture is
            // manual.
            this._dataCaptureVM = new DataCaptureViewModel(isDepthProfile, depthProfileSettingsVM.IsManual);
            this._dataCaptureVM.SaveDataCaptureVM.FileName = depthProfileSettingsVM.SaveDataCaptureVM.FileName;
            this._dataCaptureVM.SaveDataCaptureVM.FilePath = depthProfileSettingsVM.SaveDataCaptureVM.FilePath;
            this._dataCaptureVM.AllParameters = this.AllParametersAllUnits;
            this._dataCaptureVM.UseStabilityCheck = depthProfileSettingsVM.UseStabilityCheck;
            this.UseStabilityCheck = depthProfileSettingsVM.UseStabilityCheck;

            byte i = 1;
            foreach (ParameterViewModel param in this.AllParameters)
            {
                // Make sure data collection is starting fresh
                param.ClearData();
                param.IndexInParameterList = i;
                i++;
            }

            _dataCaptureVM.DataCapturedEvent += OnDataCaptured;
            _dataCaptureVM.ClearDataEvent += OnDataCleared;
            _dataCaptureVM.CreateNewLogEvent += OnCreateNewLog;
            _dataCaptureVM.ChangeStabilityEvent += OnChangeStability;

            // All depth profile setup gets done in the
            // MonitoringDepthProfileViewModel
            this._pingDeviceTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, DEVICE_PING_TIME), DispatcherPriority.Normal, Timer_PingDevice, Dispatcher.CurrentDispatcher);
            this._updateDataTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 50), DispatcherPriority.Normal, Timer_UpdateData, Dispatcher.CurrentDispatcher);

            BOM = new byte[] { 0xef, 0xbb, 0xbf };
        }

        /// <summary>
        /// Stops both timers before the capture view model is disposed, so no tick can reach a
        /// disposed object.
        /// </summary>
        protected override void OnDispose()
        {
            this.StopMonitoringData();

            if (this._dataCaptureVM != null)
            {
                this._dataCaptureVM.Dispose();
            }
            base.OnDispose();
        }
        #endregion

        #region Event method
        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null call. The event is re-raised with this view model as
        /// sender.
        /// </summary>
        private void OnDataCaptured(object sender, DataCaptureEventArgs e)
        {
            EventHandler<DataCaptureEventArgs> tempDataCaptured = this.DataCaptured;
            if (tempDataCaptured != null)
            {
                tempDataCaptured(this, e);
            }
        }

        private void OnDataCleared(object sender, EventArgs e)
        {
            EventHandler tempDataCleared = this.DataCleared;
            if (tempDataCleared != null)
            {
                tempDataCleared(this, e);
            }
        }

        /// <summary>
        /// Stops polling and pinging before listeners start a new log. Monitoring resumes only when
        /// StartMonitoringData runs or MonitoringInterval is set.
        /// </summary>
        private void OnCreateNewLog(object sender, EventArgs e)
        {
            this._updateDataTimer.Stop();
            this._pingDeviceTimer.Stop();

            EventHandler tempCreateNewLog = this.CreateNewLog;
            if (tempCreateNewLog != null)
            {
                tempCreateNewLog(this, e);
            }
        }

        /// <summary>
        /// Keeps this object's stability flag in line with changes made in the capture view model.
        /// </summary>
        private void OnChangeStability(object sender, StabilityArgs e)
        {
            this.UseStabilityCheck = e.UsesStabilityCheck;
        }
        #endregion

        #region Save Data ICommand
        /// <summary>
        /// Each command is created on first read and then reused. The command parameter is ignored.
        /// </summary>
        public ICommand SaveAllToClipboardCmd
        {
            get
            {
                if (this._allToCbCommand == null)
                {
                    this._allToCbCommand = new RelayCommand((param) => this.SaveAllToClipboard());
                }
                return this._allToCbCommand;
            }
        }

        public ICommand SaveAllToFileCmd
        {
            get
            {
                if (this._allToFileCommand == null)
                {
                    this._allToFileCommand = new RelayCommand((param) => this.SaveAllToFile());
                }
                return this._allToFileCommand;
            }
        }

        public ICommand SaveSelectedToFileCmd
        {
            get
            {
                if (this._selectedToFileCommand == null)
                {
                    this._selectedToFileCommand = new RelayCommand((param) => this.SaveSelectedToFile());
                }
                return this._selectedToFileCommand;
            }
        }

        public ICommand SaveSelectedToClipboardCmd
        {
            get
            {
                if (this._selectedToCbCommand == null)
                {
                    this._selectedToCbCommand = new RelayCommand((param) => this.SaveSelectedToClipboard());
                }
                return this._selectedToCbCommand;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Plain display options with no change notification. They are stored for the view to use.
        /// </summary>
        public bool IsAutoScaleDepth { get; set; }

        public float ManualDepth { get; set; }

        public LogFileDisplayViewModel.DisplayViewEnum DisplayView { get; set; }
                
        public DataCaptureViewModel DataCaptureVM
        {
            get { return this._dataCaptureVM; }
        }

        /// <summary>
        /// Created empty on first read. Setting it replaces the whole collection and raises a
        /// change notification.
        /// </summary>
        public ObservableCollection<List<DataPoint>> CurDataArray
        {
            get
            {
                if (this._curDataArray == null)
                {
                    this._curDataArray = new ObservableCollection<List<DataPoint>>();
                }
                return this._curDataArray;
            }
            set
            {
                this._curDataArray = value;
                this.OnPropertyChanged("CurDataArray");
            }
        }

        /// <summary>
        /// The three view flags all map onto DisplayView. Setting a flag to true selects that view.
        /// Setting it to false only raises the notification and leaves DisplayView unchanged.
        /// </summary>
        public bool SplitView
        {
            get
            {
                return (this.DisplayView == LogFileDisplayViewModel.DisplayViewEnum.SplitView) ? true : false;
            }
            set
            {
                if (value == true)
                {
                    this.DisplayView = LogFileDisplayViewModel.DisplayViewEnum.SplitView;
                }
                this.OnPropertyChanged("SplitView");
            }
        }

        public bool TableView
        {
            get
            {
                return (this.DisplayView == LogFileDisplayViewModel.DisplayViewEnum.TableOnly) ? true : false;
            }
            set
            {
                if (value == true)
                {
                    this.DisplayView = LogFileDisplayViewModel.DisplayViewEnum.TableOnly;
                }
                this.OnPropertyChanged("TableView");
            }
        }

        public bool GraphView
        {
            get
            {
                return (this.DisplayView == LogFileDisplayViewModel.DisplayViewEnum.GraphOnly) ? true : false;
            }
            set
            {
                if (value == true)
                {
                    this.DisplayView = LogFileDisplayViewModel.DisplayViewEnum.GraphOnly;
                }
                this.OnPropertyChanged("GraphView");
            }
        }

        /// <summary>
        /// Setting the interval clamps values below 1 up to 1 (for example, 0 becomes 1), restarts
        /// both timers and schedules the next poll one interval from now. _nextTimeToDisplayData
        /// keeps its old value.
        /// </summary>
        public int MonitoringInterval
        {
            get
            {
                return this._monitoringInterval;
            }
            set
            {                
                if (value < 1)
                {
                    value = 1;
                }
                this._monitoringInterval = value;
                this._updateDataTimer.Stop();
                this._pingDeviceTimer.Stop();
                this._updateDataTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                this._pingDeviceTimer.Interval = new TimeSpan(0, 0, 0, DEVICE_PING_TIME);
                this._nextTimeToUpdateData = DateTime.Now.AddSeconds(this._monitoringInterval);
                this._updateDataTimer.Start();
                this._pingDeviceTimer.Start();

                this.OnPropertyChanged("MonitoringInterval");
            }
        }

        public bool ShowSymbols { get; set; }

        public bool ShowGrid { get; set; }

        public LineThicknessEnum LineThickness { get; set; }

        public TextSizeEnum TextSize { get; set; }

        public ObservableCollection<ParameterViewModel> ParameterTableList { get; set; }

        public ObservableCollection<ParameterViewModel> ParameterGraphList { get; set; }

        /// <summary>
        /// The first read builds both this list and the all-units list in one pass. Assigning null
        /// makes the next read build both lists again.
        /// </summary>
        public ObservableCollection<ParameterViewModel> AllParameters
        {
            get
            {
                if (this._paramFilteredList == null)
                {
                    this.CreateFilteredParameters(out this._paramFilteredListAllUnits, out this._paramFilteredList);
                }
                return this._paramFilteredList;
            }
            set
            {
                this._paramFilteredList = value;
            }
        }

        /// <summary>
        /// Builds only this list when it is read before AllParameters. In that case it gets its own
        /// line colours.
        /// </summary>
        public ObservableCollection<ParameterViewModel> AllParametersAllUnits
        {
            get
            {
                if (this._paramFilteredListAllUnits == null)
                {
                    this._paramFilteredListAllUnits = this.CreateFilteredParametersAllUnits();
                }
                return this._paramFilteredListAllUnits;
            }
            set
            {
                this._paramFilteredListAllUnits = value;
            }
        }

        /// <summary>
        /// Virtual so derived classes can add their own behaviour. AddDataToArray passes it to each
        /// parameter's AddLiveData and uses it to decide whether the stability flags are
        /// recomputed.
        /// </summary>
        public virtual bool UseStabilityCheck
        {
            get
            {
                return this._useStabilityCheck;
            }
            set
            {
                this._useStabilityCheck = value;
                this.OnPropertyChanged("UseStabilityCheck");
            }
        }

        private bool _isRealTimeStable = true;
        /// <summary>
        /// The setter also raises a notification for StabilityRealTimeString, so bound text is
        /// refreshed when the flag changes.
        /// </summary>
        public bool IsRealTimeStable
        {
            get
            {
                return this._isRealTimeStable;
            }
            set
            {
                this._isRealTimeStable = value;
                this.OnPropertyChanged("IsRealTimeStable");
                this.OnPropertyChanged("StabilityRealTimeString");
            }
        }

        private bool _isDepthProfileStable = true;
        public bool IsDepthProfileStable
        {
            get
            {
                return this._isDepthProfileStable;
            }
            set
            {
                this._isDepthProfileStable = value;
                this.OnPropertyChanged("IsDepthProfileStable");
                this.OnPropertyChanged("StabilityDepthProfileString");
            }
        }

        private bool _isDepthProfileWithinWindow = true;
        /// <summary>
        /// Stored flag with change notification. Nothing in this class sets it except through this
        /// setter.
        /// </summary>
        public bool IsDepthProfeilWithinWindow
        {
            get
            {
                return this._isDepthProfileWithinWindow;
            }
            set
            {
                this._isDepthProfileWithinWindow = value;
                this.OnPropertyChanged("IsDepthProfeilWithinWindow");
            }
        }

        /// <summary>
        /// Chooses between the stable and unstable UI strings based on the matching flag.
        /// </summary>
        public string StabilityRealTimeString
        {
            get
            {
                if (this.IsRealTimeStable)
                {
                    return UIStrings.Calibration_Stable;
                }

                return UIStrings.Monitoring_Unstable;
            }
        }

        public string StabilityDepthProfileString
        {
            get
            {
                if (this.IsDepthProfileStable)
                {
                    return UIStrings.Calibration_Stable;
                }

                return UIStrings.Monitoring_Unstable;
            }
        }
        #endregion

        #region MonitorData method
        /// <summary>
        /// The LiveMonitoring flag is cleared only when the update timer exists. The timers are
        /// only stopped, not disposed, so StartMonitoringData can restart them.
        /// </summary>
        public void StopMonitoringData()
        {
            if (this._updateDataTimer != null)
            {
                GlobalSettings.Instance.LiveMonitoring = false;
                this._updateDataTimer.Stop();
            }
            if (this._pingDeviceTimer != null)
            {
                this._pingDeviceTimer.Stop();
            }
        }

        /// <summary>
        /// Restarts both timers with their normal intervals and schedules the first poll one second
        /// from now. The display schedule keeps its current value.
        /// </summary>
        public void StartMonitoringData()
        {
            if (this._updateDataTimer != null)
            {
                this._updateDataTimer.Stop();
                this._updateDataTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                this._nextTimeToUpdateData = DateTime.Now.AddSeconds(1.0);
                this._updateDataTimer.Start();
            }
            if (this._pingDeviceTimer != null)
            {
                this._pingDeviceTimer.Stop();
                this._pingDeviceTimer.Interval = new TimeSpan(0, 0, 0, DEVICE_PING_TIME);
                this._pingDeviceTimer.Start();
            }
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Writes a header line: the Date label, then each table parameter's abbreviation and units
        /// in column order, separated by tabs. A newline follows only the last parameter, so an
        /// empty table list gives no line break.
        /// </summary>
        private void GetHeaders(ref StringBuilder sb)
        {
            ParameterViewModelColComparer paramColComparer = new ParameterViewModelColComparer();
            List<ParameterViewModel> localParams = new List<ParameterViewModel>(this.ParameterTableList);
            localParams.Sort(paramColComparer);
            sb.Append(UIStrings.LogFileView_Date);  // First column is Date
            sb.Append("\t");

            for (int i = 0; i < localParams.Count; i++)
            {
                sb.Append(localParams[i].AbbrAndUnits);

                if (i < localParams.Count - 1)
                {
                    sb.Append("\t");
                }
                else
                {
                    sb.Append("\n");
                }
            }
        }

        /// <summary>
        /// Clipboard text starts with the decoded BOM bytes, then the header, then every row in
        /// CurDataArray, newest first.
        /// </summary>
        private void SaveAllToClipboard()
        {
            StringBuilder sb = new StringBuilder();

            this.GetByteOrderMask(ref sb);
            this.GetHeaders(ref sb);
            this.GetAllData(ref sb);

            Clipboard.SetData(DataFormats.UnicodeText, sb.ToString());
        }

        /// <summary>
        /// Same content as the clipboard version but without GetByteOrderMask. The text is passed
        /// to the save dialog flow.
        /// </summary>
        private void SaveAllToFile()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            this.GetHeaders(ref sb);
            this.GetAllData(ref sb);
            this.SaveMonitorFile(sb);
        }

        /// <summary>
        /// Copies the rows selected in tableView and sorts them with the time-stamp comparer. Each
        /// line starts with row[0]'s time stamp, followed by the table parameters' display values
        /// in column order.
        /// </summary>
        protected void GetSelectedData(ref StringBuilder sb)
        {
            ParameterViewModelColComparer paramColComparer = new ParameterViewModelColComparer();
            List<ParameterViewModel> localParams = new List<ParameterViewModel>(this.ParameterTableList);
            localParams.Sort(paramColComparer);

            List<List<DataPoint>> SelectedData = new List<List<DataPoint>>();
            
            foreach (List<DataPoint> listRow in this.tableView.SelectedItems)
            {
                SelectedData.Add(listRow);
            }

            DataPointListTimestampComparer condpComparer = new DataPointListTimestampComparer();
            SelectedData.Sort(condpComparer);

            for (int i = 0; i < SelectedData.Count; i++)
            {
                List<DataPoint> curPointList = SelectedData[i];
                // Position 0 of every row is the time-stamp point added by AddDataToArray.
                sb.Append(curPointList[0].TimeStamp);
                sb.Append("\t");

                for (int j = 0; j < localParams.Count; j++)
                {
                    ParameterViewModel paramItem = localParams[j];
                    sb.Append(curPointList[(int)paramItem.IndexInParameterList].DisplayValue);

                    if (j < localParams.Count - 1)
                    {
                        sb.Append("\t");
                    }
                    else
                    {
                        sb.Append("\n");
                    }
                }
            }
        }

        /// <summary>
        /// Overwrite prompting is off because the name is made unique afterwards.
        /// Utility.GetUniqueFileName picks a name in the chosen folder with the .csv extension, so
        /// the file written can differ from the name typed in. Text is written as UTF-16
        /// (Encoding.Unicode). If the dialog is cancelled, _saveFilePath stays empty and nothing is
        /// written.
        /// </summary>
        private void SaveMonitorFile(StringBuilder sb)
        {
            Forms.SaveFileDialog saveFileDialog1 = new Forms.SaveFileDialog();
            saveFileDialog1.Filter = Utility.CSV_FILTER_STRING;
            saveFileDialog1.OverwritePrompt = false;
            
            this._saveFilePath = string.Empty;
            Forms.DialogResult dResult = saveFileDialog1.ShowDialog();
            if (dResult == Forms.DialogResult.OK)
            {
                string desiredDir = saveFileDialog1.FileName;
                string fileName = Path.GetFileName(desiredDir);
                string directory = Path.GetDirectoryName(desiredDir);
                string nameWithoutExt = Path.GetFileNameWithoutExtension(desiredDir);
                fileName = Utility.GetUniqueFileName(directory, nameWithoutExt, MonitoringViewModel.CsvExt);
                this._saveFilePath = Path.Combine(directory, fileName);
                using (StreamWriter csvStr = new StreamWriter(this._saveFilePath, false, System.Text.Encoding.Unicode))  // false = overwrites without appending
                {
                    csvStr.Write(sb);
                }
            }
        }

        /// <summary>
        /// Same as SaveAllToClipboard, but only the rows selected in the table are written.
        /// </summary>
        private void SaveSelectedToClipboard()
        {
            StringBuilder sb = new StringBuilder();

            this.GetByteOrderMask(ref sb);
            this.GetHeaders(ref sb);
            this.GetSelectedData(ref sb);

            Clipboard.SetData(DataFormats.UnicodeText, sb.ToString());
        }

        private void SaveSelectedToFile()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            this.GetHeaders(ref sb);
            this.GetSelectedData(ref sb);
            this.SaveMonitorFile(sb);
        }

        /// <summary>
        /// Writes every row of CurDataArray. The time stamp is read from the data point of the
        /// first parameter in column order, not from row[0], and is followed by each parameter's
        /// display value. An empty table list writes nothing.
        /// </summary>
        protected void GetAllData(ref StringBuilder sb)
        {
            List<ParameterViewModel> localParams = new List<ParameterViewModel>(this.ParameterTableList);
            ParameterViewModelColComparer paramColComparer = new ParameterViewModelColComparer();
            localParams.Sort(paramColComparer);

            for (int i = 0; i < this.CurDataArray.Count; i++)
            {
                for(int j=0; j<localParams.Count;j++)
                {
                    if (j == 0)
                    {
                        sb.Append(this.CurDataArray[i][(int)(localParams[j].IndexInParameterList)].TimeStamp);
                        sb.Append("\t");
                    }
                    sb.Append(this.CurDataArray[i][(int)(localParams[j].IndexInParameterList)].DisplayValue);

                    if (j < localParams.Count - 1)
                    {
                        sb.Append("\t");
                    }
                    else
                    {
                        sb.Append("\n");
                    }
                }
            }
        }
        
        /// <summary>
        /// Decodes the BOM bytes with UTF-8 and appends the resulting text.
        /// </summary>
        private void GetByteOrderMask(ref StringBuilder sb)
        {
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            string byteOrder = encoding.GetString(this.BOM);

            sb.Append(byteOrder);
        }

        /// <summary>
        /// Clears DisplayOnGrid on every parameter, then shows only the categories the repository
        /// allows for this mode. If none match, every parameter is flagged and the AllParameters
        /// collection itself is returned, not a copy.
        /// </summary>
        private ObservableCollection<ParameterViewModel> GetTableParameters(bool depthProfile)
        {
            ObservableCollection<ParameterViewModel> tableParams = new ObservableCollection<ParameterViewModel>();
            if (this.AllParameters != null && this.AllParameters.Count > 0)
            {
                foreach (ParameterViewModel param in this.AllParameters)
                {
                    // Need reset the table at every start of monitoring
                    param.DisplayOnGrid = false;

                    if (DisplayedParametersRepository.ShowOnTable(param.Category, depthProfile))
                    {
                        param.DisplayOnGrid = true;
                        tableParams.Add(param);
                    }
                }

                // If the database is unavailable for some reason display everything
                if (tableParams.Count == 0)
                {
                    foreach (ParameterViewModel param in this.AllParameters)
                    {
                        param.DisplayOnGrid = true;
                    }
                    tableParams = this.AllParameters;
                }
            }
            return tableParams;
        }

        /// <summary>
        /// Clears DisplayOnGraph, then keeps the categories the repository allows. If none match,
        /// the first six parameters in AllParameters order are graphed instead; for example, ten
        /// parameters give six.
        /// </summary>
        private ObservableCollection<ParameterViewModel> GetGraphParameters(bool depthProfile)
        {
            ObservableCollection<ParameterViewModel> graphParams = new ObservableCollection<ParameterViewModel>();

            if (this.AllParameters != null)
            {
                foreach (ParameterViewModel param in this.AllParameters)
                {
                    // Need to reset the graph initially
                    param.DisplayOnGraph = false;

                    if (DisplayedParametersRepository.ShowOnGraph(param.Category, depthProfile))
                    {
                        param.DisplayOnGraph = true;
                        graphParams.Add(param);
                    }
                }

                if (graphParams.Count == 0)
                {
                    int count = 0;

                    foreach (ParameterViewModel param in this.AllParameters)
                    {
                        graphParams.Add(param);
                        param.DisplayOnGraph = true;
                        count++;

                        if (count >= 6)
                        {
                            break;
                        }
                    }
                }
            }

            return graphParams;
        }

        /// <summary>
        /// Table parameters get a ColIndex from the saved setting
        /// "ColumnOrder_&lt;TimeSeries|DepthProfile&gt;_&lt;Category&gt;", or 100 plus their
        /// position in the input when no setting exists. For example, the third item with no
        /// setting gets 102. These are sorted by column; parameters not in the table follow, sorted
        /// by name.
        /// </summary>
        protected ObservableCollection<ParameterViewModel> CustomSort(ObservableCollection<ParameterViewModel> parametersToGraph)
        {
            List<ParameterViewModel> filteredParameters = new List<ParameterViewModel>();
            List<ParameterViewModel> filteredParametersAlpha = new List<ParameterViewModel>();

            string status = "TimeSeries";
            if (this._isDepthProfile == true)
            {
                status = "DepthProfile";
            }

            int counter = 0;
            foreach (var item in parametersToGraph)
            {
                if (this.ParameterTableList.Contains(item))
                {
                    string key = string.Format("{0}_{1}_{2}", "ColumnOrder", status, item.Category);

                    if (this.SettingExists(key))
                    {
                        // int.Parse throws if the stored setting is not an integer.
                        item.ColIndex = int.Parse(this.GetSettingFromDB(key));
                    }
                    else
                    {
                        item.ColIndex = 100 + counter;
                    }
                    filteredParameters.Add(item);
                }
                else
                {
                    filteredParametersAlpha.Add(item);
                }

                // The counter counts every item, including those not in the table, so fallback
                // indexes follow the input position.
                counter++;
            }

            ParameterViewModelColComparer viewColComparer = new ParameterViewModelColComparer();
            filteredParameters.Sort(viewColComparer);

            ParameterViewModelNameComparer viewNameComparer = new ParameterViewModelNameComparer();
            filteredParametersAlpha.Sort(viewNameComparer);

            foreach (ParameterViewModel alphaItem in filteredParametersAlpha)
            {
                filteredParameters.Add(alphaItem);
            }

            return new ObservableCollection<ParameterViewModel>(filteredParameters);
        }

        /// <summary>
        /// Shows all of the parameters we have.
        /// </summary>
        private void CreateFilteredParameters(out ObservableCollection<ParameterViewModel> filteredParamsAllUnits, out ObservableCollection<ParameterViewModel> filteredParams)
        {
            List<ParameterViewModel> allParams = new List<ParameterViewModel>();
            List<ParameterViewModel> allParamsAllUnits = new List<ParameterViewModel>();

            SensorListViewModel allSensors = GlobalSettings.Instance.SensorsList;
            foreach (var sensor in allSensors.AllSensorsPlusSlave)
            {
                allParams.AddRange(sensor.Parameters.AllParameters);
                allParamsAllUnits.AddRange(sensor.Parameters.AllFilteredParametersAllUnits);
            }

            List<ParameterViewModel> externalDependencies = ExternalDependencyRepository.GetSystemExternalDependecies();
            allParams.AddRange(externalDependencies);
            allParamsAllUnits.AddRange(externalDependencies);

            int colorIndex = 0;
            foreach (var param in allParams)
            {
                param.LineColor = Utility.GetLineColor(param.Category, colorIndex);
                colorIndex++;
            }

            filteredParams = new ObservableCollection<ParameterViewModel>(allParams);
            filteredParamsAllUnits = new ObservableCollection<ParameterViewModel>(allParamsAllUnits);
        }

        /// <summary>
        /// Same as the all-units part of CreateFilteredParameters, but colours are assigned to this
        /// list, indexed by position.
        /// </summary>
        private ObservableCollection<ParameterViewModel> CreateFilteredParametersAllUnits()
        {
            List<ParameterViewModel> allParams = new List<ParameterViewModel>();

            SensorListViewModel allSensors = GlobalSettings.Instance.SensorsList;
            foreach (var sensor in allSensors.AllSensorsPlusSlave)
            {
                allParams.AddRange(sensor.Parameters.AllFilteredParametersAllUnits);
            }

            allParams.AddRange(ExternalDependencyRepository.GetSystemExternalDependecies());

            int colorIndex = 0;
            foreach (var param in allParams)
            {
                param.LineColor = Utility.GetLineColor(param.Category, colorIndex);
                colorIndex++;
            }

            return new ObservableCollection<ParameterViewModel>(allParams);
        }

        /// <summary>
        /// Lets derived classes build a row collection from a parameter list through ExportData.
        /// </summary>
        protected ObservableCollection<List<DataPoint>> CreateDataArray(ObservableCollection<ParameterViewModel> paramList)
        {
            return ExportData.DisplayDataPointList(paramList);
        }
        #endregion

        /// <summary>
        /// Setting _firstTime makes the next tick register parameter IDs again and reset the
        /// schedule.
        /// </summary>
        public override void Activated()
        {
            base.Activated();
            this._firstTime = true;
        }

        #region Private Methods
        /// <summary>
        /// Runs on every timer tick but polls only when _nextTimeToUpdateData has passed, which is
        /// roughly once a second. A row is added only when _nextTimeToDisplayData has also passed.
        /// For example, with an interval of 5, four polls out of five only update parameter series.
        /// Exceptions are logged, so the timer keeps running.
        /// </summary>
        private void Timer_UpdateData(object sender, EventArgs a)
        {
            try
            {
                if (this._firstTime)
                {
                    // Parameter IDs must be registered with the device before values can be read.
                    // This also runs again whenever GlobalSettings signals a change in groups.
                    this._paramsSetup = SetupParamIDGroup();
                    this._updateDataTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);  
                    this._pingDeviceTimer.Interval = new TimeSpan(0, 0, 0, DEVICE_PING_TIME);  
                    this._nextTimeToUpdateData = DateTime.Now;
                    this._nextTimeToDisplayData = DateTime.Now;
                    this._firstTime = false;
                }
                // If the number of channels changes show the new active channels available
                else if (GlobalSettings.Instance.UpdateGroups == true)
                {
                    this._paramsSetup = SetupParamIDGroup();
                    // The flag is cleared only after registering again, so a change is picked up
                    // once.
                    GlobalSettings.Instance.UpdateGroups = false;
                }

                if (DateTime.Now >= this._nextTimeToUpdateData)
                {
                    this._nextTimeToUpdateData = this._nextTimeToUpdateData.AddSeconds(1.0);

                    bool isTimeToAddData = false;
                    DateTime analyzerTime = DateTime.Now;
                    if (analyzerTime >= this._nextTimeToDisplayData)
                    {
                        this._nextTimeToDisplayData = this._nextTimeToDisplayData.AddSeconds(this.MonitoringInterval);
                        isTimeToAddData = true;
                    }

                    if (this._paramsSetup == true)
                    {
                        this.AddDataToArray(isTimeToAddData);
                    }

                    // Auto capture runs only on display ticks, and it does not depend on whether
                    // parameter setup succeeded.
                    if (this._dataCaptureVM.InAutoCaptureMode)
                    {
                        if (isTimeToAddData)
                        {
                            this._dataCaptureVM.CaptureData(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug(string.Format("Exception: {0}", e.StackTrace));
            }
        }

        /// <summary>
        /// If another device has become current, monitoring stops and the app goes back to the
        /// start screen. Otherwise the device is pinged, and the device type it returns is ignored.
        /// </summary>
        private void Timer_PingDevice(object sender, EventArgs a)
        {
            try
            {
                if (!GlobalSettings.Instance.IsCurrentDevice)
                {
                    this.StopMonitoringData();
                    GlobalSettings.Instance.MasterViewModel.RestartFromStartScreen();
                }
                else
                {
                    DeviceTypeEnum deviceType = DeviceTypeEnum.Unknown;

                    // delays can be created with a modem in the connection so we always let a
                    // failed connection pass because of a link delay
                    GlobalSettings.Instance.HepiCom.PingDevice(GlobalSettings.Instance.CurrentDevice.USBPort, ref deviceType);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(string.Format("Exception: {0}", e.StackTrace));
            }
        }

        /// <summary>
        /// Sends every parameter ID, in AllParametersAllUnits order, to the device. Returns true
        /// only when the device reports no error. That order decides how AddDataToArray matches the
        /// returned values.
        /// </summary>
        private bool SetupParamIDGroup()
        {
            ushort[] params_id = new ushort[this.AllParametersAllUnits.Count];
            for (int i = 0; i < this.AllParametersAllUnits.Count; i++)
            {
                params_id[i] = this.AllParametersAllUnits[i].ID;
            }

            HEPI_ErrorCodesEnum HepiErrorCode = GlobalSettings.Instance.HepiCom.SetupParamIDGroupOnSlave(params_id);
            return (HepiErrorCode == HEPI_ErrorCodesEnum.HEPI_NO_ERROR);
        }

        /// <summary>
        /// Fetches all values from the device, lines up the time stamp, and feeds each value into
        /// its parameter. For a display tick it also builds a row. The rows hold only parameters
        /// that are also in AllParameters.
        /// </summary>
        private DateTime AddDataToArray(bool displayData)
        {
            DateTime resultTime = DateTime.Now;
            if ((this.AllParametersAllUnits != null) && (this.AllParametersAllUnits.Count > 0))
            {
                List<DataPoint> data = new List<DataPoint>();

                ushort num_params = 0;
                THEPISysParamValRep[] paramvals = null;
                // Uses the cached device type from the constructor, not the current global device.
                GlobalSettings.Instance.HepiCom.GetParameterValuesFromSlave(this._deviceType, ref resultTime, ref num_params, ref paramvals);

                // Unless we are getting more than a second more recent values
                // than last time, we do not return a new point.  We only need
                // data for things that change in one second intervals.  If the deviceTime
                // is 2 seconds in the future, use that time instead.
                if (Math.Abs((resultTime - this._nextSondeTimeStamp).TotalSeconds) <= 2)
                {
                    // Example: expected 10:00:05, device says 10:00:06, so the point is stamped
                    // 10:00:05. If the device says 10:00:01 (4 s behind), the reading is dropped.
                    // If it says 10:00:09, the device time is used.
                    resultTime = this._nextSondeTimeStamp;
                }
                else if (resultTime < this._nextSondeTimeStamp)
                    return _nextSondeTimeStamp;

                // The next reading is expected one second after the stamp just used.
                this._nextSondeTimeStamp = resultTime.AddSeconds(1.0);

                if (num_params > 0)
                {
                    DataPoint dpTimeStamp = new DataPoint();
                    dpTimeStamp.TimeStamp = resultTime;
                    dpTimeStamp.IsTimeStamp = true;
                    dpTimeStamp.IsRealTimeStable = false;     // Defaults
                    dpTimeStamp.IsDepthProfileStable = false; // Defaults
                    data.Add(dpTimeStamp);

                    // Device values are matched to parameters by position. Values beyond the
                    // length of AllParametersAllUnits are ignored.
                    for (int index = 0; index < num_params; index++)
                    {
                        if (index < this.AllParametersAllUnits.Count)
                        {
                            bool isDisplayed = false;

                            // Do not display parameters that are not shown on the table
                            if (this.AllParameters.Contains(this.AllParametersAllUnits[index]))
                            {
                                isDisplayed = true;
                            }

                            // Every value is recorded in its parameter, even when it is not shown,
                            // so graphs and stability keep up to date.
                            DataPoint dp = this.AllParametersAllUnits[index].AddLiveData(paramvals[index].ParamVal, resultTime, this.UseStabilityCheck, paramvals[index].ParamStatus);

                            if (isDisplayed)
                            {
                                data.Add(dp);
                            }
                        }
                    }

                    // Now that all of the datapoints have their stability values set,
                    // update the SelectedParams
                    if (this.UseStabilityCheck)
                    {
                        // Runs after every AddLiveData call, so each LatestDataPoint already has
                        // its stability set.
                        this.UpdateSelectedParamsStability();
                    }

                    EventHandler temp;
                    EventArgs e;

                    // If we are NOT displaying the data set, just fill the series with points, no screen updating.
                    if (!displayData)
                    {
                        if (this._isDepthProfile == true) // DataChanged refers to the Depth Profile Control
                        {
                            temp = this.DataChanged;
                            e = null;
                            if (temp != null)
                            {
                                temp(this, e);
                            }
                        }
                        return _nextSondeTimeStamp;
                    }

                    // The newest row goes first. Once there are more than 3600 rows, the oldest
                    // one, at index 3600, is removed. At one row per second that keeps about an
                    // hour of data.
                    this.CurDataArray.Insert(0, data);

                    // Toss out the last one if there's more than 3600 rows
                    if (this.CurDataArray.Count > 3600)
                    {
                        this.CurDataArray.RemoveAt(3600);
                    }
                    _dataPts++;

                    temp = this.DataChanged;
                    e = null;
                    if (temp != null)
                    {
                        temp(this, e);
                    }

                    this.HandleDataChange();
                }
            }
            return resultTime;
        }

        protected virtual void HandleDataChange()
        {
        }

        /// <summary>
        /// A flag stays true only if every table parameter's latest point is stable; an empty table
        /// leaves both flags true. The results are also passed to the capture view model. Every
        /// table parameter must already have a LatestDataPoint.
        /// </summary>
        private void UpdateSelectedParamsStability()
        {
            bool newRealTimeStability = true;
            bool newDepthProfileStability = true;

            foreach (var p in ParameterTableList)
            {
                if (!p.LatestDataPoint.IsRealTimeStable)
                {
                    // Only need one to become unstable to fail
                    newRealTimeStability = false;
                }

                if (!p.LatestDataPoint.IsDepthProfileStable)
                {
                    // Only need one to become unstable to fail
                    newDepthProfileStability = false;
                }
            }
                        
            // Update the Monitoring Stability
            this.IsRealTimeStable = newRealTimeStability;
            this.IsDepthProfileStable = newDepthProfileStability;

            this._dataCaptureVM.IsRealTimeStable = this.IsRealTimeStable;
            this._dataCaptureVM.IsDepthProfileStable = this.IsDepthProfileStable;
        }
        #endregion

        /// <summary>
        /// Line thickness choices stored in the LineThickness property.
        /// </summary>
        public enum LineThicknessEnum
        {
            ThinSolid,
            MediumThinSolid,
            MediumSolid,
            MediumThickSolid,
            ThickSolid
        }

        /// <summary>
        /// Text size choices stored in the TextSize property.
        /// </summary>
        public enum TextSizeEnum
        {
            Small,
            Medium,
            Large
        }

    }
}
