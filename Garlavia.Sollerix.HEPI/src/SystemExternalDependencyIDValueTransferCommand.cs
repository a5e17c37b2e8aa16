using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Hands the system the value of one external dependency, a parameter that no device of the
    /// system measures (command 0x13). Payload: access, status, the 2-byte parameter id, then the
    /// 4-byte float value: 8 bytes.
    /// </summary>
    public class SystemExternalDependencyIDValueTransferCommand : HEPICommand
    {
        public HEPI_ParamAccess ParameterAccess;

        public byte ParameterStatus;

        public ushort ParameterID;

        public float ParameterValue;

        public SystemExternalDependencyIDValueTransferCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x13;
            ResponseSizeInBytes = 6;
        }

        public override void CompileData() {
            Data = new byte[8];
            Data[0] = (byte) ParameterAccess;
            Data[1] = ParameterStatus;
            Array.Copy(StructToByteArray(ParameterID), 0, Data, 2, 2);
            Array.Copy(StructToByteArray(ParameterValue), 0, Data, 4, 4);
        }
    }
}
