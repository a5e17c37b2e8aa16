/*
 * Dialog telling the user that the connection to the current device was lost; it closes on OK and
 * can be dragged by its content area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for LostConnectionDialog.xaml
    /// </summary>
    public partial class LostConnectionDialog : Window
    {
        #region Constructor
        public LostConnectionDialog()
        {
            InitializeComponent();
        }
        #endregion

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ContentControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    // Moves the window while the left button is held; any exception from the drag
                    // is ignored, so the dialog stays open.
                    this.DragMove();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Client.ViewModel.Sonde.MainSondeWorkspaceViewModel mainSondeVM = GlobalSettings.Instance.MasterViewModel.SondeVM;
            // PromptOnExit selects the message that also mentions saving; a null sonde view model
            // falls back to the plain message.
            if (mainSondeVM != null && mainSondeVM.PromptOnExit)
            {
                // Both branches insert the current device's type name into the chosen format
                // string.
                string sondeName = GlobalSettings.Instance.CurrentDevice.DeviceType.ToString();

                this.txtMessage.Text = String.Format(UIStrings.LostConnectionDlg_LostConnectionAndSaveMessage, sondeName);
            }
            else
            {
                string sondeName = GlobalSettings.Instance.CurrentDevice.DeviceType.ToString();

                this.txtMessage.Text = String.Format(UIStrings.LostConnectionDlg_LostConnectionMessage, sondeName);
            }
        }
    }
}
