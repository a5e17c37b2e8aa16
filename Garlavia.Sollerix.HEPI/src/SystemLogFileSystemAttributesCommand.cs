using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads the attributes of the instrument's log file system (command 0x23). Reply data: the
    /// 2-byte size of the largest data buffer one transfer can carry.
    /// </summary>
    public class SystemLogFileSystemAttributesCommand : HEPICommand
    {
        public ushort MaxDataBufferSz;

        public SystemLogFileSystemAttributesCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x23;
            ResponseSizeInBytes = 8;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                MaxDataBufferSz = BitConverter.ToUInt16(data, 4);
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemLogFileSystemAttributesCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
