/*
 * Command 0x15 reads one service schedule. CompileData sends the 2-byte ServiceID. When GetDataLen
 * reports exactly 20 data bytes, DecodeResponse fills ServiceID, TriggerType, the start and stop
 * times (converted from second counts to local DateTime), Interval and SecOffset from consecutive
 * fields starting at offset 4. Any other data length leaves the fields unchanged but still returns
 * true.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using System;

namespace Garlavia.Sollerix.HEPI
{
    public class SystemServiceScheduleReadCommand : HEPICommand
    {

        public ushort ServiceID;

        public ushort TriggerType;

        public DateTime StartTime;

        public DateTime StopTime;

        public uint Interval;

        public uint SecOffset;


        #region Constructors

        public SystemServiceScheduleReadCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = 0x15;
            // 26 = 20 data bytes plus the 6 framing bytes.
            ResponseSizeInBytes = 26;
        }

        #endregion


        #region Override methods

        public override void CompileData() {
            // Set ServiceID before CompileData; its 2 bytes are the whole payload.
            Data = new byte[2];
            byte[] serviceIDBytes = StructToByteArray(ServiceID);

            Data[0] = serviceIDBytes[0];
            Data[1] = serviceIDBytes[1];
        }



        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                int dataLength = GetDataLen(data);

                // Offsets: ID 4–5, trigger type 6–7, start 8–11, stop 12–15, interval 16–19,
                // second offset 20–23.
                if (dataLength == 20) {
                    int dataIndex = 4;

                    // ServiceID is overwritten with the value from the reply.
                    ServiceID = BitConverter.ToUInt16(data, dataIndex);
                    dataIndex += 2;

                    TriggerType = BitConverter.ToUInt16(data, dataIndex);
                    dataIndex += 2;

                    uint startTime = BitConverter.ToUInt32(data, dataIndex);
                    StartTime = Utility.GetLocalDateFromTotalSecondsUTC(startTime);
                    dataIndex += 4;

                    uint stopTime = BitConverter.ToUInt32(data, dataIndex);
                    StopTime = Utility.GetLocalDateFromTotalSecondsUTC(stopTime);
                    dataIndex += 4;

                    Interval = BitConverter.ToUInt32(data, dataIndex);
                    dataIndex += 4;

                    SecOffset = BitConverter.ToUInt32(data, dataIndex);
                }
            }
            catch (Exception ex) {
                // Only an exception marks a failure; a data length other than 20 does not.
                ParseError = true;
                ParseErrorDescription = "SystemServiceScheduleReadCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }

        #endregion
    }
}
