using System;
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
	public partial class SondeViewBase : UserControl
	{
		public SondeViewBase()
		{
			this.InitializeComponent();
            this._lostConnectionDialog = null;
            // This constructor overload starts the timer at once, so ticks begin before the view
            // is shown, on the creating thread's dispatcher.
            this._sondeCheckTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 1), // Every 1 second
                                                                                 System.Windows.Threading.DispatcherPriority.Background, 
                                                                                 this.CheckSondeConnection, 
                                                                                 System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        private void CheckSondeConnection(object sender, EventArgs a)
        {
            if (Settings.GlobalSettings.Instance.CommunicatingWithConnectedDevice == false &&
                Settings.GlobalSettings.Instance.IsConnectedToDevice == true &&
                Settings.GlobalSettings.Instance.UIUpdatingFirmware == false)
            {
                // The notice is shown once per loss; the timer closes it when the link comes back.
                // Idle and connected is the normal state, so the loss is the device's USB port
                // being gone from the attached list.
                if (this._lostConnectionDialog == null)
                {
                    if (Settings.GlobalSettings.Instance.HepiCom.GetAttachedDevices.Contains(Settings.GlobalSettings.Instance.HepiCom.USBPort))
                    {
                        return;
                    }
                    this._lostConnectionDialog = new LostConnectionDialog { Owner = Window.GetWindow(this) };
                    this._lostConnectionDialog.Closed += this.dlg_Closed;
                    this._dialogOpened = this._userClosedLostConnectionDialog = true;
                    this._lostConnectionDialog.Show();
                    return;
                }
                // This check must come before the increment. The counter rests at int.MaxValue,
                // and incrementing it there would overflow.
                if ((this._dialogOpened == false) && (this._intervalCnt >= this._intervalForRepeatNotice))
                {
                    return;
                }
                else if (this._dialogOpened == false)
                {
                    ++this._intervalCnt;
                    return;
                }
            }
            else
            {
                if (this._lostConnectionDialog != null && this._dialogOpened)
                {
                    // Clear the flag before Close, because Close raises dlg_Closed synchronously,
                    // and it must not disconnect when the link came back by itself.
                    this._userClosedLostConnectionDialog = false; // This was not from the user closing the dialog
                    this._lostConnectionDialog.Close();
                    Settings.GlobalSettings.Instance.UpdateGroups = true;
                }
                this._lostConnectionDialog = null;
                // Parking the counter at int.MaxValue keeps the increment branch from running
                // until dlg_Closed sets it back to 0.
                this._intervalCnt = int.MaxValue;     // We have regained the connection or we are updating, we can reset and stop any more time interval ramping.
                return;
            }
        }

        private void dlg_Closed(object sender, EventArgs e)
        {
            this._dialogOpened = false;
            // Restart the repeat-notice count from zero once the notice is gone.
            this._intervalCnt = 0;

            MainSondeWorkspaceViewModel sondeVm = Settings.GlobalSettings.Instance.MasterViewModel.SondeVM;

            // Only a close made by the user disconnects, and only when the sonde workspace exists
            // and is not prompting on exit.
            if ((sondeVm != null) && (sondeVm.PromptOnExit == false) && _userClosedLostConnectionDialog)
            {
                Settings.GlobalSettings.Instance.MasterViewModel.DisconnectDeviceCmd.Execute(null);
            }
        }

        private System.Windows.Threading.DispatcherTimer _sondeCheckTimer;

        private int _intervalForRepeatNotice = int.MaxValue;
        private int _intervalCnt = int.MaxValue;

        private bool _dialogOpened;
        private LostConnectionDialog _lostConnectionDialog;   // Keeping this local so that we will be able to close it when required.  	    
        private bool _userClosedLostConnectionDialog;

        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stop the timer so that ticks stop once the view is unloaded.
            if (_sondeCheckTimer != null)
            {
                _sondeCheckTimer.Stop();
                _sondeCheckTimer = null;
            }
        }
	}
}
