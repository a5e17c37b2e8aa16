/*
 * Backs the screen shown when a firmware install fails. It exposes three bound commands, each
 * raising its own event (OK, continue with remaining updates, cancel) for the owner to handle. Two
 * message strings notify bindings when they change, and two Visibility values are set by the owner
 * for the view.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class FirmwareUpdateFailedViewModel : ViewModelBase
    {
        public event EventHandler FailedOkClicked;
        public event EventHandler ContinueUpdatesClicked;
        public event EventHandler CancelUpdateFailureClicked;

        /// <summary>
        /// Each command is built by its property getter on first read and cached, so every read
        /// returns the same instance.
        /// </summary>
        private RelayCommand _failedOkCommand;
        private RelayCommand _continueUpdatesCmd;
        private RelayCommand _cancelUpdateFailureCmd;

        /// <summary>
        /// These start empty, so a binding that reads them before any assignment gets text rather
        /// than null.
        /// </summary>
        private string _installFailedString = "";
        private string _updatesRemainingString = "";

        public FirmwareUpdateFailedViewModel() : base(GlobalSettings.Instance.UpdateFirmwareLogger)
        {

        }

        public ICommand FailedOkCommand
        {
            get
            {
                if (_failedOkCommand == null)
                {
                    _failedOkCommand = new RelayCommand(param => this.HandleOk());
                }
                return _failedOkCommand;
            }
        }

        public ICommand ContinueUpdatesCmd
        {
            get
            {
                if (_continueUpdatesCmd == null)
                {
                    _continueUpdatesCmd = new RelayCommand(param => this.HandleContinue());
                }
                return _continueUpdatesCmd;
            }
        }

        public ICommand CancelUpdateFailureCmd
        {
            get
            {
                if (_cancelUpdateFailureCmd == null)
                {
                    _cancelUpdateFailureCmd = new RelayCommand(param => this.HandleCancel());
                }
                return _cancelUpdateFailureCmd;
            }
        }

        /// <summary>
        /// Unlike the two strings, these auto-properties raise no PropertyChanged, so the view sees
        /// only the values present when it reads them.
        /// </summary>
        public Visibility OkButtonVisibility { get; set; }

        public Visibility MoreUpdatesVisibility { get; set; }

        public string InstallFailedString
        {
            get { return _installFailedString; }

            set
            {
                _installFailedString = value;
                // The name passed must match the property exactly, since bindings find the changed
                // property by this string.
                OnPropertyChanged("InstallFailedString");
            }
        }


        public string UpdatesRemainingString
        {
            get { return _updatesRemainingString; }
            set
            {
                _updatesRemainingString = value;
                OnPropertyChanged("UpdatesRemainingString");
            }
        }

        /// <summary>
        /// Each handler raises its event with null arguments. The null check means a click with no
        /// subscriber is ignored instead of throwing.
        /// </summary>
        private void HandleOk()
        {
            if (FailedOkClicked != null)
                FailedOkClicked(this, null);
        }

        private void HandleCancel()
        {
            if (CancelUpdateFailureClicked != null)
                CancelUpdateFailureClicked(this, null);
        }

        private void HandleContinue()
        {
            if (ContinueUpdatesClicked != null)
                ContinueUpdatesClicked(this, null);
        }
    }
}
