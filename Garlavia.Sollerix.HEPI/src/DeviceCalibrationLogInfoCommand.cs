/*
 * Asks a device how many calibration-log records one of its components holds. CompileData packs
 * the device address and component number into two data bytes, and the base CommandStream adds the
 * header and CRC. CommandStream calls CompileData only while Data is still empty, so fields
 * changed after the first stream are not sent unless Data is reset. DecodeResponse accepts only an
 * 8-byte reply and reads the count from the start of the data area.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This Command-Response reports the total number of calibration-log records for a device-component
    /// </summary>
    public class DeviceCalibrationLogInfoCommand : HEPICommand
    {
        // send data
        public byte DeviceAddress;
        public byte ComponentNumber;

        // response data
        public UInt16 NumberOfCalibrations;

        public DeviceCalibrationLogInfoCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibrationLogInfo);
            // The decoder compares the reply length against this exact value, so changing it
            // changes which replies are accepted.
            this.ResponseSizeInBytes = 8;
        }


        public override void CompileData()
        {
            this.Data = new byte[2];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;

            try
            {
                // Any other length is rejected before any field is read, and NumberOfCalibrations
                // keeps its previous value.
                if (data.Length != this.ResponseSizeInBytes)
                {
                    this.ParseError = true;
                    this.ParseErrorDescription = "DeviceCalibrationLogInfoCommand.DecodeResponse: number of bytes returned is incorrect.";
                    result = false;
                }
                else
                {
                    this.NumberOfCalibrations = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData);
                }
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceCalibrationLogInfoCommand.DecodeResponse " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
