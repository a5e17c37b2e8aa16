/*
 * Command 0x05 sends BaudRate as a 2-byte payload, always to slave address 0 because the
 * constructor takes no address. DecodeResponse returns false with ParseError set only when two
 * bytes cannot be read at offset 2.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;


using System;

namespace Garlavia.Sollerix.HEPI
{
	public class SystemSetBaudRateCommand : HEPICommand
	{

        /// <summary>
        /// Only the first two bytes that StructToByteArray produces are sent.
        /// </summary>
        public ushort BaudRate;

		/// <summary>
		/// Passes 0 as the slave address; callers cannot choose another.
		/// </summary>
		public SystemSetBaudRateCommand() : base(0)
		{
            this._command = 0x05;
            ResponseSizeInBytes = 6;
		}

        public override void CompileData()
        {
            Data = new byte[2];
            byte[] baudRateBytes = StructToByteArray(BaudRate);
            Data[0] = baudRateBytes[0];
            Data[1] = baudRateBytes[1];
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
                ParseErrorDescription = "SystemSetBaudRateCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
