using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Command to switch a bootload-capable device into its bootloader mode. The device answers
    /// with the milliseconds it needs before the bootloader commands can be used.
    /// </summary>
    public class EnterDeviceBootLoaderCommand : HEPICommand
    {
        // sent data vars.
        public byte DeviceAddress;

        // response data vars.
        public UInt16 MillisecondsToActivate;

        public EnterDeviceBootLoaderCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.EnterDeviceBootLoader);
            // One UInt16 reply field plus the 6 bytes of overhead.
            this.ResponseSizeInBytes = 8;
        }

        public override void CompileData()
        {
            // Device address plus a zero pad byte.
            this.Data = new byte[2]
            {
                this.DeviceAddress,
                0
            };
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            try
            {
                MillisecondsToActivate = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData);
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "EnterDeviceBootLoaderCommand.DecodeResponse: " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
