/*
 * Backs the screen shown after a firmware update finishes. A bound command, built on first read,
 * passes the user's confirmation to the FirmwareUpdateCompletedOKClicked event.
 * InstalledFirmwareList holds the NewFirmware entries for display.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class FirmwareUpdateCompletedViewModel : ViewModelBase
    {
        public event EventHandler FirmwareUpdateCompletedOKClicked;
        private RelayCommand _disconnectAfterFirmwareUpdateCmd;

        public FirmwareUpdateCompletedViewModel()
            : base(GlobalSettings.Instance.UpdateFirmwareLogger)
        {
        }

        /// <summary>
        /// Built once on first read and cached, so every read returns the same command; the command
        /// parameter is ignored.
        /// </summary>
        public ICommand DisconnectAfterFirmwareUpdateComplete
        {
            get
            {
                if (_disconnectAfterFirmwareUpdateCmd == null)
                {
                    _disconnectAfterFirmwareUpdateCmd = new RelayCommand(param => this.DisconnectAfterFirmwareUpdateCmd());
                }
                return _disconnectAfterFirmwareUpdateCmd;
            }
        }


        private ObservableCollection<NewFirmware> _installedFirmwareList;
        /// <summary>
        /// The getter never returns null: it creates an empty collection on first read, or after
        /// null is assigned.
        /// </summary>
        public ObservableCollection<NewFirmware> InstalledFirmwareList
        {
            get
            {
                if (_installedFirmwareList == null)
                    _installedFirmwareList = new ObservableCollection<NewFirmware>();
                return _installedFirmwareList;
            }

            set { _installedFirmwareList = value; }
        }

        /// <summary>
        /// Raises the event with null arguments; with no subscriber, the click does nothing.
        /// </summary>
        void DisconnectAfterFirmwareUpdateCmd()
        {
            if (FirmwareUpdateCompletedOKClicked != null)
                FirmwareUpdateCompletedOKClicked(this, null);
        }

    }
}
