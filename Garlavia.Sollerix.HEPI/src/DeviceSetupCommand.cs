using System;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response writes the inputs of one setup of a device-component. The inputs are
    /// sent as the device report returns them: a UInt16 count, then one 32-bit TValue each.
    /// </summary>
    public class DeviceSetupCommand : HEPICommand
    {
        // TX values: device address, component number, setup number and inputs.
        public TMFM_DS_DevSetup devSetup;

        public DeviceSetupCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceSetup);
            // Only a status is expected back.
            this.ResponseSizeInBytes = 6;
        }

        public override void CompileData()
        {
            TValue[] inputs = this.devSetup.Setup.Inputs ?? new TValue[0];

            // Address, component, setup, UInt16 input count, then 4 bytes per input: 5 + 4n bytes.
            this.Data = new byte[5 + inputs.Length * 4];
            this.Data[0] = this.devSetup.Device.DevInfoSys.DevAddress;
            this.Data[1] = this.devSetup.Component.ComponentNumInDevice;
            this.Data[2] = this.devSetup.Setup.SetupNum;
            Array.Copy(this.StructToByteArray((UInt16)inputs.Length), 0, this.Data, 3, 2);
            for (int ii = 0; ii < inputs.Length; ii++)
            {
                // uintVal carries the bits of whichever view the caller filled.
                Array.Copy(this.StructToByteArray(inputs[ii].uintVal), 0, this.Data, 5 + ii * 4, 4);
            }
        }
    }
}
