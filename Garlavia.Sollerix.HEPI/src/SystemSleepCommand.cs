/*
 * Command 0x03 is sent with no payload to slave address 0 (cast to HEPI_SlaveEnum). DecodeResponse
 * returns false with ParseError set only when the reply is too short to read two bytes at offset
 * 2.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;


namespace Garlavia.Sollerix.HEPI
{
	public class SystemSleepCommand : HEPICommand 
	{
        public SystemSleepCommand() : base((HEPI_SlaveEnum)0)
		{
			this._command = 0x03;
			ResponseSizeInBytes = 6;
		}

        public override bool DecodeResponse(byte[] data)
        {
            bool parseSuccess = true;

            try
            {
                ushort time = BitConverter.ToUInt16(data, 2);
            }
            catch (Exception ex)
            {
                ParseError = true;
                ParseErrorDescription = "SystemSleepCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
