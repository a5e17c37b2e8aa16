using System;
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Sends a group of parameters, each named by its id and the device and component that
    /// measure it (command 0x0C). Payload: a 2-byte count, then 4 bytes per parameter: the id, the
    /// device address and the component number. SystemDeviceParameterGroupValueReportCommand reads
    /// the values back in this order.
    /// </summary>
    public class SystemDeviceParameterGroupSetupCommand : HEPICommand
    {
        public List<ParameterItem> ParameterIDList;

        public SystemDeviceParameterGroupSetupCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x0C;
            ResponseSizeInBytes = 6;
        }

        public override void CompileData() {
            try {
                Data = new byte[ParameterIDList.Count * 4 + 2];
                Array.Copy(StructToByteArray((ushort) ParameterIDList.Count), 0, Data, 0, 2);

                int dataIndex = 2;
                foreach (ParameterItem item in ParameterIDList) {
                    Array.Copy(StructToByteArray(item.ParamID), 0, Data, dataIndex, 2);
                    Data[dataIndex + 2] = item.DevAddress;
                    Data[dataIndex + 3] = item.CompNum;
                    dataIndex += 4;
                }
            }
            catch (Exception ex) {
                // A null list ends up here and leaves Data unset.
                ParseError = true;
                ParseErrorDescription = "SystemDeviceParameterGroupSetupCommand.CompileData: " + ex.Message;
            }
        }
    }
}
