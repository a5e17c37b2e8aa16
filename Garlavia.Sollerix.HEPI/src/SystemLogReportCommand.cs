using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads a piece of the log content chosen by SystemLogReportSetupCommand (command 0x26).
    /// Payload: the 4-byte offset into the content and the 2-byte count of bytes to read. Reply
    /// data: the content bytes, as many as the device has from that offset, at most the count.
    /// </summary>
    public class SystemLogReportCommand : HEPICommand
    {
        // TX values
        public uint LogOffset;
        public ushort BytesToRead;

        // RX values
        public byte[] LogContent;
        public int DataLength;

        public SystemLogReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x26;
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 6;
        }

        public override void CompileData() {
            Data = new byte[6];
            Array.Copy(StructToByteArray(LogOffset), 0, Data, 0, 4);
            Array.Copy(StructToByteArray(BytesToRead), 0, Data, 4, 2);
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                DataLength = GetDataLen(data);
                LogContent = new byte[DataLength];
                Array.Copy(data, 4, LogContent, 0, DataLength);
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemLogReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
