/*
 * Lets the user pick a .bin firmware file for the sensor to update, and allows installing only
 * when the file name fits that sensor. The sensor comes from AllSensors, which the caller sets,
 * and the file comes from a Windows Forms open dialog. FileMatchesSensor compares the start of the
 * file name with the sensor's family and model, and both FileErrorMessage and InstallCmd depend on
 * that check. Install only raises InstallFirmwareClicked for the wizard to act on.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Forms = System.Windows.Forms;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde.UpdateFirmware
{
    /// <summary>
    /// Page of the firmware wizard (FirmwareUpdateManualChooseFileView) where a firmware file on
    /// the PC is chosen for one sensor. The file's name must carry the sensor's family and model
    /// ("FF_MM_VVVV.bin").
    /// </summary>
    public class FirmwareUpdateChooseFileViewModel : ViewModelBase
    {
        private string _firmwareFilePath;
        private RelayCommand _browseCmd;
        private RelayCommand _installCmd;

        public event EventHandler InstallFirmwareClicked;

        public FirmwareUpdateChooseFileViewModel()
            : base(GlobalSettings.Instance.UpdateFirmwareLogger)
        {
            DisplayName = UIStrings.UpdateFirmware_UpdateFirmware;
        }

        public ObservableCollection<SensorViewModel> AllSensors { get; set; }

        /// <summary>
        /// The ticked sensor, or the only one listed.
        /// </summary>
        public SensorViewModel CheckedSensor
        {
            get
            {
                if (AllSensors == null)
                {
                    return null;
                }
                // The first ticked sensor wins. When none is ticked, a single listed sensor is
                // used; with several unticked sensors the result is null.
                return AllSensors.FirstOrDefault(s => s.IsChecked) ?? (AllSensors.Count == 1 ? AllSensors[0] : null);
            }
        }

        public string FirmwareFilePath
        {
            get { return _firmwareFilePath; }
            set
            {
                _firmwareFilePath = value;
                OnPropertyChanged("FirmwareFilePath");
                // The match and the error text are both derived from the path, so bindings on them
                // are told to re-read as well.
                OnPropertyChanged("FileMatchesSensor");
                OnPropertyChanged("FileErrorMessage");
            }
        }

        /// <summary>
        /// True when the chosen file is meant for the chosen sensor.
        /// </summary>
        public bool FileMatchesSensor
        {
            get
            {
                SensorViewModel sensor = CheckedSensor;
                // File.Exists is checked on each read, so a file removed after it was chosen stops
                // matching.
                if (sensor == null || string.IsNullOrEmpty(_firmwareFilePath) || !File.Exists(_firmwareFilePath))
                {
                    return false;
                }
                // Family and model are formatted as two-digit hex: family 3 and model 10 give
                // "03_0A_", which "03_0a_0102.bin" matches because case is ignored.
                string prefix = string.Format("{0:X2}_{1:X2}_", sensor.DevFamily, sensor.DevModel);
                return Path.GetFileName(_firmwareFilePath).StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
            }
        }

        public string FileErrorMessage
        {
            // Stays empty while no file is chosen, so the message shows only once a chosen file
            // fails the match.
            get { return !string.IsNullOrEmpty(_firmwareFilePath) && !FileMatchesSensor ? UIStrings.Chosen_Firmware_File_Does_Not_Align_With_Sensor : string.Empty; }
        }

        public ICommand BrowseCmd
        {
            get { return _browseCmd ?? (_browseCmd = new RelayCommand(param => Browse())); }
        }

        public ICommand InstallCmd
        {
            // Install is enabled only while the chosen file matches the sensor.
            get { return _installCmd ?? (_installCmd = new RelayCommand(param => Install(), param => FileMatchesSensor)); }
        }

        private void Browse()
        {
            using (Forms.OpenFileDialog dialog = new Forms.OpenFileDialog())
            {
                dialog.Title = UIStrings.UpdateFirmware_Browse;
                dialog.Filter = UIStrings.UpdateFirmware_FirmwareFiles + "|*.bin";
                // A cancelled dialog keeps the previous path.
                if (dialog.ShowDialog() == Forms.DialogResult.OK)
                {
                    FirmwareFilePath = dialog.FileName;
                }
            }
        }

        private void Install()
        {
            EventHandler handler = InstallFirmwareClicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
