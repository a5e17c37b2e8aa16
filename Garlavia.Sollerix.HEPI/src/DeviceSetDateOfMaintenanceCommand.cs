using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response sets a device's date of maintenance and its maintenance interval,
    /// the two values that the device report returns as DevDateOfMaintenance and
    /// DevMaintenanceInterval.
    /// </summary>
    public class DeviceSetDateOfMaintenanceCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public DateTime MaintenanceDate;
        public UInt32 MaintenanceInterval;

        public DeviceSetDateOfMaintenanceCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceSetDateOfMaintenance);
            // Only a status is expected back.
            this.ResponseSizeInBytes = 6;
        }

        public override void CompileData()
        {
            // Address, zero pad byte, the date as seconds since 2000 (UTC), then the interval: 10
            // bytes.
            this.Data = new byte[10];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = 0;
            byte[] dateArr = this.StructToByteArray(Utility.GetTotalSecondsUTCFromLocalDate(this.MaintenanceDate));
            Array.Copy(dateArr, 0, this.Data, 2, 4);
            byte[] intervalArr = this.StructToByteArray(this.MaintenanceInterval);
            Array.Copy(intervalArr, 0, this.Data, 6, 4);
        }
    }
}
