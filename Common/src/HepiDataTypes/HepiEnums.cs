namespace Garlavia.Sollerix.Zenrator.Common.HepiDataTypes
{
    // The HEPI protocol's enumerations, shared by the protocol library and the client.
    // Where the protocol's own files fix no number, the values below were chosen here (see README).

    /// <summary>Result of CommunicationModule.ExecuteCommand and of the client's HEPICom calls.</summary>
    public enum HEPI_ErrorCodesEnum
    {
        HEPI_NO_ERROR = 0,
        UNKNOWN_ERROR = 0x7FFF
    }

    /// <summary>Address byte (byte 0) of a HEPI frame.</summary>
    public enum HEPI_SlaveEnum : byte
    {
        CMD_BROADCAST_ADDR = 0,
        CMD_HOST_ADDR = 1,
        CMD_DEVICE_ADDR = 2,
        CMD_DEVICE2EXTERNDEVICE_ADDR = 3,
        _HEPI_Slave1 = 4
    }

    /// <summary>Response status (byte 1 of a reply).</summary>
    public enum HEPI_ResponseStatus : byte
    {
        OK = 0
    }

    /// <summary>Log type byte of the log setup write (command 0x18).</summary>
    public enum HEPI_LogTypeEnum : byte
    {
        CancelLog = 1,
        NewLog = 2
    }

    /// <summary>Parameter access byte of an external dependency value.</summary>
    public enum HEPI_ParamAccess : byte
    {
        None = 0
    }

    /// <summary>Reset type byte of DeviceResetCommand.</summary>
    public enum ResetEnum : byte
    {
        SoftReset = 0,
        HardReset = 1,
        FactoryReset = 2
    }

    /// <summary>Device family byte of a device report (Description.DevFamily) that the client tells apart.</summary>
    public enum DevFamilyEnum : byte
    {
        MiniSonde = 2
    }

    /// <summary>Device model byte of a device report (Description.DevModel) that the client tells apart; a Zenrator
    /// has no hub whose component status could be read.</summary>
    public enum DevModelEnum : byte
    {
        Zenrator = 2
    }

    /// <summary>Command ids of the device (0x80 and up) commands.</summary>
    public enum HEPI_CmdId_Enum : byte
    {
        DeviceReport = 0x80,
        DeviceComponentStatus = 0x81,
        DeviceSetup = 0x82,
        DeviceParameterValueReport = 0x83,
        DeviceCalibration = 0x84,
        DeviceCalibrationResult = 0x85,
        DeviceCalibrationStore = 0x86,
        DeviceCalibrationRevert = 0x87,
        DeviceCalibrationCheck = 0x88,
        DeviceService = 0x89,
        DeviceReset = 0x8A,
        DeviceSetDateOfMaintenance = 0x8C,
        DeviceCalibrationManual = 0x8D,
        DeviceDependencyDefaultValueWrite = 0x90,
        DeviceCalibrationLogInfo = 0x93,
        DeviceCalibrationLogReport = 0x94,
        DeviceSetCalibrationInterval = 0x95,
        EnterDeviceBootLoader = 0xF0,
        DeviceBootloaderFirmwareAttributes = 0xF1,
        DeviceBootloaderFlashErase = 0xF2,
        DeviceBootloaderPageRead = 0xF3,
        DeviceBootloaderPageWrite = 0xF4
    }
}
