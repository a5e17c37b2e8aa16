/*
 * Reads the status byte and the diagnostic code of one device component. CompileData sends the
 * device address and CompenentNumber as two bytes. DecodeResponse requires exactly
 * ResponseSizeInBytes (8) bytes, then takes the two bytes at the start of the data area, one after
 * the other.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response reports the status of a specific device-component. 
    /// </summary>
    public class DeviceComponentStatusCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte CompenentNumber;

        // RX values
        public byte DeviceComponentStatus;
        public byte DiagnosticCode;

        public DeviceComponentStatusCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceComponentStatus);
            // The length guard in DecodeResponse compares against this value, so a reply of any
            // other size is refused.
            this.ResponseSizeInBytes = 8;
        }

        public override void CompileData()
        {
            this.Data = new byte[2] 
            { 
                this.DeviceAddress,
                this.CompenentNumber
            };
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;

            // Location of first data element in the array.
            int ii = HEPIMaster.HEPI_StartData;

            try
            {
                // localize guard case.
                if (data.Length != this.ResponseSizeInBytes)
                {
                    // On a length mismatch the status fields keep their previous values, and only
                    // ParseError and the false return report the failure.
                    this.ParseError = true;
                    this.ParseErrorDescription
                       = "DeviceComponentStatusCommand.DecodeResponse: The number of bytes returned are not correct.";

                    result = false;
                }
                else
                {
                    // This override does not call the base decoder, so ResponseStatus is not set
                    // from this reply.
                    this.DeviceComponentStatus = data[ii];
                    ++ii;
                    this.DiagnosticCode = data[ii];
                }
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
