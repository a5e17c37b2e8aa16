using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// The firmware page of the settings (SettingsFirmwareView): the sonde's and its sensors'
    /// firmware versions, the updates found, and the firmware update wizard.
    /// </summary>
    public class SettingsFirmwareViewModel : WorkspaceViewModel
    {
        private readonly SensorViewModel _deviceSensor;
        private readonly IDialogService _dialogService;
        private int _updatesAvailableCount;
        private RelayCommand _updateFirmwareCmd;
        private RelayCommand _manualUpdateCmd;

        public SettingsFirmwareViewModel(SensorViewModel deviceSensor)
            : base(GlobalSettings.Instance.SettingsLogger)
        {
            DisplayName = UIStrings.Settings_Firmware;
            _deviceSensor = deviceSensor;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
        }

        /// <summary>
        /// True once this session downloaded the firmware files (with their CRC list) into the
        /// firmware folder; later checks then read that folder only.
        /// </summary>
        public static bool HasDownloadedFirmwareUpdates { get; private set; }

        /// <summary>
        /// The sonde itself and its sensors; a new list on each read, so that the page shows the
        /// versions found again after a check.
        /// </summary>
        public List<SensorViewModel> AllSensors
        {
            get
            {
                SensorListViewModel list = GlobalSettings.Instance.SensorsList;
                if (list == null)
                {
                    return _deviceSensor == null ? new List<SensorViewModel>() : new List<SensorViewModel> { _deviceSensor };
                }
                return list.AllSensorsPlusSlave.ToList();
            }
        }

        public int UpdatesAvailableCount
        {
            get { return _updatesAvailableCount; }
        }

        public ICommand UpdateFirmwareCmd
        {
            get { return _updateFirmwareCmd ?? (_updateFirmwareCmd = new RelayCommand(param => ShowUpdateFirmware(false), param => _updatesAvailableCount > 0)); }
        }

        public ICommand ManualUpdateCmd
        {
            get { return _manualUpdateCmd ?? (_manualUpdateCmd = new RelayCommand(param => ShowUpdateFirmware(true))); }
        }

        /// <summary>
        /// Downloads the firmware files from the update server, then compares them with the
        /// installed versions.
        /// </summary>
        public void CheckForUpdates()
        {
            new FirmwareDownloadingUpdatesViewModel().DownloadAllFirmwareUpdates();
            HasDownloadedFirmwareUpdates = File.Exists(Path.Combine(GlobalSettings.Instance.FirmwareFilePath, "CRCList.txt"));
            CheckForUpdatesLocally();
        }

        /// <summary>
        /// Compares the firmware files in the firmware folder with the installed versions; a sensor
        /// in its bootloader always counts as needing an update.
        /// </summary>
        public void CheckForUpdatesLocally()
        {
            FirmwareLocal local = new FirmwareLocal();
            int count = 0;
            foreach (SensorViewModel sensor in AllSensors)
            {
                string fileName = local.GetFirmwareFileName(sensor.DevFamily, sensor.DevModel);
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }
                sensor.FirmwareFileName = fileName;
                sensor.VersionOnServer = Utility.GetFWVersionFromFileName(fileName, sensor.DevFamily, sensor.DevModel);
                if (sensor.IsInBootLoader || sensor.VersionOnServer > sensor.Version)
                {
                    count++;
                }
            }
            _updatesAvailableCount = count;
            OnPropertyChanged("UpdatesAvailableCount");
            OnPropertyChanged("AllSensors");
        }

        private void ShowUpdateFirmware(bool manual)
        {
            if (!UserLogin.GetAccess(ProtectedFeatureEnum.FirmwareUpdate))
            {
                return;
            }
            MainFirmwareUpdateViewModel wizard = new MainFirmwareUpdateViewModel(manual);
            if (manual)
            {
                wizard.ChooseFileVM.AllSensors = new ObservableCollection<SensorViewModel>(AllSensors);
            }
            else
            {
                wizard.UpdatesFoundVM.NewFirmwareList = new ObservableCollection<SensorViewModel>(
                    AllSensors.Where(s => !string.IsNullOrEmpty(s.FirmwareFileName) && (s.IsInBootLoader || s.VersionOnServer > s.Version)));
            }
            _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, wizard);
            if (GlobalSettings.Instance.IsCurrentDevice)
            {
                CheckForUpdatesLocally();
            }
        }
    }
}
