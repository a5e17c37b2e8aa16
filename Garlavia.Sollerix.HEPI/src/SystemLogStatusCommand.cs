/*
 * Command 0x24 reads an instrument's log status. DecodeResponse skips a 4-byte prefix, then reads
 * three 4-byte second counts at offsets 4, 8 and 12, converting each to a local DateTime for
 * StartDate, EndDate and NextLog, and takes Interval from the byte at offset 16. A reply too short
 * for these reads is caught, sets ParseError and returns false.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    public class SystemLogStatusCommand : HEPICommand
    {
        public DateTime StartDate;

        public DateTime EndDate;

        public DateTime NextLog;

        public byte Interval;


        #region Constructors

        public SystemLogStatusCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x24;
            // The expected reply is 20 bytes; the decoded fields run from offset 4 through offset
            // 17.
            ResponseSizeInBytes = 20;
        }

        #endregion


        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                int dataIndex = 4; // Skip the HEPI prefix

                // The counts are converted by Utility.GetLocalDateFromTotalSecondsUTC, the inverse
                // of the conversion used when writing a log setup.
                uint startDate = BitConverter.ToUInt32(data, dataIndex);
                StartDate = Utility.GetLocalDateFromTotalSecondsUTC(startDate);
                dataIndex += 4;

                uint stopDate = BitConverter.ToUInt32(data, dataIndex);
                EndDate = Utility.GetLocalDateFromTotalSecondsUTC(stopDate);
                dataIndex += 4;

                uint nextLogDate = BitConverter.ToUInt32(data, dataIndex);
                NextLog = Utility.GetLocalDateFromTotalSecondsUTC(nextLogDate);
                dataIndex += 4;

                // Log sync interval
                Interval = data[dataIndex];
                dataIndex += 1;

                // is checking enabled
                byte logChecks = data[dataIndex];
                dataIndex += 1;
            }
            catch (Exception ex) {
                // Fields assigned before the failing read keep their new values.
                ParseError = true;
                ParseErrorDescription = "SystemLogStatusCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
