using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response initiates a static calibration check on a specific parameter of a device-component.
    /// This command can only be issued when a sensor is properly is attached to the sensor and ready for measurement.
    /// </summary>
    public class DeviceCalibrationCheckCommand : HEPICommand
    {
        // sent data vars.
        public byte DeviceAddress;
        public byte ComponentNumber;
        public UInt16 CalibrationParameterID;
        public float CalibrationStandard;

        // response data vars.
        public byte CalibrationProgress;
        public byte CalibrationDiagnosticCode ;
        public float ParameterValue;

        /// <summary>
        /// Reply is 12 bytes: the 6-byte status reply plus progress, a diagnostic code and a float.
        /// </summary>
        public DeviceCalibrationCheckCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibrationCheck);
            this.ResponseSizeInBytes = 12;
        }

        public override void CompileData()
        {
            // Payload layout: address, component, UInt16 parameter id, then the 4-byte float
            // standard, for 8 bytes. Unlike the bootloader commands, this method has no try/catch.
            this.Data = new byte[8];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
            byte[] arrayParameterID = this.StructToByteArray(this.CalibrationParameterID);
            Array.Copy(arrayParameterID, 0, this.Data, 2, 2);   // here's the UInt16
            byte[] arrayParameterValue = this.StructToByteArray(this.CalibrationStandard);
            this.Data[4] = arrayParameterValue[0];
            this.Data[5] = arrayParameterValue[1];
            this.Data[6] = arrayParameterValue[2];
            this.Data[7] = arrayParameterValue[3];
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            try
            {
                CalibrationProgress = data[HEPIMaster.HEPI_StartData];
                CalibrationDiagnosticCode = data[HEPIMaster.HEPI_StartData + 1];
                // The float follows the two single-byte fields, at 2 bytes into the data.
                ParameterValue = BitConverter.ToSingle(data, HEPIMaster.HEPI_StartData + 2);
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceCalibrationCheckCommand.DecodeResponse: " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
