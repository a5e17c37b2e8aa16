using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Enables the system's devices again after SystemDeviceDisableCommand (command 0x09). No
    /// payload.
    /// </summary>
    public class SystemDeviceEnableCommand : HEPICommand
    {
        public SystemDeviceEnableCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x09;
            ResponseSizeInBytes = 6;
        }
    }
}
