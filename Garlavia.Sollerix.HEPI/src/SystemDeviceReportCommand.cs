using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Lists the devices of the system and their components (command 0x07). Reply data: device
    /// count (1 byte), then per device its address, family, model and component count (1 byte
    /// each), then per component its number, status and diagnostic code (1 byte each).
    /// </summary>
    public class SystemDeviceReportCommand : HEPICommand
    {
        public TSMSystem System;

        public SystemDeviceReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x07;
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 7;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                int dataIndex = 4;

                System = new TSMSystem();
                System.Devices.NumOfDevices = data[dataIndex++];
                System.Devices.SMDevice = new TSMDevice[System.Devices.NumOfDevices];

                for (int i = 0; i < System.Devices.NumOfDevices; i++) {
                    System.Devices.SMDevice[i].DevInfoSys.DevAddress = data[dataIndex++];
                    System.Devices.SMDevice[i].DevInfoSys.DevFamily = data[dataIndex++];
                    System.Devices.SMDevice[i].DevInfoSys.DevModel = data[dataIndex++];

                    // Every device gets a component array, empty when it reports none.
                    System.Devices.SMDevice[i].SMComponent = new TSMComponent[data[dataIndex++]];
                    for (int j = 0; j < System.Devices.SMDevice[i].SMComponent.Length; j++) {
                        System.Devices.SMDevice[i].SMComponent[j].ComponentNumInDevice = data[dataIndex++];
                        System.Devices.SMDevice[i].SMComponent[j].CompStatus = data[dataIndex++];
                        System.Devices.SMDevice[i].SMComponent[j].DiagCode = data[dataIndex++];
                    }
                }

                // The entries must fill the reply data exactly.
                if (dataIndex != data.Length - 2) {
                    throw new Exception("device entries do not match the data length");
                }
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemDeviceReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
