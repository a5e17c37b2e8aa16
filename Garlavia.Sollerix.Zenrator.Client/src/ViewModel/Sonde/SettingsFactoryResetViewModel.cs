/*
 * Backs the factory reset settings page. Its command asks the user to confirm in a modal popup,
 * and on confirmation it sends a factory reset request through the shared communication object for
 * the current device.
 */
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using log4net;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;



namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    class SettingsFactoryResetViewModel : WorkspaceViewModel
    {

        #region Private variables
        /** This is the command front end for the factory reset button. */
        private RelayCommand _doFactoryResetCmd;
        #endregion

        #region Constructors
        public SettingsFactoryResetViewModel() : base (GlobalSettings.Instance.SettingsLogger){
            
        }
        #endregion

        #region Commands
        /** Used by the factory reset to "confirm" the request. */
        public ICommand FactoryResetCmd
        {
            get
            {
                if (_doFactoryResetCmd == null)
                    _doFactoryResetCmd = new RelayCommand(param => this.doFactoryReset());

                return _doFactoryResetCmd;
            }
        }
        #endregion
        #region Private methods

        private void doFactoryReset() {
            // Display a dialog to confirm the factory reset request
            var confirmationDialog = ServiceLocator.Resolve<IDialogService>();
            // The confirmation popup is set up with its message and title before it is shown.
            ConfirmPopupViewModel factoryResetConfirmationViewModel = new ConfirmPopupViewModel();
            factoryResetConfirmationViewModel.Message = UIStrings.Settings_Reset_FactoryResetConfirmation;
            factoryResetConfirmationViewModel.DisplayName = UIStrings.Settings_ResetConfirmationTitle;

            // Only a true dialog result goes on to the reset; any other answer just logs the
            // cancellation.
            if (confirmationDialog.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, factoryResetConfirmationViewModel).Value)
            {
                Logger.Debug("We are doing a factory reset now");
                // The target is the sensor held in the Slave entry of the global sensors list,
                // together with the current device's type; the reset kind is FactoryReset.
                GlobalSettings.Instance.HepiCom.ResetDevice(GlobalSettings.Instance.SensorsList.Slave.Sensor,
                    GlobalSettings.Instance.CurrentDevice.DeviceType, ResetEnum.FactoryReset);
            }
            else
            {
                Logger.Debug("The factory reset was cancelled here");
            }
        }
        #endregion
    }
}
