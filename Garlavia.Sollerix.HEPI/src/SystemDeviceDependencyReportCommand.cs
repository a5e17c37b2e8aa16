using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Lists the parameters that one device-component depends on and the component that supplies
    /// each (command 0x19; component 255 means the value comes from outside the system). Payload:
    /// device address and component number. Reply data: a 1-byte count, then 3 bytes per
    /// dependency: the 2-byte parameter id and the supplying component number.
    /// </summary>
    public class SystemDeviceDependencyReportCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;

        // RX values
        public THEPIDependencyReport[] DependencyReports;

        public SystemDeviceDependencyReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x19;
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 7;
        }

        public override void CompileData() {
            Data = new byte[2] { DeviceAddress, ComponentNumber };
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = false;

            try {
                int dataIndex = 4;

                byte count = data[dataIndex];
                dataIndex += 1;

                if (count * 3 == GetDataLen(data) - 1) {
                    DependencyReports = new THEPIDependencyReport[count];
                    for (int i = 0; i < count; i++) {
                        DependencyReports[i].ParamID = BitConverter.ToUInt16(data, dataIndex);
                        dataIndex += 2;
                        DependencyReports[i].CompNum = data[dataIndex];
                        dataIndex += 1;
                    }

                    parseSuccess = true;
                }
                else {
                    ParseError = true;
                    ParseErrorDescription = "SystemDeviceDependencyReportCommand.DecodeResponse: count does not match the data length";
                }
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemDeviceDependencyReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
