/*
 * Command 0x02 carries no data, expects a 6-byte reply, and overrides neither CompileData nor
 * DecodeResponse.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    public class SystemResetCommand : HEPICommand
    {
        public SystemResetCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x02;
            ResponseSizeInBytes = 6;
        }
    }
}
