using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads the values of the group set up by SystemDeviceParameterGroupSetupCommand (command
    /// 0x0D). Reply data: a 2-byte count, then 6 bytes per parameter: access, status and a 4-byte
    /// float, in the order of the setup.
    /// </summary>
    public class SystemDeviceParameterGroupValueReportCommand : HEPICommand
    {
        public THEPISysParamValRep[] ParameterValueList;

        public ushort ParameterCount;

        public SystemDeviceParameterGroupValueReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x0D;
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 8;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = false;

            try {
                int dataLength = GetDataLen(data);
                int dataIndex = 4;

                ParameterCount = BitConverter.ToUInt16(data, dataIndex);
                dataIndex += 2;

                // Each parameter takes 6 bytes after the 2-byte count.
                if (ParameterCount * 6 == dataLength - 2) {
                    ParameterValueList = new THEPISysParamValRep[ParameterCount];

                    for (int i = 0; i < ParameterCount; i++) {
                        ParameterValueList[i].ParamAccess = data[dataIndex];
                        dataIndex += 1;

                        ParameterValueList[i].ParamStatus = data[dataIndex];
                        dataIndex += 1;

                        ParameterValueList[i].ParamVal = BitConverter.ToSingle(data, dataIndex);
                        dataIndex += 4;
                    }

                    parseSuccess = true;
                }
                else {
                    ParseError = true;
                    ParseErrorDescription = "SystemDeviceParameterGroupValueReportCommand.DecodeResponse: parameter count does not match the data length";
                }
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemDeviceParameterGroupValueReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
