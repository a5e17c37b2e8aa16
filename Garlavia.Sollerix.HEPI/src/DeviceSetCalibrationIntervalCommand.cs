using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response sets the interval of one calibration of a device-component, the
    /// value that the calibration log reports as its interval.
    /// </summary>
    public class DeviceSetCalibrationIntervalCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;
        public byte CalibrationNumber;
        public UInt32 TimeInterval;

        public DeviceSetCalibrationIntervalCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceSetCalibrationInterval);
            // Only a status is expected back.
            this.ResponseSizeInBytes = 6;
        }

        public override void CompileData()
        {
            // Address, component, calibration, zero pad byte, then the 32-bit interval: 8 bytes.
            this.Data = new byte[8];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
            this.Data[2] = this.CalibrationNumber;
            this.Data[3] = 0;
            byte[] intervalArr = this.StructToByteArray(this.TimeInterval);
            Array.Copy(intervalArr, 0, this.Data, 4, 4);
        }
    }
}
