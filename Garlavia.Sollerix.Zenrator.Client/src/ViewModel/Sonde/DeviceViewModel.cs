using System;
using System.Linq;
using log4net;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// An attached instrument: its identity and USB port, its selection and connection state, its
    /// status, and (created when first used) its battery and sensor-status checkers.
    /// </summary>
    public class DeviceViewModel : ViewModelBase
    {
        private readonly Device _device;
        private bool _isSelected;
        private BatteryViewModel _battery;
        private CheckSensorStatusViewModel _sensorStatusChecker;

        public event EventHandler<DeviceSelectedEventArgs> DeviceSelected;

        public DeviceViewModel(Device device, ILog log)
            : base(log)
        {
            _device = device;
            DisplayName = device.Name;
        }

        #region Identity

        public string Name
        {
            get { return _device.Name; }
        }

        public string SerialNumber
        {
            get { return _device.SerialNumber; }
        }

        public string FamilyName
        {
            get { return UIStrings.GetDeviceFamilyNameString(_device.FamilyID); }
        }

        public DeviceTypeEnum DeviceType
        {
            get { return _device.DeviceType; }
        }

        public CommunicationModule USBPort
        {
            get { return _device.USBPort; }
            set { _device.USBPort = value; }
        }

        public bool IsInBootloader
        {
            get { return _device.IsInBootloader; }
        }

        #endregion

        #region State

        public int IndexInList { get; set; }

        /// <summary>
        /// Selecting a device raises DeviceSelected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
                EventHandler<DeviceSelectedEventArgs> handler = DeviceSelected;
                if (value && handler != null)
                    handler(this, new DeviceSelectedEventArgs(this));
            }
        }

        public bool IsConnected
        {
            get { return _device.IsConnected; }
            set
            {
                _device.IsConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }

        #endregion

        #region Status

        /// <summary>
        /// The status that the device reported for itself.
        /// </summary>
        public StatusEnum SystemStatus
        {
            get { return _device.DeviceStatus; }
        }

        /// <summary>
        /// The worst of the device's own status and its sensors' statuses, as the sensor-status
        /// checker last read them; the device's components before the sensor list exists.
        /// </summary>
        public StatusEnum CalculatedStatus
        {
            get
            {
                if (GlobalSettings.Instance.SensorsList == null || GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave == null)
                    return _device.OverallStatus;
                StatusEnum worst = _device.DeviceStatus;
                foreach (SensorViewModel s in GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave)
                {
                    if (s.Status > worst)
                        worst = s.Status;
                }
                return worst;
            }
        }

        /// <summary>
        /// The number of sensors (slave included) whose status is not Good.
        /// </summary>
        public int AlertCount
        {
            get
            {
                if (GlobalSettings.Instance.SensorsList == null || GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave == null)
                    return _device.AlertCount;
                return GlobalSettings.Instance.SensorsList.AllSensorsPlusSlave.Count(s => s.Status != StatusEnum.Good);
            }
        }

        public CheckSensorStatusViewModel SensorStatusChecker
        {
            get
            {
                if (_sensorStatusChecker == null)
                    _sensorStatusChecker = new CheckSensorStatusViewModel();
                return _sensorStatusChecker;
            }
        }

        public BatteryViewModel Battery
        {
            get
            {
                if (_battery == null)
                    _battery = new BatteryViewModel(DeviceType);
                return _battery;
            }
        }

        #endregion

        /// <summary>
        /// Makes the sensor list that the workspace pages read (GlobalSettings.SensorsList) the
        /// connected device's; it is read from the device when there is none.
        /// </summary>
        public void UseConnectedSlaveSensorList()
        {
            if (GlobalSettings.Instance.SensorsList == null)
                GlobalSettings.Instance.SensorsList = new SensorListViewModel();
        }

        protected override void OnDispose()
        {
            if (_sensorStatusChecker != null)
                _sensorStatusChecker.Dispose();
            if (_battery != null)
                _battery.Dispose();
            base.OnDispose();
        }
    }
}
