/*
 * Decodes the feature flag word of a reply into the two booleans of Features; a failed read sets
 * ParseError and returns false.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads which features the instrument offers (command 0x01). Reply data: a 2-byte flag word,
    /// bit 0 = parameters, bit 1 = logging.
    /// </summary>
    public class SystemFeatureCommand : HEPICommand
    {
        private const ushort FEATURE_PARAMETERS = 0x0001;
        private const ushort FEATURE_LOGGING = 0x0002;

        public THEPISystemFeatures Features;

        public SystemFeatureCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x01;
            ResponseSizeInBytes = 8;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                // The flag word is the first two bytes of the reply data, which starts at byte 4.
                ushort flags = BitConverter.ToUInt16(data, 4);
                // Each feature is tested on its own bit: flags 0x0003 set both, 0x0002 sets only
                // Logging, and any other bits are ignored.
                Features.Parameters = (flags & FEATURE_PARAMETERS) != 0;
                Features.Logging = (flags & FEATURE_LOGGING) != 0;
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemFeatureCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
