/*
 * Command 0x55 checks whether an instrument answers; DecodeResponse stores the first byte of the
 * reply as the responding slave address.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;


namespace Garlavia.Sollerix.HEPI
{
    public class SystemPingCommand : HEPICommand
    {
        public HEPI_SlaveEnum RxSlaveAddress;

        public SystemPingCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x55;
            ResponseSizeInBytes = 6;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            // This read is not inside a try/catch, so an empty reply throws to the caller instead
            // of setting ParseError.
            RxSlaveAddress = (HEPI_SlaveEnum) data[0];

            return parseSuccess;
        }
    }
}
