using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command is used to initiate and step a device-component calibration.
    /// The device-component must be electrically connected to a sensor and ready for measurement.
    /// The command is used to initiate and issue each calibration step until completion.
    /// This command is used in conjunction with the Device Calibration Results command.
    /// </summary>
    public class DeviceCalibrationCommand : HEPICommand
    {
        // sent data vars.
        public byte DeviceAddress;
        public byte ComponentNumber;
        public byte CalibrationNumber;
        public byte CalibrationStepNumber;
        public float CalibrationInput;

        public DeviceCalibrationCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibration);
            // Only a status is expected back. The results are fetched with the result command.
            this.ResponseSizeInBytes = 6;
        }

        public override void CompileData()
        {
            // Four single bytes, then the 4-byte float input at offsets 4 to 7, for 8 bytes in
            // total.
            this.Data = new byte[8];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
            this.Data[2] = this.CalibrationNumber;
            this.Data[3] = this.CalibrationStepNumber;
            byte[] CalInputArray = this.StructToByteArray(this.CalibrationInput);
            for (int ii = 0, jj = 4; ii < 4; ii++, jj++)
            {
                this.Data[jj] = CalInputArray[ii];
            }
        }
    }
}
