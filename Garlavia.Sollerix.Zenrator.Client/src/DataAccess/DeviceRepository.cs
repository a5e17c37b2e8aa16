/*
 * Keeps an in-memory list of devices found on attached USB communication modules, and probes new
 * ones through the shared HepiCom connection in GlobalSettings. UpdateDeviceList takes the list of
 * attached modules, skips paths already recorded, pings each remaining port to learn its type and
 * calls GetDeviceReport. GetDeviceReport reads the device report and, for Sondes outside
 * bootloader mode, builds a component list from the loaded system report, with GetDeviceInfo
 * supplying names and serials. Devices are identified by the path name of their USB port, and the
 * removal methods take entries out by that path or by port object. Probing also writes two shared
 * settings, HepiCom.USBPort and SondeInBootloaderMode.
 */
using System;
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Common;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    public class DeviceRepository
    {
        /// <summary>
        /// Devices discovered so far, added by UpdateDeviceList. It is assigned only in the
        /// constructor, so it is never null within this class.
        /// </summary>
        List<Device> _devices;

        public DeviceRepository()
        {
            _devices = new List<Device>();
        }

        /// <summary>
        /// Gets a snapshot of all devices repository knows about
        /// </summary>
        /// <returns>list of devices</returns>
        public List<Device> GetDevices()
        {
            if (_devices != null)
            {
                // Returns a new list holding the same Device references, so callers can enumerate
                // it while an update or removal changes the repository; changes made to a Device
                // object still show through.
                return new List<Device>(_devices);
            }
            return null;
        }

        /// <summary>
        /// This only gets called when devices are attached.  When this
        /// function finishes, it will contain all the attached devices
        /// that we can communicate with
        /// </summary>
        /// <returns>true if we detected a new device</returns>
        public bool UpdateDeviceList()
        {
            DeviceTypeEnum deviceType = DeviceTypeEnum.Unknown;
            int tries;

            List<CommunicationModule> usbDevList = GlobalSettings.Instance.HepiCom.GetAttachedDevices;
            // HepiCom gets its own copy of the full attached list before any filtering, so
            // AllAttachedDevices covers every attached module, including ones already in the
            // repository.
            GlobalSettings.Instance.HepiCom.AllAttachedDevices = new List<CommunicationModule>(usbDevList);

            string serialNum = string.Empty;
            string deviceName = string.Empty;
            Device newDevice = null;
            bool bNewDeviceDetected = false;


            UIServices.SetBusyState();

            foreach (CommunicationModule port in usbDevList)
            {
                // Ports whose path is already recorded (compared case-insensitively) are skipped,
                // so repeated calls only probe newly attached modules; nothing is removed here.
                if (!AlreadyDetectedDevice(port))
                {
                    // Reset for each port so the previous port's type cannot carry into this
                    // port's ping loop or switch.
                    deviceType = DeviceTypeEnum.Unknown;
                    // While a firmware update is running, no ping is sent and the type stays
                    // Unknown, which sends the port to the default case.
                    if (!GlobalSettings.Instance.UIUpdatingFirmware)
                    {
                        // The ping is retried until it yields a type or three attempts pass. A
                        // Sonde answer on the first try stops after one ping, while three Unknown
                        // answers leave the type Unknown.
                        for (tries = 0; deviceType == DeviceTypeEnum.Unknown && tries < 3; tries++)
                        {
                            GlobalSettings.Instance.HepiCom.PingDevice(port, ref deviceType);
                        }
                    }

                    // The device type is now determined
                    // Now get information based on the type of device

                    switch (deviceType)
                    {
                        // Each branch sets HepiCom.USBPort to this port before GetDeviceReport,
                        // whose report requests pass index 0 rather than a port.
                        case DeviceTypeEnum.ComModule:
                            GlobalSettings.Instance.HepiCom.USBPort = port;
                            newDevice = GetDeviceReport(port, deviceType);
                            // Sets the name even when the report failed and GetDeviceReport left
                            // it unset.
                            newDevice.Name = UIStrings.StartView_ComModule;
                            newDevice.IsInBootloader = GlobalSettings.Instance.HepiCom.DeviceInBootloaderMode(port, deviceType);
                            break;
                        case DeviceTypeEnum.Sonde:
                            GlobalSettings.Instance.HepiCom.USBPort = port;
                            newDevice = GetDeviceReport(port, deviceType);
                            newDevice.IsInBootloader = GlobalSettings.Instance.HepiCom.DeviceInBootloaderMode(port, deviceType);
                            break;
                        case DeviceTypeEnum.Surveyor:
                            GlobalSettings.Instance.HepiCom.USBPort = port;
                            newDevice = GetDeviceReport(port, deviceType);
                            newDevice.IsInBootloader = GlobalSettings.Instance.HepiCom.DeviceInBootloaderMode(port, deviceType);
                            break;
                        // Unknown types get a Device carrying only its port and type, and
                        // IsInBootloader is not queried for them.
                        default:
                            GlobalSettings.Instance.HepiCom.USBPort = port;
                            newDevice = GetDeviceReport(port, deviceType);
                            break;
                    }
                    newDevice.DeviceType = deviceType;
                    // Every probed port is added, even one still Unknown, and counts as new; the
                    // result is true if at least one port was added in this call.
                    _devices.Add(newDevice);
                    bNewDeviceDetected = true;
                }
            }
            return bNewDeviceDetected;
        }

        /// <summary>
        /// Matches paths case-insensitively. The loop does not stop at a hit, so if several entries
        /// share the path the last one is returned; null is returned when none match.
        /// </summary>
        public Device GetDeviceByPath(string path)
        {
            Device retDevice = null;
            foreach (Device d in _devices)
            {
                if (d.USBPort.Descriptor.PathName.ToUpper() == path.ToUpper())
                {
                    retDevice = d;
                }
            }
            return retDevice;
        }


        /// <summary>
        /// True when any module in list has the same path as the device's port, compared
        /// case-insensitively; the whole list is scanned.
        /// </summary>
        private bool ContainedInList(List<CommunicationModule> list, Device port)
	    {
		    bool retVal = false;

		    foreach(CommunicationModule attachedPort in list)
		    {
				if (attachedPort.Descriptor.PathName.ToUpper() == port.USBPort.Descriptor.PathName.ToUpper())
			    {
                    retVal = true;
			    }
		    }
		    return retVal;
	    }

        /// <summary>
        /// This gets called when a device has been removed.  The caller determines that a device
        /// was removed and begins the appropriate behavior.  Part of that behavior includes clearing
        /// out the repository.  Another aspect of the behavior includes broadcasting that a device
        /// has been removed.  This function doesn't know all of the behaviors as they are different
        /// based on the application.
        /// </summary>
        /// <returns>true if the caller was currently in communication with a device</returns>
        private bool HandleDeviceRemoved(CommunicationModule port)
	    {
		    // The result is true only when a repository entry with this port's path was removed,
		    // whether or not that device was the current one.
		    bool isConnected = false;

            // if we are in communication with this device
            // then set the behavior accordingly.  Disconnect..
            if (GlobalSettings.Instance.IsCurrentDevice && GlobalSettings.Instance.CurrentDevice.USBPort.Descriptor.PathName.ToUpper() ==
                port.Descriptor.PathName.ToUpper())
            {
                // Clearing this flag is the only disconnect step taken here, and it happens before
                // the entry is removed.
                GlobalSettings.Instance.CommunicatingWithConnectedDevice = false;
            }
            
            // remove this item from our list
		    if (_devices != null && _devices.Count > 0)
		    {
                // Removes only one entry for the path, as described at
                // RemoveAttachedDeviceFromList.
                if (RemoveAttachedDeviceFromList(port))
                {
                    GlobalSettings.Instance.ClientLogger.Debug("Lost communication to an attached device");
                    isConnected = true;
                }
		    }

            return isConnected;
	    }


        /// <summary>
        /// Determine if this is the connected device
        /// </summary>
        /// <param name="port">comm port of device being changed</param>
        /// <returns>true if it is the connected device</returns>
        private bool ConnectedToThisDevice(CommunicationModule port)
	    {
            // Compares paths case-sensitively, unlike the upper-cased comparisons in
            // GetDeviceByPath and AlreadyDetectedDevice, so paths that differ only in case count
            // as different here.
            if (GlobalSettings.Instance.IsCurrentDevice && GlobalSettings.Instance.CurrentDevice.USBPort.Descriptor.PathName == port.Descriptor.PathName)
                return true;

            return false;
	    }

        /// <summary>
	    /// Remove any devices in the repository that are
	    /// attached to the usb port passed
	    /// </summary>
	    /// <param name="port">usb port</param>
	    private void RemoveDevicesAtUSBPort(CommunicationModule port)
        {
            if (_devices != null && _devices.Count > 0)
            {
                // Walks backward so RemoveAt does not shift entries not yet visited. Every entry
                // whose port equals the given object by == is removed; paths are not compared.
                for (int i = _devices.Count - 1; i >= 0; i--)
                {
                    if (_devices[i].USBPort == port)
                    {
                        _devices.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the device is in the list of attached comm modules
        /// </summary>
        /// <param name="device">device to check</param>
        /// <param name="usbDevList">list of attached comm modules</param>
        /// <returns>true if device is in the list</returns>
        private bool DeviceAttached(Device device, List<CommunicationModule> usbDevList)
        {
            // Returns false for a null device or a null or empty list. The path comparison is
            // case-sensitive and returns at the first hit.
            if (device != null && usbDevList != null && usbDevList.Count > 0)
            {
                foreach (CommunicationModule port in usbDevList)
                {
                    if (port.Descriptor.PathName == device.USBPort.Descriptor.PathName)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the passed device from the attached device list
        /// </summary>
        /// <param name="dev">device to remove</param>
        /// <returns>true if removed</returns>
        public bool RemoveAttachedDeviceFromList(CommunicationModule dev)
        {
            // Scans from the end and removes only the first match it meets, which is the last
            // entry with this exact, case-sensitive path, then returns true.
            for (int i = _devices.Count - 1; i >= 0; i--)
            {
                if (_devices[i].USBPort.Descriptor.PathName == dev.Descriptor.PathName)
                {
                    _devices.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        private bool AlreadyDetectedDevice(string deviceName, string deviceSerialNo)
        {
            bool alreadyDetected = false;
            foreach (Device device in _devices)
            {
                // Name and serial must both match exactly, and the search stops at the first hit.
                if (device.Name == deviceName && device.SerialNumber == deviceSerialNo)
                {
                    alreadyDetected = true;
                    break;
                }
            }
            return alreadyDetected;
        }

        private bool AlreadyDetectedDevice(CommunicationModule port)
        {
            bool alreadyDetected = false;
            foreach (Device device in _devices)
            {
                // Upper-casing both sides makes paths that differ only in letter case, such as Abc
                // and ABC, count as the same port.
                if (device.USBPort.Descriptor.PathName.ToUpper() == port.Descriptor.PathName.ToUpper())
                {
                    alreadyDetected = true;
                    break;
                }
            }
            return alreadyDetected;
        }

        /// <summary>
        /// Gets a preliminary device name and serial number from a device
        /// </summary>
        /// <param name="port">usb port of device</param>
        /// <param name="deviceType">device type</param>
        /// <param name="deviceName">returned device name</param>
        /// <param name="deviceSerialNo">returned device serial no</param>
        /// <returns>true if successful</returns>
        private bool GetDeviceInfo(CommunicationModule port, DeviceTypeEnum deviceType, ref string deviceName, ref string deviceSerialNo)
        {
            bool bSuccess = false;
            // Only the Sonde and Surveyor cases ask the device for a name, and the Surveyor query
            // targets _HEPI_Slave1.
            switch (deviceType)
            {
                case DeviceTypeEnum.Sonde:
                    bSuccess = GlobalSettings.Instance.HepiCom.GetDeviceNameAndSerialNo(ref deviceName, ref deviceSerialNo, port);
                    break;
                case DeviceTypeEnum.ComModule:
                    // The ComModule name is fixed text and only the serial comes from the report,
                    // read with index 0; success depends on that report returning HEPI_NO_ERROR.
                    deviceName = UIStrings.StartView_ComModule;
                    THEPIDeviceReport report = new THEPIDeviceReport();
                    HEPI_ErrorCodesEnum code = GlobalSettings.Instance.HepiCom.GetDeviceReport(0, ref report, deviceType);
                    if (code == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        deviceSerialNo = report.Description.DevSerialNum;
                        bSuccess = true;
                    }
                    break;
                case DeviceTypeEnum.Surveyor:
                    bSuccess = GlobalSettings.Instance.HepiCom.GetDeviceNameAndSerialNo(ref deviceName, ref deviceSerialNo, port, HEPI_SlaveEnum._HEPI_Slave1);
                    break;
                default:
                    // Unknown types succeed without any device traffic and leave deviceSerialNo as
                    // it was passed in.
                    deviceName = UIStrings.DeviceName_Unknown;
                    bSuccess = true;
                    break;
            }
            return bSuccess;
        }

        private Device GetDeviceReport(CommunicationModule port, DeviceTypeEnum deviceType)
        {
            Device newDevice = new Device();
            string deviceName = string.Empty;
            string deviceSerialNo = string.Empty;

            // Port and type are set first, so a Device is returned even when every report below
            // fails; in that case these are the only fields filled.
            newDevice.USBPort = port;
            newDevice.DeviceType = deviceType;

            // Now, if its a Sonde or ComModule, get the serial number and the device model
            if (deviceType == DeviceTypeEnum.ComModule)
            {
                THEPIDeviceReport report = new THEPIDeviceReport();
                HEPI_ErrorCodesEnum code = GlobalSettings.Instance.HepiCom.GetDeviceReport(0, ref report, deviceType);

                // A failed report leaves Name, SerialNumber, the model fields and
                // ModelAbbreviation unset.
                if (code == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    newDevice.Name = UIStrings.StartView_ComModule;
                    newDevice.SerialNumber = report.Description.DevSerialNum;
                    newDevice.FamilyID = report.Description.DevFamily;
                    newDevice.ModelID = report.Description.DevModel;
                    // Family and model select a TDevice entry, and ConfigParser turns its
                    // abbreviationStringIndex into the abbreviation text.
                    TDevice td = UIDevices.GetDevice(newDevice.FamilyID, newDevice.ModelID);
                    newDevice.ModelAbbreviation = GlobalSettings.Instance.ConfigParser.GetDeviceString(td.abbreviationStringIndex);
                }
            }
            else if (deviceType == DeviceTypeEnum.Surveyor)
            {
                // this root device is int the BITF mode.
                GlobalSettings.Instance.SondeInBootloaderMode = GlobalSettings.Instance.HepiCom.DeviceInBootloaderMode(port, deviceType);
                THEPIDeviceReport report = new THEPIDeviceReport();
                HEPI_ErrorCodesEnum code = GlobalSettings.Instance.HepiCom.GetDeviceReport(0, ref report, deviceType);
                if (code == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    // In bootloader mode the && short-circuits, so GetDeviceInfo is not called.
                    // The name then falls back to StartView_Surveyor, as it also does when the
                    // name query fails.
                    if (!GlobalSettings.Instance.SondeInBootloaderMode && GetDeviceInfo(port, deviceType, ref deviceName, ref deviceSerialNo))
                    {
                        newDevice.Name = deviceName;
                    }
                    else
                    {
                        newDevice.Name = UIStrings.StartView_Surveyor;
                    }
                    // The serial comes from the report in both cases; the serial returned by
                    // GetDeviceInfo is not used for Surveyors.
                    newDevice.SerialNumber = report.Description.DevSerialNum;
                    newDevice.FamilyID = report.Description.DevFamily;
                    newDevice.ModelID = report.Description.DevModel;
                    TDevice td = UIDevices.GetDevice(newDevice.FamilyID, newDevice.ModelID);
                    newDevice.ModelAbbreviation = GlobalSettings.Instance.ConfigParser.GetDeviceString(td.abbreviationStringIndex);
                    // Surveyors get an empty component list; components are built only for Sondes
                    // outside bootloader mode.
                    newDevice.Components = new List<Component>();
                }
            }
            else if (deviceType == DeviceTypeEnum.Sonde)
		    {
                // The bootloader result is written to the shared SondeInBootloaderMode setting, so
                // each Surveyor or Sonde probed overwrites it and the last one probed sets its
                // value.
                GlobalSettings.Instance.SondeInBootloaderMode = GlobalSettings.Instance.HepiCom.DeviceInBootloaderMode(port, deviceType);
                THEPIDeviceReport report = new THEPIDeviceReport();
                HEPI_ErrorCodesEnum code = GlobalSettings.Instance.HepiCom.GetDeviceReport(0, ref report, deviceType);
                if (code == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    newDevice.SerialNumber = report.Description.DevSerialNum;
                    newDevice.FamilyID = report.Description.DevFamily;
                    newDevice.ModelID = report.Description.DevModel;
                    // In bootloader mode the name becomes the Device_Firmware_Needed text
                    // formatted with the model's name string, and no further queries are made.
                    if (GlobalSettings.Instance.SondeInBootloaderMode)
                    {
                        TDevice td = UIDevices.GetDevice(report.Description.DevFamily, report.Description.DevModel);
                        string needsUpdate = GlobalSettings.Instance.ConfigParser.GetDeviceString(td.nameStringIndex);
                        newDevice.Name = String.Format(UIStrings.Device_Firmware_Needed, needsUpdate);
                        newDevice.Components = new List<Component>();                        
                    }
                    else
                    {
                        // If the name query succeeds, its serial replaces the one just taken from
                        // the report.
                        if (GetDeviceInfo(port, deviceType, ref deviceName, ref deviceSerialNo))
                        {
                            newDevice.Name = deviceName;
                            newDevice.SerialNumber = deviceSerialNo;
                        }

                        // Load the entire regions into the report
                        code = GlobalSettings.Instance.HepiCom.LoadDeviceReport(port, deviceType);
                        // If loading the full report fails, Components is left unset, while the
                        // name and serial stay filled.
                        if (code == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                        {
                            newDevice.Components = new List<Component>();

                            // Sub-devices are read from index 1 up to NumOfDevices - 1, so the
                            // entry at index 0 adds no components. GetHEPISystem(port) is fetched
                            // again on each access.
                            for (byte device = 1; device < GlobalSettings.Instance.HepiCom.GetHEPISystem(port).Devices.NumOfDevices; device++)
                            {
                                TDevice td = UIDevices.GetDevice(GlobalSettings.Instance.HepiCom.GetHEPISystem(port).Devices.SMDevice[device].DevInfoSys.DevFamily,
                                    GlobalSettings.Instance.HepiCom.GetHEPISystem(port).Devices.SMDevice[device].DevInfoSys.DevModel);

                                // Each component of each sub-device becomes one entry tagged with
                                // both indices. For example, NumOfDevices 3, with two components
                                // on device 1 and one on device 2, gives entries (1,0), (1,1) and
                                // (2,0).
                                for (byte component = 0; component < td.noOfComponents; component++)
                                {
                                    Component temp = new Component();
                                    temp.Name = GlobalSettings.Instance.ConfigParser.GetDeviceString(td.components[component].nameStringIndex);
                                    temp.ComponentIndex = component;
                                    temp.DeviceIndex = device;
                                    newDevice.Components.Add(temp);
                                }
                            }
                        }
                    }
                }
		    }
            return newDevice;
        }
    }
}
