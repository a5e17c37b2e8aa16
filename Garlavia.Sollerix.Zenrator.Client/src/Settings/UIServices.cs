using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Garlavia.Sollerix.Zenrator.Client.Settings
{
    /// <summary>
    /// Shows the wait cursor while the UI thread is busy: the cursor is set at once and put back
    /// when the dispatcher next becomes idle, that is when the current work is done.
    /// </summary>
    public static class UIServices
    {
        private static bool _isBusy;

        public static void SetBusyState()
        {
            if (_isBusy)
                return;
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            _isBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;
            new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, OnIdle, dispatcher).Start();
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            _isBusy = false;
            Mouse.OverrideCursor = null;
        }
    }
}
