using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response instructs to revert from a device-component calibration check.
    /// This command reports the status of the device-component calibration.
    /// </summary>
    public class DeviceCalibrationRevertCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;
        public byte CalibrationNumber;

        public DeviceCalibrationRevertCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibrationRevert);
            // Only a status is expected back.
            this.ResponseSizeInBytes = 6;
        }

        public override void CompileData()
        {
            // The fourth byte is a zero pad that keeps the payload at 4 bytes.
            this.Data = new byte[4]
            { 
               this.DeviceAddress,
               this.ComponentNumber,
               this.CalibrationNumber,
               0
            };
        }
    }
}
