using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads the instrument's log setup (command 0x17). The reply data has the layout that
    /// SystemLogSetupWriteCommand sends: a 450-byte block of type, ids, warmup and text fields,
    /// 20 bytes of counts, times, intervals and flags, then 12 bytes per secondary check.
    /// </summary>
    public class SystemLogSetupReadCommand : HEPICommand
    {
        public string UserID;
        public string OfficeName;
        public string OfficeDetail;
        public string LocationName;
        public string LocationDetail;
        public string LogName;

        public uint Warmup;
        public DateTime StartTime;
        public DateTime StopTime;
        public uint PrimaryInterval;
        public uint SecondaryInterval;

        public byte NumChecks;
        public ushort[] LogParamID;
        public ushort[] LogCheck;
        public float[] LogValue1;
        public float[] LogValue2;

        public SystemLogSetupReadCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x17;
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 470 + 6;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = false;

            try {
                // Offsets below are within the data, which starts at byte 4 of the reply.
                const int start = 4;

                Warmup = BitConverter.ToUInt32(data, start + 6);
                UserID = ReadText(data, start + 10, 40);
                OfficeName = ReadText(data, start + 50, 80);
                OfficeDetail = ReadText(data, start + 130, 80);
                LocationName = ReadText(data, start + 210, 80);
                LocationDetail = ReadText(data, start + 290, 80);
                LogName = ReadText(data, start + 370, 80);

                // 450: the 2-byte count of discrete log events, not used here.
                StartTime = Utility.GetLocalDateFromTotalSecondsUTC(BitConverter.ToUInt32(data, start + 452));
                StopTime = Utility.GetLocalDateFromTotalSecondsUTC(BitConverter.ToUInt32(data, start + 456));
                PrimaryInterval = BitConverter.ToUInt32(data, start + 460);
                SecondaryInterval = BitConverter.ToUInt32(data, start + 464);
                // 468: the check configuration flags, not used here.
                NumChecks = data[start + 469];

                if (470 + NumChecks * 12 == GetDataLen(data)) {
                    LogParamID = new ushort[NumChecks];
                    LogCheck = new ushort[NumChecks];
                    LogValue1 = new float[NumChecks];
                    LogValue2 = new float[NumChecks];

                    int dataIndex = start + 470;
                    for (int i = 0; i < NumChecks; i++) {
                        LogParamID[i] = BitConverter.ToUInt16(data, dataIndex);
                        LogCheck[i] = BitConverter.ToUInt16(data, dataIndex + 2);
                        LogValue1[i] = BitConverter.ToSingle(data, dataIndex + 4);
                        LogValue2[i] = BitConverter.ToSingle(data, dataIndex + 8);
                        dataIndex += 12;
                    }

                    parseSuccess = true;
                }
                else {
                    ParseError = true;
                    ParseErrorDescription = "SystemLogSetupReadCommand.DecodeResponse: check count does not match the data length";
                }
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemLogSetupReadCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }

        /// <summary>
        /// Reads one zero-padded text field of the given width.
        /// </summary>
        private string ReadText(byte[] data, int index, int length) {
            byte[] field = new byte[length];
            Array.Copy(data, index, field, 0, length);
            return ByteArrayToString(field);
        }
    }
}
