using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response resets the device-component measurement to the Power-On state.
    /// If the reset type is Factory-Reset, the Service-Restore command may be used to return to the Service state.
    /// The acknowledgement response to the command is provided at the completion of the reset action.
    /// A firmware reset (soft reset) takes up to 5 seconds to complete, a power cycle (hard reset) takes upward of 10 seconds to complete.
    /// </summary>
    public class DeviceResetCommand : HEPICommand
    {
        // TX values
        public ResetEnum ResetType;
        public byte DeviceAddress;

        public DeviceResetCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceReset);
            // The acknowledgement arrives only after the reset finishes, so the caller's wait must
            // cover the reset time.
            this.ResponseSizeInBytes = 6;
        }

        public override void CompileData()
        {
            this.Data = new byte[2];
            this.Data[0] = this.DeviceAddress;
            // The reset type is sent as a single byte, so its enum values must fit in 0 to 255.
            this.Data[1] = (byte)this.ResetType;
        }
    }
}
