using System;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Startup;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Updates;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// The main window's view model: holds the workspace shown in the window (start screen, sonde,
    /// com module or log file), moves between them, and opens the menu's dialogs.
    /// </summary>
    public class MainWindowViewModel : WorkspaceViewModel
    {
        private WorkspaceViewModel _workspace;
        private WorkspaceViewModel _workspaceBeforeFile;
        private MainSondeWorkspaceViewModel _sondeVM;
        private PreferencesViewModel _preferencesVM;
        private readonly IDialogService _dialogService;
        private RelayCommand _disconnectDeviceCmd;
        private RelayCommand _aboutCmd, _usersCmd, _officesCmd, _locationsCmd, _templatesCmd, _logFileTemplatesCmd;
        private RelayCommand _preferencesCmd, _systemUpdateCmd, _installUpdateZipCmd, _exitCmd, _stabilityCheckCmd;

        public MainWindowViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            _dialogService = ServiceLocator.Resolve<IDialogService>();
            _preferencesVM = new PreferencesViewModel(new Preferences());
        }

        #region Popups

        public static bool? ShowBlockingPopupMessage(long locationId, ExceptionTypes type, string message)
        {
            return ShowBlockingPopup(new ExceptionViewModel(locationId, type, message));
        }

        public static bool? ShowBlockingPopupMessage(ExceptionTypes type, string title, string message)
        {
            return ShowBlockingPopup(new ExceptionViewModel(type, title, message));
        }

        /// <summary>
        /// Shows the message modally over the main window; the result is true when the user
        /// confirmed with OK.
        /// </summary>
        private static bool? ShowBlockingPopup(ExceptionViewModel popup)
        {
            IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();
            return dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, popup);
        }

        #endregion

        #region Properties

        public WorkspaceViewModel Workspace
        {
            get { return _workspace; }
            private set
            {
                _workspace = value;
                OnPropertyChanged("Workspace");
            }
        }

        public MainSondeWorkspaceViewModel SondeVM
        {
            get { return _sondeVM; }
        }

        public PreferencesViewModel PreferencesVM
        {
            get { return _preferencesVM; }
        }

        public ICommand DisconnectDeviceCmd
        {
            get { return _disconnectDeviceCmd ?? (_disconnectDeviceCmd = new RelayCommand(param => ShowStartScreen())); }
        }

        #endregion

        #region Navigation

        public void ShowStartScreen()
        {
            SlaveDisconnected();
            StartupViewModel startVM = new StartupViewModel();
            ReplaceWorkspace(startVM);
            startVM.UpdateDeviceList();
        }

        public void RestartFromStartScreen()
        {
            GlobalSettings.Instance.CommunicatingWithConnectedDevice = false;
            ShowStartScreen();
        }

        /// <summary>
        /// Lists the devices anew: a new start screen probes every port again, so a device that
        /// is gone drops out and one whose sonde came or went shows its new type.
        /// </summary>
        public void RefreshStartScreen()
        {
            ShowStartScreen();
        }

        /// <summary>
        /// Drops the device's workspaces that are kept to go back to; the next connection builds
        /// them anew.
        /// </summary>
        public void SlaveDisconnected()
        {
            GlobalSettings.Instance.IsConnectedToDevice = false;
            GlobalSettings.Instance.CurrentDevice = null;
            if (_workspaceBeforeFile != null && _workspaceBeforeFile != Workspace && _workspaceBeforeFile != _sondeVM)
                _workspaceBeforeFile.Dispose();
            _workspaceBeforeFile = null;
            if (_sondeVM != null && _sondeVM != Workspace)
                _sondeVM.Dispose();
            _sondeVM = null;
        }

        public void ShowSondeView(DeviceViewModel device)
        {
            HEPICom hepiCom = GlobalSettings.Instance.HepiCom;
            THEPISystemFeatures features = new THEPISystemFeatures();
            if (hepiCom.GetSystemFeatures(device.DeviceType, ref features) == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                GlobalSettings.Instance.SlaveFeatures = features;
            hepiCom.GetSystemInformationReport(device.DeviceType);

            _sondeVM = new MainSondeWorkspaceViewModel(device);
            ReplaceWorkspace(_sondeVM);
        }

        public void ShowCommModuleView(DeviceViewModel device, bool cameFromSonde)
        {
            // Its maximum of table parameters; a module in its bootloader answers only bootloader commands.
            if (!device.IsInBootloader)
                GlobalSettings.Instance.HepiCom.GetSystemInformationReport(DeviceTypeEnum.ComModule);
            ReplaceWorkspace(new CommModuleViewModel(device, cameFromSonde));
        }

        /// <summary>
        /// A surveyor hosts a sonde on slave 1; its workspace is the sonde's.
        /// </summary>
        public void ShowSurveyorView(DeviceViewModel device)
        {
            ShowSondeView(device);
        }

        public void ShowLogFileView(string logFilePath, DeviceViewModel currentDevice)
        {
            // The start screen is not kept (going back builds a new one), so it is disposed and its
            // device timer stops.
            if (!(Workspace is MainLogFileWorkspaceViewModel) && !(Workspace is LoadingFileViewModel) && !(Workspace is StartupViewModel))
                _workspaceBeforeFile = Workspace;
            // The loading screen is shown while the file is read, which starts once it is drawn.
            ReplaceWorkspace(new LoadingFileViewModel());
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => ReplaceWorkspace(new MainLogFileWorkspaceViewModel(currentDevice, logFilePath))));
        }

        public void ReturnFromFileView()
        {
            WorkspaceViewModel previous = _workspaceBeforeFile;
            _workspaceBeforeFile = null;
            if (previous == null || previous is StartupViewModel)
                ShowStartScreen();
            else
                ReplaceWorkspace(previous);
        }

        /// <summary>
        /// Goes back to the sonde's workspace; with no sonde, back to the start screen.
        /// </summary>
        public void BackToSlave(DeviceViewModel sonde)
        {
            if (sonde == null)
                ShowStartScreen();
            else if (_sondeVM != null)
                ReplaceWorkspace(_sondeVM);
            else
                ShowSondeView(sonde);
        }

        public void DisconnectOldAndConnectNew(DeviceViewModel newDevice)
        {
            ShowStartScreen();
            StartupViewModel startVM = (StartupViewModel)Workspace;
            if (newDevice == null)
                return;
            foreach (DeviceViewModel d in startVM.AllDevices)
                d.IsSelected = d.USBPort.Descriptor.PathName == newDevice.USBPort.Descriptor.PathName;
            if (startVM.CanConnect)
                startVM.ConnectToDevice();
        }

        /// <summary>
        /// Shows the next workspace and disposes the one it replaces, unless the replaced one is
        /// kept to go back to (the sonde's, or the one a log file was opened from).
        /// </summary>
        private void ReplaceWorkspace(WorkspaceViewModel next)
        {
            WorkspaceViewModel old = Workspace;
            Workspace = next;
            if (old != null && old != next && old != _sondeVM && old != _workspaceBeforeFile)
                old.Dispose();
        }

        #endregion

        #region Menu

        public ICommand AboutCmd
        {
            get { return _aboutCmd ?? (_aboutCmd = new RelayCommand(param => ShowMenuDialog(new AboutBoxViewModel()))); }
        }

        public ICommand UsersCmd
        {
            get { return _usersCmd ?? (_usersCmd = new RelayCommand(param => ShowMenuDialog(new AllUsersViewModel()))); }
        }

        public ICommand OfficesCmd
        {
            get { return _officesCmd ?? (_officesCmd = new RelayCommand(param => ShowMenuDialog(new AllOfficesViewModel()))); }
        }

        public ICommand LocationsCmd
        {
            get { return _locationsCmd ?? (_locationsCmd = new RelayCommand(param => ShowMenuDialog(new AllLocationsViewModel()))); }
        }

        public ICommand TemplatesCmd
        {
            get { return _templatesCmd ?? (_templatesCmd = new RelayCommand(param => ShowMenuDialog(new TemplatesPopupViewModel()))); }
        }

        public ICommand LogFileTemplatesCmd
        {
            get { return _logFileTemplatesCmd ?? (_logFileTemplatesCmd = new RelayCommand(param => ShowMenuDialog(new AllLogFileTemplatesViewModel(new LoggingTemplateRepository(GlobalSettings.Instance.DefaultConnectionString))))); }
        }

        public ICommand StabilityCheckCmd
        {
            get { return _stabilityCheckCmd ?? (_stabilityCheckCmd = new RelayCommand(param => ShowStabilityCheck())); }
        }

        public ICommand PreferencesCmd
        {
            get { return _preferencesCmd ?? (_preferencesCmd = new RelayCommand(param => ShowPreferences(), param => GlobalSettings.Instance.EnablePreferences || !GlobalSettings.Instance.IsConnectedToDevice)); }
        }

        public ICommand SystemUpdateCmd
        {
            get { return _systemUpdateCmd ?? (_systemUpdateCmd = new RelayCommand(param => ShowSystemUpdate())); }
        }

        public ICommand InstallUpdateZipCmd
        {
            get { return _installUpdateZipCmd ?? (_installUpdateZipCmd = new RelayCommand(param => ShowMenuDialog(new InstallUpdateZipViewModel()))); }
        }

        public ICommand ExitCmd
        {
            get { return _exitCmd ?? (_exitCmd = new RelayCommand(param => GlobalSettings.Instance.MainWindow.Close())); }
        }

        private bool? ShowMenuDialog(DialogViewModelBase dialog)
        {
            return _dialogService.ShowDialog<PopupWindowView>(this, dialog);
        }

        /// <summary>
        /// Shows what the update check found; Install downloads the software update, or else the
        /// configuration database update.
        /// </summary>
        private void ShowSystemUpdate()
        {
            if (ShowMenuDialog(GlobalSettings.Instance.SystemUpdateVM) != true)
                return;
            if (!String.IsNullOrEmpty(GlobalSettings.Instance.AlvoviaUpdateFileName))
                ShowMenuDialog(new AlvoviaDownloadingUpdatesViewModel());
            else if (!String.IsNullOrEmpty(GlobalSettings.Instance.HcffUpdateFileName))
                ShowMenuDialog(new HcffDownloadingUpdatesViewModel());
        }

        private void ShowStabilityCheck()
        {
            StabilityCheckViewModel stabilityCheckVM = new StabilityCheckViewModel();
            if (ShowMenuDialog(stabilityCheckVM) == true)
                stabilityCheckVM.Save();
        }

        private void ShowPreferences()
        {
            _preferencesVM.InitPrefsEdit();
            if (ShowMenuDialog(_preferencesVM) == true)
                _preferencesVM.Save();
            else
                _preferencesVM.ClearPrefsEdit();
        }

        /// <summary>
        /// Asked when the window is about to close; true lets it close. The user is asked first
        /// where the workspace says so.
        /// </summary>
        public bool CanExit()
        {
            if (Workspace == null || !Workspace.PromptOnExit)
                return true;
            ConfirmPopupViewModel popVM = new ConfirmPopupViewModel();
            popVM.DisplayName = UIStrings.ExitConfirmation_ExitConfirmation;
            popVM.Message = UIStrings.ClosingConfirmation_ClosingConfirmationMsg;
            return ShowMenuDialog(popVM) == true;
        }

        #endregion
    }
}
