using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Disables the system's devices (command 0x08), e.g. while a log file is fetched. No payload;
    /// SystemDeviceEnableCommand undoes it.
    /// </summary>
    public class SystemDeviceDisableCommand : HEPICommand
    {
        public SystemDeviceDisableCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x08;
            ResponseSizeInBytes = 6;
        }
    }
}
