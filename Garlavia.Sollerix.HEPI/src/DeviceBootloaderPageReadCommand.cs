using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Command and Response to read a page of flash memory from a device that supports bootloading.
    /// *Note: This command is only supported in a device that is in the deviceload mode.
    /// </summary>
    public class DeviceBootloaderPageReadCommand : HEPICommand
    {
        // send
        public byte DeviceAddress;
	    public UInt16 PageToRead;
	    /// <summary>
	    /// Must be set before sending, because the expected reply length is derived from it.
	    /// </summary>
	    public int PageSize;

        // receive
        /// <summary>
        /// This id xfered is unneeded
        /// </summary>
        public byte DeviceAddressRead;
        /// <summary>
        /// This id xfered is unneeded
        /// </summary>
        public UInt16 PageRead;

        // contents
        public byte[] PageContents;
    
        public DeviceBootloaderPageReadCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            // ResponseSizeInBytes is not set here, because the override below computes it from
            // PageSize.
            this._command = ((byte)HEPI_CmdId_Enum.DeviceBootloaderPageRead);
        }

        public override void CompileData()
        {
            try
            {
                // Device address, zero pad byte, then the little-endian page number, for 4 bytes
                // in total.
                this.Data = new byte[4];
                this.Data[0] = this.DeviceAddress;
                this.Data[1] = 0;
                byte[] arrayPageToRead = this.StructToByteArray(this.PageToRead);
                this.Data[2] = arrayPageToRead[0];
                this.Data[3] = arrayPageToRead[1];
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderPageReadCommand.CompileData " + ex.Message;
            }
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            try
            {
                DeviceAddressRead = data[HEPIMaster.HEPI_StartData];
                // The page number is read 2 bytes into the data, skipping the address byte and the
                // pad byte that follows it.
                PageRead = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData + 2);
                // The page byte count comes from the reply's own length field minus the 4-byte
                // address and page prefix. A length below 4 goes negative and throws.
                PageContents = new byte[BitConverter.ToUInt16(data, HEPIMaster.HEPI_Len) - 4];
                Array.Copy(data, HEPIMaster.HEPI_StartData + 4, PageContents, 0, PageContents.Length);
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderPageReadCommand.DecodeResponse " + ex.Message;
                result = false;
            }
            return result;
        }

        public override int ResponseSizeInBytes
        {
            // The expected reply is the page bytes plus 10 bytes of overhead. For example, a
            // 256-byte page expects 266 bytes. The setter ignores assignments.
            get { return PageSize + 10; }
            set { }
        }
    }
}
