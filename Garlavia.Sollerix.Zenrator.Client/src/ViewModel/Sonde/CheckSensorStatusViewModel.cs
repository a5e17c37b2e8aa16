using System;
using System.ComponentModel;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// This polls the status of hub-connected components about every 9 seconds. It runs the reads
    /// on a worker thread and raises StatusChanged after each pass.
    /// </summary>
    public class CheckSensorStatusViewModel : ViewModelBase
    {
        private const int CHECK_STATUS_FREQ = 9;         // Status check interval in seconds
        private DispatcherTimer checkStatusTimer;
        public event EventHandler<EventArgs> StatusChanged;
        private BackgroundWorker _processWorker;
        private bool statusCheckCancelled;

        public CheckSensorStatusViewModel()
            : base(GlobalSettings.Instance.DeviceLogger)
        {
            _processWorker = new BackgroundWorker();
            _processWorker.WorkerReportsProgress = true;
            _processWorker.WorkerSupportsCancellation = true;
            _processWorker.DoWork += new DoWorkEventHandler(StartProcessStatusRequest);
            _processWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_processWorker_RunWorkerCompleted);
        }

        protected override void OnDispose()
        {
            
            Stop();
        }

        // Start a periodic background process to read all hub status
        public void Start()
        {
            statusCheckCancelled = false;
            if (checkStatusTimer != null)
            {
                checkStatusTimer.Stop();
                checkStatusTimer = null;
            }
            
            // Read HUB first before reading the parameters
            // Timed event is not really needed. The check can be done in a background thread loop.
            // But let's leave this here to prevent the HUB and Sonde from too busy. 
            // Timeout time should be slightly larger than the fist hub connection timeout time, 
            // so this status checking is not executed until finish the hub first time communications.
            checkStatusTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 1), DispatcherPriority.Normal, Timer_CheckStatus, Dispatcher.CurrentDispatcher);
        }

        public void Stop()
        {
            statusCheckCancelled = true;
            _processWorker.CancelAsync();
            if (checkStatusTimer != null)
            {
                checkStatusTimer.Stop();
                checkStatusTimer = null;
            }
            
            // Stop also disposes the base, so after it the object is meant to be dropped rather
            // than restarted.
            base.OnDispose();
        }

        private void Timer_CheckStatus(object sender, EventArgs a)
        {
            CheckStatus();
        }

        private void CheckStatus()
        {
            // Polling is skipped entirely during firmware update, bootloader mode, calibration or
            // live monitoring, so no device traffic competes with those operations.
            if (GlobalSettings.Instance.UIUpdatingFirmware == false
                && GlobalSettings.Instance.SondeInBootloaderMode == false
                && GlobalSettings.Instance.Calibrating == false
                && GlobalSettings.Instance.LiveMonitoring == false
                 && GlobalSettings.Instance.IsCurrentDevice)
            {

                // After the first check, switch to the regular status check interval
                if (checkStatusTimer.Interval < TimeSpan.FromSeconds(CHECK_STATUS_FREQ))
                {
                    checkStatusTimer.Stop();
                    checkStatusTimer.Interval = TimeSpan.FromSeconds(CHECK_STATUS_FREQ);
                }

                if (_processWorker.IsBusy != true)
                {
                    _processWorker.RunWorkerAsync();
                }
            }
        }


        private void StartProcessStatusRequest(object sender, EventArgs e)
        {
            // The timer is paused while the worker runs and restarted on completion, so passes
            // never overlap. This handler runs on the worker thread.
            checkStatusTimer.Stop();
            if (GlobalSettings.Instance.SensorsList != null)
            {
                foreach (var s in GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave)
                {
                    if (s.Sensor == null) { continue; }

                    if (_processWorker.CancellationPending)
                    {
                        break;
                    }

                    // Only components that are neither Zenrator models nor in the MiniSonde
                    // family are queried.
                    if (s.DevModel != (byte)DevModelEnum.Zenrator && s.DevFamily != (byte)DevFamilyEnum.MiniSonde) 
                    { //Zenrator has not hub or any other hardware to check status
                        DataAccess.ComponentRepository.GetComponentStatus(s, s.Sensor.DeviceAddress, s.Sensor.ComponentNumber); 
                    }
                }
            }
        }

        private void _processWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // After cancellation, or if the device is no longer current, the timer stays stopped
            // and the poll ends.
            if (!statusCheckCancelled && GlobalSettings.Instance.IsCurrentDevice)
            {
                checkStatusTimer.Start();
                if (StatusChanged != null)
                {
                    StatusChanged(this, null);
                }
            }
        }
    }
}
