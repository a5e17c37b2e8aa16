using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response reports the result of a device-component calibration using the Device Calibration command (see above).
    /// This command reports the status of the device-component calibration and generated calibration-result values.
    /// </summary>
    public class DeviceCalibrationResultCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;
        public byte CalibrationNumber;
        public byte CalibrationStepNumber;

        // RX values
        public byte CalibrationProgress;
        public byte CalibrationDiagCode;
        /// <summary>
        /// This array is of a size defined in the HEPIMaster const HEPI_MaxCalResults.
        /// </summary>
        public float[] CalibrationResults;

        public DeviceCalibrationResultCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibrationResult);
            // 32 bytes covers progress, diagnostic and the result floats. With 6 results that is 2
            // + 24 data bytes, plus header and CRC.
            this.ResponseSizeInBytes = 32; // 30 + crc 2.
        }

        public override void CompileData()
        {
            // Four single-byte fields with no padding.
            this.Data = new byte[4]
            { 
               this.DeviceAddress,
               this.ComponentNumber,
               this.CalibrationNumber,
               this.CalibrationStepNumber
            };
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            try
            {
                int i = HEPIMaster.HEPI_StartData;

                CalibrationProgress = data[i];
                ++i;
                CalibrationDiagCode = data[i];
                ++i;
                // A new array is made on every decode, so earlier results are not reused.
                CalibrationResults = new float[HEPIMaster.HEPI_MaxCalResults];
                for (int jj = 0; jj < HEPIMaster.HEPI_MaxCalResults; jj++)
                {
                    CalibrationResults[jj] = BitConverter.ToSingle(data, i);
                    i += 4; // sizeof(float) = 4
                }
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceCalibrationResultCommand.DecodeResponse: " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
