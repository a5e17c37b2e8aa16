/*
 * Resets the main window's cursor to the arrow about one second after this control loads, using a
 * one-shot dispatcher timer that stops and clears itself on its first tick.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    /// <summary>
    /// Interaction logic for LogFileViewBase.xaml
    /// </summary>
    public partial class LogFileViewBase : UserControl
    {
        #region Private Members

        /// <summary>
        /// Non-null only while the delay is pending; TimerCallback stops the timer and sets the
        /// field back to null.
        /// </summary>
        DispatcherTimer _timer;

        #endregion

        #region Constructor

		public LogFileViewBase()
		{
            InitializeComponent();
		}

		#endregion

        #region Event Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This DispatcherTimer constructor starts the timer immediately, on the dispatcher of
            // the thread that raises Loaded, with a 1000 ms interval.
            _timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 1000), DispatcherPriority.Normal, TimerCallback, System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        #endregion

        private void TimerCallback(object sender, EventArgs a)
        {
            if (null != _timer)
            {
                _timer.Stop();
                _timer = null;
            }

            // The cursor change goes through the global settings' MainWindow, so it affects the
            // whole window rather than only this control.
            GlobalSettings.Instance.MainWindow.Cursor = Cursors.Arrow;
        }
    }
}
