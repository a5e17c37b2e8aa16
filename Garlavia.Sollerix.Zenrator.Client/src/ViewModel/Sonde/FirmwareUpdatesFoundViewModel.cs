/*
 * Backs a screen listing sensors with new firmware by exposing the list, a count-dependent title
 * and an install command. The command is enabled only while some listed sensor is checked, and
 * running it raises InstallFirmwareClicked for a subscriber to handle.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class FirmwareUpdatesFoundViewModel : ViewModelBase
    {
        public event EventHandler InstallFirmwareClicked;


        public FirmwareUpdatesFoundViewModel()
            : base (GlobalSettings.Instance.UpdateFirmwareLogger)
        {
        }

        #region Commands

        RelayCommand _installUpdatesCmd;
        public ICommand InstallUpdatesCmd
        {
            get
            {
                // Created lazily on first access and then reused.
                return _installUpdatesCmd ?? (
                    _installUpdatesCmd = new RelayCommand(
                        param => this.ShowDownloadUpdates(),
                        param => this.CanInstallUpdates())
                       );
            }
        }

        #endregion //Commands

        /// <summary>
        /// The sensors for which new firmware was found
        /// </summary>
        public ObservableCollection<SensorViewModel> NewFirmwareList { get; set; }

        public string UpdatesFoundTitle
        {
            get
            {
                // With no list the title is empty; exactly one sensor uses the singular string,
                // while any other count, zero included, fills the plural format, so 3 sensors give
                // that format with 3.
                if (NewFirmwareList != null)
                {
                    if (NewFirmwareList.Count == 1)
                    {
                        return UIStrings.UpdateFirmware_1UpdateFound;
                    }

                    return string.Format(UIStrings.UpdateFirmware_UpdatesFound, NewFirmwareList.Count);
                }

                return string.Empty;
            }
        }

        void ShowDownloadUpdates()
        {
            // Raising is skipped when nobody subscribed; the event arguments are null.
            if (InstallFirmwareClicked != null)
            {
                InstallFirmwareClicked(this, null);
            }
        }

        /// <summary>
        /// Stops at the first checked sensor; a null, empty or all-unchecked list yields false.
        /// </summary>
        public bool CanInstallUpdates()
        {
            if (NewFirmwareList != null)
            {
                foreach (SensorViewModel item in NewFirmwareList)
                {
                    if (item.IsChecked)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
