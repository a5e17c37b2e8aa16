/*
 * Copies one sonde log into a local file on a BackgroundWorker and shows its progress in a popup.
 * TransferLogFile stores the log and the path, then queues the worker's start on the dispatcher.
 * DoTransfer pulls the log chunk by chunk over HEPI, and its progress reports update
 * TransferPercent on the UI side. TransferCompleted judges the outcome, deletes the file unless
 * the transfer finished, and then either runs OkCommand or closes the window bound to this view
 * model. Closing the dialog cancels a running transfer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    // Inside the namespace, so that LogFile is HEPI's class and not the ViewModel.LogFile namespace.
    using Garlavia.Sollerix.HEPI;

    /// <summary>
    /// Progress popup (TransferringLogFilePopup) that copies one log from the sonde into a file.
    /// The dialog closes with true when the whole log was written, else with false (failure or
    /// cancel; a partly written file is removed).
    /// </summary>
    public class TransferringLogFileViewModel : DialogViewModelBase
    {
        private LogFile _log;
        private string _fullPath;
        private BackgroundWorker _worker;
        private int _percent;
        private RelayCommand _cancelCmd;

        public TransferringLogFileViewModel()
            : base(GlobalSettings.Instance.LoggingLogger)
        {
        }

        public int WindowWidth { get { return 360; } }

        public int WindowHeight { get { return 180; } }

        public int TransferPercent
        {
            get { return _percent; }
            private set
            {
                _percent = value;
                OnPropertyChanged("TransferPercent");
            }
        }

        public ICommand CancelCmd
        {
            get { return _cancelCmd ?? (_cancelCmd = new RelayCommand(param => Cancel())); }
        }

        /// <summary>
        /// Sets the transfer up; it starts once the popup is shown.
        /// </summary>
        public void TransferLogFile(LogFile log, string fullPath)
        {
            _log = log;
            _fullPath = fullPath;
            // Cancellation support is what lets Cancel and DialogClosing stop the loop in
            // DoTransfer between chunks.
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += DoTransfer;
            _worker.ProgressChanged += (s, e) => TransferPercent = e.ProgressPercentage;
            _worker.RunWorkerCompleted += TransferCompleted;
            // ApplicationIdle defers the start until the dispatcher has nothing else pending, so
            // the worker starts after the popup is shown and not while TransferLogFile's caller is
            // still setting it up.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => _worker.RunWorkerAsync()), DispatcherPriority.ApplicationIdle);
        }

        public override void DialogClosing()
        {
            Cancel();
        }

        private void Cancel()
        {
            // Guarding on IsBusy makes this a no-op before the transfer starts and after it ends.
            // That matters because closing the window from TransferCompleted also runs
            // DialogClosing.
            if (_worker != null && _worker.IsBusy)
            {
                _worker.CancelAsync();
            }
        }

        /// <summary>
        /// Reads the log in chunks of the sonde's buffer size and writes them to the file.
        /// </summary>
        private void DoTransfer(object sender, DoWorkEventArgs e)
        {
            HEPICom hepi = GlobalSettings.Instance.HepiCom;
            // Prepares the log for reading and returns its length in bytes. A size of 0 skips the
            // loop and leaves an empty file that counts as done.
            uint size = hepi.LogReportSetup(_log.LogTagIndex);
            ushort chunk = hepi.GetMaxBufferSize(GlobalSettings.Instance.CurrentDevice.DeviceType);
            byte[] buffer = new byte[chunk];
            // FileMode.Create overwrites any existing file of that name.
            using (FileStream file = new FileStream(_fullPath, FileMode.Create, FileAccess.Write))
            {
                uint offset = 0;
                while (offset < size)
                {
                    if (_worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // The last read is shortened to what is left: with size 1000 and chunk 256 the
                    // reads are 256, 256, 256 and 232 bytes.
                    ushort toRead = (ushort)Math.Min(chunk, size - offset);
                    int length = 0;
                    // A zero-length read would make the loop spin forever, so it is treated like
                    // an error; the exception reaches TransferCompleted as e.Error.
                    if (hepi.SystemLogReport(offset, toRead, ref buffer, ref length) != HEPI_ErrorCodesEnum.HEPI_NO_ERROR || length <= 0)
                    {
                        throw new IOException(string.Format("Log transfer stopped at byte {0} of {1}", offset, size));
                    }
                    file.Write(buffer, 0, length);
                    offset += (uint)length;
                    // The 100L widens the product to long, so it cannot wrap around as a uint
                    // would on large logs; the example above reports 25, 51, 76 and 100.
                    _worker.ReportProgress((int)(offset * 100L / size));
                }
            }
            e.Result = true;
        }

        private void TransferCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled and Error are tested before Result because reading Result of a cancelled
            // or failed worker throws.
            bool success = !e.Cancelled && e.Error == null && e.Result is bool && (bool)e.Result;
            if (!success)
            {
                if (e.Error != null)
                {
                    Logger.Error("Log transfer failed: " + e.Error.Message);
                }
                try
                {
                    File.Delete(_fullPath);
                }
                catch (Exception ex)
                {
                    Logger.Warn("Unable to remove " + _fullPath + ": " + ex.Message);
                }
            }

            // Without an OkCommand, even a successful transfer falls through to closing the
            // window.
            if (success && OkCommand != null)
            {
                OkCommand.Execute(null);
                return;
            }
            foreach (Window window in Application.Current.Windows)
            {
                if (window.DataContext == this)
                {
                    window.Close();
                    return;
                }
            }
        }
    }
}
