/*
 * Keeps a local copy of the sonde's clock that a one-second timer advances, so the display ticks
 * without asking the sonde. The clock is read from the sonde at construction and after every
 * write. Editing the date or time stops the ticking. StartUpdateTimerDelayed waits briefly, then
 * WriteSondeTime writes the time, reads it back and restarts the ticking; SyncTimeCmd writes the
 * PC's time the same way. The name and audio setters write through HepiCom, keep the old value
 * when the write fails, and still raise the change so bound controls show the stored value.
 * WarningStatusChanged fires only when the mismatch flag flips.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// The general page of the settings (SettingsGeneralView): the sonde's name, its sounds, and its
    /// clock, which ticks on screen, can be edited, or set to the PC's time.
    /// </summary>
    public class SettingsGeneralViewModel : WorkspaceViewModel
    {
        private readonly DeviceViewModel _device;
        private readonly DispatcherTimer _clockTimer;
        /// <summary>
        /// Non-null only while a delayed write is pending; it is set back to null when the write
        /// fires.
        /// </summary>
        private DispatcherTimer _delayTimer;
        private string _deviceName;
        /// <summary>
        /// Between reads this copy is advanced by ClockTick rather than queried, so it can drift
        /// from the sonde until the next read.
        /// </summary>
        private DateTime _sondeDateTime;
        /// <summary>
        /// Cached so that UpdateWarning raises its notifications only on a change.
        /// </summary>
        private bool _isTimeMismatchWarning;
        /// <summary>
        /// Null means not read yet; the first get queries the sonde.
        /// </summary>
        private bool? _audioEnabled;
        private RelayCommand _syncTimeCmd;

        public event EventHandler WarningStatusChanged;

        public SettingsGeneralViewModel(DeviceViewModel device)
            : base(GlobalSettings.Instance.SettingsLogger)
        {
            DisplayName = UIStrings.Settings_General;
            _device = device;
            _deviceName = device == null ? string.Empty : device.Name;
            ReadSondeTime();
            // This DispatcherTimer constructor starts the timer at once, on the dispatcher of the
            // thread that creates the view model.
            _clockTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, ClockTick, Dispatcher.CurrentDispatcher);
        }

        #region Properties

        /// <summary>
        /// The sonde's name; a new name is written to the sonde.
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                // An unchanged or empty name is ignored with no write and no notification.
                if (value == _deviceName || string.IsNullOrEmpty(value))
                {
                    return;
                }
                try
                {
                    // The name changes only when the sonde reports HEPI_NO_ERROR; otherwise the
                    // notification below makes the bound text show the old name again.
                    if (GlobalSettings.Instance.HepiCom.SetDeviceNameAndSerialNo(value, _device.SerialNumber) == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        _deviceName = value;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("Unable to set the device name: " + e.Message);
                }
                OnPropertyChanged("DeviceName");
            }
        }

        public bool AudioEnabled
        {
            get
            {
                // A failed read returns false without caching anything, so the next get tries
                // again.
                if (!_audioEnabled.HasValue)
                {
                    try
                    {
                        _audioEnabled = GlobalSettings.Instance.HepiCom.IsAudioEnabled(_device.DeviceType);
                    }
                    catch (Exception e)
                    {
                        Logger.Warn("Unable to read the audio setting: " + e.Message);
                        return false;
                    }
                }
                return _audioEnabled.Value;
            }
            set
            {
                try
                {
                    GlobalSettings.Instance.HepiCom.SetSondeAudioEnabled(_device, value);
                    // Stored only after the write returns without an exception.
                    _audioEnabled = value;
                }
                catch (Exception e)
                {
                    Logger.Error("Unable to set the audio setting: " + e.Message);
                }
                // Raised on failure too, so a bound checkbox goes back to the stored value.
                OnPropertyChanged("AudioEnabled");
            }
        }

        /// <summary>
        /// Date part of the sonde's clock. Editing it (or SondeTime) stops the ticking clock until
        /// StartUpdateTimerDelayed writes the edited time; a picked date is written that way at once
        /// (the time pickers call it when they lose focus).
        /// </summary>
        public DateTime SondeDate
        {
            get { return _sondeDateTime.Date; }
            set
            {
                // Without this, each tick would overwrite the value being edited.
                _clockTimer.Stop();
                // Keeps the time of day: a clock at 14:30:05 with day 3 picked becomes day 3,
                // 14:30:05.
                _sondeDateTime = value.Date + _sondeDateTime.TimeOfDay;
                StartUpdateTimerDelayed();
                OnPropertyChanged("SondeDate");
            }
        }

        public TimeSpan SondeTime
        {
            get { return _sondeDateTime.TimeOfDay; }
            set
            {
                _clockTimer.Stop();
                // Keeps the date. Unlike SondeDate, this setter schedules no write, so the clock
                // stays stopped until StartUpdateTimerDelayed or SyncTimeCmd runs.
                _sondeDateTime = _sondeDateTime.Date + value;
                OnPropertyChanged("SondeTime");
            }
        }

        public bool AMPMTimeFormat
        {
            get { return GlobalSettings.Instance.AMPMTimeFormat; }
        }

        /// <summary>
        /// True while the sonde's clock is more than an hour away from the PC's.
        /// </summary>
        public bool IsTimeMismatchWarning
        {
            get { return _isTimeMismatchWarning; }
        }

        #endregion

        public ICommand SyncTimeCmd
        {
            // Writes the PC's current time; WriteSondeTime then reads the clock back and restarts
            // the ticking.
            get { return _syncTimeCmd ?? (_syncTimeCmd = new RelayCommand(param => WriteSondeTime(DateTime.Now))); }
        }

        /// <summary>
        /// Called when the time pickers lose focus: after a short pause (so that moving from one
        /// picker to the other is not two writes) the edited time is written to the sonde.
        /// </summary>
        public void StartUpdateTimerDelayed()
        {
            // Replacing a pending timer means only the last call within 500 ms writes. Leaving the
            // date picker at 0 ms and the time picker at 300 ms gives one write at about 800 ms.
            if (_delayTimer != null)
            {
                _delayTimer.Stop();
            }
            // This constructor starts the timer at once, like the clock timer.
            _delayTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Normal, (s, e) =>
            {
                _delayTimer.Stop();
                // Cleared so that OnDispose and the next call find no pending timer.
                _delayTimer = null;
                // Writes the value as it stands when the timer fires, not when the write was
                // scheduled.
                WriteSondeTime(_sondeDateTime);
            }, Dispatcher.CurrentDispatcher);
        }

        private void WriteSondeTime(DateTime time)
        {
            try
            {
                UIServices.SetBusyState();
                // Only the name and the time are set on the Device passed to HepiCom.
                GlobalSettings.Instance.HepiCom.SetSystemDateTime(new Device { Name = _device.Name, SondeDate = time });
            }
            catch (Exception e)
            {
                Logger.Error("Unable to set the sonde's time: " + e.Message);
            }
            // The read-back replaces the edited or PC time with the sonde's own, and the ticking
            // restarts even after a failed write.
            ReadSondeTime();
            _clockTimer.Start();
        }

        private void ReadSondeTime()
        {
            try
            {
                _sondeDateTime = GlobalSettings.Instance.HepiCom.GetSystemDateTime();
            }
            catch (Exception e)
            {
                Logger.Warn("Unable to read the sonde's time: " + e.Message);
                // With the sonde unreadable, the PC's time is shown instead.
                _sondeDateTime = DateTime.Now;
            }
            // The warning is recomputed only here, on each read; ClockTick does not update it.
            UpdateWarning();
            OnPropertyChanged("SondeDate");
            OnPropertyChanged("SondeTime");
        }

        private void ClockTick(object sender, EventArgs e)
        {
            // Each tick adds exactly one second instead of querying the sonde, so any delayed tick
            // makes the display lag.
            _sondeDateTime = _sondeDateTime.AddSeconds(1);
            OnPropertyChanged("SondeDate");
            OnPropertyChanged("SondeTime");
        }

        private void UpdateWarning()
        {
            bool mismatch = Code.Utility.IsDeviceTimeDifferentFromComputerTime(_sondeDateTime, DateTime.Now);
            if (mismatch != _isTimeMismatchWarning)
            {
                _isTimeMismatchWarning = mismatch;
                OnPropertyChanged("IsTimeMismatchWarning");
                // Copying the delegate to a local before the null check keeps a handler removed in
                // between from causing a null call.
                EventHandler handler = WarningStatusChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnDispose()
        {
            // Both timers are stopped so that no tick or delayed write reaches the sonde after
            // disposal.
            _clockTimer.Stop();
            if (_delayTimer != null)
            {
                _delayTimer.Stop();
            }
            base.OnDispose();
        }
    }
}
