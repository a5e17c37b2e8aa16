/*
 * Wraps the HEPI command set for USB-attached com modules, sondes and surveyors. Each public
 * method builds one command object, fills its fields, runs it with ExecuteCommand on either an
 * explicit port or _currentDevice, and turns the reply into a return value or ref outputs. Most
 * calls then pass the command to CheckForErrorsThrows, which raises typed exceptions for comm,
 * parse and response-status errors and keeps the consecutive error count in GlobalSettings,
 * returning the UI to the start screen after repeated failures. Per-port state lives in hashtables
 * keyed by the USB device path: the cached TSMSystem, the time of the last successful exchange, a
 * cached device type and a clock offset. Most commands take their slave address from
 * GetDeviceAddress, so the connected device type in GlobalSettings decides which device a call
 * reaches.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using Garlavia.Sollerix.Zenrator.Client.Model;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Collections;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using MadWizard.WinUSBNet;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Startup;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Each instance keeps its own per-port tables and current module, but the calibration re-entry
    /// flag below is static and shared by every instance in the process.
    /// </summary>
    public class HEPICom
    {
        #region Member Variables

        //Transfer timeout in milliseconds
        const int USB_TRANSFER_TIMEOUT = 6000;
        /// <summary>
        /// Threshold for consecutive failures: while GlobalSettings.Instance.ErrorCount is 3 or
        /// less an error increments it, and once it is above 3 the next comm, parse or response
        /// error calls ReturnToStartScreen instead of counting further.
        /// </summary>
        private const int _restartErrorCount = 3;
        
        /// <summary>
        /// Taken from GlobalSettings in the constructor; every command trace, error dump and debug
        /// line in this class goes to this logger.
        /// </summary>
        private log4net.ILog _logger;

        /// <summary>
        /// Target of every command that is not given an explicit port. The USBPort property reads
        /// and writes this same field, so assigning USBPort changes where later commands go.
        /// </summary>
        CommunicationModule _currentDevice;

        // HashTable to keep track of system info from each port
        Hashtable _sysTable;
        /// <summary>
        /// Maps a device path to the DateTime of the last successful exchange.
        /// CanCommunicateWithDevice trusts an entry younger than 3 seconds instead of pinging, and
        /// most successful commands below refresh the entry for USBPort's path.
        /// </summary>
        Hashtable _lastDeviceCommunicationTable;
        /// <summary>
        /// Maps a device path to a clock offset in seconds; in this class it is only written, by
        /// SetSystemDateTime.
        /// </summary>
        Hashtable _sondeClockOffsetToPCTime;
        
        /// <summary>
        /// Modules built from USB enumeration. GetAttachedDevices adds new paths and disposes and
        /// removes vanished ones; ResetUSBDevice replaces the whole list.
        /// </summary>
        private List<CommunicationModule> _allAttachedDevices = new List<CommunicationModule>();
        /// <summary>
        /// Maps a device path to a cached DeviceTypeEnum. DeviceInBootloaderMode is the only writer
        /// and CanCommunicateWithDevice the only reader.
        /// </summary>
        private Hashtable _deviceTypeTable;
        //Not sure if there are multiple threads calling from UI. The call to sonde is so long that it will be interupted if another artifact thread calls this
        private static bool _GettingCalibrationLogInfo=false;

        #endregion Member Variables

        /// <summary>
        /// Creates the four empty per-port tables and takes the command logger; no USB enumeration
        /// happens here.
        /// </summary>
        public HEPICom()
        {
            _sysTable = new Hashtable();
            _lastDeviceCommunicationTable = new Hashtable();
            _sondeClockOffsetToPCTime = new Hashtable();
            _deviceTypeTable = new Hashtable();
            _logger = GlobalSettings.Instance.HEPICmdLogger;
            // The field initializer has just created an empty list and GetAttachedDevices is not
            // called, so this only picks a device when the list already holds one; otherwise
            // _currentDevice stays null until USBPort is assigned.
            if (AllAttachedDevices.Count > 0)
            {
                this._currentDevice = AllAttachedDevices[0];
            }
        }


        #region Helper Methods

        /// <summary>
        /// Reads the module stored on the globally selected device, or null when GlobalSettings has
        /// no current device.
        /// </summary>
        private CommunicationModule CurrentCommunicationModule()
        {
            if (!GlobalSettings.Instance.IsCurrentDevice)
            {
                return null;
            }
            return GlobalSettings.Instance.CurrentDevice.USBPort;
        }

        /// <summary>
        /// Writes the module onto the globally selected device; with no current device the call
        /// does nothing.
        /// </summary>
        private void SetCommunicationModule(CommunicationModule mod)
        {
            if (!GlobalSettings.Instance.IsCurrentDevice)
            {
                return;
            }
            GlobalSettings.Instance.CurrentDevice.USBPort = mod;
        }

        /// <summary>
        /// Looks up the cached system by the port's device path, the same key that AddToSysTable
        /// and GetAttachedDevices register and LoadDeviceReport overwrites.
        /// </summary>
        public TSMSystem GetHEPISystem(CommunicationModule port)
        {
            return (TSMSystem)_sysTable[port.Descriptor.PathName];
        }

        

        /// <summary>
        /// Setting this redirects every later command that uses _currentDevice; it does not touch
        /// the global current device.
        /// </summary>
        public CommunicationModule USBPort { get { return _currentDevice; } set { _currentDevice = value; } }
        public List<CommunicationModule> AllAttachedDevices { get { return _allAttachedDevices; } set { _allAttachedDevices = value; } }

        /// <summary>
        /// Registers a path in both the system cache and the last-communication table. Existing
        /// entries are kept, so calling it twice for one path leaves the first TSMSystem and
        /// timestamp in place.
        /// </summary>
        public void AddToSysTable(string devicePath)
        {
            if (!_sysTable.ContainsKey(devicePath))
            {
                _sysTable.Add(devicePath, new TSMSystem());
            }
            if (!_lastDeviceCommunicationTable.ContainsKey(devicePath))
            {
                _lastDeviceCommunicationTable.Add(devicePath, DateTime.Now);
            }
        }

        /// <summary>
        /// Re-enumerates USB devices on every read and syncs the list in place before returning it,
        /// so each access costs a device scan and may dispose modules that callers still hold.
        /// </summary>
        public List<CommunicationModule> GetAttachedDevices
        {
            get
            {
                if (_allAttachedDevices == null)
                {
                    _allAttachedDevices = new List<CommunicationModule>();
                }

                List<USBDeviceInfo> diList = new List<USBDeviceInfo>();
                // The guid field selects which USB device interface GetDevices lists; each listed
                // device is collected for the detach check below.
                foreach (USBDeviceInfo info in USBDevice.GetDevices(guid))
                {
                    diList.Add(info);
                    if (!AlreadyFoundDevice(info))
                    {
                        // A newly seen path gets a module with the 6000 ms pipe timeout plus cache
                        // entries; its last-communication time starts at now, so
                        // CanCommunicateWithDevice can trust it for 3 seconds without pinging.
                        CommunicationModule rssd = new CommunicationModule(info);
                        rssd.PipeTransferTimeout = USB_TRANSFER_TIMEOUT;
                        _allAttachedDevices.Add(rssd);
                        if (!_sysTable.ContainsKey(rssd.Descriptor.PathName))
                        {
                            _sysTable.Add(rssd.Descriptor.PathName, new TSMSystem());
                        }
                        if (!_lastDeviceCommunicationTable.ContainsKey(rssd.Descriptor.PathName))
                        {
                            _lastDeviceCommunicationTable.Add(rssd.Descriptor.PathName, DateTime.Now);
                        }
                    }
                }
                // Walks backwards so RemoveAt does not shift entries that are still to be checked;
                // a module whose path no longer appears in this scan is disposed before removal.
                for (int i = _allAttachedDevices.Count - 1; i >= 0; i--)
                {
                    if (!StillAttached(_allAttachedDevices[i], diList))
                    {
                        _allAttachedDevices[i].Dispose();
                        _allAttachedDevices.RemoveAt(i);
                    }
                }
                return _allAttachedDevices;
            }
        }

        /// <summary>
        /// Path comparison is case-insensitive via ToUpper on both sides, matching
        /// AlreadyFoundDevice, so the same device reported with a different letter case is not
        /// treated as new or as gone.
        /// </summary>
        private bool StillAttached(CommunicationModule CommunicationModule, List<USBDeviceInfo> diList)
        {
            foreach (USBDeviceInfo info in diList)
            {
                if (info.DevicePath.ToUpper() == CommunicationModule.Descriptor.PathName.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }

        private bool AlreadyFoundDevice(USBDeviceInfo devInfo)
        {
            foreach (CommunicationModule m in _allAttachedDevices)
            {
                if (m.Descriptor.PathName.ToUpper() == devInfo.DevicePath.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Device interface GUID passed to USBDevice.GetDevices here and in ResetUSBDevice; both
        /// scans must use the same value to see the same devices.
        /// </summary>
        Guid guid = new Guid("5CDFC80A-76BC-43d8-AB80-F29665B1C787");

        /// <summary>
        /// Check for and report USB and communications errors encountered since last check.
        /// </summary>
        /// <param name="cmd"> HEPI command object with info from last communications link execution. </param>
        private bool CheckForCommErrors(HEPICommand cmd,bool popup=true)
        {
            // A comm error always counts toward the restart threshold, even when popup is false
            // and the caller handles or ignores the result.
            if (cmd.CommError)
            {
                string title = ConfigFile.UIStrings.Communication_Error;
                // With the threshold at 3 and the count starting at 0, four consecutive errors
                // raise the count to 4; the fifth sees 4 > 3 and returns to the start screen
                // instead of incrementing.
                if (GlobalSettings.Instance.ErrorCount > _restartErrorCount)
                {
                    ReturnToStartScreen();
                }
                else
                {
                    GlobalSettings.Instance.ErrorCount++;
                }

                if (popup)
                {
                    ShowErrorPopup(title, cmd.CommErrorDescription);
                }
            }
            // Returns the flag itself so callers can stop processing; the count is never reset
            // here, only by the CheckForErrors variants after a full success.
            return cmd.CommError;
        }

        /// <summary>
        /// Check for and report HEPI Command Parse errors encountered since last check.
        /// </summary>
        /// <param name="cmd"> HEPI command object with info from last communications link execution. </param>
        private bool CheckForParseErrors(HEPICommand cmd,bool popup=true)
        {
            // Same counting and popup rules as CheckForCommErrors, applied to the command's parse
            // error flag and description.
            if (cmd.ParseError)
            {
                string title = ConfigFile.UIStrings.Response_Parse_Error;

                if (GlobalSettings.Instance.ErrorCount > _restartErrorCount)
                {
                    ReturnToStartScreen();
                }
                else
                {
                    GlobalSettings.Instance.ErrorCount++;
                }

                if (popup)
                {
                    ShowErrorPopup(title, cmd.ParseErrorDescription);
                }
            }
            return cmd.ParseError;
        }

        /// <summary>
        /// Shows an error popup on the main window's thread. It is a method of its own, not
        /// inlined, so that the checks above compile without WPF (the tests run them under Mono).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ShowErrorPopup(string title, string message)
        {
            // Dispatcher.Invoke is synchronous, so the worker thread that ran the command waits
            // until the delegate has finished on the main window's thread.
            GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new Action(() => MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Error, title, message)));
        }

        /// <summary>
        /// Resets the error count and restarts only when the current workspace is not already the
        /// startup view; on the start screen the count stays where it is.
        /// </summary>
        private void ReturnToStartScreen()
        {
            if (GlobalSettings.Instance.MasterViewModel.Workspace.GetType() != typeof(StartupViewModel))
            {
                GlobalSettings.Instance.ErrorCount = 0;
                GlobalSettings.Instance.MasterViewModel.RestartFromStartScreen();
            }
        }

        //Sometimes we can handle these exceptions in the model. If this is the case, 
        //set popup to false but catch and handle the exception in the model
        private void CheckForResponseErrors(HEPICommand cmd, string devName, bool popup=true)
        {
            // Logs the command number, the status and hex dumps of the sent and received bytes
            // before choosing between the busy path and the error path.
            if (cmd.ResponseStatusError)
            {
                _logger.ErrorFormat("Response error. cmd#: {0:X}\n status: {1:X}\n(cmd){2}\n(resp){3}", cmd.Command, cmd.ResponseStatus, BitConverter.ToString(cmd.CommandStream()), BitConverter.ToString(cmd.Response));
                // Status 18 neither counts an error, shows a popup nor throws; it only switches
                // the master view to the start screen when a device is connected, so the caller
                // continues as if the command had passed.
                if (cmd.ResponseStatus == 18) // too busy
                {
                    if (GlobalSettings.Instance.IsConnectedToDevice)
                    {
                        GlobalSettings.Instance.MainWindow.Dispatcher.Invoke(new Action(() =>
                        {

                            GlobalSettings.Instance.MasterViewModel.ShowStartScreen();
                        }), null);
                    }
                }
                else
                {
                    string title = ConfigFile.UIStrings.Response_Status_Error;
                    string errorDescription = ConfigFile.UIStrings.GetResponseStatusString(cmd.ResponseStatus);
                    // Without a caller-supplied name the description is prefixed with the current
                    // device's family name, giving text like "pH: <status text>"; with no name
                    // available the bare status text is used.
                    if (devName == null && GlobalSettings.Instance.IsCurrentDevice)
                    {
                        devName = GlobalSettings.Instance.CurrentDevice.FamilyName;
                    }
                    if (devName != null)
                    {
                        errorDescription = devName + ": " + errorDescription;
                    }
                    if (GlobalSettings.Instance.ErrorCount > _restartErrorCount)
                    {
                        ReturnToStartScreen();
                    }
                    else
                    {
                        GlobalSettings.Instance.ErrorCount++;
                    }

                    // With popup the user sees the text and the method returns normally; without
                    // popup the text and the raw status travel in a ResponseStatusException for
                    // the caller to handle.
                    if (popup)
                    {
                        ShowErrorPopup(title, errorDescription);
                    }
                    else
                    {
                        throw new ResponseStatusException(errorDescription, cmd.ResponseStatus);
                    }
                }
            }
        }
        
        /// <summary>
        /// Popup-based check. Comm and parse errors return early without resetting the count; a
        /// response-status error shows a popup and returns normally, so the count is reset to 0
        /// here even after such an error.
        /// </summary>
        [Obsolete("use CheckForErrorsThrows")]
        private void CheckForErrors(HEPICommand cmd, string devName = null)
        {
            if (CheckForCommErrors(cmd, true))
            {
                return;
            }

            if (CheckForParseErrors(cmd))
            {
                return;
            }
            // response statuses: 19 no change 20 bad length
            CheckForResponseErrors(cmd, devName, true);
            //Command has been sucessful. Reset the consecutive error count
            GlobalSettings.Instance.ErrorCount = 0;
            
        }

        /// <summary>
        /// Runs the checks in a fixed order, comm then parse then response status, and throws on
        /// the first failure; the error count is reset only when all three pass, so any command
        /// that gets here without an exception ends a failure streak.
        /// </summary>
        private void CheckForErrorsThrows(HEPICommand cmd, string devName = null)
        {
            if (CheckForCommErrors(cmd, false))
            {
                // The full command and response bytes are logged before throwing, because the
                // exception itself carries only the description.
                _logger.ErrorFormat("Throwing Comm exception. cmd#: {0:X}\n msg: {1}\n(cmd){2}\n(resp){3}", cmd.Command, cmd.CommErrorDescription, BitConverter.ToString(cmd.CommandStream()), BitConverter.ToString(cmd.Response));
                throw new CommErrorException(cmd.CommErrorDescription);
            }

            if (CheckForParseErrors(cmd,false))
            {
                _logger.ErrorFormat("Throwing Parse exception. cmd#: {0:X}\n msg: {1}\n(cmd){2}\n(resp){3}", cmd.Command, cmd.ParseErrorDescription, BitConverter.ToString(cmd.CommandStream()), BitConverter.ToString(cmd.Response));
                throw new ParseErrorException(cmd.ParseErrorDescription);
            }
            // response statuses: 19 no change 20 bad length
            CheckForResponseErrors(cmd, devName, false);
            //Command has been sucessful. Reset the consecutive error count 
            GlobalSettings.Instance.ErrorCount = 0;
            
            
        }

        /// <summary>
        /// Identifies what is on the port. It returns the ping status and writes the detected type
        /// to deviceType, which is reset to Unknown first.
        /// </summary>
        public HEPI_ErrorCodesEnum PingDevice(CommunicationModule port, ref DeviceTypeEnum deviceType)
        {
            HEPI_ErrorCodesEnum st = (HEPI_ErrorCodesEnum)0x7fff;
            deviceType = DeviceTypeEnum.Unknown;
            // When communication is minimized no ping is sent and the initial status 0x7fff is
            // returned with deviceType left as Unknown.
            if (!GlobalSettings.Instance.MinimizeCommunicationToDevice)
            {
                // A broadcast ping is tried first; if it fails, after a 500 ms pause a direct com
                // module ping is tried, and that call throws on comm, parse or response errors
                // instead of returning a status.
                st = BroadCastPing(port, ref deviceType, 0);
                if (st != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    int delay = 500;
                    Thread.Sleep(delay);
                    st = PingComModule(port);
                    if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        deviceType = DeviceTypeEnum.ComModule;
                    }
                }
                // A com module that answers normally, not in bootloader mode, may have a sonde
                // behind it, so the sonde address is probed next; the com module's successful
                // status is what gets returned either way.
                if ((st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && (deviceType == DeviceTypeEnum.ComModule) && !DeviceInBootloaderMode(port, deviceType, 0))
                {
                    DateTime now = DateTime.Now;
                    bool bFound = false;
                    // Polls the sonde address until one ping succeeds or 2000 ms have passed since
                    // the loop started; the flag turns true only on timeout, and success leaves
                    // through the break with deviceType set to Sonde.
                    while (!bFound)
                    {
                        HEPI_ErrorCodesEnum temp_st = PingSonde(port);
                        if (temp_st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                        {
                            deviceType = DeviceTypeEnum.Sonde;
                            break;
                        }
                        bFound = DateTime.Now.Subtract(now).TotalMilliseconds >= 2000;
                    }
                }
            }
            return st;
        }

        /// <summary>
        /// Sends a ping to the broadcast address and infers the device type from the slave address
        /// in the reply: the host address means a com module, the external-device address a
        /// surveyor, anything else Unknown.
        /// </summary>
        public HEPI_ErrorCodesEnum BroadCastPing(CommunicationModule port, ref DeviceTypeEnum deviceType,  int numRetries = 0)
        {
            HEPI_ErrorCodesEnum st = (HEPI_ErrorCodesEnum)0x7fff;
            deviceType = DeviceTypeEnum.Unknown;
            SystemPingCommand cmd = new SystemPingCommand(HEPI_SlaveEnum.CMD_BROADCAST_ADDR);
            // A null port falls back to the current module; with both null the call throws a
            // NullReferenceException.
            if (port != null)
            {
                st = port.ExecuteCommand(cmd, numRetries);
            }
            else
            {
                st = _currentDevice.ExecuteCommand(cmd, numRetries);
            }
            // Errors are checked without popups and the results are ignored here; the checks still
            // count toward the restart threshold and the decision below relies on st and the
            // response status.
            CheckForCommErrors(cmd,false);
            CheckForParseErrors(cmd,false);
            // The type is mapped only when both the transfer and the response status are OK. If
            // the transfer succeeds but the status is not OK, st stays as ExecuteCommand returned
            // it and deviceType stays Unknown.
            if ((st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && (cmd.ResponseStatus == (byte)Common.HepiDataTypes.HEPI_ResponseStatus.OK))
            {
                switch (cmd.RxSlaveAddress)
                {
                    case HEPI_SlaveEnum.CMD_HOST_ADDR:
                        deviceType = DeviceTypeEnum.ComModule;
                        break;
                    case HEPI_SlaveEnum.CMD_DEVICE2EXTERNDEVICE_ADDR:
                        deviceType = DeviceTypeEnum.Surveyor;
                        break;
                    default:
                        deviceType = DeviceTypeEnum.Unknown;
                        break;
                }
                st = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            }
            return st;
        }

        /// <summary>
        /// Pings the sonde address once with no retries by default. A comm or parse error returns
        /// the ExecuteCommand status unchanged; otherwise an OK response status turns the result
        /// into HEPI_NO_ERROR.
        /// </summary>
        public HEPI_ErrorCodesEnum PingSonde(CommunicationModule port, int numRetries = 0)
        {
            HEPI_ErrorCodesEnum st = (HEPI_ErrorCodesEnum)0x7fff;
            SystemPingCommand cmd = new SystemPingCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            if (port != null)
            {
                st = port.ExecuteCommand(cmd, numRetries);
            }
            else
            {
                st = _currentDevice.ExecuteCommand(cmd, numRetries);
            }
            if (CheckForCommErrors(cmd, false))
            {
                return st;
            }

            if (CheckForParseErrors(cmd, false))
            {
                return st;
            }
            if (cmd.ResponseStatus == (byte)Common.HepiDataTypes.HEPI_ResponseStatus.OK)
            {
                st = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            }
            return st;
        }

        /// <summary>
        /// Surveyor ping that also checks who answered: a successful transfer whose reply comes
        /// from any other slave address is reported as 0x7fff.
        /// </summary>
        public HEPI_ErrorCodesEnum PingSurveyor(CommunicationModule port)
        {
            HEPI_ErrorCodesEnum st;
            SystemPingCommand cmd = new SystemPingCommand(HEPI_SlaveEnum.CMD_DEVICE2EXTERNDEVICE_ADDR);
            int numRetries = 0;
            if (port != null)
            {
                st = port.ExecuteCommand(cmd, numRetries);
            }
            else
            {
                st = _currentDevice.ExecuteCommand(cmd, numRetries);
            }
            if (CheckForCommErrors(cmd, false))
            {
                return st;
            }
            if (CheckForParseErrors(cmd, false))
            {
                return st;
            }
            if ((st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && (cmd.RxSlaveAddress != HEPI_SlaveEnum.CMD_DEVICE2EXTERNDEVICE_ADDR))
            {
                st = (HEPI_ErrorCodesEnum)0x7fff;
            }
            return st;
        }

        /// <summary>
        /// Com module ping that accepts only a reply from the host address. Unlike the other pings
        /// it uses CheckForErrorsThrows, so failures surface as exceptions and a success resets the
        /// error count.
        /// </summary>
        public HEPI_ErrorCodesEnum PingComModule(CommunicationModule port)
        {
            HEPI_ErrorCodesEnum st;
            SystemPingCommand cmd = new SystemPingCommand(HEPI_SlaveEnum.CMD_HOST_ADDR);
            int numRetries = 0;
            if (port != null)
            {
                st = port.ExecuteCommand(cmd, numRetries);
            }
            else
            {
                st = _currentDevice.ExecuteCommand(cmd, numRetries);
            }
            CheckForErrorsThrows(cmd);

            if ((st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && (cmd.RxSlaveAddress != HEPI_SlaveEnum.CMD_HOST_ADDR))
            {
                st = (HEPI_ErrorCodesEnum)0x7fff;
            }
            return st;

        }

        public bool DeviceInBootloaderMode(CommunicationModule port, DeviceTypeEnum deviceType, byte deviceAddress = 0)
        {
            bool bootloaderMode = false;
            // USBPort is swapped to the probed port for the duration of the command and then
            // restored. Both the command and the cache updates act on _currentDevice and USBPort.
            // It is restored however the probe ends, also when a check below throws.
            var origUsbPort = USBPort;
            USBPort = port;
            try
            {
                // The probe sends a bootloader firmware attributes request with a fixed 1024-byte
                // file size and reads only whether the status comes back OK.
                var cmd = new DeviceBootloaderFirmwareAttributesCommand(GetDeviceAddress(deviceType));
                cmd.DeviceAddress = deviceAddress;
                cmd.FileSizeInBytes = 1024;

                _logger.DebugFormat("Doing a device bootloader firmware attributes command (Device Address = {0}, File Size = {1}) (0xF1)", cmd.DeviceAddress, cmd.FileSizeInBytes);
                // Runs with 2 retries on _currentDevice, which at this point is the probed port
                // because of the swap above.
                HEPI_ErrorCodesEnum retVal = _currentDevice.ExecuteCommand(cmd, 2);
                _logger.DebugFormat("Firmware attributes result = {0}, response status = {1}  (PageSize = {2})", retVal, cmd.ResponseStatus, cmd.ProgramFlashPageSize);

                if (CheckForCommErrors(cmd, false))
                {
                    throw new CommErrorException("Error checking if device is in bootloader mode");
                }

                if (CheckForParseErrors(cmd, false))
                {
                    throw new ParseErrorException("Error checking if device is in bootloader mode");
                }

                // Both tables are updated only after a successful transfer; an OK status means
                // bootloader mode, any other status means a normal com module, and either way the
                // port is recorded as a com module.
                if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    //HEPI_ResponseStatus.OK is Zero
                    bootloaderMode = (cmd.ResponseStatus == (byte)Common.HepiDataTypes.HEPI_ResponseStatus.OK);
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                    // since this was a bootloader only command it has to be a com module
                    _deviceTypeTable[USBPort.Descriptor.PathName] = DeviceTypeEnum.ComModule;
                }
            }
            finally
            {
                USBPort = origUsbPort;
            }
            return bootloaderMode;
        }

        /// <summary>
        /// Answers whether the port responds, using the cached last-exchange time when possible.
        /// Any exception, including a null port or a throwing ping, is logged, shown in a popup and
        /// reported as false.
        /// </summary>
        public bool CanCommunicateWithDevice(CommunicationModule port, ref DeviceTypeEnum deviceType, bool ignoreCache = false)
        {
            bool communicating = false;
            try
            {
                if ((_lastDeviceCommunicationTable != null) && (_lastDeviceCommunicationTable.ContainsKey(port.Descriptor.PathName)))
                {
                    // check actual communications if not too recent
                    bool doActualCheck = ignoreCache;
                    if (!doActualCheck)
                    {
                        // Example: a port last heard from 1.2 seconds ago counts as communicating
                        // with no ping; at 3.0 seconds or later a real ping is made.
                        if ((DateTime.Now - (DateTime)_lastDeviceCommunicationTable[port.Descriptor.PathName]).TotalSeconds < 3)
                        {
                            communicating = true;
                            // The cached type is used only when DeviceInBootloaderMode has
                            // recorded one for this path; otherwise deviceType keeps the value the
                            // caller passed in.
                            if (_deviceTypeTable[port.Descriptor.PathName] != null)
                            {
                                deviceType = (DeviceTypeEnum)_deviceTypeTable[port.Descriptor.PathName];
                                // A com module that is the link to a connected sonde is
                                // reported as the Sonde, because the cached type only records
                                // the com module.
                                if ((deviceType == DeviceTypeEnum.ComModule) && (GlobalSettings.Instance.IsConnectedToDevice) && GlobalSettings.Instance.IsCurrentDevice && (GlobalSettings.Instance.CurrentDevice.DeviceType == DeviceTypeEnum.Sonde))
                                {
                                    deviceType = DeviceTypeEnum.Sonde;
                                }
                            }
                        }
                        else // time to check actual communications
                        {
                            doActualCheck = true;
                        }
                    }
                    // A real check either was requested through ignoreCache or was forced by a
                    // stale timestamp; the result comes from PingDevice, which also rewrites
                    // deviceType.
                    if (doActualCheck)
                    {
                        HEPI_ErrorCodesEnum errorCode = PingDevice(port, ref deviceType);
                        communicating = (errorCode == HEPI_ErrorCodesEnum.HEPI_NO_ERROR);
                    }
                }
                else
                {
                    // A path with no timestamp entry has never been registered here, so it is
                    // always pinged.
                    HEPI_ErrorCodesEnum errorCode = PingDevice(port, ref deviceType);
                    if (errorCode == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        communicating = true;
                    }
                    else
                    {
                        communicating = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CanCommunicateWithDevice Error: Communication failure with USB Device", ex);
                MainWindowViewModel.ShowBlockingPopupMessage(40000, ExceptionTypes.Error, "Communication failure with USB Device");
            }
            return communicating;
        }



        /// <summary>
        /// Sends a stay-awake command to the sonde address with a time of 0 and 2 retries; errors
        /// come back as exceptions from CheckForErrorsThrows.
        /// </summary>
        public HEPI_ErrorCodesEnum StayAwake()
        {
            _logger.Debug("StayAwake");
            HEPI_ErrorCodesEnum retVal;
            SystemStayAwakeCommand cmd = new SystemStayAwakeCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.StayAwakeTime = 0;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            return retVal;
        }


        /// <summary>
        /// Same stay-awake command with the caller's time in seconds.
        /// </summary>
        public HEPI_ErrorCodesEnum StayAwake(ushort seconds)
        {
            _logger.DebugFormat("StayAwake: Seconds: {0}", seconds);
            HEPI_ErrorCodesEnum retVal;
            SystemStayAwakeCommand cmd = new SystemStayAwakeCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.StayAwakeTime = seconds;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            return retVal;
        }

        /// <summary>
        /// Fetches the full system report and stores the parsed TSMSystem under the port's path, or
        /// the current module's path when port is null.
        /// </summary>
        public HEPI_ErrorCodesEnum LoadDeviceReport(CommunicationModule port, DeviceTypeEnum deviceType)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            _logger.DebugFormat("LoadDeviceReport: Type: {0} ", deviceType.ToString());
            SystemDeviceReportCommand cmd = new SystemDeviceReportCommand(GetDeviceAddress(deviceType));
            if (port != null)
            {
                retVal = port.ExecuteCommand(cmd, 2);
                // The cache entry is replaced before CheckForErrorsThrows runs, so it holds
                // whatever the command parsed even when the check then throws.
                _sysTable[port.Descriptor.PathName] = cmd.System;
            }
            else
            {
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
                _sysTable[_currentDevice.Descriptor.PathName] = cmd.System;
            }
            CheckForErrorsThrows(cmd);
            return retVal;
        }


        /// <summary>
        /// Reads one device's report. The caller's devReport is handed to the command and replaced
        /// by the command's copy after the error check passes.
        /// </summary>
        public HEPI_ErrorCodesEnum GetDeviceReport(byte devAddress, ref THEPIDeviceReport devReport, DeviceTypeEnum deviceType)
        {
            _logger.DebugFormat("GetDeviceReport: Address: {0} Device Type: {1}", devAddress, deviceType.ToString());
            HEPI_ErrorCodesEnum retVal;
            DeviceReportCommand cmd = new DeviceReportCommand(GetDeviceAddress(deviceType));
            cmd.DeviceAddress = devAddress;
            cmd.DeviceReportResponse = devReport;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            devReport = cmd.DeviceReportResponse;
            // On success the first cached device of the current device's port receives the report
            // description; any failure of this cache update, such as a missing entry, is swallowed
            // so the report is still returned.
            if ((retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && GlobalSettings.Instance.IsCurrentDevice)
            {
                try
                {
                    TSMSystem sys = GetHEPISystem(GlobalSettings.Instance.CurrentDevice.USBPort);
                    if (sys.Devices.SMDevice != null)
                    {
                        sys.Devices.SMDevice[0].DevInfoDev = devReport.Description;
                    }
                }
                catch (Exception)
                {
                }
            }
            LogCommand(cmd, null);
            return retVal;
        }

        /// <summary>
        /// Asks the connected device type's address for component status with 255 in both the
        /// device address and component number fields, then copies the status and diagnostic code
        /// into devCompStat.
        /// </summary>
        public HEPI_ErrorCodesEnum GetSystemStatus(ref TMFM_DIAG_DevCompStatDiag devCompStat, CommunicationModule port)
        {
            HEPI_ErrorCodesEnum retVal;
            DeviceComponentStatusCommand cmd = new DeviceComponentStatusCommand(this.GetDeviceAddress());
            _logger.DebugFormat("GetSystemStatus: Address: {0}", this.GetDeviceAddress());
            cmd.DeviceAddress = 255;
            cmd.CompenentNumber = 255;
            if (port != null)
            {
                retVal = port.ExecuteCommand(cmd, 2);
            }
            else
            {
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
            }
            CheckForErrorsThrows(cmd);
            devCompStat.Component.CompStatus = cmd.DeviceComponentStatus;
            devCompStat.Component.DiagCode = cmd.DiagnosticCode;
            LogCommand(cmd, null);
            return retVal;
        }

        /// <summary>
        /// Queries one component at the address for deviceType and fills devCompStat with the
        /// component's address, number, status and diagnostic code; the component name labels any
        /// response-status error.
        /// </summary>
        public HEPI_ErrorCodesEnum GetSystemStatusByAddress(DeviceTypeEnum deviceType, Component component, ref TMFM_DIAG_DevCompStatDiag devCompStat)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            _logger.DebugFormat("GetSystemStatusByAddress: Type: {0} Component: {1}", deviceType.ToString(), component.Name);

            DeviceComponentStatusCommand cmd = new DeviceComponentStatusCommand(GetDeviceAddress(deviceType));
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.CompenentNumber = component.ComponentNumber;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            devCompStat.Device.DevInfoSys.DevAddress = component.DeviceAddress;
            devCompStat.Component.ComponentNumInDevice = component.ComponentNumber;
            devCompStat.Component.CompStatus = cmd.DeviceComponentStatus;
            devCompStat.Component.DiagCode = cmd.DiagnosticCode;
            LogCommand(cmd, null);
            return retVal;
        }

        /// <summary>
        /// Reads the address from the cached system of USBPort; an index past the cached device
        /// array throws.
        /// </summary>
        public byte GetDeviceAddressFromDeviceIndex(byte deviceIndex)
        {
            return GetHEPISystem(this.USBPort).Devices.SMDevice[(int)deviceIndex].DevInfoSys.DevAddress;
        }

        public HEPI_ErrorCodesEnum GetComponentStatus(string devName, byte devAddress, byte devIndex, byte compNum, ref TMFM_DIAG_DevCompStatDiag devCompStat)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            // Component status is queried only for a connected sonde. Any other device returns the
            // sentinel without contacting it.
            if ((_currentDevice == null) || (!GlobalSettings.Instance.IsCurrentDevice) || (GlobalSettings.Instance.CurrentDevice.DeviceType != DeviceTypeEnum.Sonde))
            {
                return retVal;
            }
            _logger.DebugFormat("GetComponentStatus: Name: {0} Address: {1} Index: {2} CompNum: {3}", devName, devAddress, devIndex, compNum);
            DeviceComponentStatusCommand cmd = new DeviceComponentStatusCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = devAddress;
            cmd.CompenentNumber = compNum;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, devName);
            TSMDevices devs = GetHEPISystem(this.USBPort).Devices;
            // The status is always requested, but devCompStat is filled only when devIndex lies
            // within the cached device array; otherwise the struct comes back unchanged while the
            // command's status is still returned.
            if ((devs.SMDevice != null) && (devIndex < devs.SMDevice.Length))
            {
                devCompStat.Device.DevInfoSys = devs.SMDevice[devIndex].DevInfoSys;
                devCompStat.Component.ComponentNumInDevice = compNum;
                devCompStat.Component.CompStatus = cmd.DeviceComponentStatus;
                devCompStat.Component.DiagCode = cmd.DiagnosticCode;
            }
            return retVal;
        }

        /// <summary>
        /// Maps the raw status byte: 0 is Good, 1 to 31 are Warning, 32 and above are Alarm, so 5
        /// gives Warning and 200 gives Alarm.
        /// </summary>
        public Garlavia.Sollerix.Zenrator.Client.Model.StatusEnum ConvertCompStatusByteToEnum(byte status)
        {
            if (status >= 32)
            {
                return Garlavia.Sollerix.Zenrator.Client.Model.StatusEnum.Alarm;
            }
            if (status > 0)
            {
                return Garlavia.Sollerix.Zenrator.Client.Model.StatusEnum.Warning;
            }
            return Garlavia.Sollerix.Zenrator.Client.Model.StatusEnum.Good;
        }

        /// <summary>
        /// Uses the address of the connected device type, or the sonde address when nothing is
        /// connected.
        /// </summary>
        public bool GetDeviceNameAndSerialNo(ref string deviceName, ref string deviceSerialNo, CommunicationModule port)
        {
            return GetDeviceNameAndSerialNo(ref deviceName, ref deviceSerialNo, port, GetDeviceAddress());
        }

        public bool GetDeviceNameAndSerialNo(ref string deviceName, ref string deviceSerialNo, CommunicationModule port, HEPI_SlaveEnum deviceAddress)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            _logger.DebugFormat("GetDeviceNameAndSerialNo. Device Address: {0}", deviceAddress);
            SystemIdentificationStringReadCommand cmd = new SystemIdentificationStringReadCommand(deviceAddress);
            if (port != null)
            {
                retVal = port.ExecuteCommand(cmd, 2);
            }
            else
            {
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
            }
            CheckForErrorsThrows(cmd);
            // The ref outputs are overwritten with whatever the command parsed once the error
            // check passes, even if the return code is not HEPI_NO_ERROR.
            deviceName = cmd.SystemName;
            deviceSerialNo = cmd.SystemSerialNumber;
            _logger.DebugFormat("GetDeviceNameAndSerialNo. Result Name: {0} SN: {1}", cmd.SystemName, cmd.SystemSerialNumber);
            return (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR);
        }

        /// <summary>
        /// Writes name and serial number to the connected device's address and refreshes the port's
        /// timestamp on success.
        /// </summary>
        public HEPI_ErrorCodesEnum SetDeviceNameAndSerialNo(string deviceName, string deviceSerialNo)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            // When communication is minimized nothing is sent and 0x7fff is returned.
            if (!GlobalSettings.Instance.MinimizeCommunicationToDevice)
            {
                SystemIdentificationStringWriteCommand cmd = new SystemIdentificationStringWriteCommand(GetDeviceAddress());
                cmd.SystemName = deviceName;
                cmd.SystemSerialNumber = deviceSerialNo;
                _logger.DebugFormat("SetDeviceNameAndSerialNo (Name = {0}, Serial Number = {1}) (0x0B)", deviceName, deviceSerialNo);
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
                _logger.DebugFormat("Device name and serial number result = {0}", retVal);
                CheckForErrorsThrows(cmd);
                if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    TSMSystem sys = (TSMSystem)_sysTable[USBPort.Descriptor.PathName];
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Writes maintenance date and interval to one device address behind the sonde and
        /// refreshes the port's timestamp on success.
        /// </summary>
        public HEPI_ErrorCodesEnum SaveDateOfMaintenance(string devName, byte devAddress, DateTime maintDate, uint maintInterval)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            DeviceSetDateOfMaintenanceCommand cmd = new DeviceSetDateOfMaintenanceCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = devAddress;
            cmd.MaintenanceDate = maintDate;
            cmd.MaintenanceInterval = maintInterval;
            _logger.DebugFormat("Going to save date of maintenance (Maintenance Date = {0}, Maintenance Interval = {1}) (0x8C)", maintDate.ToString(), maintInterval);
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("Save date of maintenace result = {0}", retVal);
            CheckForErrorsThrows(cmd, devName);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the list of available parameter IDs. A connected com module has none to report, so
        /// that case returns 0x7fff without a command.
        /// </summary>
        public HEPI_ErrorCodesEnum GetAllParametersOnDevice(ref TMFM_PG_ParamIDAvailRpt paramRpt)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            if (GetDeviceAddress() == HEPI_SlaveEnum.CMD_HOST_ADDR)
            {
                return retVal;
            }
            _logger.DebugFormat("GetAllParametersOnDevice. Device Address: {0}", this.GetDeviceAddress());
            SystemParameterIDAvailabilityReportCommand cmd = new SystemParameterIDAvailabilityReportCommand(this.GetDeviceAddress());
            cmd.ParameterReport = paramRpt;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                // paramRpt is replaced only on success, so on a failed transfer the caller keeps
                // the report it passed in.
                paramRpt = cmd.ParameterReport;
            }
            return retVal;
        }

        /// <summary>
        /// Any exception from the query, including the typed comm, parse and response errors, is
        /// treated as "not present".
        /// </summary>
        public bool DoesParameterExistOnDevice(int parameterID)
        {
            TMFM_PG_ParamIDAvailRpt paramRpt = new TMFM_PG_ParamIDAvailRpt();
            try
            {
                GetAllParametersOnDevice(ref paramRpt);
            }
            catch (Exception)
            {
                return false;
            }
            // Linear scan of the first NumParams entries; the first matching ID ends the search.
            for (int i = 0; i < paramRpt.NumParams; i++)
            {
                if (paramRpt.SysParamIDAvail[i].ParamID == parameterID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the parameter ID group to the connected device's address; the group defines what
        /// the group value reports below return.
        /// </summary>
        public HEPI_ErrorCodesEnum SetupParamIDGroupOnSlave(ushort[] parameterIDs)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            _logger.DebugFormat("SetupParamIDGroupOnSlave. Device Address: {0}", this.GetDeviceAddress());
            SystemParameterIDGroupSetupCommand cmd = new SystemParameterIDGroupSetupCommand(GetDeviceAddress());
            cmd.ParameterIDList = parameterIDs;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("SetupParamIDGroupOnSlave result = {0}", retVal);
            CheckForErrorsThrows(cmd);
            return retVal;
        }

        /// <summary>
        /// Sends one parameter group to the sonde address, each item naming the parameter ID with
        /// its parent sensor's device address and component number.
        /// </summary>
        public HEPI_ErrorCodesEnum SetupParamGroupOnSonde(List<ParameterViewModel> parameters)
        {
            HEPI_ErrorCodesEnum retVal = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            _logger.DebugFormat("SetupParamGroupOnSonde. Device Address: {0}", this.GetDeviceAddress());
            int count = parameters.Count;
            // An empty parameter list sends no command and returns HEPI_NO_ERROR.
            if (count > 0)
            {
                List<ParameterItem> ParameterIDList = new List<ParameterItem>();
                for (int i = 0; i < count; i++)
                {
                    ParameterItem param = new ParameterItem(parameters[i].ID, parameters[i].ParentSensor.DeviceAddress, parameters[i].ParentSensor.ComponentNumber);
                    ParameterIDList.Add(param);
                }
                SystemDeviceParameterGroupSetupCommand cmd = new SystemDeviceParameterGroupSetupCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
                cmd.ParameterIDList = ParameterIDList;
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
                _logger.DebugFormat("SetupParamGroupOnSonde result = {0}", retVal);
                CheckForErrorsThrows(cmd);
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the values of the configured parameter group from the address for deviceType;
        /// timestamp, count and values are copied out after the error check regardless of the
        /// return code.
        /// </summary>
        public HEPI_ErrorCodesEnum GetParameterValuesFromSlave(DeviceTypeEnum deviceType, ref DateTime timeStamp, ref ushort numParams, ref THEPISysParamValRep[] paramValRep)
        {
            SystemParameterIDGroupValueReportCommand cmd = new SystemParameterIDGroupValueReportCommand(GetDeviceAddress(deviceType));
            _logger.DebugFormat("GetParameterValuesFromSlave. Device Type: {0} Device Address: {1} ", deviceType.ToString(), GetDeviceAddress(deviceType));
            HEPI_ErrorCodesEnum retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            timeStamp = cmd.TimeStamp;
            numParams = cmd.ParameterCount;
            paramValRep = cmd.ParameterValues;
            return retVal;
        }

        /// <summary>
        /// Reads the sonde-side parameter group values set up by SetupParamGroupOnSonde and copies
        /// count and value list out after the error check.
        /// </summary>
        public HEPI_ErrorCodesEnum GetParameterGroupValuesFromSonde(ref ushort numParams, ref THEPISysParamValRep[] paramValRep)
        {
            HEPI_ErrorCodesEnum retVal = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            SystemDeviceParameterGroupValueReportCommand cmd = new SystemDeviceParameterGroupValueReportCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            numParams = cmd.ParameterCount;
            paramValRep = cmd.ParameterValueList;
            return retVal;
        }

        /// <summary>
        /// Packs each input into a TValue according to its data type and sends them as one setup to
        /// a component. An empty list sends nothing and returns 0x7fff.
        /// </summary>
        public HEPI_ErrorCodesEnum DeviceSetup(string devName, byte devAddress, byte compNumber, byte setupNumber, List<InputStructureViewModel> inputList)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            _logger.DebugFormat("DeviceSetup. Device Name: {0} Device Address: {1} Comp#: {2} Setup#: {3} Input count: {4}", devName, devAddress, compNumber, setupNumber, inputList.Count);

            int limit = inputList.Count;
            if (limit > 0)
            {
                TValue[] tvals = new TValue[limit];

                for (int i = 0; i < limit; i++)
                {
                    // Integer types are converted with C# casts, which truncate toward zero, so a
                    // Value1 of 3.7 becomes 3 for SignedInt32 and −2.9 becomes −2 for SignedInt16.
                    switch (inputList[i].DataType)
                    {
                        case Model.DataType.Float:
                            tvals[i].floatVal = inputList[i].Value1;
                            break;
                        case Model.DataType.SignedInt32:
                            tvals[i].intVal = (int)inputList[i].Value1;
                            break;
                        case Model.DataType.SignedInt16:
                            tvals[i].shortVal = (short)inputList[i].Value1;
                            break;
                        case Model.DataType.UnSignedInt32:
                            tvals[i].uintVal = (uint)inputList[i].Value1;
                            break;
                        case Model.DataType.UnSignedInt16:
                            tvals[i].ushortVal = (ushort)inputList[i].Value1;
                            break;
                        case Model.DataType.EnumeratedList:
                            tvals[i].uintVal = (uint)inputList[i].EnumListValue;
                            break;
                        case Model.DataType.Time:
                            // Times are sent as total seconds from the input's local DateValue, as
                            // computed by the HEPI utility.
                            tvals[i].uintVal = HEPI.Utility.GetTotalSecondsUTCFromLocalDate(inputList[i].DateValue);
                            break;
                        case Model.DataType.ParameterID:
                            tvals[i].shortVal = (short)inputList[i].Value1; //HEPI Protocol Brain thinks this is unsigned 
                            break;
                        case Model.DataType.Char:
                            tvals[i].ushortVal = (ushort)inputList[i].Value1;
                            break;
                        // Unlisted data types fall back to sending the value as a float.
                        default:
                            tvals[i].floatVal = inputList[i].Value1;
                            break;
                    }
                }
                // The command goes to the connected device's address while the target device
                // within it is given by devAddress.
                DeviceSetupCommand cmd = new DeviceSetupCommand(GetDeviceAddress());
                cmd.devSetup.Device.DevInfoSys.DevAddress = devAddress;
                cmd.devSetup.Component.ComponentNumInDevice = compNumber;
                cmd.devSetup.Setup.SetupNum = setupNumber;
                cmd.devSetup.Setup.Inputs = tvals;
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
                CheckForErrorsThrows(cmd, devName);
            }
            return retVal;
        }


        /// <summary>
        /// Same packing and send as the overload above, for predefined inputs whose single
        /// InputValue is cast for every type; no debug line is written.
        /// </summary>
        public HEPI_ErrorCodesEnum DeviceSetup(string devName, byte devAddress, byte compNumber, byte setupNumber, List <PredefinedInputViewModel> predefinedInputList)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;

            int limit = predefinedInputList.Count;
            if (limit > 0)
            {
                TValue[] tvals = new TValue[limit];

                for (int i = 0; i < limit; i++)
                {
                    switch (predefinedInputList[i].InputDataType)
                    {
                        case Model.DataType.Float:
                            tvals[i].floatVal = (float) predefinedInputList[i].InputValue;
                            break;
                        case Model.DataType.SignedInt32:
                            tvals[i].intVal = (int)predefinedInputList[i].InputValue;
                            break;
                        case Model.DataType.SignedInt16:
                            tvals[i].shortVal = (short)predefinedInputList[i].InputValue;
                            break;
                        case Model.DataType.UnSignedInt32:
                            tvals[i].uintVal = (uint)predefinedInputList[i].InputValue;
                            break;
                        case Model.DataType.UnSignedInt16:
                            tvals[i].ushortVal = (ushort)predefinedInputList[i].InputValue;
                            break;
                        case Model.DataType.EnumeratedList:
                            tvals[i].uintVal = (uint)predefinedInputList[i].InputValue;
                            break;
                        case Model.DataType.Time:
                            // Unlike the other overload, Time is sent as a plain cast of
                            // InputValue without date conversion, so the value must already be in
                            // seconds.
                            tvals[i].uintVal = (uint)predefinedInputList[i].InputValue;
                            break;
                        case Model.DataType.ParameterID:
                            tvals[i].shortVal = (short)predefinedInputList[i].InputValue; //HEPI Protocol Brain thinks this is unsigned 
                            break;
                        case Model.DataType.Char:
                            tvals[i].ushortVal = (ushort)predefinedInputList[i].InputValue;
                            break;
                        default:
                            tvals[i].floatVal = (float)predefinedInputList[i].InputValue;
                            break;
                    }
                }
                DeviceSetupCommand cmd = new DeviceSetupCommand(GetDeviceAddress());
                cmd.devSetup.Device.DevInfoSys.DevAddress = devAddress;
                cmd.devSetup.Component.ComponentNumInDevice = compNumber;
                cmd.devSetup.Setup.SetupNum = setupNumber;
                cmd.devSetup.Setup.Inputs = tvals;
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
                CheckForErrorsThrows(cmd, devName);
            }
            return retVal;
        }


        /// <summary>
        /// Runs a service on one component behind the sonde and refreshes the port's timestamp on
        /// success.
        /// </summary>
        public HEPI_ErrorCodesEnum RunService(string devName, byte devAddress, byte compNum, ushort serviceID)
        {
            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            DeviceServiceCommand cmd = new DeviceServiceCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            // Send this serviceID to this device address
            cmd.DeviceAddress = devAddress;
            cmd.ComponentNumber = compNum;
            cmd.ServiceID = serviceID;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, devName);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Disables the device at the address for deviceType; a com module has nothing to disable
        /// and gets HEPI_NO_ERROR without a command.
        /// </summary>
        public HEPI_ErrorCodesEnum DisableSystem(DeviceTypeEnum deviceType)
        {
            HEPI_ErrorCodesEnum retVal = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            if (deviceType == DeviceTypeEnum.ComModule)
            {
                return HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            }
            SystemDeviceDisableCommand cmd = new SystemDeviceDisableCommand(GetDeviceAddress(deviceType));
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Enabling is skipped with HEPI_NO_ERROR both when communication is minimized and for a
        /// com module.
        /// </summary>
        public HEPI_ErrorCodesEnum EnableSystem(DeviceTypeEnum deviceType)
        {
            HEPI_ErrorCodesEnum retVal = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            if (!GlobalSettings.Instance.MinimizeCommunicationToDevice)
            {
                if (deviceType == DeviceTypeEnum.ComModule)
                {
                    return HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
                }
                SystemDeviceEnableCommand cmd = new SystemDeviceEnableCommand(GetDeviceAddress(deviceType));
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
                CheckForErrorsThrows(cmd);
                if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the device clock taken from a parameter group value report timestamp, falling
        /// back to the PC's current time.
        /// </summary>
        public DateTime GetSystemDateTime()
        {
            DateTime systemTime = DateTime.Now;
            // A connected com module returns the PC time without any command.
            if (GetDeviceAddress() == HEPI_SlaveEnum.CMD_HOST_ADDR)
            {
                return systemTime;
            }
            SystemParameterIDGroupValueReportCommand cmd = new SystemParameterIDGroupValueReportCommand(GetDeviceAddress());
            HEPI_ErrorCodesEnum retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            LogCommand(cmd, null);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                systemTime = cmd.TimeStamp;
            }
            return systemTime;
        }

        /// <summary>
        /// Finds the audio setup from the configuration, reads device report 0 and treats a
        /// non-zero first input of that setup as enabled. Any missing piece gives false.
        /// </summary>
        public bool IsAudioEnabled(DeviceTypeEnum deviceType)
        {
            _logger.Debug("Going to get sonde audio enabled setting (need to do a device report and find the setup that is AudioEnabled");
            
            bool returnValue = false;
            byte audioSetupNum = GetAudioSetupNum();
            if (audioSetupNum > 0)
            {
                THEPIDeviceReport devReport = new THEPIDeviceReport();
                HEPI_ErrorCodesEnum status = GetDeviceReport(0, ref devReport, deviceType);
                _logger.DebugFormat("Get system audio enabled result = {0}", status);
                if ((status == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && (devReport.ComponentState != null) && (devReport.ComponentState.Length >= 1) && (devReport.ComponentState[0].NummberOfSetups >= audioSetupNum))
                {
                    // Setup numbers are 1-based and the state array is 0-based: with audio setup
                    // number 3 the value is read from SetupStates[2].
                    ushort enabled = devReport.ComponentState[0].SetupStates[audioSetupNum - 1].Inputs[0].ushortVal;
                    _logger.DebugFormat("Audio Enabled = {0}", enabled);
                    if (enabled > 0)
                    {
                        returnValue = true;
                    }
                    else
                    {
                        returnValue = false;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Scans the configured setups of component 1 of the first cached device and returns the
        /// 1-based number of the first one with exactly one input of data type 6.
        /// </summary>
        public byte GetDateTimeSetupNum()
        {
            _logger.Debug("Going to get the Date/Time setup number");
            TSMSystem sys = this.GetHEPISystem(this.USBPort);
            try
            {
                if ((sys.Devices.SMDevice != null) && (sys.Devices.SMDevice.Length > 0))
                {
                    TSetup[] vSetups = null;
                    Settings.GlobalSettings.Instance.ConfigParser.RetSetupsOfComponent(sys.Devices.SMDevice[0].DevInfoSys.DevFamily, sys.Devices.SMDevice[0].DevInfoSys.DevModel, 1, ref vSetups);
                    if (vSetups != null)
                    {
                        byte count = 1;
                        foreach (TSetup vSetup in vSetups)
                        {
                            TSetup setup = vSetup;
                            const byte HEPI_TIME_DATA_TYPE = 6;
                            // Example: if the third configured setup is the first with a single
                            // type-6 input, count is 3 when it matches and 3 is returned.
                            if ((setup.inputDesc.noOfInputs == 1) && (setup.inputDesc.inputs[0].dataType == HEPI_TIME_DATA_TYPE))
                            {
                                _logger.DebugFormat("Date/Time setup number = {0}", count);
                                return count;
                            }
                            count++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("An exception occurred tryinig to get the date/time setup number : {0}", ex.Message);
            }

            _logger.Debug("Date/Time setup number not found. Returning 0.");
            // No match, no cached device or an exception all lead here, and the result is setup
            // number 1.
            return 1;
        }

        /// <summary>
        /// Same scan as GetDateTimeSetupNum but for a single input of data type 5, returning 0 when
        /// none matches; without a try/catch, exceptions from the lookup reach the caller.
        /// </summary>
        public byte GetAudioSetupNum()
        {
            _logger.Debug("Going to get the Audio Enabled setup number");
            TSMSystem sys = GetHEPISystem(this.USBPort);
            if ((sys.Devices.SMDevice != null) && (sys.Devices.SMDevice.Length > 0))
            {
                TSetup[] vSetups = null;
                
                Settings.GlobalSettings.Instance.ConfigParser.RetSetupsOfComponent(sys.Devices.SMDevice[0].DevInfoSys.DevFamily, sys.Devices.SMDevice[0].DevInfoSys.DevModel, 1, ref vSetups);
                if (vSetups != null)
                {
                    byte count = 1;
                    foreach (TSetup vSetup in vSetups)
                    {
                        TSetup setup = vSetup;
                        const byte HEPI_ENUM_DATA_TYPE = 5;
                        if ((setup.inputDesc.noOfInputs == 1) && (setup.inputDesc.inputs[0].dataType == HEPI_ENUM_DATA_TYPE))
                        {
                            _logger.DebugFormat("Audio Enabled setup number = {0}", count);
                            return count;
                        }
                        count++;
                    }
                }
            }
           
            _logger.Debug("Audio Enabled setup number not found. Returning 0.");
            return 0;
        }

        /// <summary>
        /// Writes the device's SondeDate to the date/time setup of component 1 at device address 0,
        /// after storing a clock offset for the port.
        /// </summary>
        public HEPI_ErrorCodesEnum SetSystemDateTime(Device device)
        {
            DateTime newTime = device.SondeDate;
            // The stored value is the difference in seconds between the sonde date converted to
            // UTC and the PC's DateTime.Now.
            _sondeClockOffsetToPCTime[USBPort.Descriptor.PathName] = (newTime.ToUniversalTime() - DateTime.Now).TotalSeconds;

            InputStructureViewModel input = new InputStructureViewModel(new TInput());
            input.DataType = Model.DataType.Time;
            input.DateValue = newTime;

            List <InputStructureViewModel> il = new List< InputStructureViewModel>();
            il.Add(input);

            _logger.Debug("Going to set the Date/Time on the Sonde");
            HEPI_ErrorCodesEnum st = DeviceSetup(device.Name, 0, 1, GetDateTimeSetupNum(), il);
            _logger.DebugFormat("Set Date/Time result = {0}", st);
            return st;
        }

        /// <summary>
        /// Writes a yes/no value, 1 or 0, to the audio setup of component 1 at device address 0.
        /// </summary>
        public HEPI_ErrorCodesEnum SetSondeAudioEnabled(ViewModel.Sonde.DeviceViewModel device, bool enabled)
        {
            _logger.DebugFormat("Going to set the Audio Enabled flag on the Sonde to {0}", enabled);
            List <InputStructureViewModel> il = new List< InputStructureViewModel>();
            TInput input = new TInput();
            ushort yesNoVal = 0;
            if (enabled)
            {
                yesNoVal = 1;
            }
            input.inputVal.ushortVal = yesNoVal;
            il.Add(new InputStructureViewModel(input));
            // If GetAudioSetupNum found no audio setup, setup number 0 is sent.
            HEPI_ErrorCodesEnum st = DeviceSetup(device.Name, 0, 1, GetAudioSetupNum(), il);
            _logger.DebugFormat("Set Audio Enabled result = {0}", st);
            return st;
        }

        /// <summary>
        /// Reads how many calibration records a component stores. While another call is in progress
        /// the static flag makes this return 0 at once without sending anything.
        /// </summary>
        public byte GetTotalCalibrationsCount(Component component)
        {
            if (!_GettingCalibrationLogInfo)
            {
                HEPI_ErrorCodesEnum st;

                try
                {
                    // The flag is set before the command, and the finally block clears it on every
                    // exit path, including an exception from the error check.
                    _GettingCalibrationLogInfo = true;
                    DeviceCalibrationLogInfoCommand cmd = new DeviceCalibrationLogInfoCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
                    cmd.DeviceAddress = component.DeviceAddress;
                    cmd.ComponentNumber = component.ComponentNumber;
                    _logger.DebugFormat("Getting number of calibration records stored on this component (DevAddress = {0}, CompNum = {1}) (0x93)", cmd.DeviceAddress, cmd.ComponentNumber);
                    st = _currentDevice.ExecuteCommand(cmd, 2);
                    _logger.DebugFormat("Calibration record count result = {0}.", st);
                    CheckForErrorsThrows(cmd, component.Name);
                    if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        _logger.DebugFormat("Number of records = {0}", cmd.NumberOfCalibrations);
                        _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                        _GettingCalibrationLogInfo = false;
                        // The count is cast to byte for the caller.
                        return (byte)cmd.NumberOfCalibrations;
                    }
                    else
                    {
                    _GettingCalibrationLogInfo = false;
                    return 0;                    
                    }
                }
                finally
                {
                    _GettingCalibrationLogInfo = false;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the newest calibration log record: the record count is used as the log number, so
        /// a component with 4 records is asked for log 4 and that record's calibration number is
        /// returned.
        /// </summary>
        public byte GetLastCalibrationNumber(Component component)
        {
            byte totalCals = this.GetTotalCalibrationsCount(component);
            if (totalCals > 0)
            {
                DeviceCalibrationLogReportCommand cmd = new DeviceCalibrationLogReportCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
                cmd.DeviceAddress = component.DeviceAddress;
                cmd.ComponentNumber = component.ComponentNumber;
                cmd.CalibrationLogNumber = totalCals;
                _logger.DebugFormat("Getting last calibration number performed (DevAddress = {0}, CompNum = {1}) (0x94)", cmd.DeviceAddress, cmd.ComponentNumber);
                HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
                _logger.DebugFormat("Get last calibration result = {0}.", st);
                CheckForErrorsThrows(cmd, component.Name);
                if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    _logger.DebugFormat("Cal Number = {0}", cmd.CalibrationNumber);
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                    return cmd.CalibrationNumber;
                }
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Reads the component's device report and returns the component state at the index given
        /// by the calibration record count, or an empty state when that index is past the array or
        /// communication is minimized.
        /// </summary>
        public THEPICompState GetLastCalibrationDeviceReport(Component component)
        {
            if (!GlobalSettings.Instance.MinimizeCommunicationToDevice)
            {
                THEPIDeviceReport compDevRep;    // device report just for the target component
                compDevRep = new THEPIDeviceReport();
                _logger.DebugFormat("Getting last calibration info (DevAddress = {0})", component.DeviceAddress);
                GetDeviceReport(component.DeviceAddress, ref compDevRep, DeviceTypeEnum.Sonde);
                // Because GetTotalCalibrationsCount returns 0 while another count is in progress,
                // the first component state is chosen in that case.
                byte lastCalIndex = GetTotalCalibrationsCount(component);
                if (lastCalIndex <= compDevRep.ComponentState.Length - 1)
                {
                    return compDevRep.ComponentState[lastCalIndex];
                }
                return new THEPICompState();
            }
            return new THEPICompState();
        }

        /// <summary>
        /// Returns the device report for devAddress, or an empty report when communication is
        /// minimized; the status code is not used, so a failed transfer returns what the command
        /// produced.
        /// </summary>
        public THEPIDeviceReport GetLastCalibrationInfo(byte devAddress)
        {
            THEPIDeviceReport compDevRep;    // device report just for the target component
            compDevRep = new THEPIDeviceReport();
            if (!GlobalSettings.Instance.MinimizeCommunicationToDevice)
            {
                _logger.DebugFormat("Getting last calibration info (DevAddress = {0}", devAddress);
                HEPI_ErrorCodesEnum retVal = GetDeviceReport(devAddress, ref compDevRep, DeviceTypeEnum.Sonde);
            }
            return compDevRep;
        }

        /// <summary>
        /// Reads one calibration log record and copies its fields, 4 raw inputs and 6 float
        /// results, into a new response. Log number 0 sends nothing and returns the empty response.
        /// </summary>
        public THEPIDevCalLogReportResponse GetCalibrationLogReport(Component component, byte logNumber)
        {
            THEPIDevCalLogReportResponse ret = new THEPIDevCalLogReportResponse();
            if (logNumber > 0)
            {
                DeviceCalibrationLogReportCommand cmd = new DeviceCalibrationLogReportCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
                cmd.DeviceAddress = component.DeviceAddress;
                cmd.ComponentNumber = component.ComponentNumber;
                cmd.CalibrationLogNumber = logNumber;
                _logger.DebugFormat("Getting calibration report (DevAddress = {0}, CompNum = {1}, LogNumber = {2} ) (0x94)", cmd.DeviceAddress, cmd.ComponentNumber, logNumber);
                HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
                _logger.DebugFormat("Calibration report result = {0}", st);
                CheckForErrorsThrows(cmd, component.Name);
                if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    ret.CompNum = cmd.ComponentNumber;
                    ret.CalNum = cmd.CalibrationNumber;
                    ret.CalLogNum = cmd.CalibrationLogNumberResult;
                    ret.DiagCode = cmd.CalibrationDiagnosticCode;
                    ret.ParamID = cmd.CalibrationParameterID;
                    ret.TimeInterval = cmd.CalibrationInterval;
                    ret.TimeStamp = cmd.TimeStamp;
                    ret.UserID = cmd.OperatorIdentifier;
                    ret.UserComment = cmd.OperatorComment;
                    ret.Inputs = new TValue[4];
                    for (int i = 0; i < 4; i++)
                    {
                        ret.Inputs[i].uintVal = cmd.CalibrationInputs[i];
                    }
                    ret.CalResults = new float[6];
                    for (int i = 0; i < 6; i++)
                    {
                        ret.CalResults[i] = cmd.CalibrationResults[i];
                    }
                    ret.IsCalibrationCheck = cmd.IsCalibrationCheck;
                    ret.CalibrationFailure = cmd.CalibrationFailure;
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                }
            }
            return ret;
        }

        /// <summary>
        /// Uses the connected device type when connected, otherwise the sonde, as the target of the
        /// value read.
        /// </summary>
        public float GetParameterValue(ushort parameterID)
        {
            DeviceTypeEnum deviceType = DeviceTypeEnum.Sonde;
            if (GlobalSettings.Instance.IsConnectedToDevice)
            {
                deviceType = GlobalSettings.Instance.ConnectedDeviceType;
            }
            return GetParameterValue(parameterID, deviceType);
        }

        /// <summary>
        /// Reads one parameter value. Returns NaN when a firmware update is running in the UI or
        /// the transfer fails.
        /// </summary>
        public float GetParameterValue(ushort parameterID, DeviceTypeEnum deviceType)
        {
            float ret = float.NaN;
            if (!GlobalSettings.Instance.UIUpdatingFirmware)
            {
                SystemParameterIDValueReportCommand cmd = new SystemParameterIDValueReportCommand(GetDeviceAddress(deviceType));
                cmd.ParameterID = parameterID;
                HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
                CheckForErrorsThrows(cmd);
                if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                    ret = cmd.ParameterValue;
                }
            }
            return ret;
        }

        /// <summary>
        /// Sends a value for an external dependency parameter to the sonde with status and access
        /// both 0.
        /// </summary>
        public void SaveExternalDependancyValue(ushort parameterID, float parameterValue)
        {
            Common.HepiDataTypes.HEPI_ParamAccess access = 0;
            SystemExternalDependencyIDValueTransferCommand cmd = new SystemExternalDependencyIDValueTransferCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.ParameterStatus = 0;
            cmd.ParameterAccess = access;
            cmd.ParameterID = parameterID;
            cmd.ParameterValue = parameterValue;
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
        }

        /// <summary>
        /// Writes the default value a component uses for one dependency parameter and refreshes the
        /// port's timestamp on success.
        /// </summary>
        public void SetExtDepDefaultValue(string devName, byte devAddress, byte compNum, ushort parameterID, float value)
        {
            DeviceDependencyDefaultValueWriteCommand cmd = new DeviceDependencyDefaultValueWriteCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            // Send this setup to this device address
            cmd.DeviceAddress = devAddress;
            cmd.ComponentNumber = compNum;
            cmd.DependencyParameterID = parameterID;
            cmd.DefaultParameterValue = value;
            _logger.DebugFormat("Saving external dependency default value (DevAddress = {0}, CompNum = {1}, ParameterID = {2}, Value = {3}) (0x9x)", devAddress, compNum, parameterID, value);
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, devName);
            _logger.DebugFormat("Saving external dependency default value result = {0}", st);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
        }

        /// <summary>
        /// Reads one parameter from a specific component; NaN marks both a firmware update in
        /// progress and a failed transfer.
        /// </summary>
        public float GetParameterValue(string devName, byte devAddress, byte compNum, ushort paramID)
        {
            if (!GlobalSettings.Instance.UIUpdatingFirmware)
            {
                DeviceParameterValueReportCommand cmd = new DeviceParameterValueReportCommand(GetDeviceAddress());
                cmd.DeviceAddress = devAddress;
                cmd.ComponentNumber = compNum;
                cmd.ParameterID = paramID;
                _logger.DebugFormat("Getting parameter value (DevAddress = {0}, CompNum = {1}, ParameterID = {2}) (0x83)", devAddress, compNum, paramID);
                HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
                _logger.DebugFormat("Parameter value result = {0}", st);
                CheckForErrorsThrows(cmd, devName);
                if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                {
                    _logger.DebugFormat("Value = {0}", cmd.ParameterValue);
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                    return cmd.ParameterValue;
                }
                return float.NaN;
            }
            return float.NaN;
        }

        /// <summary>
        /// Sends one calibration step with its input value to a component; progress is read back
        /// separately with GetCalStepProgress.
        /// </summary>
        public HEPI_ErrorCodesEnum DeviceCalibrationStep(Component component, byte calNum, byte stepNum, float input)
        {
            DeviceCalibrationCommand cmd = new DeviceCalibrationCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            cmd.CalibrationNumber = calNum;
            cmd.CalibrationStepNumber = stepNum;
            cmd.CalibrationInput = input;
            _logger.DebugFormat("Performing device calibration step (DevAddress = {0}, CompNum = {1}, CalNum = {2}, StepNum = {3}, Input = {4}) (0x84)", cmd.DeviceAddress, cmd.ComponentNumber, calNum, stepNum, input);
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("Calibration step result = {0}", st);
            CheckForErrorsThrows(cmd, component.Name);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return st;
        }

        /// <summary>
        /// Puts a component into manual calibration mode; unlike the other calibration calls it
        /// does not refresh the port's timestamp.
        /// </summary>
        public HEPI_ErrorCodesEnum SetManualCalibrationMode(Component component)
        {
            DeviceCalibrationManualCommand cmd = new DeviceCalibrationManualCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            _logger.DebugFormat("Setting calibration manual mode (DevAddress = {0}, CompNum = {1}) (0x8D)", cmd.DeviceAddress, cmd.ComponentNumber);
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("Calibration manual mode result = {0}", st);
            CheckForErrorsThrows(cmd, component.Name);
            return st;
        }

        /// <summary>
        /// Returns the step's progress and writes its diagnostic code to diagCode; on a failed
        /// transfer progress is 0 and diagCode keeps the caller's value.
        /// </summary>
        public byte GetCalStepProgress(Component component, byte calNum, byte stepNum, ref byte diagCode)
        {
            byte calProgress = 0;
            DeviceCalibrationResultCommand cmd = new DeviceCalibrationResultCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            cmd.CalibrationNumber = calNum;
            cmd.CalibrationStepNumber = stepNum;
            _logger.DebugFormat("Getting calibration step progress (DevAddress = {0}, CompNum = {1}, CalNum = {2}, StepNum = {3}) (0x85)", cmd.DeviceAddress, cmd.ComponentNumber, calNum, stepNum);
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("Calibration step progress result = {0}", st);
            CheckForErrorsThrows(cmd, component.Name);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                calProgress = cmd.CalibrationProgress;
                diagCode = cmd.CalibrationDiagCode;
                _logger.DebugFormat("DiagCode = {0}, CalProgress = {1}", diagCode, calProgress);
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return calProgress;
        }

        /// <summary>
        /// Stores a finished calibration with operator name and comment; a user-failed calibration
        /// sends 0x2E in place of 0x00 as the fail diagnostic.
        /// </summary>
        public void SaveCalibration(Component component, byte calNum, string username, string comments, bool userFail = false)
        {
            byte failDiag = 0x00;
            if (userFail)
            {
                failDiag = 0x2E;
            }
            DeviceCalibrationStoreCommand cmd = new DeviceCalibrationStoreCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            cmd.CalibrationNumber = calNum;
            cmd.UserFailDiagnostic = failDiag;
            cmd.UserID = username;
            cmd.UserComment = comments;
            _logger.DebugFormat("Saving calibration (DevAddress = {0}, CompNum = {1}, CalNum = {2}, Username = {3}, Comments = {4}) (0x86)", cmd.DeviceAddress, cmd.ComponentNumber, calNum, username, comments);
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("Saving calibration result = {0}", st);
            CheckForErrorsThrows(cmd, component.Name);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
        }

        /// <summary>
        /// Reverts an unfinished calibration on a component.
        /// </summary>
        public void CancelCalibration(Component component, byte calNum)
        {
            DeviceCalibrationRevertCommand cmd = new DeviceCalibrationRevertCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            cmd.CalibrationNumber = calNum;
            _logger.DebugFormat("Canceling calibration (DevAddress = {0}, CompNum = {1}, CalNum = {2}) (0x87)", cmd.DeviceAddress, cmd.ComponentNumber, calNum);
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("Canceling calibration result = {0}", st);
            CheckForErrorsThrows(cmd, component.Name);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
        }

        /// <summary>
        /// Writes a new interval for one calibration of a component.
        /// </summary>
        public void SaveCalibrationInterval(Component component, byte calNum, uint newInterval)
        {
            DeviceSetCalibrationIntervalCommand cmd = new DeviceSetCalibrationIntervalCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            cmd.CalibrationNumber = calNum;
            cmd.TimeInterval = newInterval;
            _logger.DebugFormat("Saving calibration interval (DevAddress = {0}, CompNum = {1}, CalNum = {2}, Interval = {3}) (0x95)", cmd.DeviceAddress, cmd.ComponentNumber, calNum, newInterval);
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("Saving calibration interval result = {0}", st);
            CheckForErrorsThrows(cmd, component.Name);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
        }

        /// <summary>
        /// Runs a calibration check against a standard value and returns progress, diagnostic code
        /// and measured value; on failure the response stays at its defaults.
        /// </summary>
        public THEPIDevCalCheckResponse CalibrationCheck(Component component, ushort paramID, float standard)
        {
            THEPIDevCalCheckResponse ret = new THEPIDevCalCheckResponse();

            DeviceCalibrationCheckCommand cmd = new DeviceCalibrationCheckCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            cmd.CalibrationParameterID = paramID;
            cmd.CalibrationStandard = standard;
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                ret.CalProgress = cmd.CalibrationProgress;
                ret.DiagCode = cmd.CalibrationDiagnosticCode;
                ret.ParamValue = cmd.ParameterValue;
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return ret;
        }

        /// <summary>
        /// Lists a component's dependency parameters as view models. A connected surveyor returns
        /// an empty list without a command.
        /// </summary>
        public List<ParameterViewModel> GetDependenciesForDevice(Component component)
        {
            List<ParameterViewModel> retList = new List<ParameterViewModel>();
            if (GetDeviceAddress() == HEPI_SlaveEnum.CMD_DEVICE2EXTERNDEVICE_ADDR)
            {
                return retList;
            }
            SystemDeviceDependencyReportCommand cmd = new SystemDeviceDependencyReportCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ComponentNumber = component.ComponentNumber;
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                for (byte i = 0; i < cmd.DependencyReports.Length; i++)
                {
                    // Each reported ID becomes a view model; reports with component number 255 are
                    // flagged external.
                    ParameterViewModel p = new ParameterViewModel(cmd.DependencyReports[i].ParamID);
                    if (cmd.DependencyReports[i].CompNum == (byte)255)  // this is broadcast address
                    {
                        p.IsExternalParameter = true;
                    }
                    else
                    {
                        p.IsExternalParameter = false;
                    }
                    //Only show valid params where the current user's access level is greater than or equal to the device's level
                    if (p.IsValidParameter && (GlobalSettings.Instance.AccessLevel >= p.AccessLevel))
                    {
                        retList.Add(p);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Reads the sonde's external dependency IDs into a plain list of the first
        /// NumExtDependency entries.
        /// </summary>
        public List<ushort> GetSystemExternalDependecies()
        {
            SystemExternalDependencyIDReportCommand cmd = new SystemExternalDependencyIDReportCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            List<ushort> retList = new List<ushort>();
            _logger.Debug("Get system external dependencies (0x12)");
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("System external dependencies result = {0}", st);
            CheckForErrorsThrows(cmd);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                for (byte i = 0; i < cmd.NumExtDependency; i++)
                {
                    retList.Add(cmd.ParameterIDs[i]);
                }
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retList;
        }


        /// <summary>
        /// Same query as GetSystemExternalDependecies but returning valid parameters as external
        /// view models; it runs only when GetDeviceAddress resolves to the sonde address, which
        /// includes the not-connected case.
        /// </summary>
        public List<ParameterViewModel> GetSystemExternalDependeciesInParameterVMs()
        {
            List<ParameterViewModel> pvmList = new List<ParameterViewModel>();
            if (GetDeviceAddress() != HEPI_SlaveEnum.CMD_DEVICE_ADDR)
            {
                return pvmList;
            }

            SystemExternalDependencyIDReportCommand cmd = new SystemExternalDependencyIDReportCommand(GetDeviceAddress());
            _logger.Debug("Get system external dependencies (0x12)");
            HEPI_ErrorCodesEnum retVal = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("System external dependencies result = {0}", retVal);
            CheckForErrorsThrows(cmd);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                TMFM_DED_ExtDependency extDepsRpt;
                extDepsRpt = new TMFM_DED_ExtDependency();
                extDepsRpt.NumExtDep = cmd.NumExtDependency;
                extDepsRpt.ExtParam = new TMFM_DED_EachParameter[cmd.NumExtDependency];
                for (byte i = 0; i < extDepsRpt.NumExtDep; i++)
                {
                    extDepsRpt.ExtParam[i].DependentParameterID = cmd.ParameterIDs[i];
                    ParameterViewModel pv = new ParameterViewModel(extDepsRpt.ExtParam[i].DependentParameterID);
                    pv.IsExternalParameter = true;
                    if (pv.IsValidParameter)
                    {
                        pvmList.Add(pv);
                    }
                }
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return pvmList;
        }


        /// <summary>
        /// Returns how many log tags the device holds, or 0 on a failed transfer.
        /// </summary>
        public ushort GetLogFileCount()
        {
            ushort numLogFiles = 0;
            SystemLogTagInfoCommand cmd = new SystemLogTagInfoCommand(GetDeviceAddress());
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                numLogFiles = cmd.LogTags;
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return numLogFiles;
        }

        /// <summary>
        /// Returns null when the reply carries no tag name; the transfer status itself is ignored,
        /// so only the error check and the name decide.
        /// </summary>
        public LogFile GetLogFileInfo(ushort logTagIndex)
        {
            LogFile logFileInfo = null;
            SystemLogTagReportCommand cmd = new SystemLogTagReportCommand(GetDeviceAddress());
            cmd.LogTagIdx = logTagIndex;
            _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (cmd.LogTagName != null)
            {
                logFileInfo = new LogFile();
                logFileInfo.Name = cmd.LogTagName;
                logFileInfo.StartDate = cmd.StartDate;
                logFileInfo.EndDate = cmd.StopDate;
                logFileInfo.FileSize = cmd.LogFileSize;
                logFileInfo.LogTagIndex = logTagIndex;
            }
            return logFileInfo;
        }

        /// <summary>
        /// Fills the active log's dates and status. A connected surveyor or a firmware update in
        /// progress returns HEPI_NO_ERROR with log untouched.
        /// </summary>
        public HEPI_ErrorCodesEnum GetActiveLogStatus(ref LogFile log)
        {
            
            HEPI_ErrorCodesEnum retVal = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            if (GetDeviceAddress() == HEPI_SlaveEnum.CMD_DEVICE2EXTERNDEVICE_ADDR)
            {
                return retVal;
            }
            if (!GlobalSettings.Instance.UIUpdatingFirmware)
            {
                SystemLogStatusCommand cmd = new SystemLogStatusCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
                retVal = _currentDevice.ExecuteCommand(cmd, 2);
                CheckForErrorsThrows(cmd);
                // An end date of 0 seconds or less counts as no active log, and the status becomes
                // None.
                if ((retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && (HEPI.Utility.GetTotalSecondsUTCFromLocalDate(cmd.EndDate) > 0))
                {
                    log.NextMeasurement = cmd.NextLog;
                    log.StartDate = cmd.StartDate;
                    log.EndDate = cmd.EndDate;
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                    // Classification uses the device clock, which costs a second command: example,
                    // with panel time 10:00, start 09:00 and end 11:00 the log is
                    // CurrentlyLogging; with end 09:30 it is FinishedLogging; with start 10:30 it
                    // is Scheduled.
                    DateTime panelTime = GetSystemDateTime();
                    if (log.EndDate <= panelTime)
                    {
                        log.Status = LogStatusEnum.FinishedLogging;
                    }
                    else if (log.StartDate > panelTime)
                    {
                        log.Status = LogStatusEnum.Scheduled;
                    }
                    else
                    {
                        log.Status = LogStatusEnum.CurrentlyLogging;
                    }
                }
                else
                {
                    log.Status = LogStatusEnum.None;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads the full log setup into log, except for a connected surveyor. Fields are copied
        /// only on success with a stop time above 0 seconds.
        /// </summary>
        public void GetCurrentLogFileWithDetails(ref LogFile log)
        {
            if (GetDeviceAddress() == HEPI_SlaveEnum.CMD_DEVICE2EXTERNDEVICE_ADDR)
            {
                return;
            }
            SystemLogSetupReadCommand cmd = new SystemLogSetupReadCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            HEPI_ErrorCodesEnum retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            LogCommand(cmd, null);
            if ((retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) && (HEPI.Utility.GetTotalSecondsUTCFromLocalDate(cmd.StopTime) > 0))
            {
                log.Name = cmd.LogName;
                log.Username = cmd.UserID;
                log.OfficeName = cmd.OfficeName;
                log.OfficeDetail = cmd.OfficeDetail;
                log.LocationName = cmd.LocationName;
                log.LocationDetail = cmd.LocationDetail;
                log.StartDate = cmd.StartTime;
                log.EndDate = cmd.StopTime;
                log.WarmUpTime = cmd.Warmup;
                log.PrimaryInterval = cmd.PrimaryInterval;
                log.SecondaryInterval = cmd.SecondaryInterval;
                log.NumChecks = cmd.NumChecks;
                // Existing secondary triggers are cleared and rebuilt from the reply's NumChecks
                // entries; the list is created only if a trigger is actually added.
                if (log.SecondaryTriggers != null)
                {
                    log.SecondaryTriggers.Clear();
                }
                for (int i = 0; i < cmd.NumChecks; i++)
                {
                    SecondaryTrigger tr = new SecondaryTrigger();
                    tr.ParamID = cmd.LogParamID[i];
                    tr.TriggerType = (TriggerTypeEnum)cmd.LogCheck[i];
                    tr.Val1 = cmd.LogValue1[i];
                    tr.Val2 = cmd.LogValue2[i];
                    if (log.SecondaryTriggers == null)
                    {
                        log.SecondaryTriggers = new List<SecondaryTrigger>();
                    }
                    log.SecondaryTriggers.Add(tr);
                }
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
        }

        /// <summary>
        /// Sends a log setup write of log type 1 with no log, which this class uses to cancel
        /// logging.
        /// </summary>
        public HEPI_ErrorCodesEnum CancelLog()
        {
            SystemLogSetupWriteCommand cmd = new SystemLogSetupWriteCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.LogType = (HEPI_LogTypeEnum)1;
            cmd.log = null;
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            LogCommand(cmd, null);
            return st;
        }

        /// <summary>
        /// Writes the log setup to the device.
        /// </summary>
        /// <param name="log">Log file that's to be written</param>
        /// <returns>Result of the command.</returns>
        public HEPI_ErrorCodesEnum LogSetupWrite(LogFile log)
        {
            
            // Log type 2 carries the log definition; the timestamp is also refreshed when the
            // status is 19 or 20.
            SystemLogSetupWriteCommand cmd = new SystemLogSetupWriteCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.LogType = (HEPI_LogTypeEnum)2;
            cmd.log = log;
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if ((st == HEPI_ErrorCodesEnum.HEPI_NO_ERROR) || (cmd.ResponseStatus == 19) || (cmd.ResponseStatus == 20))
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;

            }
            LogCommand(cmd, null);
            return st;
        }

        /// <summary>
        /// Combines the bit flags of the comment above: 1 | 0 | 0x30 gives 0x31, setting bits 0, 4
        /// and 5.
        /// </summary>
        private byte GetCheckConfigurationValue()
        {
            // Bit 0: Cond
            // Bit1: Do
            // Bit2: pH
            // Bit3: ORP
            // Bit4: Turb
            // Bit5: User
            // Bit6: Chl
            // Bit7: BGA 

            byte cond = 1;
            byte doTmp = 0;
            byte otherParameters = 0x30;
            byte res = 0;
            res |= cond;
            res |= doTmp;
            res |= otherParameters;
            return res;
        }

        /// <summary>
        /// Reads up to maxBytes of a log file in chunks sized by the device buffer. The output
        /// buffer is allocated at the requested maxBytes before trimming, so bytes past the file's
        /// end stay zero.
        /// </summary>
        public void GetLogFileBytes(LogFile log, ushort maxBytes, ref byte[] logBuffer)
        {
            logBuffer = new byte[maxBytes];
            HEPI_ErrorCodesEnum retVal;
            SystemLogReportCommand cmd = new SystemLogReportCommand(GetDeviceAddress());
            // The report setup must announce a non-zero content size before any chunk is read;
            // otherwise the zeroed buffer is returned.
            if (LogReportSetup(log.LogTagIndex) > 0)
            {
                ushort maxBufferSize = GetMaxBufferSize(GlobalSettings.Instance.CurrentDevice.DeviceType);
                if (maxBufferSize > maxBytes)
                {
                    maxBufferSize = maxBytes;
                }
                if (log.FileSize < maxBytes)
                {
                    maxBytes = (ushort)log.FileSize;
                }
                // Example: maxBytes 1000, buffer 512 and file size 700 give maxBytes 700, one full
                // chunk at offset 0 and a remainder of 188 read at offset 512.
                ushort loops = (ushort)(maxBytes / maxBufferSize);
                ushort remainder = (ushort)(maxBytes % maxBufferSize);
                for (uint i = 0; i < loops; i++)
                {
                    retVal = (HEPI_ErrorCodesEnum)0x7fff;
                    cmd.LogOffset = i * maxBufferSize;
                    cmd.BytesToRead = maxBufferSize;
                    retVal = _currentDevice.ExecuteCommand(cmd, 2);
                    CheckForErrorsThrows(cmd);
                    // A failed chunk stops the loop, but the remainder read below still runs.
                    if (retVal != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        break;
                    }
                    Array.Copy(cmd.LogContent, 0, logBuffer, i * maxBufferSize, maxBufferSize);
                    _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                }
                if (remainder > 0)
                {
                    retVal = (HEPI_ErrorCodesEnum)0x7fff;
                    cmd.LogOffset = (uint)(loops) * maxBufferSize;
                    cmd.BytesToRead = maxBufferSize;
                    retVal = _currentDevice.ExecuteCommand(cmd, 2);
                    CheckForErrorsThrows(cmd);
                    if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
                    {
                        // The remainder request asks for a full buffer but only remainder bytes
                        // are copied into place.
                        Array.Copy(cmd.LogContent, 0, logBuffer, loops * maxBufferSize, remainder);
                        _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one raw log chunk at logOffset into the caller's array and reports how many bytes
        /// came back; the array must hold at least DataLength bytes.
        /// </summary>
        public HEPI_ErrorCodesEnum SystemLogReport(uint logOffset, ushort bytesToRead, ref byte[] logContent, ref int logDataLength)
        {
            HEPI_ErrorCodesEnum retVal;
            SystemLogReportCommand cmd = new SystemLogReportCommand(GetDeviceAddress());
            cmd.LogOffset = logOffset;
            cmd.BytesToRead = bytesToRead;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                logDataLength = cmd.DataLength;
                Array.Copy(cmd.LogContent, 0, logContent, 0, cmd.DataLength);
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Reads the feature set of the device at the address for deviceType; features is replaced
        /// only on success.
        /// </summary>
        public HEPI_ErrorCodesEnum GetSystemFeatures(DeviceTypeEnum deviceType, ref THEPISystemFeatures features)
        {
            SystemFeatureCommand cmd = new SystemFeatureCommand(GetDeviceAddress(deviceType));
            _logger.Debug("Get system features (0x01)");
            HEPI_ErrorCodesEnum result = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("System features result = {0}", result);
            CheckForErrorsThrows(cmd);
            if (result == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                features = cmd.Features;
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return result;
        }

        /// <summary>
        /// Stores HEPI version, limits and up time in GlobalSettings: com module values in the
        /// CommModule fields, sonde and surveyor values in the Slave fields; Unknown updates none
        /// but still refreshes the timestamp.
        /// </summary>
        public HEPI_ErrorCodesEnum GetSystemInformationReport(DeviceTypeEnum deviceType)
        {
            HEPI_ErrorCodesEnum ret;
            SystemInformationReportCommand cmd = new SystemInformationReportCommand(GetDeviceAddress(deviceType));
            _logger.Debug("Get system information report (0x1C)");
            ret = _currentDevice.ExecuteCommand(cmd, 2);
            _logger.DebugFormat("System information report result = {0}", ret);
            CheckForErrorsThrows(cmd);
            if (ret == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                switch (deviceType)
                {
                    case DeviceTypeEnum.ComModule:
                        GlobalSettings.Instance.CommModuleHEPIVersion = cmd.HEPIVersion;
                        GlobalSettings.Instance.CommModuleMaxParameters = cmd.MaximumParameters;
                        GlobalSettings.Instance.CommModuleUpTime = cmd.UpTime;
                        break;
                    case DeviceTypeEnum.Sonde:
                    case DeviceTypeEnum.Surveyor:
                        GlobalSettings.Instance.SlaveHEPIVersion = cmd.HEPIVersion;
                        GlobalSettings.Instance.SlaveMeasurementInterval = cmd.MeasurementInterval;
                        GlobalSettings.Instance.SlaveUpTime = cmd.UpTime;
                        break;
                }
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return ret;
        }

        /// <summary>
        /// Chooses the chunk size for log reads; no error check runs, so failures do not change the
        /// error count.
        /// </summary>
        public ushort GetMaxBufferSize(DeviceTypeEnum deviceType)
        {
            SystemLogFileSystemAttributesCommand cmd = new SystemLogFileSystemAttributesCommand(GetDeviceAddress(deviceType));
            _logger.Debug("Get minimum buffer size from HEPI (0x23)");
            HEPI_ErrorCodesEnum st = _currentDevice.ExecuteCommand(cmd, 2);
            // A failed transfer falls back to 256 bytes.
            if (st != HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                return 256;
            }

            // A surveyor reporting a 9216-byte buffer is limited to 512.
            if ((cmd.MaxDataBufferSz == 9216) && (deviceType == DeviceTypeEnum.Surveyor))
            {
                return 512;
            }
            // Otherwise the size is rounded down to a multiple of 256, so 1000 becomes 768 and
            // 9216 from a sonde stays 9216.
            return (ushort)((cmd.MaxDataBufferSz) - (cmd.MaxDataBufferSz % 256));
        }

        /// <summary>
        /// Prepares a log report of type 1 for one tag with default start and end times and returns
        /// the content size the device reports; the transfer status is not checked here.
        /// </summary>
        public uint LogReportSetup(ushort logTagIndex)
        {
            SystemLogReportSetupCommand cmd = new SystemLogReportSetupCommand(GetDeviceAddress());
            cmd.ReportType = 1;
            cmd.LogTagIndex = logTagIndex;
            cmd.StartTime = new DateTime();
            cmd.EndTime = new DateTime();
            _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            return cmd.LogContentSize;
        }

        /// <summary>
        /// Deletes one log tag. Besides the usual error check, any response status other than OK
        /// throws a ResponseStatusException with the raw status.
        /// </summary>
        public HEPI_ErrorCodesEnum DeleteLogTag(ushort logTagIndex)
        {
            HEPI_ErrorCodesEnum st;
            SystemLogTagDeleteCommand cmd = new SystemLogTagDeleteCommand(HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            cmd.LogTagIdx = logTagIndex;
            st = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (cmd.ResponseStatus != (byte)Common.HepiDataTypes.HEPI_ResponseStatus.OK)
            {
                throw new ResponseStatusException(string.Format("Response Status {0}", cmd.ResponseStatus), cmd.ResponseStatus);

            }
            return st;
        }

        /// <summary>
        /// Resets one device with the given reset type at the address for deviceType.
        /// </summary>
        public HEPI_ErrorCodesEnum ResetDevice(Component component, DeviceTypeEnum deviceType, ResetEnum resetType)
        {
            
            HEPI_ErrorCodesEnum retVal;
            DeviceResetCommand cmd = new DeviceResetCommand(GetDeviceAddress(deviceType));
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.ResetType = resetType;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Asks a device to enter its bootloader and writes the activation delay in milliseconds to
        /// delay, even if the transfer status is not HEPI_NO_ERROR.
        /// </summary>
        public HEPI_ErrorCodesEnum EnterBootloader(Component component, ref ushort delay)
        {
            HEPI_ErrorCodesEnum retVal;
            EnterDeviceBootLoaderCommand cmd = new EnterDeviceBootLoaderCommand(GetDeviceAddress());
            cmd.DeviceAddress = component.DeviceAddress;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            delay = cmd.MillisecondsToActivate;
            return retVal;
        }

        /// <summary>
        /// Rebuilds the module list from a fresh USB scan, only while a com module is the connected
        /// type. The old modules are replaced without being disposed, and a module with the same
        /// path as USBPort becomes the new USBPort.
        /// </summary>
        public void ResetUSBDevice()
        {
            if (GetDeviceAddress() == HEPI_SlaveEnum.CMD_HOST_ADDR)
            {
                _logger.Debug("Resetting USB Connection");
                _allAttachedDevices = new List<CommunicationModule>();
                foreach (USBDeviceInfo info in USBDevice.GetDevices(guid))
                {
                    try
                    {
                        CommunicationModule mod = new CommunicationModule(info);
                        mod.PipeTransferTimeout = USB_TRANSFER_TIMEOUT;
                        _allAttachedDevices.Add(mod);
                        if (!_sysTable.ContainsKey(mod.Descriptor.PathName))
                        {
                            _sysTable.Add(mod.Descriptor.PathName, new TSMSystem());
                        }
                        if (USBPort.Descriptor.PathName == mod.Descriptor.PathName)
                        {
                            USBPort = mod;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A device that fails to open is skipped and its inner exception logged,
                        // so the remaining devices are still added.
                        _logger.Error(ex.InnerException);
                    }
                }
            }
        }

        /// <summary>
        /// Resets both pipes of the first interface of USBPort and disposes its device, only while
        /// a com module is connected and the port has interfaces.
        /// </summary>
        public void ResetCurrentDevice()
        {
            if ((GetDeviceAddress() == HEPI_SlaveEnum.CMD_HOST_ADDR) && (USBPort.Interfaces != null))
            {
                if (USBPort.Interfaces[0].InPipe != null)
                {
                    USBPort.Interfaces[0].InPipe.Reset();
                }

                if (USBPort.Interfaces[0].OutPipe != null)
                {
                    USBPort.Interfaces[0].OutPipe.Reset();
                }

                USBPort.Interfaces[0].Device.Dispose();
            }
        }

        /// <summary>
        /// Reads the bootloader's page size for a firmware file of fileSize bytes; pageSize is
        /// written only on success.
        /// </summary>
        public HEPI_ErrorCodesEnum GetDeviceBLFWAttributes(Component component, DeviceTypeEnum deviceType, uint fileSize, ref ushort pageSize)
        {
            HEPI_ErrorCodesEnum retVal;
            DeviceBootloaderFirmwareAttributesCommand cmd = new DeviceBootloaderFirmwareAttributesCommand(GetDeviceAddress(deviceType));
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.FileSizeInBytes = fileSize;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                pageSize = cmd.ProgramFlashPageSize;
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Reads one flash page through the bootloader; content is replaced only on success.
        /// </summary>
        public HEPI_ErrorCodesEnum DeviceBootLoaderPageRead(Component component, DeviceTypeEnum deviceType, ushort pageNum, ushort pageSize, ref byte[] content)
        {
            HEPI_ErrorCodesEnum retVal;
            DeviceBootloaderPageReadCommand cmd = new DeviceBootloaderPageReadCommand(GetDeviceAddress(deviceType));
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.PageToRead = pageNum;
            cmd.PageSize = pageSize;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                content = cmd.PageContents;
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Writes one flash page through the bootloader; the page size argument is not sent.
        /// </summary>
        public HEPI_ErrorCodesEnum DeviceBootLoaderPageWrite(Component component, DeviceTypeEnum deviceType, ushort pageNum, byte[] content, ushort pageSize)
        {
            HEPI_ErrorCodesEnum retVal;
            DeviceBootloaderPageWriteCommand cmd = new DeviceBootloaderPageWriteCommand(GetDeviceAddress(deviceType));
            cmd.DeviceAddress = component.DeviceAddress;
            cmd.PageToWrite = pageNum;
            cmd.PageContents = content;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }

        /// <summary>
        /// Starts a bootloader flash erase and writes the time the erase needs to delay on success.
        /// </summary>
        public HEPI_ErrorCodesEnum EraseDeviceBLFLASH(Component component, DeviceTypeEnum deviceType, ref ushort delay)
        {
            HEPI_ErrorCodesEnum retVal;
            DeviceBootloaderFlashEraseCommand cmd = new DeviceBootloaderFlashEraseCommand(GetDeviceAddress(deviceType));
            cmd.DeviceAddress = component.DeviceAddress;
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd, component.Name);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                delay = cmd.TimeToCompleteFlashErase;
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            return retVal;
        }
        
       

        /// <summary>
        /// Resets the connected device and then waits 4 seconds before flagging groups for update;
        /// a connected com module only sets the flag, with no command.
        /// </summary>
        public HEPI_ErrorCodesEnum SystemReset()
        {
            if (GetDeviceAddress() == HEPI_SlaveEnum.CMD_HOST_ADDR)
            {
                GlobalSettings.Instance.UpdateGroups = true;
                return HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
            }

            HEPI_ErrorCodesEnum retVal = (HEPI_ErrorCodesEnum)0x7fff;
            SystemResetCommand cmd = new SystemResetCommand(GetDeviceAddress());
            retVal = _currentDevice.ExecuteCommand(cmd, 2);
            CheckForErrorsThrows(cmd);
            if (retVal == HEPI_ErrorCodesEnum.HEPI_NO_ERROR)
            {
                _lastDeviceCommunicationTable[USBPort.Descriptor.PathName] = DateTime.Now;
            }
            Thread.Sleep(4000);
            GlobalSettings.Instance.UpdateGroups = true;
            return retVal;
        }

        /// <summary>
        /// Maps a device type to its HEPI slave address; Unknown uses the broadcast address and any
        /// other type the sonde address.
        /// </summary>
        private HEPI_SlaveEnum GetDeviceAddress(DeviceTypeEnum deviceType)
        {
            switch (deviceType)
            {
                case DeviceTypeEnum.Sonde: return HEPI_SlaveEnum.CMD_DEVICE_ADDR;
                case DeviceTypeEnum.ComModule: return HEPI_SlaveEnum.CMD_HOST_ADDR;
                case DeviceTypeEnum.Surveyor: return HEPI_SlaveEnum.CMD_DEVICE2EXTERNDEVICE_ADDR;
                case DeviceTypeEnum.Unknown: return HEPI_SlaveEnum.CMD_BROADCAST_ADDR;
                default: return HEPI_SlaveEnum.CMD_DEVICE_ADDR;
            }
        }

        /// <summary>
        /// When nothing is connected the sonde address is used, which is why sonde-only calls still
        /// send commands before a connection exists.
        /// </summary>
        public HEPI_SlaveEnum GetDeviceAddress()
        {
            if (GlobalSettings.Instance.IsConnectedToDevice)
            {
                return GetDeviceAddress(GlobalSettings.Instance.ConnectedDeviceType);
            }
            return HEPI_SlaveEnum.CMD_DEVICE_ADDR;
        }
        #endregion Public Methods

        #region Private Methods



        /// <summary>
        /// Writes the sent bytes at debug level, then one error line per failure kind; the response
        /// bytes are logged only when no exception and no error flag was seen.
        /// </summary>
        private void LogCommand(HEPICommand cmd, Exception ex) 
        {
            bool flag = true;
            string str2 = string.Empty;
            _logger.Debug("out:  " + this.ArrayToString(cmd.CommandStream()));
            str2 = "out:  " + this.ArrayToString(cmd.CommandStream());
            if (ex != null)
            {
                _logger.Error("  general exception", ex);
                str2 = str2 + "  general exception  " + ex.Message;
                flag = false;
            }
            if (cmd.CommError)
            {
                _logger.ErrorFormat("{0} comm error: " + cmd.CommErrorDescription, cmd.Command);
                str2 = str2 + "  comm error: " + cmd.CommErrorDescription;
                flag = false;
            }
            if (cmd.ParseError)
            {
                _logger.ErrorFormat("{0} parse error: " + cmd.ParseErrorDescription, cmd.Command);
                str2 = str2 + "  parse error: " + cmd.ParseErrorDescription;
                flag = false;
            }
            if (cmd.ResponseStatusError)
            {
                _logger.ErrorFormat("{0} response status code: " + cmd.ResponseStatus, cmd.Command);
                flag = false;
            }
            if (flag)
            {
                _logger.Debug("resp: " + this.ArrayToString(cmd.Response));
                str2 = str2 + "resp: " + this.ArrayToString(cmd.Response);
            }
        }


        /// <summary>
        /// Hex digits are unpadded and every byte is followed by a comma, so {0x0A, 0xFF} becomes
        /// "A,FF,"; a null array gives an empty string.
        /// </summary>
        private string ArrayToString(byte[] data)
        {
            string retVal = string.Empty;
            if (data == null)
            {
                return retVal;
            }
            for (int i = 0; i < data.Length; i++)
            {
                retVal += data[i].ToString("X") + ",";
            }
            return retVal;
        }
        #endregion
    }
}
