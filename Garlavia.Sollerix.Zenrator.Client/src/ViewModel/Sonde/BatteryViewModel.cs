/*
 * Polls a device's battery level and external-power parameter and turns the readings into an icon,
 * a percentage string, a tooltip and a line-power flag for binding. The first check runs from the
 * constructor. Each check runs on a BackgroundWorker that first stops the DispatcherTimer, reads
 * the parameters and raises change notifications. The completion handler then restarts the timer,
 * so reads never overlap and each 30-second wait counts from the end of the previous read.
 * Disposal and devices without a battery parameter end the cycle by stopping and dropping the
 * timer.
 */
using Gigasoft.ProEssentials.Enums;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System;
using System.Windows;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Converters;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using System.ComponentModel;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class BatteryViewModel : ViewModelBase
    {
        private const double MAX_BATTERY_LIFE = 1.6;
        private const int CHECK_BATTERY_FREQ_SECONDS = 30; //should be greater than 10
        private const int BATTERY_LEVEL_PARAMETER_ID = 33266;
        private const int EXTERNAL_POWER_PARAMETER_ID = 41009;
        
        /// <summary>
        /// Null means the device has not been asked yet; once filled, the answer is cached for the
        /// life of this instance.
        /// </summary>
        private Nullable<bool> batteryExist = null;
        private Nullable<bool> externalPowerParamExist = null;
       
        /// <summary>
        /// Stays 0 until a read succeeds, and every property below treats 0 or less as no battery
        /// reading, which means line power.
        /// </summary>
        private double lastKnownBatteryLife;
        private double lastKnownExternalPower;
        private DispatcherTimer checkBatteryTimer;
        private BackgroundWorker _processWorker;
        /// <summary>
        /// Set only by OnDispose, so a read still in flight when disposed does not restart the
        /// timer.
        /// </summary>
        private bool batteryCheckCancelled = false;
        private DeviceTypeEnum deviceType;
        
        public BatteryViewModel(DeviceTypeEnum deviceType) : base(GlobalSettings.Instance.DeviceLogger)
        {
            this.deviceType = deviceType;

            _processWorker = new BackgroundWorker(); //Initialize background worker
            //prepare the background worker to get status
            _processWorker.WorkerReportsProgress = false;
            _processWorker.WorkerSupportsCancellation = false;
            _processWorker.DoWork += StartProcessStatusRequest;
            _processWorker.RunWorkerCompleted += _processWorker_RunWorkerCompleted;

            // TimeSpan(0, 0, 0, 30) is days, hours, minutes, seconds, which gives a 30-second
            // interval.
            checkBatteryTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, CHECK_BATTERY_FREQ_SECONDS), DispatcherPriority.Normal, Timer_CheckBattery, Dispatcher.CurrentDispatcher);
            // Kept disabled here; the timer is first started by the worker's completion handler
            // after the initial read.
            checkBatteryTimer.IsEnabled = false;

            //With a new viewModel we want to check battery immediately
            //then continue checking it in a timer (the worker reads only while the timer exists)
            CheckBattery();
        }

        //when a sonde is not available we will use default constructor
        public BatteryViewModel() : base(GlobalSettings.Instance.DeviceLogger)
        {
            // Creates no worker and no timer, so nothing polls the device.
            checkBatteryTimer = null;
        }

        protected override void OnDispose()
        {
            // Set before the timer is dropped so the completion handler of a running read sees it
            // and leaves the timer alone.
            batteryCheckCancelled = true;
            if ( checkBatteryTimer != null )
            {
                checkBatteryTimer.Stop();
                checkBatteryTimer = null;
            }
            base.OnDispose();
        }

        #region properties

        public System.Windows.Controls.UserControl BatteryLifeIcon
        {
            get
            {
                // Both parameters must exist and both readings must be positive for the
                // line-plus-full icon; otherwise the icon follows the battery level alone.
                if (BatteryExists && ExternalPowerParamExist && lastKnownExternalPower > 0 && lastKnownBatteryLife > 0)
                {
                    return new BatteryLineFullImage();                    
                }

                if (BatteryExists)
                {
                    double batteryLifeCharge = lastKnownBatteryLife;
                    // The bands are exclusive at the lower edge, so for example 75 falls through
                    // to Battery80Image and exactly 80 does too, while 80.5 gives
                    // BatteryFullImage.
                    if (batteryLifeCharge > 80)
                    {
                        return new BatteryFullImage();
                    }
                    if (batteryLifeCharge > 60)
                    {
                        return new Battery80Image();
                    }
                    if (batteryLifeCharge > 40)
                    {
                        return new Battery60Image();
                    }
                    if (batteryLifeCharge > 20)
                    {
                        return new Battery40Image();
                    }
                    if (batteryLifeCharge > 0)
                    {
                        return new Battery20Image();
                    }

                    // Reached when the reading is 0 or negative, including before the first read.
                    return new LinePowerOnlyImage();
                }

                // Null when the device has no battery parameter, so no icon is shown.
                return null;
            }
        }

        public string BatteryLifeString
        {
            get
            {
                if (this.BatteryExists)
                {
                    // A reading of 57.25 gives " 57.25%"; no positive reading gives an empty
                    // string.
                    return lastKnownBatteryLife > 0 ? String.Format(" {0}%", lastKnownBatteryLife) : String.Empty;
                }
                return String.Empty;
            }
        }

        public string BatteryTooltip
        {
            get
            {
                if (this.BatteryExists)
                {
                    // Falls back to the line-power text whenever there is no positive reading.
                    return lastKnownBatteryLife > 0 ? String.Format(" {0} % ", lastKnownBatteryLife) : UIStrings.Battery_LinePower;
                }
                
                return UIStrings.Battery_LinePower;
            }
        }

        public Boolean BatteryExists
        {
            get
            {
                // Don't check battery life in bootloader mode.
                if(batteryExist == null)
                {
                    // In bootloader mode false is cached without asking the device, and it stays
                    // false for this instance even after bootloader mode ends.
                    if(!GlobalSettings.Instance.SondeInBootloaderMode)
                        batteryExist = GlobalSettings.Instance.HepiCom.DoesParameterExistOnDevice(BATTERY_LEVEL_PARAMETER_ID);
                    else
                        batteryExist = false;
                }

                return (bool)batteryExist;
            }
        }

        public Boolean ExternalPowerParamExist
        {
            get
            {
                // Don't check battery life in bootloader mode.
                if (externalPowerParamExist == null)
                {
                    // Follows the same caching and bootloader rule as BatteryExists.
                    if (!GlobalSettings.Instance.SondeInBootloaderMode)
                        externalPowerParamExist = GlobalSettings.Instance.HepiCom.DoesParameterExistOnDevice(EXTERNAL_POWER_PARAMETER_ID);
                    else
                        externalPowerParamExist = false;
                }

                return (bool)externalPowerParamExist;
            }
        }

        public bool IsConnectedToLinePower
        {
            get
            {
                // True for any reading of 0 or less, so it is also true before the first read
                // completes.
                if (lastKnownBatteryLife > 0)
                    return false;

                return true;
            }
        }
        #endregion

        #region private methods

        private void GetBatteryLevelFromDevice()
        {
            double bat = GlobalSettings.Instance.HepiCom.GetParameterValue((ushort)BATTERY_LEVEL_PARAMETER_ID, deviceType);
            // Rounded to two decimals, so a raw 57.2468 is stored and shown as 57.25.
            lastKnownBatteryLife = Math.Round(bat, 2);

            // Every property derived from the stored readings is notified, since any of them may
            // change with a new reading.
            OnPropertyChanged("BatteryLifeIcon");
            OnPropertyChanged("IsConnectedToLinePower");
            OnPropertyChanged("BatteryLifeString");
            OnPropertyChanged("BatteryTooltip");
        }

        private void GetExternalPowerLevelFromDevice()
        {
            double extPower = GlobalSettings.Instance.HepiCom.GetParameterValue((ushort)EXTERNAL_POWER_PARAMETER_ID, deviceType);
            // Only BatteryLifeIcon reads this value, and only as greater than zero or not.
            lastKnownExternalPower = Math.Round(extPower, 2);

            OnPropertyChanged("BatteryLifeIcon");
            OnPropertyChanged("IsConnectedToLinePower");
            OnPropertyChanged("BatteryLifeString");
            OnPropertyChanged("BatteryTooltip");
        }

        private void Timer_CheckBattery(Object sender, EventArgs a)
        {
            this.CheckBattery();
        }

        /// <summary>
        /// Runs from the constructor and from each timer tick; skipped entirely while firmware is
        /// updating or the sonde is in bootloader mode.
        /// </summary>
        public void CheckBattery()
        {
            // Don't check battery life in bootloader mode.
            if (GlobalSettings.Instance.UIUpdatingFirmware || GlobalSettings.Instance.SondeInBootloaderMode)
                return;

            if (this.BatteryExists) //transparent probe battery life is reported by a parameter
            {
                // A tick that arrives while a read is still running is dropped instead of queued.
                if (!_processWorker.IsBusy) //Verify if the worker is not busy before executing the worker
                {
                    _processWorker.RunWorkerAsync(); //trigger background worker to get status so we don't block the UI
                }
            }
            else if ( checkBatteryTimer != null )//other types of probes (such as AP550)
            {
                // Without a battery parameter, polling ends permanently for this instance, and
                // later worker runs read nothing because the timer is null.
                checkBatteryTimer.Stop();
                checkBatteryTimer = null;
            }
        }

        /// <summary>
        /// Runs on the worker thread; a null timer (disposed, or no battery) turns the run into a
        /// no-op.
        /// </summary>
        private void StartProcessStatusRequest(object sender, EventArgs e)
        {
            if (checkBatteryTimer != null)
            {
                // Stopped before reading so no tick fires during a slow read; the completion
                // handler restarts it.
                checkBatteryTimer.Stop();
                GetBatteryLevelFromDevice();
                if (this.ExternalPowerParamExist)
                {
                    GetExternalPowerLevelFromDevice();
                }
            }
        }

        private void _processWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after every worker run and restarts the timer, which schedules the next check
            // 30 seconds after this one finished.
            if (!batteryCheckCancelled)
            {
                checkBatteryTimer.Start();
            }
        }
        #endregion
    }
}
