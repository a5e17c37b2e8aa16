/*
 * Flashes one sensor's firmware file through the device bootloader on a BackgroundWorker.
 * InstallUpdates records the sensor and its place in the update run, derives the version from the
 * file name, sets the global UIUpdatingFirmware flag and starts Install. Install enters the
 * bootloader unless the sensor is already in it, erases the flash, writes and reads back each
 * page, then hard-resets and pings the device; Check turns any HEPI error into an exception.
 * InstallCompleted clears the flag, sets InstallationSuccess and InstallationCanceled, and raises
 * InstallFirmwareFinished so the caller can read them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Component = Garlavia.Sollerix.Zenrator.Client.Model.Component;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde.UpdateFirmware
{
    /// <summary>
    /// Page of the firmware wizard (FirmwareInstallingUpdatesView) that writes one sensor's
    /// firmware file through the device's bootloader: enter the bootloader, erase the flash, write
    /// and verify page by page, then reset the device and check that it answers again.
    /// </summary>
    public class FirmwareInstallingUpdatesViewModel : ViewModelBase
    {
        /// <summary>
        /// How long the device gets to come back after the reset.
        /// </summary>
        private const int RESET_WAIT_MS = 5000;

        private BackgroundWorker _worker;
        private SensorViewModel _sensor;
        private int _percent;
        private byte _position;
        private byte _total;
        private RelayCommand _cancelCmd;

        public event EventHandler InstallFirmwareFinished;

        public FirmwareInstallingUpdatesViewModel()
            : base(GlobalSettings.Instance.UpdateFirmwareLogger)
        {
            DisplayName = UIStrings.UpdateFirmware_InstallingFirmwareDots;
            // Nothing was reset yet: a failed download leaves the device connected.
            FirmwareUpdateResetSuccess = true;
        }

        public bool InstallationSuccess { get; set; }

        public bool InstallationCanceled { get; private set; }

        /// <summary>
        /// False when the device did not answer after the reset that ends the installation.
        /// </summary>
        public bool FirmwareUpdateResetSuccess { get; private set; }

        public string FirmwareVersion { get; private set; }

        public int InstallingPercent
        {
            get { return _percent; }
            private set
            {
                _percent = value;
                OnPropertyChanged("InstallingPercent");
            }
        }

        /// <summary>
        /// "Update n of m".
        /// </summary>
        public string UpdateXOfYString
        {
            get { return string.Format(UIStrings.UpdateFirmware_UpdateXOfY, _position, _total); }
        }

        public string SensorName
        {
            get { return _sensor == null ? string.Empty : _sensor.Name; }
        }

        public ICommand CancelCmd
        {
            // Can execute only while the worker runs, so it is disabled before InstallUpdates and
            // after the install ends; Install sees the cancellation between pages.
            get { return _cancelCmd ?? (_cancelCmd = new RelayCommand(param => _worker.CancelAsync(), param => _worker != null && _worker.IsBusy)); }
        }

        /// <summary>
        /// Starts installing the sensor's firmware file (its LocalFirmwareFilePath); raises
        /// InstallFirmwareFinished when done.
        /// </summary>
        public void InstallUpdates(SensorViewModel sensor, byte position, byte total)
        {
            _sensor = sensor;
            _position = position;
            _total = total;
            // A null path is passed on as an empty name. The version comes only from the file
            // name, not from the file's contents.
            ushort version = Code.Utility.GetFWVersionFromFileName(Path.GetFileName(sensor.LocalFirmwareFilePath ?? string.Empty), sensor.DevFamily, sensor.DevModel);
            FirmwareVersion = string.Format("{0}.{1}", Component.GetFirmwareMajor(version), Component.GetFirmwareMinor(version));
            sensor.VersionInstalling = version;
            OnPropertyChanged("UpdateXOfYString");
            OnPropertyChanged("SensorName");

            // Cleared again in InstallCompleted, which the worker runs on every outcome, including
            // errors and cancel.
            GlobalSettings.Instance.UIUpdatingFirmware = true;
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += Install;
            _worker.ProgressChanged += (s, e) => InstallingPercent = e.ProgressPercentage;
            _worker.RunWorkerCompleted += InstallCompleted;
            _worker.RunWorkerAsync();
        }

        private void Install(object sender, DoWorkEventArgs e)
        {
            // Set here so that a failure on the file check below still reports the device as
            // answering.
            FirmwareUpdateResetSuccess = true;
            if (!_sensor.FirmwareFileIsValid || !File.Exists(_sensor.LocalFirmwareFilePath))
            {
                throw new FileNotFoundException("No valid firmware file", _sensor.LocalFirmwareFilePath);
            }
            byte[] image = File.ReadAllBytes(_sensor.LocalFirmwareFilePath);
            // From here on the device may be left in its bootloader until the final reset answers.
            FirmwareUpdateResetSuccess = false;
            HEPICom hepi = GlobalSettings.Instance.HepiCom;
            Component component = _sensor.Sensor;
            DeviceTypeEnum deviceType = _sensor.IsSonde ? DeviceTypeEnum.Sonde : DeviceTypeEnum.ComModule;
            // The device fills this with how long to wait, in milliseconds, after the call.
            ushort delay = 0;

            if (!_sensor.IsInBootLoader)
            {
                Check(hepi.EnterBootloader(component, ref delay), "enter bootloader");
                Thread.Sleep(delay);
            }

            ushort pageSize = 0;
            // Reports the bootloader's page size for an image of this length. A zero size would
            // make the page count below divide by zero.
            Check(hepi.GetDeviceBLFWAttributes(component, deviceType, (uint)image.Length, ref pageSize), "firmware attributes");
            if (pageSize == 0)
            {
                throw new InvalidOperationException("The bootloader reported a page size of 0");
            }
            // Cleared so that the wait after the erase is only what the erase call reports, and
            // not the earlier bootloader delay.
            delay = 0;
            Check(hepi.EraseDeviceBLFLASH(component, deviceType, ref delay), "erase flash");
            Thread.Sleep(delay);

            // Rounds up so a partial last page is still written: 1000 bytes with 256-byte pages
            // give 4 pages, the last holding 232 image bytes and 24 bytes of 0xFF.
            int pages = (image.Length + pageSize - 1) / pageSize;
            for (int page = 0; page < pages; page++)
            {
                // A cancel here leaves FirmwareUpdateResetSuccess false, because the device is not
                // reset on this path.
                if (_worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // The last page is padded with 0xFF, the value of erased flash.
                byte[] content = new byte[pageSize];
                for (int i = 0; i < pageSize; i++)
                {
                    int index = page * pageSize + i;
                    content[i] = index < image.Length ? image[index] : (byte)0xFF;
                }
                Check(hepi.DeviceBootLoaderPageWrite(component, deviceType, (ushort)page, content, pageSize), "write page " + page);

                byte[] readBack = null;
                // Every page is read back and compared byte for byte with what was written. A
                // missing or short read-back also fails verification.
                Check(hepi.DeviceBootLoaderPageRead(component, deviceType, (ushort)page, pageSize, ref readBack), "read page " + page);
                for (int i = 0; i < pageSize; i++)
                {
                    if (readBack == null || readBack.Length <= i || readBack[i] != content[i])
                    {
                        throw new IOException(string.Format("Page {0} does not verify", page));
                    }
                }
                // With 4 pages the reports are 25, 50, 75 and 100.
                _worker.ReportProgress((page + 1) * 100 / pages);
            }

            // The reset result is not checked; only the ping below decides whether the device came
            // back.
            hepi.ResetDevice(component, deviceType, ResetEnum.HardReset);
            Thread.Sleep(RESET_WAIT_MS);
            if (deviceType == DeviceTypeEnum.ComModule)
            {
                // A com module also has its USB connection reset after the device reset.
                hepi.ResetUSBDevice();
            }
            DeviceTypeEnum answered = DeviceTypeEnum.Unknown;
            // After the flash has been touched, only this ping can set FirmwareUpdateResetSuccess
            // back to true.
            FirmwareUpdateResetSuccess = hepi.PingDevice(hepi.USBPort, ref answered) == HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            e.Result = true;
        }

        /// <summary>
        /// Turns any HEPI result other than no-error into an IOException naming the step. That
        /// exception ends Install and reaches InstallCompleted as e.Error.
        /// </summary>
        private static void Check(HEPI_ErrorCodesEnum result, string step)
        {
            if (result != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                throw new IOException(string.Format("Firmware update failed at {0}: {1}", step, result));
            }
        }

        private void InstallCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobalSettings.Instance.UIUpdatingFirmware = false;
            InstallationCanceled = e.Cancelled;
            // Success only means that no step failed and nothing was cancelled. A device that did
            // not answer the ping still counts as a success; FirmwareUpdateResetSuccess tells that
            // case apart.
            InstallationSuccess = !e.Cancelled && e.Error == null;
            if (e.Error != null)
            {
                Logger.Error(string.Format("Firmware update of {0} failed: {1}", _sensor.Name, e.Error.Message));
            }
            EventHandler handler = InstallFirmwareFinished;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
