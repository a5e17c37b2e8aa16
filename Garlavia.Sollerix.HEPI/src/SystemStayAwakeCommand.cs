/*
 * Command 0x04 sends StayAwakeTime as a 2-byte payload to the given slave address and expects a
 * 6-byte reply.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;



namespace Garlavia.Sollerix.HEPI
{
	public class SystemStayAwakeCommand : HEPICommand
	{
        public ushort StayAwakeTime;

		public SystemStayAwakeCommand(HEPI_SlaveEnum address)
			: base(address)
		{
			this._command = 0x04;
			ResponseSizeInBytes = 6;
		}

        public override void CompileData()
        {
            // Set StayAwakeTime before CompileData; the first two bytes from StructToByteArray
            // form the payload.
            byte[] timeBytes = StructToByteArray(StayAwakeTime);

            Data = new byte[2];
            Data[0] = timeBytes[0];
            Data[1] = timeBytes[1];
        }
    }
}
