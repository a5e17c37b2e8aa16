/*
 * Drives the logging page against the sonde through GlobalSettings.Instance.HepiCom. The
 * constructor loads the stored templates, builds one trigger row per parameter, applies the first
 * template's triggers to those rows, reads the logs and compares clocks. The commands lead to
 * private methods. StartLog, StopLog and DeleteSelected each finish with RefreshLogs, which
 * replaces _currentLog and _allLogs and raises their notifications. Trigger rows hold the user's
 * choices between templates, and CheckedTriggers turns the checked rows into the SecondaryTrigger
 * list used both to start a log and to save a template. RefreshLogs also publishes the active log
 * to GlobalSettings.Instance.CurrentLog for the rest of the client.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    // Inside the namespace, so that LogFile is HEPI's class and not the ViewModel.LogFile namespace.
    using Garlavia.Sollerix.HEPI;

    /// <summary>
    /// The logging page (LoggingView: LoggingActivityView and LogSettingsView): the sonde's log
    /// status and the logs on it, their transfer to the PC, the logging templates, and starting
    /// or stopping a log on the sonde.
    /// </summary>
    public class LoggingViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// One row of the trigger list: a parameter that can start secondary-interval logging.
        /// IsChecked notifies, so a template change re-checks the rows on screen.
        /// </summary>
        public class TriggerViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// The setter raises PropertyChanged on every assignment, even of the same value, so
            /// SelectedTemplateChanged always refreshes each check box it touches.
            /// </summary>
            private bool _isChecked;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public ushort ParamID { get; set; }
            public string Name { get; set; }
            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    _isChecked = value;
                    if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsChecked"));
                }
            }
            /// <summary>
            /// These are filled from the template's matching trigger only when the row gets
            /// checked. An unchecked row keeps whatever values it last had, and CheckedTriggers
            /// copies them only from checked rows.
            /// </summary>
            public TriggerTypeEnum TriggerType { get; set; }
            public double Val1 { get; set; }
            public double Val2 { get; set; }
        }

        private readonly LoggingTemplateRepository _templateRepository;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// RefreshLogs replaces this whole collection rather than editing it, so bindings follow
        /// through the AllLogs notification. The command lambdas read the field and always see the
        /// newest list.
        /// </summary>
        private ObservableCollection<LogFileViewModel> _allLogs = new ObservableCollection<LogFileViewModel>();
        private ObservableCollection<LogFileTemplateViewModel> _templates;
        /// <summary>
        /// Filled once in the constructor and never rebuilt; it stays empty when SensorsList is
        /// null.
        /// </summary>
        private readonly ObservableCollection<TriggerViewModel> _triggers = new ObservableCollection<TriggerViewModel>();
        /// <summary>
        /// It starts as an empty view model so that IsLogging and CurrentLog have an object to read
        /// before the first successful RefreshLogs, and also after a failed one.
        /// </summary>
        private LogFileViewModel _currentLog = new LogFileViewModel();
        private LogFileTemplateViewModel _selectedTemplate;
        private TriggerViewModel _selectedTrigger;
        private Visibility _defaultMsgVisibility = Visibility.Visible;
        private Visibility _errorMsgVisibility = Visibility.Hidden;
        /// <summary>
        /// Stays false until CheckSondeTime reads the sonde; a failed read keeps the previous
        /// value.
        /// </summary>
        private bool _timeMismatch;
        /// <summary>
        /// Each command is built on first access of its property and then reused.
        /// </summary>
        private RelayCommand _startLogCmd;
        private RelayCommand _stopLogCmd;
        private RelayCommand _transferCmd;
        private RelayCommand _transferSelectedCmd;
        private RelayCommand _deleteSelectedCmd;
        private RelayCommand _saveTemplateCmd;

        public LoggingViewModel()
            : base(GlobalSettings.Instance.LoggingLogger)
        {
            DisplayName = UIStrings.NavBar_Logging;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
            // Every template view model gets the same repository, so it can save itself
            // (SaveTemplate relies on vm.Save).
            _templateRepository = new LoggingTemplateRepository(GlobalSettings.Instance.DefaultConnectionString);
            _templates = new ObservableCollection<LogFileTemplateViewModel>(
                _templateRepository.GetTemplates().Select(t => new LogFileTemplateViewModel(t, _templateRepository)));

            // With no sensor list there are no trigger rows, so CheckedTriggers is empty and
            // StartLog writes a secondary interval of 0.
            if (GlobalSettings.Instance.SensorsList != null)
            {
                foreach (SensorViewModel sensor in GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave)
                {
                    foreach (ParameterViewModel p in sensor.Parameters.AllParameters)
                    {
                        // Rows are added in sensor order and then parameter order, and
                        // SelectedTemplateChanged matches them to template triggers by ParamID
                        // alone.
                        _triggers.Add(new TriggerViewModel { ParamID = p.ID, Name = p.NameAndUnits });
                    }
                }
            }

            // This is null when the repository holds no templates, which disables StartLogCmd and
            // SaveTemplateCmd. The field is set directly, and SelectedTemplateChanged then raises
            // the notification and checks the rows.
            _selectedTemplate = _templates.FirstOrDefault();
            SelectedTemplateChanged();
            // Both sonde reads catch and log their own exceptions, so the page is built even when
            // the sonde does not answer.
            RefreshLogs();
            CheckSondeTime();
        }

        #region Properties

        /// <summary>
        /// The logs stored on the sonde.
        /// </summary>
        public ObservableCollection<LogFileViewModel> AllLogs
        {
            get { return _allLogs; }
        }

        /// <summary>
        /// The log set up on the sonde (scheduled, running or finished); its Status is None when
        /// there is none.
        /// </summary>
        public LogFileViewModel CurrentLog
        {
            get { return _currentLog; }
        }

        public bool IsLogging
        {
            // Only Scheduled and CurrentlyLogging count. FinishedLogging and None enable
            // StartLogCmd and disable StopLogCmd.
            get { return _currentLog.Status == LogStatusEnum.Scheduled || _currentLog.Status == LogStatusEnum.CurrentlyLogging; }
        }

        public ObservableCollection<LogFileTemplateViewModel> Templates
        {
            get { return _templates; }
        }

        public LogFileTemplateViewModel SelectedTemplate
        {
            get { return _selectedTemplate; }
            // Assigning a template does not re-check the trigger rows; they follow only when
            // SelectedTemplateChanged runs.
            set
            {
                _selectedTemplate = value;
                OnPropertyChanged("SelectedTemplate");
            }
        }

        public ObservableCollection<TriggerViewModel> Triggers
        {
            get { return _triggers; }
        }

        public TriggerViewModel SelectedTrigger
        {
            get { return _selectedTrigger; }
            set
            {
                _selectedTrigger = value;
                OnPropertyChanged("SelectedTrigger");
            }
        }

        public int CheckedTriggerCount
        {
            // Counted anew on each read. A row's own IsChecked notification does not update it, so
            // SelectedTriggerChanged raises it.
            get { return _triggers.Count(t => t.IsChecked); }
        }

        public Visibility DefaultMsgVisibility
        {
            get { return _defaultMsgVisibility; }
            set
            {
                _defaultMsgVisibility = value;
                OnPropertyChanged("DefaultMsgVisibility");
            }
        }

        public Visibility ErrorMsgVisibility
        {
            get { return _errorMsgVisibility; }
            set
            {
                _errorMsgVisibility = value;
                OnPropertyChanged("ErrorMsgVisibility");
            }
        }

        /// <summary>
        /// Shown when the sonde's clock is more than an hour away from the PC's.
        /// </summary>
        public Visibility TimeMismatchVisibility
        {
            // Collapsed rather than Hidden, so the message takes no layout space when the clocks
            // agree.
            get { return _timeMismatch ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string TimeMismatchMessage
        {
            get { return UIStrings.Logging_TimeMismatch; }
        }

        #endregion

        #region Commands

        public ICommand StartLogCmd
        {
            get { return _startLogCmd ?? (_startLogCmd = new RelayCommand(param => StartLog(), param => _selectedTemplate != null && !IsLogging)); }
        }

        public ICommand StopLogCmd
        {
            get { return _stopLogCmd ?? (_stopLogCmd = new RelayCommand(param => StopLog(), param => IsLogging)); }
        }

        /// <summary>
        /// Transfers the log given as parameter, or the sonde's current log.
        /// </summary>
        public ICommand TransferCmd
        {
            get
            {
                return _transferCmd ?? (_transferCmd = new RelayCommand(param =>
                {
                    // The row given as parameter comes first, then the first selected row, then
                    // the last listed log. For example, with three logs, none selected and no
                    // parameter, the log listed third is transferred.
                    LogFileViewModel log = param as LogFileViewModel ?? _allLogs.FirstOrDefault(l => l.IsSelected) ?? _allLogs.LastOrDefault();
                    if (log != null)
                    {
                        LogFileViewModel.Transfer(log.Log);
                    }
                }, param => _allLogs.Count > 0));
            }
        }

        public ICommand TransferSelectedCmd
        {
            get
            {
                return _transferSelectedCmd ?? (_transferSelectedCmd = new RelayCommand(
                    param => LogFileViewModel.TransferMultiple(new Collection<LogFile>(_allLogs.Where(l => l.IsSelected).Select(l => l.Log).ToList())),
                    param => _allLogs.Any(l => l.IsSelected)));
            }
        }

        public ICommand DeleteSelectedCmd
        {
            get { return _deleteSelectedCmd ?? (_deleteSelectedCmd = new RelayCommand(param => DeleteSelected(), param => _allLogs.Any(l => l.IsSelected))); }
        }

        /// <summary>
        /// Saves the current settings and trigger choices as a new template.
        /// </summary>
        public ICommand SaveTemplateCmd
        {
            // SaveTemplate copies the selected template's settings, so it needs one.
            get { return _saveTemplateCmd ?? (_saveTemplateCmd = new RelayCommand(param => SaveTemplate(), param => _selectedTemplate != null)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Compares the sonde's clock with the PC's.
        /// </summary>
        public void CheckSondeTime()
        {
            try
            {
                // The sonde's clock is compared with the PC's. If the read throws, only a warning
                // is logged and the previous result stays; the visibility notification is raised
                // in both cases.
                _timeMismatch = Code.Utility.IsDeviceTimeDifferentFromComputerTime(GlobalSettings.Instance.HepiCom.GetSystemDateTime(), DateTime.Now);
            }
            catch (Exception e)
            {
                Logger.Warn("Unable to read the sonde's time: " + e.Message);
            }
            OnPropertyChanged("TimeMismatchVisibility");
        }

        /// <summary>
        /// Call this after a row's check box changes, so the selected-trigger panel and the checked
        /// count are read again.
        /// </summary>
        public void SelectedTriggerChanged()
        {
            OnPropertyChanged("SelectedTrigger");
            OnPropertyChanged("CheckedTriggerCount");
        }

        public void UpdateSelectedTrigger()
        {
            // An existing selection is kept. Otherwise the first checked row is chosen, else the
            // first row, and the selection is null when there are no rows.
            if (_selectedTrigger == null)
            {
                SelectedTrigger = _triggers.FirstOrDefault(t => t.IsChecked) ?? _triggers.FirstOrDefault();
            }
            SelectedTriggerChanged();
        }

        /// <summary>
        /// Checks the trigger rows of the chosen template's secondary triggers.
        /// </summary>
        public void SelectedTemplateChanged()
        {
            // A null template, or one whose Triggers is null, unchecks every row.
            List<SecondaryTrigger> templateTriggers = _selectedTemplate == null ? null : _selectedTemplate.Triggers;
            foreach (TriggerViewModel row in _triggers)
            {
                // If the template lists the same ParamID twice, the first entry wins.
                SecondaryTrigger t = templateTriggers == null ? null : templateTriggers.FirstOrDefault(x => x.ParamID == row.ParamID);
                row.IsChecked = t != null;
                if (t != null)
                {
                    row.TriggerType = t.TriggerType;
                    row.Val1 = t.Val1;
                    row.Val2 = t.Val2;
                }
            }
            // Triggers is raised although the collection object is the same, so that bindings
            // re-read the rows.
            OnPropertyChanged("SelectedTemplate");
            OnPropertyChanged("Triggers");
            SelectedTriggerChanged();
        }

        /// <summary>
        /// Reads the current log and the list of logs from the sonde.
        /// </summary>
        public void RefreshLogs()
        {
            try
            {
                HEPICom hepi = GlobalSettings.Instance.HepiCom;
                LogFile active = new LogFile();
                // The active log's status is filled in first, and its details are fetched only
                // when the sonde has a log set up.
                hepi.GetActiveLogStatus(ref active);
                if (active.Status != LogStatusEnum.None)
                {
                    hepi.GetCurrentLogFileWithDetails(ref active);
                }
                // This is replaced even when there is no log, so CurrentLog then reports status
                // None.
                _currentLog = new LogFileViewModel(active);
                // Other pages read this shared state. CurrentLog is null without an active log,
                // and the changed flag is set on every successful read.
                GlobalSettings.Instance.CurrentLog = active.Status == LogStatusEnum.None ? null : active;
                GlobalSettings.Instance.CurrentLogChanged = true;

                ObservableCollection<LogFileViewModel> logs = new ObservableCollection<LogFileViewModel>();
                ushort count = hepi.GetLogFileCount();
                // Logs are requested by position, 0 up to the count minus 1. That position is
                // stored as Index.
                for (ushort i = 0; i < count; i++)
                {
                    LogFile log = hepi.GetLogFileInfo(i);
                    // Null entries are skipped, so Index can have gaps. A count of 3 with entry 1
                    // missing lists indexes 0 and 2.
                    if (log != null)
                    {
                        // Each listed log is marked FinishedLogging, whatever status it was read
                        // with.
                        log.Status = LogStatusEnum.FinishedLogging;
                        logs.Add(new LogFileViewModel(log) { Index = i });
                    }
                }
                _allLogs = logs;
                // The active log is read without its log tag; it is the listed log of the same name.
                LogFileViewModel tag = logs.LastOrDefault(l => l.Name == active.Name);
                if (tag != null)
                {
                    active.LogTagIndex = tag.LogTagIndex;
                }
            }
            catch (Exception e)
            {
                // Whatever was assigned before the exception stays. For example, _currentLog may
                // already be new while _allLogs is still the old list. The notifications below are
                // raised in every case.
                Logger.Error("Unable to read the logs from the sonde: " + e.Message);
            }
            OnPropertyChanged("CurrentLog");
            OnPropertyChanged("IsLogging");
            OnPropertyChanged("AllLogs");
        }

        /// <summary>
        /// Writes a log set up from the selected template and the checked triggers to the sonde.
        /// </summary>
        private void StartLog()
        {
            LogFileTemplateViewModel t = _selectedTemplate;
            List<SecondaryTrigger> triggers = CheckedTriggers();
            // Settings come from the selected template and triggers from the checked rows. The
            // secondary interval is written as 0 when no row is checked.
            LogFile log = new LogFile
            {
                Name = t.FileName,
                StartDate = t.StartDate,
                EndDate = t.EndDate,
                WarmUpTime = t.SensorWarmupTime,
                PrimaryInterval = t.PrimaryInterval,
                SecondaryInterval = triggers.Count > 0 ? t.SecondaryInterval : 0,
                Username = t.Username,
                OfficeName = t.OfficeName,
                OfficeDetail = t.OfficeDetail,
                LocationName = t.LocationName,
                LocationDetail = t.LocationDetail,
                SecondaryTriggers = triggers,
                Status = LogStatusEnum.Scheduled
            };
            // The byte cast keeps only the low eight bits of the trigger count.
            log.NumChecks = (byte)log.SecondaryTriggers.Count;

            try
            {
                UIServices.SetBusyState();
                // An error code other than HEPI_NO_ERROR shows the cannot-be-modified popup, and
                // an exception shows its own message. RefreshLogs runs either way, so the page
                // shows what the sonde now holds.
                if (GlobalSettings.Instance.HepiCom.LogSetupWrite(log) != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.NavBar_Logging, UIStrings.Logging_LoggingCannotBeModified);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Unable to start the log: " + e.Message);
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, UIStrings.NavBar_Logging, e.Message);
            }
            RefreshLogs();
        }

        private void StopLog()
        {
            ConfirmPopupViewModel confirm = new ConfirmPopupViewModel();
            confirm.DisplayName = UIStrings.Logging_StopLogging;
            confirm.Message = UIStrings.Logging_StopLogging;
            // Only an explicit true from the dialog goes ahead; false and null both return without
            // refreshing.
            if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, confirm) != true)
            {
                return;
            }
            try
            {
                UIServices.SetBusyState();
                GlobalSettings.Instance.HepiCom.CancelLog();
            }
            catch (Exception e)
            {
                // A failed cancel is only logged, with no popup as StartLog would show, and the
                // list is still refreshed.
                Logger.Error("Unable to stop the log: " + e.Message);
            }
            RefreshLogs();
        }

        private void DeleteSelected()
        {
            // Without the delete permission the method returns before the confirmation and the
            // refresh.
            if (!Code.UserLogin.GetAccess(ProtectedFeatureEnum.DeleteLogFiles))
            {
                return;
            }
            ConfirmPopupViewModel confirm = new ConfirmPopupViewModel();
            confirm.DisplayName = UIStrings.Settings_DeleteLogFiles;
            confirm.Message = UIStrings.Settings_DeleteLogFiles;
            if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, confirm) != true)
            {
                return;
            }
            try
            {
                UIServices.SetBusyState();
                // Highest index first, so the indexes of the logs still to delete stay valid.
                foreach (LogFileViewModel log in _allLogs.Where(l => l.IsSelected).OrderByDescending(l => l.LogTagIndex).ToList())
                {
                    GlobalSettings.Instance.HepiCom.DeleteLogTag(log.LogTagIndex);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Unable to delete logs: " + e.Message);
            }
            RefreshLogs();
        }

        /// <summary>
        /// Saves the selected template's settings with the checked triggers as a new template,
        /// named in the template dialog.
        /// </summary>
        private void SaveTemplate()
        {
            LogFileTemplateViewModel t = _selectedTemplate;
            // The copy has id 0 and status None and starts with the selected template's name. The
            // dialog edits it through vm before it is saved.
            LogFileTemplate template = LogFileTemplate.CreateLogFileTemplate(0, t.TemplateName, t.FileName, t.StartDate, t.EndDate,
                t.SensorWarmupTime, t.PrimaryInterval, t.SecondaryInterval, t.Username, t.OfficeName, t.OfficeDetail,
                t.LocationName, t.LocationDetail, LogStatusEnum.None, CheckedTriggers());
            LogFileTemplateViewModel vm = new LogFileTemplateViewModel(template, _templateRepository);
            if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, vm) == true)
            {
                vm.Save();
                // The repository refuses (and says so) a name it holds already; only a stored
                // template joins the list.
                if (_templateRepository.ContainsTemplate(template))
                {
                    _templates.Add(vm);
                    SelectedTemplate = vm;
                }
            }
        }

        private List<SecondaryTrigger> CheckedTriggers()
        {
            // Builds new SecondaryTrigger objects in row order, so later edits to the rows do not
            // change a list already handed out. The list is empty when nothing is checked.
            return _triggers.Where(r => r.IsChecked).Select(r => new SecondaryTrigger
            {
                ParamID = r.ParamID,
                TriggerType = r.TriggerType,
                Val1 = r.Val1,
                Val2 = r.Val2
            }).ToList();
        }

        #endregion
    }
}
