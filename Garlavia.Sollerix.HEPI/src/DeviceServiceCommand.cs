using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response requests a service action on a device-component.
    /// </summary>
    public class DeviceServiceCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;
        public UInt16 ServiceID;

        public DeviceServiceCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceService);
            // Only a status is expected back.
            this.ResponseSizeInBytes = 6; // 4 + crc 2. 
        }

        public override void CompileData()
        {
            this.Data = new byte[4]
            {
                this.DeviceAddress,
                this.ComponentNumber,
                0, //*padding*
                0  //*padding*
            };

            // write the ServiceID over the two padding bytes.
            byte[] arrayParameterID = this.StructToByteArray(this.ServiceID);
            // here's the UInt16
            Array.Copy(arrayParameterID, 0, this.Data, 2, 2);
        }
    }
}
