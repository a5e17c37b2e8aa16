/*
 * Drives the device overview screen by polling sensor status on a UI-thread timer and exposing the
 * results as bindable properties. On each 250 ms tick, the alert component list is rebuilt from
 * the global sensor list, and every derived property raises a change notification so that bindings
 * read it again. The status image, label and message follow one rule. Bootloader mode overrides
 * everything. Otherwise they use the device view model's calculated status once the alert list
 * exists, and its system status before that. Dispose stops the timer so that ticks stop reaching
 * this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    #region Class OverviewViewModel

    public class OverviewViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// Supplies AlertCount, CalculatedStatus and SystemStatus to the status properties. It is
        /// set once in the constructor.
        /// </summary>
        private DeviceViewModel _deviceVM;
        private DispatcherTimer _tmrUpdate;

        /// <summary>
        /// Null until the first timer tick, then replaced on every tick by a new list, which may be
        /// empty.
        /// </summary>
        private List<Component> _allAlertComponents;

        #endregion

        public OverviewViewModel(DeviceViewModel deviceVM)
            : base(GlobalSettings.Instance.OverviewLogger)
        {
            base.DisplayName = UIStrings.NavBar_Overview;
            _deviceVM = deviceVM;

            // The timer is bound to the current dispatcher, so its ticks run on the thread that
            // constructs this view model, calling sensorStatus_StatusChanged every 250 ms.
            _tmrUpdate = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 250), DispatcherPriority.Normal,
                sensorStatus_StatusChanged, System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and needs to be cleaned up.
        /// </summary>
        protected override void OnDispose()
        {
            // The null check lets OnDispose run more than once without touching a timer that was
            // already stopped and released.
            if (_tmrUpdate != null)
            {
                _tmrUpdate.Stop();
                _tmrUpdate = null;
            }

            base.OnDispose();
        }

        public override void Activated()
        {
            base.Activated();
        }

        public System.Windows.GridLength AlertListHeight
        {
            get
            {
                // Maps the alert count to the row height of the alert list. Null or empty gives 0,
                // which hides the row. One or two alerts size the row to fit with Auto. Three or
                // more get a fixed 120, so 5 components give 120.
                if (AllAlertComponents == null)
                {
                    return new System.Windows.GridLength(0d);
                }
                else
                {
                    if (AllAlertComponents.Count == 0)
                    {
                        return new System.Windows.GridLength(0d);
                    }
                    else if (AllAlertComponents.Count <= 2)
                    {
                        return System.Windows.GridLength.Auto;
                    }
                    else{ 
                        return new System.Windows.GridLength(120d);
                    }
                }
            }
        }

        public List<Component> AllAlertComponents
        {
            get
            {
                return _allAlertComponents;
            }
            set
            {
                _allAlertComponents = value;
            }
        }

        public DeviceViewModel DeviceVM
        {
            get
            {
                return _deviceVM;
            }
        }

        /// <summary>
        /// Reads the device view model's AlertCount rather than the length of AllAlertComponents; a
        /// count of 3 gives "(3)".
        /// </summary>
        public string AlertCountString
        {
            get
            {
                return "(" + _deviceVM.AlertCount.ToString() + ")";
            }
        }

        public UserControl StatusImage
        {
            get
            {
                // Bootloader mode takes precedence over any computed status.
                if (GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    return new ErrorImage();
                }

                StatusEnum status;

                // After the first tick the list is never null, so from then on CalculatedStatus is
                // used even when no sensor is alerting.
                if (AllAlertComponents != null)
                {
                    status = _deviceVM.CalculatedStatus;
                }
                else
                {
                    status = _deviceVM.SystemStatus;
                }

                // Each read creates a new image control, and any status other than the three
                // listed falls back to the checkmark.
                switch (status)
                {
                    case StatusEnum.Good:
                        return new CheckmarkImage();
                    case StatusEnum.Warning:
                        return new WarningImage();
                    case StatusEnum.Alarm:
                        return new ErrorImage();
                    default:
                        return new CheckmarkImage();
                }
            }
        }

        public String StatusLabel
        {
            get
            {
                if (GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    return UIStrings.UpdateFirmware_BootloaderMode;
                }

                StatusEnum status;

                // This takes CalculatedStatus whenever the list is non-null, the same selection as
                // in StatusImage and StatusMsg.
                if (AllAlertComponents != null || (AllAlertComponents != null && AllAlertComponents.Count > 0))
                {
                    status = _deviceVM.CalculatedStatus;
                }
                else
                {
                    status = _deviceVM.SystemStatus;
                }

                switch (status)
                {
                    case StatusEnum.Good:
                        return UIStrings.Overview_Good;
                    case StatusEnum.Warning:
                        return UIStrings.Overview_Warning;
                    case StatusEnum.Alarm:
                        return UIStrings.Overview_Critical;
                    default:
                        return UIStrings.Overview_Good;
                }
            }
        }

        public String StatusMsg
        {
            get
            {
                // In bootloader mode the message is empty while StatusLabel names the mode.
                if (GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    return String.Empty;
                }

                StatusEnum status;

                if (AllAlertComponents != null)
                {
                    status = _deviceVM.CalculatedStatus;
                }
                else
                {
                    status = _deviceVM.SystemStatus;
                }

                switch (status)
                {
                    case StatusEnum.Good:
                        return UIStrings.Overview_NoIssues;
                    case StatusEnum.Warning:
                        // Without a current device, the device type is inserted into the warning
                        // message as an empty string.
                        var deviceTypeString = string.Empty;
                        if (GlobalSettings.Instance.IsCurrentDevice)
                        {
                            deviceTypeString = GlobalSettings.Instance.CurrentDevice.DeviceType.ToString();
                        }
                        return String.Format(UIStrings.Overview_StatusAlertsMayAffectOperation, deviceTypeString);
                    case StatusEnum.Alarm:
                        return UIStrings.Overview_CriticalAlertsNeedResolving;
                    default:
                        return UIStrings.Overview_NoIssues;
                }
            }
        }

        /// <summary>
        /// Called on each timer tick. The list is refreshed before notifying, because every
        /// property raised here reads either the list or the device status.
        /// </summary>
        public void sensorStatus_StatusChanged(object sender, EventArgs e)
        {
            AllAlertComponents = GetAllAlertComponents();

            OnPropertyChanged("AllAlertComponents");
            OnPropertyChanged("AlertListHeight");
            OnPropertyChanged("AlertCountString");
            OnPropertyChanged("StatusImage");
            OnPropertyChanged("StatusLabel");
            OnPropertyChanged("StatusMsg");
        }

        /// <summary>
        /// Get the list of components that have Alarm or Warning statuses.
        /// This list is for use in the device overview screen.
        /// </summary>
        /// <returns>From the sensors on the sonde, the sensors that have 
        /// alarming components.</returns>
        private List<Garlavia.Sollerix.Zenrator.Client.Model.Component> GetAllAlertComponents()
        {
            // Alarm sensors are collected in one pass and warning sensors in a second, so alarms
            // always come first regardless of sensor order; sensors [A: Warning, B: Alarm] give
            // [B, A].
            var compList = new List<Garlavia.Sollerix.Zenrator.Client.Model.Component>();

            // Without a sensor list, the result is an empty list rather than null, which still
            // switches the status properties to CalculatedStatus.
            if (GlobalSettings.Instance.SensorsList != null)
            {
                foreach (SensorViewModel sensor in GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave)
                {
                    if (sensor.Status == StatusEnum.Alarm)
                    {
                        compList.Add(sensor.Sensor);
                    }
                }

                foreach (SensorViewModel sensor in GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave)
                {
                    if (sensor.Status == StatusEnum.Warning)
                    {
                        compList.Add(sensor.Sensor);
                    }
                }
            }

            // Only Alarm and Warning sensors are included, and each is added at most once per
            // call.
            return compList;
        }

        public EventHandler<EventArgs> sensorsStatusChanged { get; set; }
    }
    #endregion
}
