/*
 * Command 0x0F reads a single parameter. CompileData sends ParameterID as 2 bytes, and
 * DecodeResponse reads the access byte at offset 4, the status byte at 5 and a 4-byte float value
 * at 6 from the 12-byte reply.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using System;


namespace Garlavia.Sollerix.HEPI
{
    public class SystemParameterIDValueReportCommand : HEPICommand
    {
        public ushort ParameterID;
        public byte ParameterAccess;
        public byte ParameterStatus;
        public float ParameterValue;

        public SystemParameterIDValueReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x0F;
            ResponseSizeInBytes = 12;
        }

        public override void CompileData() {
            // Set ParameterID before CompileData; it is the whole payload.
            Data = StructToByteArray(ParameterID);
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                ParameterAccess = data[4];
                ParameterStatus = data[5];
                ParameterValue = BitConverter.ToSingle(data, 6);
            }
            catch (Exception ex) {
                // A reply shorter than 10 bytes cannot supply the float at offset 6, so it ends up
                // here and the method returns false.
                ParseError = true;
                ParseErrorDescription = "SystemParameterIDValueReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
