/*
 * Builds Component objects for the connected device from the HEPI system report held in
 * GlobalSettings. The constructor walks the report's devices once: device 0 becomes a single slave
 * component, and every later device yields one component per component in its UIDevices
 * configuration. Each component is filled in layers. Indexes and address come from the system
 * entry, then status and number from its SM component entry if present, then description fields
 * from the device report, then setup and calibration state. Static helpers read a communication
 * module or a sensor's status through the same shared HepiCom.
 */
using System;
using System.Collections.Generic;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// The components (sensors) of the connected device, read once when the repository is made:
    /// the devices of its system report, each with its configured components, and device 0 (the
    /// device itself) as the slave.
    /// </summary>
    public class ComponentRepository
    {
        /// <summary>
        /// Filled only from the constructor and never holds device 0, which goes to _slave instead.
        /// Callers get copies from GetComponents.
        /// </summary>
        private readonly List<Component> _components = new List<Component>();
        /// <summary>
        /// Stays null when there is no HepiCom, no USB port, no SMDevice array or no devices.
        /// ReloadDeviceZeroWarmupTime checks for that case.
        /// </summary>
        private Component _slave;

        public ComponentRepository()
        {
            LoadComponents();
        }

        public IEnumerable<Component> GetComponents()
        {
            // Copies the list so callers can't add or remove entries; the Component objects
            // themselves are shared with the repository.
            return new List<Component>(_components);
        }

        /// <summary>
        /// Device 0 of the system, the connected device itself.
        /// </summary>
        public Component Slave
        {
            get { return _slave; }
        }

        /// <summary>
        /// Reads device 0's warm-up (minimum stable) time again.
        /// </summary>
        public void ReloadDeviceZeroWarmupTime()
        {
            if (_slave == null)
                return;
            THEPIDeviceReport report = new THEPIDeviceReport();
            // Only a successful read changes the value. On any error code the old warm-up time is
            // kept.
            if (GlobalSettings.Instance.HepiCom.GetDeviceReport(_slave.DeviceAddress, ref report, GlobalSettings.Instance.ConnectedDeviceType) == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                _slave.DevParamMinStableTime = report.Description.DevParamMinStableTime;
        }

        /// <summary>
        /// The communication module on the port as a component, from its device report.
        /// </summary>
        public static Component LoadComModule(CommunicationModule port, bool isInBootloader)
        {
            HEPICom hepiCom = GlobalSettings.Instance.HepiCom;
            Component comModule = new Component();
            comModule.Name = UIStrings.StartView_ComModule;
            comModule.IsInBootLoader = isInBootloader;
            // The module's report's first component, component 1.
            comModule.ComponentNumber = 1;

            // The port is switched on the shared HepiCom only for this read and restored in
            // finally. Other callers see the previous port again even if the read throws.
            CommunicationModule previousPort = hepiCom.USBPort;
            // A null port reads from whichever port is already selected.
            if (port != null)
                hepiCom.USBPort = port;
            try
            {
                THEPIDeviceReport report = new THEPIDeviceReport();
                // Reads address 0 as a ComModule. On an error code the module keeps only its name,
                // bootloader flag and component number 1.
                if (hepiCom.GetDeviceReport(0, ref report, DeviceTypeEnum.ComModule) == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    // The configuration is looked up by the family and model the module reports
                    // about itself.
                    TDevice config = UIDevices.GetDevice(report.Description.DevFamily, report.Description.DevModel);
                    FillFromDescription(comModule, report.Description, config);
                    // The module's setups show the values it reports, as a sensor's do.
                    if (report.ComponentState != null && report.ComponentState.Length > 0)
                        comModule.InitialSetupState = report.ComponentState[0].SetupStates;
                }
            }
            finally
            {
                hepiCom.USBPort = previousPort;
            }
            return comModule;
        }

        /// <summary>
        /// Reads the status and diagnostic code of the sensor's component from the device into
        /// the sensor.
        /// </summary>
        public static void GetComponentStatus(SensorViewModel sensorVM, byte devAddress, byte compNum)
        {
            Component sensor = sensorVM.Sensor;
            TMFM_DIAG_DevCompStatDiag status = new TMFM_DIAG_DevCompStatDiag();
            try
            {
                // An error code leaves the sensor unchanged without a log entry. An exception is
                // logged below and swallowed, so callers never see a failure.
                if (GlobalSettings.Instance.HepiCom.GetComponentStatus(sensor.Name, devAddress, sensor.DeviceIndex, compNum, ref status) == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    sensor.DiagCode = status.Component.DiagCode;
                    // Status is the decoded enum and StatusBits the raw byte, both taken from the
                    // same CompStatus.
                    sensor.Status = GlobalSettings.Instance.HepiCom.ConvertCompStatusByteToEnum(status.Component.CompStatus);
                    sensor.StatusBits = status.Component.CompStatus;
                }
            }
            catch (Exception ex)
            {
                GlobalSettings.Instance.DeviceLogger.Warn(string.Format("Status of {0} could not be read", sensor.Name), ex);
            }
        }

        private void LoadComponents()
        {
            HEPICom hepiCom = GlobalSettings.Instance.HepiCom;
            // Without HepiCom or a selected USB port nothing is loaded, the list stays empty and
            // Slave stays null.
            if (hepiCom == null || hepiCom.USBPort == null)
                return;
            TSMDevices devices = hepiCom.GetHEPISystem(hepiCom.USBPort).Devices;
            if (devices.SMDevice == null)
                return;

            // Bounded by both NumOfDevices and the array length. For example, NumOfDevices 5 with
            // an array of 3 visits devices 0 to 2 only.
            for (byte device = 0; device < devices.NumOfDevices && device < devices.SMDevice.Length; device++)
            {
                TSMDevice smDevice = devices.SMDevice[device];
                TDevice config = UIDevices.GetDevice(smDevice.DevInfoSys.DevFamily, smDevice.DevInfoSys.DevModel);
                THEPIDeviceReport report = new THEPIDeviceReport();
                // The system entry's description is kept when the report read below is skipped in
                // bootloader mode. The read's return code is not checked.
                report.Description = smDevice.DevInfoDev;
                if (!GlobalSettings.Instance.SondeInBootloaderMode)
                {
                    try
                    {
                        hepiCom.GetDeviceReport(smDevice.DevInfoSys.DevAddress, ref report, GlobalSettings.Instance.ConnectedDeviceType);
                    }
                    catch (Exception ex)
                    {
                        GlobalSettings.Instance.DeviceLogger.Warn(string.Format("Device report of device {0} could not be read", device), ex);
                    }
                }

                // Device 0 becomes the slave, built as component index 0. It is named after the
                // device rather than a component, and it is not added to the list.
                if (device == 0)
                {
                    _slave = CreateComponent(smDevice, report, config, device, 0);
                    _slave.Name = UIStrings.GetDeviceString(config.nameStringIndex);
                    continue;
                }
                // The component count comes from the configuration, not the system report.
                // Components beyond the SMComponent array keep their index as component number and
                // get no status.
                for (byte component = 0; component < config.noOfComponents; component++)
                {
                    Component c = CreateComponent(smDevice, report, config, device, component);
                    c.Name = UIStrings.GetDeviceString(config.components[component].nameStringIndex);
                    c.NameAbbreviation = UIStrings.GetDeviceString(config.components[component].abbreviationStringIndex);
                    _components.Add(c);
                }
            }
        }

        private static Component CreateComponent(TSMDevice smDevice, THEPIDeviceReport report, TDevice config, byte device, byte component)
        {
            Component c = new Component();
            c.DeviceIndex = device;
            c.ComponentIndex = component;
            c.DeviceAddress = smDevice.DevInfoSys.DevAddress;
            c.IsInBootLoader = GlobalSettings.Instance.SondeInBootloaderMode;
            // Defaults to the index. It is replaced by the device's own component number when the
            // system entry has one.
            c.ComponentNumber = component;
            if (smDevice.SMComponent != null && component < smDevice.SMComponent.Length)
            {
                TSMComponent smComponent = smDevice.SMComponent[component];
                c.ComponentNumber = smComponent.ComponentNumInDevice;
                c.Status = GlobalSettings.Instance.HepiCom.ConvertCompStatusByteToEnum(smComponent.CompStatus);
                c.StatusBits = smComponent.CompStatus;
                c.DiagCode = smComponent.DiagCode;
            }
            // This sets family and model from the report's description. The two lines after it
            // then overwrite them with the system entry's values, so the system report wins.
            FillFromDescription(c, report.Description, config);
            c.DeviceFamily = smDevice.DevInfoSys.DevFamily;
            c.DeviceModel = smDevice.DevInfoSys.DevModel;

            if (report.ComponentState != null && component < report.ComponentState.Length)
            {
                THEPICompState state = report.ComponentState[component];
                c.InitialSetupState = state.SetupStates;
                c.InitialCalStates = state.NumberOfCalibrationStates;
                c.CalibrationDate = state.TimeStamp;
                c.CalibrationInterval = state.TimeInterval;
                // Expiry is the calibration time stamp plus the interval in seconds. For example,
                // an interval of 86400 gives a time exactly one day later.
                c.CalibrationExpiration = state.TimeStamp.AddSeconds(state.TimeInterval);
            }
            return c;
        }

        /// <summary>
        /// Used by both the sensor path and the communication module path. The configuration
        /// supplies only the two display names, through UIStrings.
        /// </summary>
        private static void FillFromDescription(Component c, THEPIDevDescription description, TDevice config)
        {
            c.DeviceFamily = description.DevFamily;
            c.DeviceModel = description.DevModel;
            c.SerialNumber = description.DevSerialNum;
            c.Version = description.DevCodUIRev;
            c.ManufactureDate = description.DevDateOfBirth;
            c.LastServiceDate = description.DevDateOfMaintenance;
            c.MaintenanceInterval = description.DevMaintenanceInterval;
            c.DevParamMinStableTime = description.DevParamMinStableTime;
            c.Model = UIStrings.GetDeviceString(config.nameStringIndex);
            c.ModelAbbreviation = UIStrings.GetDeviceString(config.abbreviationStringIndex);
        }
    }
}
