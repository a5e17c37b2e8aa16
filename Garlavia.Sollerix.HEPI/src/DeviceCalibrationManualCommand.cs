using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response instructs to perform a device-component calibration.
    /// This command takes the values entered by the Device Calibration command and completes
    /// the calibration according to the result.
    /// This command is used in conjunction with the Device Manual Calibration command.
    /// </summary>
    public class DeviceCalibrationManualCommand : HEPICommand
    {
        // sent data vars.
        public byte DeviceAddress;
        public byte ComponentNumber;

        public DeviceCalibrationManualCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibrationManual);
            // Only a status is expected back.
            this.ResponseSizeInBytes = 6;
        }

        public override void CompileData()
        {
            // Address and component only, 2 bytes.
            this.Data = new byte[2];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
        }
    }
}
