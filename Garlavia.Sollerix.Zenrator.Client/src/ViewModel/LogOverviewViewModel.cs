/*
 * Status bar entry for the current log. It holds a LogFileViewModel and exposes its name, a status
 * tooltip and a status icon. A dispatcher timer ticks every second. On a tick, a set
 * CurrentLogChanged flag in GlobalSettings is consumed immediately. Otherwise the device's current
 * log is fetched from the repository once more than a minute has passed since the last update.
 * Ticks are skipped while the connected device is a ComModule or is in bootloader, firmware-update
 * or calibration mode. Disposing stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class LogOverviewViewModel : ViewModelBase
    {
        /// <summary>
        /// Timer period, in seconds.
        /// </summary>
        private const int CHECK_UPDATE_TO_LOG_FREQ = 1;
        /// <summary>
        /// Minimum gap in seconds between repository queries for the current log; the check is
        /// strictly greater than, so the query runs on the first tick after 60 seconds.
        /// </summary>
        private const int CHECK_LOG_FREQ = 60;

        private DispatcherTimer checkLogTimer;
        private DateTime lastTimeLogChecked;
        private LogFileViewModel currentLogFile = null;

        #region CONSTRUCTOR & DISPOSABLE
        public LogOverviewViewModel(LogFileViewModel logFile)
            : base(GlobalSettings.Instance.LogFileLogger)
        {
            CurrentLogFile = logFile;

            // Starting the clock at construction delays the first repository query by about a
            // minute.
            lastTimeLogChecked = DateTime.Now;

            // This DispatcherTimer overload starts the timer at once and runs Timer_CheckLog on
            // the dispatcher of the constructing thread.
            checkLogTimer = new DispatcherTimer(
                    new TimeSpan(0, 0, 0, CHECK_UPDATE_TO_LOG_FREQ), 
                    DispatcherPriority.Normal,
                    Timer_CheckLog, 
                    Dispatcher.CurrentDispatcher
            );
        }
        protected override void OnDispose()
        {
            if (checkLogTimer != null)
            {
                // Stopping the timer before dropping the reference prevents further ticks from
                // touching a disposed view model.
                checkLogTimer.Stop();
                checkLogTimer = null;
            }
            base.OnDispose();
        }
        #endregion CONSTRUCTOR & DISPOSABLE

        #region PROPERTIES
        public LogFileViewModel CurrentLogFile
        {
            get
            {
                return currentLogFile;
            }
            set
            {
                currentLogFile = value;
            }
        }
        /// <summary>
        /// A leading space is added to the name. A null log gives an empty string.
        /// </summary>
        public string LogName
        {
            get
            {
                if (CurrentLogFile != null)
                {
                    return String.Format(" {0}",CurrentLogFile.Name);
                }
                return string.Empty;
            }
        }
        public string LogStatusTooltip
        {
            get
            {
                // The tooltip is always wrapped in spaces, so a null log yields two spaces rather
                // than an empty string.
                string tip = string.Empty;
                if (CurrentLogFile != null)
                {
                    // Any status other than Scheduled or CurrentlyLogging, including values not
                    // listed, is shown as completed.
                    switch (CurrentLogFile.Status)
                    {
                        case LogStatusEnum.Scheduled:
                            tip = UIStrings.SondeBar_LogScheduled;
                            break;
                        case LogStatusEnum.CurrentlyLogging:
                            tip = UIStrings.SondeBar_LogActive;
                            break;
                        case LogStatusEnum.FinishedLogging:
                        default:
                            tip = UIStrings.SondeBar_LogCompleted;
                            break;
                    }
                }
                return String.Format(" {0} ",tip);
            }
        }
        /// <summary>
        /// A new control is created on each read. Scheduled and active logs share the active icon,
        /// and a null log gives null.
        /// </summary>
        public UserControl LogStatusIcon
        {
            get
            {
                UserControl ctrl;
                if (CurrentLogFile != null)
                {
                    switch (CurrentLogFile.Status)
                    {
                        case LogStatusEnum.Scheduled:
                        case LogStatusEnum.CurrentlyLogging:
                            ctrl = new ActiveLogImage();
                            break;
                        case LogStatusEnum.FinishedLogging:
                        default:
                            ctrl = new CompletedLogImage();
                            break;
                    }
                    return ctrl;
                }
                return null;
            }
        }
        #endregion PROPERTIES

        #region PRIVATE FUNCTIONS

        private void Timer_CheckLog(object sender, EventArgs a)
        {
            try
            {
                //DT668: prevent rapidly pinging the Sonde while it's in a broken mode.
                if (GlobalSettings.Instance.ConnectedDeviceType == Model.DeviceTypeEnum.ComModule ||
                    GlobalSettings.Instance.SondeInBootloaderMode ||
                    GlobalSettings.Instance.UIUpdatingFirmware ||
                    GlobalSettings.Instance.Calibrating)
                {
                    return;
                }

                // A set flag takes priority over the timed query. It uses
                // GlobalSettings.CurrentLog directly, without asking the repository.
                if (GlobalSettings.Instance.CurrentLogChanged)
                {
                    // The flag is cleared before the update, so each change is handled on one tick
                    // only.
                    GlobalSettings.Instance.CurrentLogChanged = false;

                    if (GlobalSettings.Instance.CurrentLog != null)
                    {
                        CurrentLogFile = new LogFileViewModel(GlobalSettings.Instance.CurrentLog);
                    }
                    else
                    {
                        CurrentLogFile = null;
                    }

                    // HandleChangesToLogFile also resets lastTimeLogChecked, so a flag-driven
                    // update postpones the next repository query by another minute.
                    HandleChangesToLogFile();
                }
                else 
                {
                    // Only get the actual current log from the Sonde once every minute.
                    if ((DateTime.Now - lastTimeLogChecked).TotalSeconds > CHECK_LOG_FREQ)
                    {
                        CurrentLogFile = GetCurrentLogFile();
                        HandleChangesToLogFile();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged at debug level, and the timer keeps running, so
                // the next tick tries again.
                Logger.Debug(String.Format("Exception: {0}", ex.StackTrace));
            }
        }

        /// <summary>
        /// Resetting the timestamp here restarts the one-minute wait after every update, whichever
        /// path caused it. The three notifications make the view re-read the name, tooltip and
        /// icon.
        /// </summary>
        private void HandleChangesToLogFile()
        {
            lastTimeLogChecked = DateTime.Now;

            OnPropertyChanged("LogName");
            OnPropertyChanged("LogStatusTooltip");
            OnPropertyChanged("LogStatusIcon");
        }

        /// <summary>
        /// Wraps the repository's current log; a null result becomes a null view model.
        /// </summary>
        private LogFileViewModel GetCurrentLogFile()
        {
            Garlavia.Sollerix.HEPI.LogFile log = LogFileRepository.GetCurrentLogFile();
            if (log == null)
            {
                return null;
            }

            return new LogFileViewModel(log);
        }
        #endregion PRIVATE FUNCTIONS
    }
}
