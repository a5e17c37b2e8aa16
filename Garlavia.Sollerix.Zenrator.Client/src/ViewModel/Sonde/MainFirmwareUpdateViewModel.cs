/*
 * Runs the firmware update dialog as a wizard: it swaps the bound Workspace among step view models
 * and reacts to each step's events. In manual mode the user picks a file for one checked sensor.
 * Otherwise the found-updates screen leads to a download of the checked sensors and then to their
 * install. Installs run one sensor at a time: _curSensorIdx points into SensorsToUpdate, and each
 * finish event advances it and starts the next one. Successes collect in InstalledFirmwareList for
 * the completed screen. The failure and cancel paths choose between the completed screen, a failed
 * screen that offers to continue, or closing the dialog.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde.UpdateFirmware;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class MainFirmwareUpdateViewModel : DialogViewModelBase
    {
        #region Declarations
        private ViewModelBase _workspace;
        private FirmwareUpdateChooseFileViewModel _wsChooseFile;
        private FirmwareInstallingUpdatesViewModel _wsInstallFirmware;
        private FirmwareUpdateCompletedViewModel _wsUpdatesCompleted;
        private FirmwareUpdateFailedViewModel _wsUpdateFailed;
        private FirmwareUpdatesFoundViewModel _wsUpdatesFound;
        private FirmwareDownloadingUpdatesViewModel _wsDownloadFirmware;
        /// <summary>
        /// Zero-based position in SensorsToUpdate of the sensor being installed. It starts at 0 and
        /// is reset only in the manual path. It moves forward after every finished install, whether
        /// that install succeeded or failed.
        /// </summary>
        private byte _curSensorIdx;

        private List<SensorViewModel> _sensorsToUpdate;
        /// <summary>
        /// Name and version of each sensor installed in this dialog. Its count decides whether the
        /// cancel and failure paths end on the completed screen or close without it.
        /// </summary>
        private List<NewFirmware> _installedFirmwareList;
        #endregion

        #region Constructor
        /// <summary>
        /// bManual picks the first screen: true starts on the file chooser, false on the list of
        /// found updates. Only the chosen screen is created and subscribed here.
        /// </summary>
        public MainFirmwareUpdateViewModel(bool bManual) : base(GlobalSettings.Instance.UpdateFirmwareLogger)
        {
            DisplayName = UIStrings.UpdateFirmware_UpdateFirmware;

            if (bManual)
            {
                _wsChooseFile = new FirmwareUpdateChooseFileViewModel();
                _wsChooseFile.InstallFirmwareClicked += _wsChooseFile_InstallFirmwareClicked;
                _wsChooseFile.ParentVM = this;
                _workspace = _wsChooseFile;
            }
            else
            {
                _wsUpdatesFound = new FirmwareUpdatesFoundViewModel();                
                _wsUpdatesFound.InstallFirmwareClicked += _wsUpdatesFound_InstallFirmwareClicked;
                _workspace = _wsUpdatesFound;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created lazily, so readers get an empty list rather than null before a download or file
        /// choice has filled it.
        /// </summary>
        public List<SensorViewModel> SensorsToUpdate
        {
            get
            {
                if (_sensorsToUpdate == null)
                {
                    _sensorsToUpdate = new List<SensorViewModel>();
                }
                return _sensorsToUpdate;
            }
            set
            {
                _sensorsToUpdate = value;
            }
        }

        /// <summary>
        /// Returns the screen made by the constructor in automatic mode. In manual mode the field
        /// is null, and the getter creates a new instance on first access.
        /// </summary>
        public FirmwareUpdatesFoundViewModel UpdatesFoundVM
        {
            get
            {
                if (_wsUpdatesFound == null)
                {
                    _wsUpdatesFound = new FirmwareUpdatesFoundViewModel();
                }
                return _wsUpdatesFound;
            }
        }

        public FirmwareUpdateChooseFileViewModel ChooseFileVM
        {
            get
            {
                if (_wsChooseFile == null)
                {
                    _wsChooseFile = new FirmwareUpdateChooseFileViewModel();
                }
                return _wsChooseFile;
            }
        }

        /// <summary>
        /// The dialog has a fixed size of 420 by 320.
        /// </summary>
        public int WindowWidth
        {
            get
            {
                return 420;
            }
        }

        public int WindowHeight
        {
            get
            {
                return 320;
            }
        }

        public List<NewFirmware> InstalledFirmwareList
        {
            get
            {
                if (_installedFirmwareList == null)
                {
                    _installedFirmwareList = new List<NewFirmware>();
                }
                return _installedFirmwareList;
            }
            set
            {
                _installedFirmwareList = value;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Manual path: copies the chosen file path onto the single checked sensor and marks that
        /// file as valid. It then makes that sensor the only entry in SensorsToUpdate and starts
        /// its install at index 0.
        /// </summary>
        private void _wsChooseFile_InstallFirmwareClicked(object sender, EventArgs e)
        {
            _curSensorIdx = 0;
            _wsChooseFile.CheckedSensor.LocalFirmwareFilePath = _wsChooseFile.FirmwareFilePath;
            _wsChooseFile.CheckedSensor.FirmwareFileIsValid = true;
            SensorsToUpdate = new List<SensorViewModel>();
            SensorsToUpdate.Add(_wsChooseFile.CheckedSensor);
            InstallFirmwareUpdate(SensorsToUpdate[_curSensorIdx]);
        }

        /// <summary>
        /// Automatic path: collects the sensors whose IsChecked is true, hands them to a new
        /// download screen and shows it. The install chain starts from the download's finish event.
        /// </summary>
        private void _wsUpdatesFound_InstallFirmwareClicked(object sender, EventArgs e)
        {
            UIServices.SetBusyState();

            _wsDownloadFirmware = new FirmwareDownloadingUpdatesViewModel();
            _wsDownloadFirmware.DownloadFirmwareFinished += _wsDownloadFirmware_DownloadFirmwareFinished;
            List<SensorViewModel> checkedSensors = new List<SensorViewModel>();
            foreach (SensorViewModel sensor in _wsUpdatesFound.NewFirmwareList)
            {
                if (sensor.IsChecked == true)
                {
                    checkedSensors.Add(sensor);
                }
            }

            _wsDownloadFirmware.DownloadUpdates(checkedSensors);
            Workspace = _wsDownloadFirmware;
        }

        /// <summary>
        /// On success, the downloader's sensor list replaces SensorsToUpdate and installing starts
        /// at the current index. On failure no install has run, so an install view model is created
        /// if none exists and marked unsuccessful. The install-finished handler is then called
        /// directly so it shows its failure screen.
        /// </summary>
        private void _wsDownloadFirmware_DownloadFirmwareFinished(object sender, EventArgs e)
        {
            if (_wsDownloadFirmware.DownloadSuccess == true)
            {
                SensorsToUpdate = _wsDownloadFirmware.SensorsToUpdate;
                InstallFirmwareUpdate(SensorsToUpdate[_curSensorIdx]);
            }
            else
            {
                if(_wsInstallFirmware == null)
                {
                    _wsInstallFirmware = new FirmwareInstallingUpdatesViewModel();
                }
                _wsInstallFirmware.InstallationSuccess = false;
                // When SensorsToUpdate is still empty, the index check in the failure branch fails
                // and the download-failure message is chosen.
                _wsInstallFirmware_InstallFirmwareFinished(sender, e);
            }           
        }

        /// <summary>
        /// Called after each sensor's install, and directly after a failed download. On success it
        /// records the sensor's Name and Software, advances the index, and either installs the next
        /// sensor or shows the completed screen. A cancel ends on the completed screen if anything
        /// was installed; otherwise it closes the dialog through OkCommand.
        /// </summary>
        private void _wsInstallFirmware_InstallFirmwareFinished(object sender, EventArgs e)
        {
            if(_wsInstallFirmware.InstallationSuccess == true)
            {
                InstalledFirmwareList.Add(new NewFirmware(SensorsToUpdate[_curSensorIdx].Name, SensorsToUpdate[_curSensorIdx].Software));
                _curSensorIdx++;
                if (_curSensorIdx < SensorsToUpdate.Count)
                {
                    InstallFirmwareUpdate(SensorsToUpdate[_curSensorIdx]);
                }
                else
                {
                    ShowUpdatesCompletedScreen();
                }
            }
            else if(_wsInstallFirmware.InstallationCanceled == true)
            {
                if(InstalledFirmwareList.Count > 0)
                {
                    ShowUpdatesCompletedScreen();
                }
                else
                {
                    OkCommand.Execute(null);
                }
            }
            else
            {
                // Each failure builds a new failed screen, so the handlers attached below never
                // pile up on one instance. The message names the sensor at the current index and
                // the installer's version when such a sensor exists. Otherwise it reports a failed
                // download, and failing that a generic install failure.
                _wsUpdateFailed = new FirmwareUpdateFailedViewModel();
                if (SensorsToUpdate.Count > _curSensorIdx)
                {
                    _wsUpdateFailed.InstallFailedString = string.Format(UIStrings.UpdateFirmware_XCouldNotComplete, (SensorsToUpdate[_curSensorIdx].Name + " v " + _wsInstallFirmware.FirmwareVersion));             
                }
                else if(_wsDownloadFirmware.DownloadSuccess == false)
                {
                    _wsUpdateFailed.InstallFailedString = string.Format(UIStrings.UpdateFirmware_UnableToDownloadUpdates, "");  
                }
                else
                {
                    _wsUpdateFailed.InstallFailedString = UIStrings.UpdateFirmware_InstallationFailed;
                }

                // The index moves past the failed sensor before counting what remains. With 3
                // sensors, a failure at index 0 leaves 2 (the count format), a failure at index 1
                // leaves 1 (the single-update text), and a failure at index 2 leaves none and
                // shows only the OK button.
                _curSensorIdx++;
                if (_curSensorIdx < SensorsToUpdate.Count)
                {
                    _wsUpdateFailed.MoreUpdatesVisibility = Visibility.Visible;
                    _wsUpdateFailed.OkButtonVisibility = Visibility.Hidden;
                    if((SensorsToUpdate.Count - _curSensorIdx) == 1)
                    {
                        _wsUpdateFailed.UpdatesRemainingString = UIStrings.UpdateFirmware_1UpdateRemaining;
                    }
                    else
                    {
                        _wsUpdateFailed.UpdatesRemainingString =  string.Format(UIStrings.UpdateFirmware_XUpdatesRemaining, (SensorsToUpdate.Count - _curSensorIdx));
                    }
                    // Cancelling the remaining updates leads to the completed screen if something
                    // was installed. Otherwise it goes to the handler that closes the dialog.
                    if(InstalledFirmwareList.Count > 0)
                    {
                        _wsUpdateFailed.CancelUpdateFailureClicked += _wsUpdateFailed_FailedOkUpdatesInstalledClicked;
                    }
                    else
                    {
                        _wsUpdateFailed.CancelUpdateFailureClicked += _wsUpdateFailed_FailedOkNoUpdatesClicked;         
                    }
                    _wsUpdateFailed.ContinueUpdatesClicked +=_wsUpdateFailed_ContinueUpdatesClicked;
                }
                else
                {
                    _wsUpdateFailed.MoreUpdatesVisibility = Visibility.Hidden;
                    _wsUpdateFailed.OkButtonVisibility = Visibility.Visible;
                    if(InstalledFirmwareList.Count > 0)
                    {
                        _wsUpdateFailed.FailedOkClicked += _wsUpdateFailed_FailedOkUpdatesInstalledClicked;
                    }
                    else
                    {
                        _wsUpdateFailed.FailedOkClicked += _wsUpdateFailed_FailedOkNoUpdatesClicked;         
                    }                    
                }
                Workspace = _wsUpdateFailed;
            }
        }

        /// <summary>
        /// Resumes with the sensor the failure branch has already moved to, so the failed sensor is
        /// not retried.
        /// </summary>
        private void _wsUpdateFailed_ContinueUpdatesClicked(object sender, EventArgs e)
        {
            InstallFirmwareUpdate(SensorsToUpdate[_curSensorIdx]);
        }

        /// <summary>
        /// Closes the dialog. If the last install view model reports FirmwareUpdateResetSuccess as
        /// false, it also drops the connected device, clears CurrentDevice and returns to the start
        /// screen.
        /// </summary>
        private void _wsUpdateFailed_FailedOkNoUpdatesClicked(object sender, EventArgs e)
        {
            UIServices.SetBusyState();

            OkCommand.Execute(null);

            if(_wsInstallFirmware.FirmwareUpdateResetSuccess == false)
            {
                GlobalSettings.Instance.MasterViewModel.SlaveDisconnected();
                GlobalSettings.Instance.CurrentDevice = null;
                GlobalSettings.Instance.MasterViewModel.ShowStartScreen();
            }
        }

        private void _wsUpdateFailed_FailedOkUpdatesInstalledClicked(object sender, EventArgs e)
        {
            ShowUpdatesCompletedScreen();
        }

        /// <summary>
        /// Closing the completed screen always disconnects the device, clears CurrentDevice and
        /// returns to the start screen.
        /// </summary>
        private void _wsUpdatesCompleted_FirmwareUpdateCompletedOKClicked(object sender, EventArgs e)
        {
            OkCommand.Execute(null);
            GlobalSettings.Instance.MasterViewModel.SlaveDisconnected();
            GlobalSettings.Instance.CurrentDevice = null;
            GlobalSettings.Instance.MasterViewModel.ShowStartScreen();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The dialog binds to this to show the current step. The setter raises the change
        /// notification that swaps the view. The getter falls back to the file chooser if nothing
        /// was set.
        /// </summary>
        public ViewModelBase Workspace
        {
            get
            {
                if (_workspace == null)
                {
                    _workspace = _wsChooseFile;
                }
                return _workspace;
            }

            set
            {
                _workspace = value;
                OnPropertyChanged("Workspace");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each install gets a new view model, subscribed before InstallUpdates runs so that its
        /// finish event reaches this class. The position is passed 1-based and cast to byte: index
        /// 0 of 3 sensors is passed as 1 and 3.
        /// </summary>
        private void InstallFirmwareUpdate(SensorViewModel sensor)
        {
            _wsInstallFirmware = new FirmwareInstallingUpdatesViewModel();            
            _wsInstallFirmware.InstallFirmwareFinished += _wsInstallFirmware_InstallFirmwareFinished;
            _wsInstallFirmware.InstallUpdates(sensor, (byte)(_curSensorIdx + 1), (byte)SensorsToUpdate.Count);
            Workspace = _wsInstallFirmware;
        }

        /// <summary>
        /// Copies InstalledFirmwareList into an ObservableCollection, so the completed screen gets
        /// its own snapshot of the entries.
        /// </summary>
        private void ShowUpdatesCompletedScreen()
        {
            _wsUpdatesCompleted = new FirmwareUpdateCompletedViewModel();
            _wsUpdatesCompleted.FirmwareUpdateCompletedOKClicked += _wsUpdatesCompleted_FirmwareUpdateCompletedOKClicked;            
            _wsUpdatesCompleted.InstalledFirmwareList = new System.Collections.ObjectModel.ObservableCollection<NewFirmware>(InstalledFirmwareList);
            Workspace = _wsUpdatesCompleted;
        }
        #endregion
    }
}
