/*
 * Command 0x06 is always sent to slave address 0 with no payload. DecodeResponse succeeds unless
 * two bytes cannot be read at offset 2, in which case it sets ParseError and returns false.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;


using System;

namespace Garlavia.Sollerix.HEPI
{
	public class SystemSetDefaultBaudRateCommand : HEPICommand
	{
        public SystemSetDefaultBaudRateCommand() : base(0)
		{
			this._command = 0x06;
			ResponseSizeInBytes = 6;
		}

        public override bool DecodeResponse(byte[] data)
        {
            bool parseSuccess = true;

            try
            {
                ushort timeVal = BitConverter.ToUInt16(data, 2);
            }
            catch (Exception ex)
            {
                ParseError = true;
                ParseErrorDescription = "SystemSetDefaultBaudRateCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
