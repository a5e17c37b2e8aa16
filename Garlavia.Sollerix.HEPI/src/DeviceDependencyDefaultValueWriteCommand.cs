/*
 * Writes the default value of one dependency parameter on a device component. CompileData lays out
 * eight bytes: address, component, the 16-bit parameter ID, then the 32-bit float, each multi-byte
 * field in the host byte order StructToByteArray produces. With no DecodeResponse override, the
 * inherited decoder treats a zero status byte at index 1 of the 6-byte reply as success.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response sets the value of the default-dependent parameter.
    /// </summary>
    public class DeviceDependencyDefaultValueWriteCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;
        public UInt16 DependencyParameterID;
        public float DefaultParameterValue;

        public DeviceDependencyDefaultValueWriteCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceDependencyDefaultValueWrite);
            this.ResponseSizeInBytes = 6; // 4 + crc 2. 
        }

        public override void CompileData()
        {
            this.Data = new byte[8];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
            byte[] paramIDArr = this.StructToByteArray(this.DependencyParameterID);
            this.Data[2] = paramIDArr[0];
            this.Data[3] = paramIDArr[1];
            byte[] paramValArr = this.StructToByteArray(this.DefaultParameterValue);
            this.Data[4] = paramValArr[0];
            this.Data[5] = paramValArr[1];
            this.Data[6] = paramValArr[2];
            this.Data[7] = paramValArr[3];
        }
    }
}
