/*
 * Drives the sonde-mode main window: it keeps one page view model per navigation button, switches
 * the visible page through the Workspace property and keeps the nav bar's checked button in step
 * with it. Each Show method checks bootloader mode and feature or sensor availability, sets the
 * global preferences flag, then assigns Workspace. The Workspace setter may ask before leaving a
 * calibration, disposes most outgoing pages and activates the new one. Device, feature and sensor
 * state are shared through GlobalSettings.Instance, and status events from the device's sensor
 * status checker refresh the alert properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Garlavia.Sollerix.Zenrator.Client.Model;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// ViewModel for the main workspace for the sonde mode.
    /// </summary>
    public class MainSondeWorkspaceViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Resolved once in the constructor; only the Workspace setter uses it, to show the
        /// calibration confirmation popup.
        /// </summary>
        readonly IDialogService _dialogService;
        /// <summary>
        /// Built on first read of Commands and never rebuilt, so every nav button keeps the same
        /// instance and checked state.
        /// </summary>
        private ReadOnlyCollection<CommandViewModel> _commands;
        /// <summary>
        /// Cached page view models. The overview page is created in the constructor and never
        /// cleared. The others are created by their Show methods and set back to null when the
        /// Workspace setter disposes them on leaving.
        /// </summary>
        private GraphViewModel _wsGraph;
        private OverviewViewModel _wsOverview;
        private MonitoringOverviewViewModel _wsMonitoring;
        private LoggingViewModel _wsLogging;
        private MainCalibrationWorkspaceViewModel _wsCalibration;
        private SensorsDisplayViewModel _wsSensorsDisplay;
        private MainSettingsViewModel _wsSettings;

        // workspace for sonde
        private DeviceViewModel _deviceVM;
        /// <summary>
        /// Stays null until Workspace is first read, which then falls back to the overview page.
        /// </summary>
        private WorkspaceViewModel _workspace;
        /// <summary>
        /// Empty until a com module report succeeds; while it is empty, every read of ComModuleName
        /// queries the device again.
        /// </summary>
        private string _comModuleName = String.Empty;
        private RelayCommand _showCommModule;
        /// <summary>
        /// Created lazily by DeviceButtonVM with this view model as its parent.
        /// </summary>
        private DeviceButtonMenuViewModel _deviceButtonVM; 
        private LogOverviewViewModel _logOverviewVM;

        /// <summary>
        /// Builds the overview page first, because its status handler is attached to the device's
        /// checker here. It then publishes the device globally, where ComModuleName,
        /// ShowComModuleButton and ShowNotSupportedMessage read it.
        /// </summary>
        public MainSondeWorkspaceViewModel(DeviceViewModel deviceVM) : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.Workspace_DefaultDisplayName;

            _dialogService = ServiceLocator.Resolve<IDialogService>();

            // setting default workspace 
            _wsOverview = new OverviewViewModel(deviceVM);
            _deviceVM = deviceVM;
            if (_deviceVM != null)
            {
                // Both this view model and the overview page listen to the same status event, so
                // the nav bar alerts and the overview refresh together.
                _deviceVM.SensorStatusChecker.StatusChanged += new EventHandler<EventArgs>(SensorStatusChecker_StatusChanged);
                _deviceVM.SensorStatusChecker.StatusChanged += new EventHandler<EventArgs>(_wsOverview.sensorStatus_StatusChanged);
            }
            // Several getters below read the device back from GlobalSettings rather than from
            // _deviceVM, so this assignment must come before they are used.
            GlobalSettings.Instance.CurrentDevice = deviceVM;
            deviceVM.UseConnectedSlaveSensorList();
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="MainSondeWorkspaceViewModel"/> instance is reclaimed by garbage collection.
        /// </summary>
        protected override void OnDispose()
        {
            // Release all workspaces managed unmanaged resources.
            if (_wsCalibration != null)
                _wsCalibration.Dispose();

            // Each page is disposed only if its Show method ever created it, or if the Workspace
            // setter has not already disposed and cleared it.
            if(_wsGraph != null)
                _wsGraph.Dispose();

            if (_wsLogging != null)
                _wsLogging.Dispose();

            if(_wsMonitoring != null)
                _wsMonitoring.Dispose();

            if (_wsOverview != null)
                _wsOverview.Dispose();
            
            if (_wsSensorsDisplay != null)
                _wsSensorsDisplay.Dispose();

            if (_wsSettings != null)
                _wsSettings.Dispose();

            if (_logOverviewVM != null)
                _logOverviewVM.Dispose();

            // Dispose of sonde device control.
            if (CurrentDevice != null)
                CurrentDevice.Dispose();

            // Base cleanup runs last, after every page and the device itself have been disposed.
            base.OnDispose();
        }

        #region Public Properties

        /// <summary>
        /// Command to show the communications module page.
        /// </summary>
        public ICommand CommModuleCmd
        {
            get
            {
                // The command is created once and reused on each read.
                if (_showCommModule == null)
                    _showCommModule = new RelayCommand((param) => this.ShowCommModule());

                return _showCommModule;
            }
        }

        /// <summary>
        /// Returns the navigation buttons.
        /// </summary>
        public ReadOnlyCollection<CommandViewModel> Commands
        {
            get
            {
                // The list order sets the nav bar order; CheckNavButton finds buttons by the first
                // name argument, so those names must match the strings used throughout this class.
                if (_commands == null)
                {
                    List<CommandViewModel> cmds = this.CreateCommands();
                    _commands = new ReadOnlyCollection<CommandViewModel>(cmds);
                }
                return _commands;
            }
        }

        /// <summary>
        /// Returns reference to the current sonde being viewed.
        /// </summary>
        public DeviceViewModel CurrentDevice
        {
            get
            {
                return _deviceVM;
            }
        }

        /// <summary>
        /// Returns the Com Module Name.
        /// </summary>
        public string ComModuleName
        {
            get
            {
                // The report is only requested while no name is cached and the current device is a
                // sonde; for any other device the empty string is returned.
                if (String.IsNullOrEmpty(_comModuleName) && GlobalSettings.Instance.IsCurrentDevice &&
                    GlobalSettings.Instance.CurrentDevice.DeviceType == DeviceTypeEnum.Sonde)
                {
                    THEPIDeviceReport comModuleReport = new THEPIDeviceReport();
                    // Asks for the first com module report. Any code other than HEPI_NO_ERROR
                    // leaves the name empty, so the next read tries again.
                    HEPI_ErrorCodesEnum ret = GlobalSettings.Instance.HepiCom.GetDeviceReport(0, ref comModuleReport,
                        DeviceTypeEnum.ComModule);

                    if (ret == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        // The family and model from the report select a device table entry, and
                        // its abbreviation index picks the display string.
                        TDevice dev = UIDevices.GetDevice(comModuleReport.Description.DevFamily, comModuleReport.Description.DevModel);
                        _comModuleName = UIStrings.GetDeviceString(dev.abbreviationStringIndex);
                    }
                }
                
                return _comModuleName;
            }
        }

        /// <summary>
        /// Create the nav buttons.
        /// </summary>
        /// <returns></returns>
        private List<CommandViewModel> CreateCommands()
        {
            // Each entry holds the button name, label text, image key, the command that calls the
            // matching Show method, the initial checked flag (true only for Overview) and a
            // logger.
            return new List<CommandViewModel>
            {
                new CommandViewModel("Overview", UIStrings.NavBar_Overview,"Image_Overview",
                    new RelayCommand(param => this.ShowOverview()), true, GlobalSettings.Instance.OverviewLogger),
                new CommandViewModel("Monitoring",UIStrings.NavBar_Monitoring,"Image_Monitoring",
                    new RelayCommand( param => this.ShowMonitoring()),false, GlobalSettings.Instance.LogFileLogger),
                new CommandViewModel("Logging", UIStrings.NavBar_Logging, "Image_LogFile",
                    new RelayCommand( param => this.ShowLogging()), false, GlobalSettings.Instance.LoggingLogger),
                new CommandViewModel("Calibration", UIStrings.NavBar_Calibration, "Image_Calibration",
                    new RelayCommand( param => this.ShowCalibration()), false, GlobalSettings.Instance.CalibrationLogger ),
                new CommandViewModel("Sensors",UIStrings.NavBar_Sensors, "Image_Sensors",
                    new RelayCommand( param => this.ShowSensorsDisplay()), false, GlobalSettings.Instance.SensorsLogger ),
                new CommandViewModel("Settings", UIStrings.NavBar_Settings, "Image_Settings",
                    new RelayCommand( param => this.ShowSettings()), false, GlobalSettings.Instance.SettingsLogger )
            };
        }

        /// <summary>
        /// Current workspace view.
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                // A first read adopts the overview page without calling Activated or raising
                // PropertyChanged.
                if (_workspace == null)
                {
                    _workspace = _wsOverview;
                }
                return _workspace;
            }
            set
            {
                bool doChange = true;

                // A null value resets to the overview page, activates it and notifies. It skips
                // both the calibration prompt and the disposal step below, because doChange is
                // cleared.
                if (value == null)
                {
                    doChange = false;
                    _workspace = _wsOverview;
                    _workspace.Activated();
                    OnPropertyChanged("Workspace");
                }
                else if (_workspace is MainCalibrationWorkspaceViewModel &&
                    _workspace.PromptOnTabChange)
                {
                    // Check to see if calibration is in progress
                    ConfirmPopupViewModel dialogData = new ConfirmPopupViewModel();
                    dialogData.DisplayName = UIStrings.Calibration_EndCalibration;
                    dialogData.Message = UIStrings.Calibration_ThisWillCancelCalibration;

                    // The popup is owned by the master view model. A calibration page is only
                    // guarded when its PromptOnTabChange is true.
                    bool? result = _dialogService.ShowDialog<PopupWindowView>(
                        GlobalSettings.Instance.MasterViewModel, dialogData);

                    // Confirming cancels the running calibration and the switch goes ahead.
                    // Declining keeps calibration on screen and re-checks its nav button, because
                    // each Show method checks the target button before assigning Workspace.
                    if (result.Value)
                    {
                        ((MainCalibrationWorkspaceViewModel)_workspace).CancelCurrentCalibration();
                    }
                    else
                    {
                        doChange = false;
                        // move back to that page
                        CheckNavButton("Calibration");
                    }
                }

                if (doChange)      // If nothing is active then can change to a different page.
                {
                    // The monitoring and overview pages are kept alive across page switches (they
                    // are reused by ShowMonitoring and ShowOverview), so they are not disposed here;
                    // every other outgoing page is disposed before the new one replaces it.
                    if (!(_workspace is MonitoringOverviewViewModel) && _workspace != _wsOverview) 
                    {
                        // The workspace being disposed may be one of the cached page fields; that
                        // field is cleared so a later Show method builds a new instance.
                        _workspace.Dispose();
                        if (_workspace == _wsLogging) _wsLogging = null;
                        if (_workspace == _wsCalibration) _wsCalibration = null;
                        if (_workspace == _wsGraph) _wsGraph = null;
                        if (_workspace == _wsSettings) _wsSettings = null;
                        if (_workspace == _wsSensorsDisplay) _wsSensorsDisplay = null;
                    }
                    // The new page is activated before PropertyChanged so it is ready when the
                    // view rebinds to it.
                    _workspace = value;
                    _workspace.Activated();
                    OnPropertyChanged("Workspace");
                }
            }
        }

        /// <summary>
        /// Call to cancel the current calibration.
        /// </summary>
        public void CancelCurrentCalibration()
        {
            // Affects only the cached calibration page; with none cached this does nothing.
            if (_wsCalibration != null)
            {
                _wsCalibration.CancelCurrentCalibration();
            }
        }

        /// <summary>
        /// True if the user should be prompted before exiting, else false.
        /// </summary>
        public override bool PromptOnExit
        {
            get
            {
                // Only the calibration and monitoring pages are consulted; either one asking is
                // enough to prompt.
                if (_wsCalibration != null &&
                    _wsCalibration.PromptOnExit)
                    return true;
                
                if (_wsMonitoring != null &&
                     _wsMonitoring.PromptOnExit)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns the device name.
        /// </summary>
        public string DeviceName
        {
            get
            {
                // Reads straight from the device given to the constructor, as do SerialNumber and
                // DeviceStatus.
                return _deviceVM.Name;
            }
        }

        /// <summary>
        /// Returns the device serial number.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _deviceVM.SerialNumber;
            }
        }

        /// <summary>
        /// Returns the device status.
        /// </summary>
        public StatusEnum DeviceStatus
        {
            get
            {
                return _deviceVM.CalculatedStatus;
            }
        }

        /// <summary>
        /// Visibility of the ComModuleButton (Prefs and status) in the center of the navigation bar.
        /// </summary>
        public Visibility ShowComModuleButton
        {
            get
            {
                // Hidden rather than Collapsed, so the button keeps its layout space in the
                // navigation bar when it is not shown.
                if (GlobalSettings.Instance.IsCurrentDevice &&
                    GlobalSettings.Instance.CurrentDevice.DeviceType == DeviceTypeEnum.Sonde)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns whether the ComModule button should be enabled or not.
        /// </summary>
        public bool ComModuleButtonEnabled
        {
            // Mirrors the global flag that each Show method sets, which is why those methods raise
            // ComModuleButtonEnabled after switching pages.
            get { return GlobalSettings.Instance.EnablePreferences; }
        }

        /// <summary>
        /// Returns the device button menu for the sonde.
        /// </summary>
        public DeviceButtonMenuViewModel DeviceButtonVM
        {
            get
            {
                if (_deviceButtonVM == null)
                {
                    _deviceButtonVM = new DeviceButtonMenuViewModel(_deviceVM);
                    _deviceButtonVM.ParentVM = this;
                }
                return _deviceButtonVM;
            }
        }

        /// <summary>
        /// The sonde bar's log status: name, icon and tooltip of the sonde's current log.
        /// </summary>
        public LogOverviewViewModel LogOverviewVM
        {
            // Created on first read with a null argument and reused afterwards; OnDispose disposes
            // it.
            get { return _logOverviewVM ?? (_logOverviewVM = new LogOverviewViewModel(null)); }
        }

        public int AlertCount
        {
            get
            {
                // In bootloader mode a fixed count of 1 is reported instead of the device's alert
                // count.
                if (!GlobalSettings.Instance.SondeInBootloaderMode)
                    return _deviceVM.AlertCount;
                else
                    return 1;
            }
        }

        public string AlertCountString
        {
            get { 
                // Wraps the count in parentheses, for example 3 gives "(3)".
                return "("+ AlertCount.ToString() + ")"; }
        }

        public UserControl AlertImage
        {
            get
            {
                // Each read builds a new image control. Good, Warning and Alarm map to checkmark,
                // warning and error. Bootloader mode always shows the error image, and any other
                // status falls through to the checkmark.
                if (!GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    switch (this.DeviceStatus)
                    {
                        case StatusEnum.Good:
                            return new CheckmarkImage();
                        case StatusEnum.Warning:
                            return new WarningImage();
                        case StatusEnum.Alarm:
                            return new ErrorImage();
                    }
                }
                else
                    return new ErrorImage();
                // This should never happen
                return new CheckmarkImage();
            }
        }

        public Visibility AlertVisibility
        {
            get
            {
                // Hidden keeps the alert area's layout space when there is nothing to show.
                if (this.ShowAlerts)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public bool ShowAlerts
        {
            get
            {
                if (!GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    // Uses the enum's numeric order, so any status valued above Good shows alerts.
                    // Bootloader mode always shows them.
                    if (_deviceVM.CalculatedStatus > StatusEnum.Good)
                        return true;
                    else
                        return false;
                }
                else
                    return true;
            }
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Restores the check mark to the page that is still shown after a switch is refused. A
        /// page type with no nav button, such as GraphViewModel, leaves the checks unchanged.
        /// </summary>
        private void CheckCurrentNavButton()
        {
            if (this.Workspace is OverviewViewModel)
            {
                CheckNavButton("Overview");
            }
            else if (this.Workspace is LoggingViewModel)
            {
                CheckNavButton("Logging");
            }
            else if (this.Workspace is MonitoringOverviewViewModel)
            {
                CheckNavButton("Monitoring");
            }
            else if (this.Workspace is SensorsDisplayViewModel)
            {
                CheckNavButton("Sensors");
            }
            else if (this.Workspace is MainCalibrationWorkspaceViewModel)
            {
                CheckNavButton("Calibration");
            }
            else if (this.Workspace is MainSettingsViewModel)
            {
                CheckNavButton("Settings");
            }
        }

        private void ShowNotSupportedMessage(string title)
        {
            // The message names the current device from GlobalSettings, not _deviceVM.
            string message = string.Format(UIStrings.Feature_Is_Not_Supported_by, GlobalSettings.Instance.CurrentDevice.Name);

            // Dispatcher.Invoke runs the blocking popup on the main window's UI thread and waits
            // for it to return.
            GlobalSettings.Instance.MainWindow.Dispatcher.Invoke((Action)delegate { MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Information, title, message); });
        }

        /// <summary>
        /// Switches to the overview page.
        /// </summary>
        public void ShowOverview()
        {
            // Selecting the page already shown returns without setting the busy state.
            if (this.Workspace is OverviewViewModel)
            {
                return;
            }
            UIServices.SetBusyState();

            CheckNavButton("Overview");

            // Preferences are enabled before the switch, and the button's enabled state is re-read
            // after it.
            GlobalSettings.Instance.EnablePreferences = true;
            Workspace = _wsOverview;
            OnPropertyChanged("ComModuleButtonEnabled");
        }

        /// <summary>
        /// Switches to the monitoring page.
        /// </summary>
        private void ShowMonitoring()
        {
            // Unlike the other Show methods, selecting monitoring again re-activates the current
            // page instead of returning silently.
            if (this.Workspace is MonitoringOverviewViewModel)
            {
                Workspace.Activated();
                return;
            }

            UIServices.SetBusyState();

            // In bootloader mode nothing is shown, but ComModuleButtonEnabled is still raised
            // below.
            if (!GlobalSettings.Instance.SondeInBootloaderMode)
            {
                // Monitoring requires the Parameters feature of the connected device; without it
                // the current page's button is re-checked and a not-supported popup is shown.
                if (!GlobalSettings.Instance.SlaveFeatures.Parameters)
                {
                    CheckCurrentNavButton();
                    string title = UIStrings.NavBar_Monitoring;
                    ShowNotSupportedMessage(title);
                    return;
                }

                CheckNavButton("Monitoring");
                if (_wsMonitoring == null)
                {
                    // Created once and reused, because the Workspace setter never disposes a
                    // monitoring page.
                    _wsMonitoring = new MonitoringOverviewViewModel();
                }
                // This activates the main sonde view model itself; the monitoring page is
                // activated by the Workspace setter.
                Activated();
                GlobalSettings.Instance.EnablePreferences = true;
                Workspace = _wsMonitoring;
            }

            OnPropertyChanged("ComModuleButtonEnabled");
        }

        /// <summary>
        /// Switches to the logging page.
        /// </summary>
        public void ShowLogging()
        {
            if (this.Workspace is LoggingViewModel)
            {
                return;
            }

            UIServices.SetBusyState();

            if (!GlobalSettings.Instance.SondeInBootloaderMode)
            {
                // Logging requires the Logging feature; otherwise the current page's button is
                // re-checked and a not-supported popup is shown.
                if (!GlobalSettings.Instance.SlaveFeatures.Logging)
                {
                    CheckCurrentNavButton();
                    string title = UIStrings.NavBar_Logging;
                    ShowNotSupportedMessage(title);
                    return;
                }
                CheckNavButton("Logging");
                // A new logging page is built when none is cached; an existing one only re-checks
                // the sonde time before it is reused.
                if (_wsLogging == null)
                {
                    _wsLogging = new LoggingViewModel();
                }
                else
                {
                    _wsLogging.CheckSondeTime();
                }
                GlobalSettings.Instance.EnablePreferences = true;
                Workspace = _wsLogging;
                OnPropertyChanged("ComModuleButtonEnabled");
            }
        }

        /// <summary>
        /// Switches to the calibration page.
        /// </summary>
        public void ShowCalibration()
        {
            if (this.Workspace is MainCalibrationWorkspaceViewModel)
            {
                return;
            }

            UIServices.SetBusyState();

            if (!GlobalSettings.Instance.SondeInBootloaderMode)
            {
                // Calibration requires at least one sensor in the global sensors list; with zero
                // sensors it is refused like an unsupported feature.
                if (GlobalSettings.Instance.SensorsList.AllSensors.Count == 0)
                {
                    CheckCurrentNavButton();
                    string title = UIStrings.NavBar_Calibration;
                    ShowNotSupportedMessage(title);
                    return;
                }

                if (_wsCalibration == null)
                {
                    _wsCalibration = new MainCalibrationWorkspaceViewModel();
                }

                // The parent is set on every visit, so a reused page still points back to this
                // view model.
                _wsCalibration.ParentVM = this;
                _wsCalibration.Activated();
                // Preferences are disabled while calibrating, so ComModuleButtonEnabled reads
                // false afterwards.
                GlobalSettings.Instance.EnablePreferences = false;
                Workspace = _wsCalibration;

                OnPropertyChanged("ComModuleButtonEnabled");
            }
        }
        
        /// <summary>
        /// Always builds a new calibration page, preselects the sensor and opens its check view. It
        /// skips the bootloader and sensor-count tests and does not raise ComModuleButtonEnabled.
        /// </summary>
        public void ShowCalibrationCheck(SensorViewModel CurrentSensor)
        {
            CheckNavButton("Calibration");

            UIServices.SetBusyState();

            _wsCalibration = new MainCalibrationWorkspaceViewModel();
            _wsCalibration.CalibrationOverviewVM.CurrentSensor = CurrentSensor;
            _wsCalibration.ShowCalibrationCheck(CurrentSensor);
            _wsCalibration.ParentVM = this;

            GlobalSettings.Instance.EnablePreferences = false;
            Workspace = _wsCalibration;
        }
        
        /// <summary>
        /// Same flow as ShowCalibrationCheck, but the new page starts calibrating the given sensor
        /// straight away.
        /// </summary>
        public void StartCalibrating(SensorViewModel CurrentSensor)
        {
            CheckNavButton("Calibration");

            UIServices.SetBusyState();

            _wsCalibration = new MainCalibrationWorkspaceViewModel();
            _wsCalibration.CalibrationOverviewVM.CurrentSensor = CurrentSensor;
            _wsCalibration.StartCalibrating(CurrentSensor);
            _wsCalibration.ParentVM = this;

            GlobalSettings.Instance.EnablePreferences = false;
            Workspace = _wsCalibration;
        }

        /// <summary>
        /// Switches to the sensors display page.
        /// </summary>
        public void ShowSensorsDisplay()
        {
            if (this.Workspace is SensorsDisplayViewModel)
            {
                return;
            }

            UIServices.SetBusyState();

            // In bootloader mode the page is not shown, but ComModuleButtonEnabled is still
            // raised.
            if (!GlobalSettings.Instance.SondeInBootloaderMode)
            {
                // The sensors page, like calibration, requires at least one sensor in the global
                // list.
                if (GlobalSettings.Instance.SensorsList.AllSensors.Count == 0)
                {
                    CheckCurrentNavButton();
                    string title = UIStrings.NavBar_Sensors;
                    ShowNotSupportedMessage(title);
                    return;
                }

                CheckNavButton("Sensors");
                // A new sensors page is built on each visit; the setter disposes the previous one
                // on leaving.
                _wsSensorsDisplay = new SensorsDisplayViewModel();
                _wsSensorsDisplay.ParentVM = this;
                GlobalSettings.Instance.EnablePreferences = true;
                Workspace = _wsSensorsDisplay;
            }

            OnPropertyChanged("ComModuleButtonEnabled");
        }

        public void ShowSensorsDisplay(SensorViewModel CurrentSensor)
        {
            // The button is checked before the early return, so re-selecting the page keeps its
            // button checked. In that case the existing page's sensor is not changed.
            CheckNavButton("Sensors");

            if (this.Workspace is SensorsDisplayViewModel)
            {
                return;
            }

            UIServices.SetBusyState();

            _wsSensorsDisplay = new SensorsDisplayViewModel();
            _wsSensorsDisplay.CurrentSensor = CurrentSensor; 
            _wsSensorsDisplay.ParentVM = this;
            GlobalSettings.Instance.EnablePreferences = true;
            Workspace = _wsSensorsDisplay;
        }

        /// <summary>
        /// Swtiches to the settings page
        /// </summary>
        public void ShowSettings()
        {
            if (this.Workspace is MainSettingsViewModel)
            {
                return;
            }

            UIServices.SetBusyState();
                       
            CheckNavButton("Settings");
            // A new settings page is built on each visit. AreSensorUpdates then runs
            // CheckForUpdates on it before it becomes the workspace.
            _wsSettings = new MainSettingsViewModel(_deviceVM);
            _wsSettings.ParentVM = this;
            GlobalSettings.Instance.EnablePreferences = true;

            AreSensorUpdates();
        
            Workspace = _wsSettings;
        }

        /// <summary>
        /// Relies on ShowSettings having set _wsSettings. If settings is already shown, the
        /// existing page is kept and only its selected section changes.
        /// </summary>
        public void ShowSettings(MainSettingsViewModel.SettingsTypeEnum settingsPage)
        {
            ShowSettings();

            _wsSettings.SelectedSetting = settingsPage;
        }

        /// <summary>
        /// Tells whether there are sensor updates available.
        /// </summary>
        /// <returns></returns>
        public bool AreSensorUpdates()
        {
            // Builds a settings page if none is cached, so this can run from any page; the result
            // comes from that page's AreFirmwareUpdates after checking.
            if (_wsSettings == null)
            {
                _wsSettings = new MainSettingsViewModel(_deviceVM);
            }
            _wsSettings.CheckForUpdates();
            

            return _wsSettings.AreFirmwareUpdates;
        }

        private void ShowGraph()
        {
            // The graph page is reused while cached. This path sets no busy state, nav button or
            // preferences flag, and the setter disposes and clears the page when leaving.
            if (this.Workspace is GraphViewModel)
            {
                return;
            }
            if (_wsGraph == null)
            {
                _wsGraph = new GraphViewModel();
            }
            Workspace = _wsGraph;
        }

        /// <summary>
        /// Two passes: every button is cleared, then only the first one whose name matches is
        /// checked. An unknown name leaves all buttons unchecked.
        /// </summary>
        private void CheckNavButton(string strButton)
        {
            // Set all to unchecked.
            foreach (CommandViewModel c in this.Commands)
            {
                c.IsChecked = false;
            }

            // Now only set the "checked" one to true.
            foreach (CommandViewModel c in this.Commands)
            {
                if (c.CommandName == strButton)
                {
                    c.IsChecked = true;
                    break;
                }
            }
        }

        private void ShowCommModule()
        {
            UIServices.SetBusyState();

            // Hands the current device to the master view model, which shows the com module view.
            GlobalSettings.Instance.MasterViewModel.ShowCommModuleView(this.CurrentDevice, true);
        }

        #endregion

        /// <summary>
        /// Only raises notifications; the alert getters recompute from the device's calculated
        /// status when the view reads them again.
        /// </summary>
        void SensorStatusChecker_StatusChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("AlertVisibility");
            this.OnPropertyChanged("AlertImage");
            this.OnPropertyChanged("AlertCountString");
        }
    }
}
