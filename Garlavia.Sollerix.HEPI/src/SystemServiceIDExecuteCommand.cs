/*
 * Command 0x14 expects an 8-byte reply. DecodeResponse returns true unless two bytes cannot be
 * read at offset 2, in which case it sets ParseError and returns false.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using System;


namespace Garlavia.Sollerix.HEPI
{
	public class SystemServiceIDExecuteCommand : HEPICommand
	{
		public SystemServiceIDExecuteCommand (HEPI_SlaveEnum address)
			: base(address)
		{
			this._command = 0x14;
            // The expected reply is 8 bytes, 2 more than the 6-byte replies of the commands
            // without returned data.
            ResponseSizeInBytes = 8;
		}

        public override bool DecodeResponse(byte[] data)
        {
            bool parseSuccess = true;

            try
            {
                ushort serviceId = BitConverter.ToUInt16(data, 2);
            }
            catch (Exception ex)
            {
                ParseError = true;
                ParseErrorDescription = "SystemServiceIDExecuteCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
	}
}
