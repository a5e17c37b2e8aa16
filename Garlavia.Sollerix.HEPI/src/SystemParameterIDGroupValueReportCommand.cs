/*
 * Command 0x11 reads the current values of a parameter group. DecodeResponse checks that
 * GetDataLen equals the received length minus 6. It then reads a 4-byte timestamp at offset 4 and
 * a 2-byte count at offset 8, followed by one 6-byte record per parameter (access, status, float
 * value) into ParameterValues. It returns true only when the lengths agree and the count fits the
 * data.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using System;


namespace Garlavia.Sollerix.HEPI
{
    public class SystemParameterIDGroupValueReportCommand : HEPICommand
    {
        public THEPISysParamValRep[] ParameterValues;

        public DateTime TimeStamp;

        public ushort ParameterCount;

        public SystemParameterIDGroupValueReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x11;
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 6;
        }

        public override bool DecodeResponse(byte[] data) {
            // Stays false when either length check fails; only an exception sets ParseError.
            bool parseSuccess = false;

            try {
                int dataLength = GetDataLen(data);

                // For example, 2 parameters need 4 + 2 + 12 = 18 data bytes, so the full reply is
                // 24 bytes.
                if ((dataLength >= 3) && (dataLength == data.Length - 6)) {
                    int dataIndex = 4;

                    // Read the time stamp
                    uint totalSeconds = BitConverter.ToUInt32(data, dataIndex);
                    TimeStamp = Utility.GetLocalDateFromTotalSecondsUTC(totalSeconds);
                    dataIndex += 4;

                    // Parameter Count
                    ParameterCount = BitConverter.ToUInt16(data, dataIndex);
                    dataIndex += 2;

                    // Make sure there are enough bytes in the data to unpack 6-bytes for each parameter
                    if (ParameterCount * 6 <= dataLength - 6) {
                        ParameterValues = new THEPISysParamValRep[ParameterCount];

                        for (int i = 0; i < ParameterCount; i++) {
                            // Parameter Access
                            ParameterValues[i].ParamAccess = data[dataIndex];
                            dataIndex += 1;

                            // Parameter Status
                            ParameterValues[i].ParamStatus = data[dataIndex];
                            dataIndex += 1;

                            // Parameter Value
                            ParameterValues[i].ParamVal = BitConverter.ToSingle(data, dataIndex);
                            dataIndex += 4;
                        }

                        parseSuccess = true;
                    }
                }
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemParameterIDGroupValueReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
