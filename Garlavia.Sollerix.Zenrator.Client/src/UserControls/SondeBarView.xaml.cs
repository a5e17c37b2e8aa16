/*
 * Code-behind for a device bar view whose handlers work with a MainSondeWorkspaceViewModel. A
 * left-button press drags the main window, and a left click on the alerts area asks the view model
 * to show its overview. Opening the tooltip triggers a battery check on the current device, and
 * two context-menu commands copy the serial number or the device name to the clipboard. Exceptions
 * raised while dragging or copying are caught and swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    // Interaction logic for SondeBarView.xaml
    public partial class SondeBarView : UserControl
    {
        public SondeBarView()
        {
            InitializeComponent();
            
        }

        private void ContentControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Middle and right presses fall through without moving the window.
                if (e.ChangedButton == MouseButton.Left)
                {
                    Application.Current.MainWindow.DragMove();
                }
            }
            catch (System.Exception)
            {
                // object is null or the control being dragged is not the MainWindow...don't do anything
                return;
            }
        }

        private void spAlerts_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
                // If the DataContext is of another type, the click has no effect.
                MainSondeWorkspaceViewModel mswVM = (DataContext as MainSondeWorkspaceViewModel);
                if (mswVM != null)
                    mswVM.ShowOverview();
        }

        /// <summary>
        /// Reads the view model from batteryControl's DataContext rather than from this control's
        /// own, and refreshes the battery state each time a tooltip is about to open.
        /// </summary>
        private void UserControl_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            ((MainSondeWorkspaceViewModel)batteryControl.DataContext).CurrentDevice.Battery.CheckBattery();
        }

        /// <summary>
        /// Copies the serial number of the view model bound to the clicked menu item. If the cast
        /// or the clipboard write throws, it writes an empty string instead and ignores a second
        /// failure.
        /// </summary>
        private void RightClickCopyCmdSNExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MenuItem mnuItm = (MenuItem)sender;
                MainSondeWorkspaceViewModel vm = (MainSondeWorkspaceViewModel)mnuItm.DataContext;
                if (vm != null)
                {
                    Clipboard.SetText(vm.SerialNumber);
                }
            }
            catch (Exception)
            {
                // Clipboard access can fail while another process holds the clipboard open, so the
                // fallback write is guarded too.
                try
                {
                    Clipboard.SetText("");
                }
                catch (Exception)
                {
                    // clipboard still unavailable...don't do anything
                }
            }
        }
        /// <summary>
        /// Follows the same flow as the serial-number copy, but copies DeviceName.
        /// </summary>
        private void RightClickCopyCmdNameExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MenuItem mnuItm = (MenuItem)sender;
                MainSondeWorkspaceViewModel vm = (MainSondeWorkspaceViewModel)mnuItm.DataContext;
                if (vm != null)
                {
                    Clipboard.SetText(vm.DeviceName);
                }
            }
            catch (Exception)
            {
                try
                {
                    Clipboard.SetText("");
                }
                catch (Exception)
                {
                    // clipboard still unavailable...don't do anything
                }
            }
        }

        /// <summary>
        /// Reports the command as executable unconditionally; failures are handled inside the
        /// Executed handlers instead.
        /// </summary>
        private void RightClickCopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
