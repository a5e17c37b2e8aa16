/*
 * Code-behind for the overview view. On first load it caches its OverviewViewModel and starts a
 * one-shot one-second timer. When the timer fires, it stops itself, starts the device view model's
 * sensor status checker and resets the main window cursor to the arrow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for OverviewView.xaml
    /// </summary>
    public partial class OverviewView : UserControl
    {
        private DispatcherTimer _timer;
        private bool _bLoaded = false;
        private OverviewViewModel _viewModel;

        public OverviewView()
        {
            InitializeComponent();
        }
                
        #region Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again when the control re-enters the visual tree; this flag
            // keeps the timer from being created twice.
            if (!this._bLoaded)
            {
                this._bLoaded = true;

                this._viewModel = this.DataContext as OverviewViewModel;

                this._timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 1000), DispatcherPriority.Normal, this.TimerCallback, Dispatcher.CurrentDispatcher);
            }
        }

        private void TimerCallback(Object sender, EventArgs a)
        {
            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer = null;
            }

            // A DataContext that is not an OverviewViewModel leaves _viewModel null, so the
            // checker is skipped but the cursor is still reset.
            if (this._viewModel != null)
            {
                this._viewModel.DeviceVM.SensorStatusChecker.Start();
            }
            GlobalSettings.Instance.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        #endregion
    }
}
