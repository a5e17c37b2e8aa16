/*
 * Shows a communication module attached to a device. The constructor loads the module's component
 * from the device's USB port into a SensorViewModel and records whether the screen was reached
 * from a sonde. It then asks a firmware server whether a newer image exists. The came-from-sonde
 * flag decides which header is visible and whether the global current comm module points at this
 * instance. CheckForFirmwareUpdate sets UpdateAvailable, which the update command's can-execute
 * reads. Both update commands check access and then open a firmware dialog that holds only this
 * module. BackToSonde hands the stored sonde back to the master view model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;



namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule
{
    public class CommModuleViewModel:WorkspaceViewModel 
    {
        readonly IDialogService _dialogService;
        /// <summary>
        /// Set once in the constructor; it picks the header visibility and the branch CurrentDevice
        /// takes.
        /// </summary>
        private bool _cameFromSonde;
        /// <summary>
        /// Holds the constructor device only when the screen was reached from a sonde; otherwise it
        /// stays null, and BackToSonde passes that null on.
        /// </summary>
        DeviceViewModel _sonde;
        /// <summary>
        /// Always the constructor device, whatever the flag; USBPort reads and writes go through
        /// it.
        /// </summary>
        DeviceViewModel _curDevice;
        private SensorViewModel _comModule;
        

        private RelayCommand _updateFirmwareCmd;
        private RelayCommand _manualUpdateCmd;
        private RelayCommand _backToSonde;

        AlvoviaHTTP _http;
        /// <summary>
        /// Built lazily by DeviceButtonVM on first read, and then kept with the device
        /// CurrentDevice returned at that moment.
        /// </summary>
        DeviceButtonMenuViewModel _deviceButtonVM = null;

        public CommModuleViewModel(DeviceViewModel device, bool cameFromSonde)
            : base(GlobalSettings.Instance.CommModuleLogger)
        {
            _curDevice = device;
            _cameFromSonde = cameFromSonde;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
            _http = new AlvoviaHTTP();

            // From a sonde, the global comm module is cleared so other code falls back to the
            // sonde; otherwise this instance becomes the global current comm module.
            if (cameFromSonde)
            {
                _sonde = device;
                GlobalSettings.Instance.CurrentCommModule = null;  // clear out this.  we want to use sonde
            }
            else
            {
                _sonde = null;
                GlobalSettings.Instance.CurrentCommModule = this;
            }

            // Must run before CheckForFirmwareUpdate, which reads DevFamily, DevModel, Version and
            // IsInBootLoader from ComModule.
            this.ComModule = BuildComModule(device);
            // Enables the firmware update command when the server has a newer firmware.
            CheckForFirmwareUpdate();

            // Both header properties are computed from _cameFromSonde, so raising them here makes
            // bound views read the new flag.
            OnPropertyChanged("CommHeaderVisibility");
            OnPropertyChanged("CommHeaderFromSondeVisibility"); 
        }

        protected override void OnDispose()
        {
            // Disposes the module view model built in the constructor before the base cleanup
            // runs.
            _comModule.Dispose();
     
            base.OnDispose();
        }
        
        public Visibility CommHeaderVisibility
        {
            get 
            {
                if (_cameFromSonde)
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility CommHeaderFromSondeVisibility
        {
            get
            {
                if (_cameFromSonde)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility NoSetupsVisibility
        {
            get
            {
                // A null or empty setup list both count as having no setups and show the message.
                if (this.ComModule.AllSetups == null || this.ComModule.AllSetups.Count <= 0)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }


        public DeviceButtonMenuViewModel DeviceButtonVM
        {
            get
            {
                if (_deviceButtonVM == null)
                {
                    _deviceButtonVM = new DeviceButtonMenuViewModel(CurrentDevice);
                }
                return _deviceButtonVM;
            }
        }

        public DeviceViewModel Sonde 
        { 
            get {return _sonde;} 
        }

        /// <summary>
        /// In the sonde case _sonde is the same object as _curDevice, so both branches return the
        /// device passed to the constructor.
        /// </summary>
        public DeviceViewModel CurrentDevice
        {
            get
            {
                if (_cameFromSonde)
                    return _sonde;
                else
                    return _curDevice;
            }
        }
        
        public SensorViewModel ComModule 
        { 
            get
            {
                return _comModule;
            }
            set
            {
                _comModule = value;
            }
        }



        public string ComModuleType 
        {
            get 
            {
                return ComModule.ComModuleType;
            }
        }

        public string SerialNumber
        {
            get 
            { 
                return ComModule.SerialNumber.ToString();
            }
        }

        public DateTime ManufactureDate
        {
            get 
            {
                return ComModule.ManufactureDate;
            }
        }

        public string ManufactureDateString
        {
            get
            {
                return ManufactureDate.ToShortDateString();
            }
        }

        /// <summary>
        /// Takes the first letter of the localized version label, lowercased, falling back to 'v';
        /// a label "Version" and software version 2.1 give "v 2.1".
        /// </summary>
        public string FirmwareString
        {
            get
            {
                char fVersion = 'v';
                if (UIStrings.Settings_Version.Length > 0)   // lets just be sure it is not zero length... no sense in a crash
                    fVersion = UIStrings.Settings_Version[0];

                var version = string.Format("{0} {1}", fVersion.ToString().ToLower(), ComModule.SoftwareVersion);
                return version;
            }
        }

        public string BackToDeviceStr
        {
            get
            {
                // Stays empty when there is no current device, so the bound text shows nothing.
                string str = "";
                if (GlobalSettings.Instance.IsCurrentDevice)
                    str = string.Format(UIStrings.LogFile_BackToSonde, GlobalSettings.Instance.CurrentDevice.FamilyName);
                return str;
            }
        }
        
        /// <summary>
        /// A plain auto-property that raises no change notification; the update command reads it
        /// through CanUpdate.
        /// </summary>
        public  Boolean UpdateAvailable{get; set;}

        public CommunicationModule USBPort
        {
            get 
            {
                return _curDevice.USBPort;
            }
            set
            {
                _curDevice.USBPort = value;
            }
        }

        public ICommand UpdateFirmwareCmd
        {
            get
            {
                // The can-execute delegate returns UpdateAvailable, so the command stays disabled
                // until CheckForFirmwareUpdate has found a file worth installing.
                if (_updateFirmwareCmd == null)
                    _updateFirmwareCmd = new RelayCommand(param => this.ShowUpdateFirmware(), param => this.CanUpdate());
                return _updateFirmwareCmd;
            }
        }

        public ICommand ManualUpdateCommand
        {
            get
            {
                if (_manualUpdateCmd == null)
                    _manualUpdateCmd = new RelayCommand(param => this.ShowManualUpdateFirmware());
                return _manualUpdateCmd;
            }
        }

        public ICommand BackToSondeCmd
        {
            get
            {
                if (_backToSonde == null)
                    _backToSonde = new RelayCommand(param => this.BackToSonde());
                return _backToSonde;
            }
        }


        /// <summary>
        /// Tries the FTP server first and uses the HTTP lookup only when the FTP connection fails.
        /// Either way, a file name found yields a version parsed from that name. For example, a
        /// server version of 3 against a module version of 2 sets UpdateAvailable, while an equal
        /// version leaves it false unless the module is in its bootloader.
        /// </summary>
        public void CheckForFirmwareUpdate()
        {
            // Reset first, so a failed or empty lookup leaves the update command disabled.
            UpdateAvailable = false;


            FirmwareFTP firm = new FirmwareFTP();
            firm.Init(GlobalSettings.Instance.FTPElement);
            // Once FTP connects, the HTTP fallback is skipped even when FTP returns no file name.
            if (firm.Connect())
            {
                // get the firmware from the server
                ComModule.FirmwareFileName = firm.GetFirmwareFileName(ComModule.DevFamily, ComModule.DevModel);
                // we've got a file... let's get it's version
                if (!String.IsNullOrEmpty(ComModule.FirmwareFileName))
                {
                    // The version comes from the file name itself, read with the module's family
                    // and model.
                    ComModule.VersionOnServer = Code.Utility.GetFWVersionFromFileName(ComModule.FirmwareFileName, ComModule.DevFamily, ComModule.DevModel);

                    // A module in its bootloader is offered the update whatever the versions
                    // compare to.
                    if (ComModule.IsInBootLoader || ComModule.VersionOnServer > ComModule.Version)
                        UpdateAvailable = true;
                }
                // Disconnects before the early return, so the FTP session is not left open.
                firm.Disconnect();
                return;  // if we make it here, no need to check the web site
            }

            // if we make it here, we were not able to connect to VAS (dev environment, or field issue)
            ComModule.FirmwareFileName = _http.GetFirmwareFileName(ComModule.DevFamily, ComModule.DevModel);
            // The HTTP result follows the same rule as the FTP branch: no file name means no
            // update.
            if (!String.IsNullOrEmpty(ComModule.FirmwareFileName))
            {
                ComModule.VersionOnServer = Code.Utility.GetFWVersionFromFileName(ComModule.FirmwareFileName, ComModule.DevFamily, ComModule.DevModel);

                if (ComModule.IsInBootLoader || ComModule.VersionOnServer > ComModule.Version)
                    UpdateAvailable = true;
            }
        }

        bool CanUpdate()
        {
            return UpdateAvailable;
        }

        void ShowUpdateFirmware()
        {
            // Without access to the firmware update feature, nothing is shown.
            if (UserLogin.GetAccess(ProtectedFeatureEnum.FirmwareUpdate))
            {
                // Constructed with false and fed through UpdatesFoundVM, whereas the manual path
                // passes true and fills ChooseFileVM; in both cases the list holds only this
                // module.
                MainFirmwareUpdateViewModel firm = new MainFirmwareUpdateViewModel(false);
               
                firm.UpdatesFoundVM.NewFirmwareList = new System.Collections.ObjectModel.ObservableCollection<SensorViewModel>();
                firm.UpdatesFoundVM.NewFirmwareList.Add(ComModule);
                // Shown modally over the master view model; the result is read but not used.
                var dialogResult = this._dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, firm).Value;
            }
        }

        void ShowManualUpdateFirmware()
        {
            if (UserLogin.GetAccess(ProtectedFeatureEnum.FirmwareUpdate))
            {
                MainFirmwareUpdateViewModel firm = new MainFirmwareUpdateViewModel(true);

                firm.ChooseFileVM.AllSensors = new System.Collections.ObjectModel.ObservableCollection<SensorViewModel>();
                firm.ChooseFileVM.AllSensors.Add(ComModule);
                var dialogResult = this._dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, firm).Value;
            }
        }

        
        void BackToSonde()
        {
            // let's go back to the sonde
            UIServices.SetBusyState();
            // _sonde is null when the screen was not reached from a sonde.
            GlobalSettings.Instance.MasterViewModel.BackToSlave(_sonde);
        }

        SensorViewModel BuildComModule(DeviceViewModel device)
        {
            // The device's bootloader flag is passed so the repository loads the component
            // matching the module's current mode.
            Component comp = ComponentRepository.LoadComModule(device.USBPort, device.IsInBootloader);
            SensorViewModel sensorVM = new SensorViewModel(comp,false);
            return sensorVM;
        }


    }
}
