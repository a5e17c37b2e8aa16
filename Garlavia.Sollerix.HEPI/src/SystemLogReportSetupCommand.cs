using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Chooses the log content that following SystemLogReportCommands read (command 0x25), and
    /// returns its size. Payload: report type, a zero pad byte, the 2-byte log tag index, then the
    /// start and end times as seconds since 2000 (UTC): 12 bytes. Reply data: the 4-byte content
    /// size.
    /// </summary>
    public class SystemLogReportSetupCommand : HEPICommand
    {
        // TX values
        public byte ReportType;
        public ushort LogTagIndex;
        public DateTime StartTime;
        public DateTime EndTime;

        // RX values
        public uint LogContentSize;

        public SystemLogReportSetupCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x25;
            ResponseSizeInBytes = 10;
        }

        public override void CompileData() {
            Data = new byte[12];
            Data[0] = ReportType;
            Data[1] = 0;
            Array.Copy(StructToByteArray(LogTagIndex), 0, Data, 2, 2);
            Array.Copy(StructToByteArray(Utility.GetTotalSecondsUTCFromLocalDate(StartTime)), 0, Data, 4, 4);
            Array.Copy(StructToByteArray(Utility.GetTotalSecondsUTCFromLocalDate(EndTime)), 0, Data, 8, 4);
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                LogContentSize = BitConverter.ToUInt32(data, 4);
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemLogReportSetupCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
