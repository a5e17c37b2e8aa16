/*
 * Backs a device menu button. Opening the menu, by setting IsDeviceListButtonChecked to true,
 * refills AllDevices from the globally attached devices. It also marks the one matching the
 * constructor device by name and serial number as selected and connected. The selected device's
 * connection state drives two visibility properties for the connect and disconnect controls,
 * refreshed on each device's DeviceSelected event. Connect asks the master view model to swap to
 * the selected device. Disconnect returns to the start screen, with a confirmation when the sonde
 * view model asks for one, and resets cached preferences.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;


namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class DeviceButtonMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// The device this menu was created for; when null, UpdateDevices marks no device.
        /// </summary>
        DeviceViewModel _deviceVM;


        private RelayCommand _disconnectDevice;
        private RelayCommand _connectToDevice;

        bool _isDeviceListButtonChecked;

        public DeviceButtonMenuViewModel(DeviceViewModel deviceVM)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            _deviceVM = deviceVM;

            // AllDevices starts as an empty list, so the visibility getters and UpdateDevices can
            // enumerate it before the menu is ever opened.
            if (AllDevices == null)
                AllDevices = new ObservableCollection<DeviceViewModel>();
        }

        // connects to a device
        public ICommand ConnectToDeviceCmd
        {
            get
            {
                if (_connectToDevice == null)
                    _connectToDevice = new RelayCommand(param => this.ConnectToDevice());
                return _connectToDevice;
            }
        }

        /// <summary>
        /// Disconnects any connected device
        /// </summary>
        public ICommand DisconnectDeviceCmd
        {
            get
            {
                if (_disconnectDevice == null)
                    _disconnectDevice = new RelayCommand(param => DisconnectFromDevice());
                return _disconnectDevice;
            }
        }

        /// <summary>
        /// Rebuilds the list from GlobalSettings.Instance.AttachedDevices and resets each device's
        /// selected and connected flags. It then re-marks the constructor device and raises every
        /// list-related property.
        /// </summary>
        public void UpdateDevices()
        {
            // clear out listeners.  may be re-added further down
            foreach (DeviceViewModel dvm in AllDevices)
                dvm.DeviceSelected -= dvm_DeviceSelected;

            // Cleared only after unsubscribing, because the same DeviceViewModel objects are
            // re-added below; otherwise each refresh would stack another handler on them.
            AllDevices.Clear();
            foreach (DeviceViewModel dvm in GlobalSettings.Instance.AttachedDevices)
                AllDevices.Add(dvm);

            // look for a sonde that is selected
            foreach (DeviceViewModel dev in AllDevices)
            {
                // Every device is reset first, and a match needs both Name and SerialNumber equal.
                // Two devices sharing a name but differing in serial number give only one match.
                dev.IsSelected = false;
                dev.IsConnected = false;
                if (_deviceVM != null && dev.Name == _deviceVM.Name && dev.SerialNumber == _deviceVM.SerialNumber)
                {
                    dev.IsSelected = true;
                    dev.IsConnected = true;
                }
                // Subscribed for every device, selected or not, so any selection change refreshes
                // the two visibilities.
                dev.DeviceSelected += dvm_DeviceSelected;
            }

            OnPropertyChanged("SelectedDeviceConnectedVisibility");
            OnPropertyChanged("SelectedDeviceDisconnectVisibility");

            OnPropertyChanged("NoDevicesMessageVisibility");
            OnPropertyChanged("AllDevices");
            OnPropertyChanged("DeviceListVisibility");
        }

        public ObservableCollection<DeviceViewModel> AllDevices { get; set; }

        /// <summary>
        /// Returns the first device with IsSelected set, or null when none is selected or the list
        /// is empty.
        /// </summary>
        public DeviceViewModel CurrentDeviceViewModel
        {
            get
            {
                foreach (DeviceViewModel dev in AllDevices)
                {
                    if (dev.IsSelected)
                        return dev;
                }
                return null;
            }
        }

        public Visibility NoDevicesMessageVisibility
        {
            get
            {
                if (AllDevices != null && AllDevices.Count > 0)
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility DeviceListVisibility
        {
            get
            {
                if (AllDevices != null && AllDevices.Count > 0)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Visible only when a device is selected and it is not connected; with no selection both
        /// this and the disconnect visibility are hidden.
        /// </summary>
        public Visibility SelectedDeviceConnectedVisibility
        {
            get
            {
                if (CurrentDeviceViewModel == null)
                    return Visibility.Hidden;

                if (CurrentDeviceViewModel.IsConnected)
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility SelectedDeviceDisconnectVisibility
        {
            get
            {
                if (CurrentDeviceViewModel == null)
                    return Visibility.Hidden;

                if (CurrentDeviceViewModel.IsConnected)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public bool IsDeviceListButtonChecked
        {
            get
            {
                return _isDeviceListButtonChecked;
            }
            set
            {
                // The value is stored before the refresh; closing the menu leaves the list as it
                // was.
                _isDeviceListButtonChecked = value;
                // Opening the menu fills its list with the devices attached now.
                if (value)
                    UpdateDevices();
                OnPropertyChanged("IsDeviceListButtonChecked");
            }
        }


        #region events
        /// <summary>
        /// Only the two visibilities are refreshed here; the list itself is not rebuilt.
        /// </summary>
        void dvm_DeviceSelected(object sender, DeviceSelectedEventArgs e)
        {
            OnPropertyChanged("SelectedDeviceConnectedVisibility");
            OnPropertyChanged("SelectedDeviceDisconnectVisibility");
        }
        #endregion


        #region functions

        void DisconnectFromDevice()
        {
            // The confirmation appears only when a sonde view model exists and it asks to prompt
            // on exit; declining keeps the current screen.
            if (GlobalSettings.Instance.MasterViewModel.SondeVM != null && GlobalSettings.Instance.MasterViewModel.SondeVM.PromptOnExit)
            {
                IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();
                ConfirmPopupViewModel popVM = new ConfirmPopupViewModel();
                popVM.DisplayName = UIStrings.DisconnectConfirmation_DisconnectConfirmation;
                popVM.Message = UIStrings.DisconnectConfirmation_DisconnectConfirmationMsg;
                var dialogResult = dialogService.ShowDialog<PopupWindowView>(
                  GlobalSettings.Instance.MasterViewModel, popVM).Value;

                if (dialogResult)
                    GlobalSettings.Instance.MasterViewModel.ShowStartScreen();
            }
            else
                GlobalSettings.Instance.MasterViewModel.ShowStartScreen();

            // since we've gone to the start screen, let's blow out cached gis overlay config parameters
            GlobalSettings.Instance.MasterViewModel.PreferencesVM.resetParametersForDisconnectFromDevice();
        }

        /// <summary>
        /// disconnects from any other currently connected device
        /// </summary>
        void ConnectToDevice()
        {
            // Passes whatever CurrentDeviceViewModel returns, which is null when no device is
            // selected.
            GlobalSettings.Instance.MasterViewModel.DisconnectOldAndConnectNew(this.CurrentDeviceViewModel);
        }
        #endregion

    }
}
