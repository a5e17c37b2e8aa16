/*
 * Command 0x16 writes one service schedule. CompileData packs ServiceID, TriggerType, start and
 * stop times (converted to second counts), Interval and SecOffset into a fixed 20-byte payload.
 * This is the same field order that SystemServiceScheduleReadCommand decodes after its 4-byte
 * prefix. DecodeResponse reports success unless GetDataLen throws.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    public class SystemServiceScheduleWriteCommand : HEPICommand
    {

        public ushort ServiceID;

        public ushort TriggerType;

        public DateTime StartTime;

        public DateTime StopTime;

        public uint Interval;

        public uint SecOffset;


        #region Constructors

        public SystemServiceScheduleWriteCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            _command = 0x16;
            ResponseSizeInBytes = 6;
        }

        #endregion


        #region Override methods

        public override void CompileData() {
            // Layout: bytes 0–1 ID, 2–3 trigger type, 4–7 start, 8–11 stop, 12–15 interval, 16–19
            // second offset.
            Data = new byte[20];

            byte[] serviceIDBytes = StructToByteArray(ServiceID);
            Data[0] = serviceIDBytes[0];
            Data[1] = serviceIDBytes[1];

            byte[] trigTypeBytes = StructToByteArray(TriggerType);
            Data[2] = trigTypeBytes[0];
            Data[3] = trigTypeBytes[1];

            // Times go through Utility.GetTotalSecondsUTCFromLocalDate, the counterpart of the
            // GetLocalDateFromTotalSecondsUTC call the read command uses on the same fields.
            uint startTime = Utility.GetTotalSecondsUTCFromLocalDate(StartTime);
            byte[] startTimeBytes = StructToByteArray(startTime);
            Data[4] = startTimeBytes[0];
            Data[5] = startTimeBytes[1];
            Data[6] = startTimeBytes[2];
            Data[7] = startTimeBytes[3];

            uint stopTime = Utility.GetTotalSecondsUTCFromLocalDate(StopTime);
            byte[] stopTimeBytes = StructToByteArray(stopTime);
            Data[8] = stopTimeBytes[0];
            Data[9] = stopTimeBytes[1];
            Data[10] = stopTimeBytes[2];
            Data[11] = stopTimeBytes[3];

            // Interval and SecOffset are already uint, so they are copied without conversion.
            byte[] intervalBytes = StructToByteArray(Interval);
            Data[12] = intervalBytes[0];
            Data[13] = intervalBytes[1];
            Data[14] = intervalBytes[2];
            Data[15] = intervalBytes[3];

            byte[] secOffsetBytes = StructToByteArray(SecOffset);
            Data[16] = secOffsetBytes[0];
            Data[17] = secOffsetBytes[1];
            Data[18] = secOffsetBytes[2];
            Data[19] = secOffsetBytes[3];
        }

 

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                int dataLength = GetDataLen(data);
            }
            catch (Exception ex)
            {
                // Failure is signalled only through ParseError and the false return; the reply
                // contents are not stored.
                ParseError = true;
                ParseErrorDescription = "SystemServiceScheduleWriteCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }

        #endregion
    }
}
