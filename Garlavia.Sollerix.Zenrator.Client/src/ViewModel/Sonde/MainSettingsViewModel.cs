/*
 * Hosts the device settings pages and shows one at a time through the bound Workspace, chosen by
 * setting SelectedSetting. The general and firmware pages are built in the constructor, because
 * the status properties read them directly. The security, external dependencies and factory reset
 * pages are created on first selection and reused after that. Warning images, alert visibility and
 * the update-count text are worked out on every read. The view therefore sees changes only when
 * GeneralWarningStatusChanged, CheckForUpdates or the Workspace setter raises a notification.
 * OnDispose releases every page that was created.
 */
using System;
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using log4net;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.Net;
using System.Windows;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class MainSettingsViewModel : WorkspaceViewModel
    {
        #region Declarations

        #region Enumeration List
        /// <summary>
        /// Each value selects its own page in SelectedSetting. General (0) is also the default of
        /// the backing field and matches the page Workspace falls back to.
        /// </summary>
        public enum SettingsTypeEnum
        {
            General = 0,
            Firmware = 1,
            Security = 2,
            ExtDep = 3,
            FactoryReset = 4
        }
        #endregion

        #region Properties
        private WorkspaceViewModel _workspace;
        private SettingsGeneralViewModel _wsSettingsGeneral;
        private SettingsFirmwareViewModel _wsSettingsFirmware;
        private SettingsSecurityViewModel _wsSettingsSecurity;
        private ExternalDependenciesViewModel _wsExternalDependencies;
        private SettingsFactoryResetViewModel _wsFactoryReset;
        private SettingsTypeEnum _selectedSetting;
        #endregion
        #endregion

        #region Constructors 
        /// <summary>
        /// The firmware page receives the slave sensor from the global sensor list as it is at
        /// construction time.
        /// </summary>
        public MainSettingsViewModel(DeviceViewModel device) : base(GlobalSettings.Instance.SettingsLogger)
        {
            CurrentDevice = device;                 
           
            // Initializing General Settings            
            _wsSettingsGeneral = new SettingsGeneralViewModel(CurrentDevice);
            // The general page reports warning changes through this event so the view rereads
            // GeneralStatusImage.
            _wsSettingsGeneral.WarningStatusChanged += GeneralWarningStatusChanged;
            _wsSettingsGeneral.ParentVM = this;

            // Initializing Firmware Settings
            _wsSettingsFirmware = new SettingsFirmwareViewModel(DeviceSensor);
        }

        private void GeneralWarningStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("GeneralStatusImage");
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Checks online only when no firmware updates have been downloaded yet and the system
        /// update view model finds a network; otherwise it checks locally. The four dependent
        /// properties are then re-announced. A WebException is swallowed, and in that case none of
        /// them is re-announced, so the view keeps its earlier values.
        /// </summary>
        public void CheckForUpdates()
        {
            try
            {
                SystemUpdateViewModel systemUpdate = GlobalSettings.Instance.SystemUpdateVM;
                if (!SettingsFirmwareViewModel.HasDownloadedFirmwareUpdates && systemUpdate.CheckForNetwork())
                {
                    _wsSettingsFirmware.CheckForUpdates();
                }
                else
                {
                    _wsSettingsFirmware.CheckForUpdatesLocally();
                }

                OnPropertyChanged("AreFirmwareUpdates");
                OnPropertyChanged("FirmwareStatusImage");
                OnPropertyChanged("FirmwareUpdateAlertsVisible");
                OnPropertyChanged("FirmwareUpdateAvailableString");
            }
            catch (WebException)
            {
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Each page is disposed only if it exists, since the lazily built ones may still be null.
        /// The base cleanup runs last.
        /// </summary>
        protected override void OnDispose()
        {
            if (this._wsSettingsGeneral != null)
            {
                this._wsSettingsGeneral.Dispose();
            }

            if (this._wsSettingsFirmware != null)
            {
                this._wsSettingsFirmware.Dispose();
            }

            if (this._wsSettingsSecurity != null)
            {
                this._wsSettingsSecurity.Dispose();
            }

            if (this._wsExternalDependencies != null)
            {
                this._wsExternalDependencies.Dispose();
            }

            if (this._wsFactoryReset != null)
            {
                this._wsFactoryReset.Dispose();
            }

            // Clean up base
            base.OnDispose();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each Show method creates its page on first use and keeps it, so switching back returns
        /// the same instance. Assigning Workspace sets the busy state and raises the notifications.
        /// </summary>
        private void ShowSecuritySettings()
        {
            if (this._wsSettingsSecurity == null)
            {
                this._wsSettingsSecurity = new SettingsSecurityViewModel();
            }
            this.Workspace = this._wsSettingsSecurity;
        }

        private void ShowExternalDependencies()
        {
            if (this._wsExternalDependencies == null)
            {
                this._wsExternalDependencies = new ExternalDependenciesViewModel();
            }
            this.Workspace = this._wsExternalDependencies;
        }

        private void ShowFirmwareSettings()
        {
            if (this._wsSettingsFirmware == null)
            {
                this._wsSettingsFirmware = new SettingsFirmwareViewModel(DeviceSensor);
            }
            this.Workspace = this._wsSettingsFirmware;
        }

        private void ShowGeneralSettings()     
        {
            if (this._wsSettingsGeneral == null)
            {
                this._wsSettingsGeneral = new SettingsGeneralViewModel(CurrentDevice);
            }
            this.Workspace = this._wsSettingsGeneral;
        }

        private void ShowFactoryResetSettings()
        {
            if (this._wsFactoryReset == null)
            {
                this._wsFactoryReset = new SettingsFactoryResetViewModel();
            }
            this.Workspace = this._wsFactoryReset;
        }
        #endregion

        #region Properties
        public DeviceViewModel CurrentDevice { get; set; }

        /// <summary>
        /// Read from the global sensor list on every access, not cached.
        /// </summary>
        public SensorViewModel DeviceSensor
        {
            get { return GlobalSettings.Instance.SensorsList.Slave; }
        }

        /// <summary>
        /// Stores the choice before switching pages, so FirmwareUpdateAlertsVisible, raised by the
        /// Workspace setter, already sees the new value. A value outside the enum is stored but
        /// leaves Workspace unchanged.
        /// </summary>
        public SettingsTypeEnum SelectedSetting
        {
            get
            {
                return _selectedSetting;
            }
            set
            {
                _selectedSetting = value;
                switch (_selectedSetting)
                {
                    case SettingsTypeEnum.General:
                        ShowGeneralSettings();
                        break;
                    case SettingsTypeEnum.Firmware:
                        ShowFirmwareSettings();
                        break;
                    case SettingsTypeEnum.Security:
                        ShowSecuritySettings();
                        break;
                    case SettingsTypeEnum.ExtDep:
                        ShowExternalDependencies();
                        break;
                    case SettingsTypeEnum.FactoryReset:
                        ShowFactoryResetSettings();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a new WarningImage on every read while a warning exists, and null otherwise so
        /// that nothing is shown.
        /// </summary>
        public UserControl GeneralStatusImage
        {
            get
            {
                if (AreGeneralWarnings)
                {
                    return new WarningImage();
                }

                return null;
            }
        }

        /// <summary>
        /// Only the general page's time-mismatch flag counts as a general warning.
        /// </summary>
        public bool AreGeneralWarnings
        {
            get
            {
                return this._wsSettingsGeneral.IsTimeMismatchWarning;
            }
        }

        public UserControl FirmwareStatusImage
        {
            get
            {
                if (this.AreFirmwareUpdates)
                {
                    return new WarningImage();
                }

                return null;
            }
        }

        public bool AreFirmwareUpdates
        {
            get
            {
                return this._wsSettingsFirmware.UpdatesAvailableCount > 0;
            }
        }

        /// <summary>
        /// Visible only while updates exist and the firmware page is selected. The Workspace setter
        /// raises this again on every page switch.
        /// </summary>
        public Visibility FirmwareUpdateAlertsVisible
        {
            get
            {
                if (this.AreFirmwareUpdates && this.SelectedSetting == SettingsTypeEnum.Firmware)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// For example, 3 available updates give the update-available label followed by "(3)"; no
        /// updates give an empty string.
        /// </summary>
        public string FirmwareUpdateAvailableString
        {
            get
            {
                if (this.AreFirmwareUpdates)
                {
                    return string.Format( "{0}({1})", UIStrings.Settings_UpdateAvailable, this._wsSettingsFirmware.UpdatesAvailableCount);
                }
                else
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// The getter falls back to the general page without raising a notification. The setter
        /// sets the busy state before the page switch is announced.
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                if (this._workspace == null)
                {
                    this._workspace = this._wsSettingsGeneral;
                }
                return this._workspace;
            }
            set
            {
                UIServices.SetBusyState();
                this._workspace = value;
                OnPropertyChanged("Workspace");
                this.OnPropertyChanged("FirmwareUpdateAlertsVisible");
            }
        }
        #endregion
    }
}
