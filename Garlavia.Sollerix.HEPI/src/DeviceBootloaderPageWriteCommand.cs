using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Command and response to write a page of flash memory to a device that supports bootloading.
    /// *Note: This command is only supported in a device that is in the deviceload mode.
    /// </summary>
    public class DeviceBootloaderPageWriteCommand : HEPICommand
    {
        // send
        public byte DeviceAddress;
        public UInt16 PageToWrite;
        public byte[] PageContents;

        // receive
        /// <summary>
        /// This id xfered is unneeded
        /// </summary>
        public byte DeviceAddressRead;

        /// <summary>
        /// This id xfered is unneeded
        /// </summary>
        public UInt16 PageJustWritten;

        public DeviceBootloaderPageWriteCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceBootloaderPageWrite);
            this.ResponseSizeInBytes = 10;
        }

        public override void CompileData()
        {
            try
            {
                // The payload is a 4-byte prefix of address, pad and page number, followed by the
                // page bytes. A null PageContents throws and is caught as a parse error.
                this.Data = new byte[PageContents.Length + 4];
                this.Data[0] = this.DeviceAddress;
                this.Data[1] = 0;
                byte[] arrayPageToWrite = this.StructToByteArray(this.PageToWrite);
                this.Data[2] = arrayPageToWrite[0];
                this.Data[3] = arrayPageToWrite[1];
                Array.Copy(PageContents, 0, Data, 4, PageContents.Length);
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderPageWriteCommand.CompileData: " + ex.Message;
            }
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            try
            {
                DeviceAddressRead = data[HEPIMaster.HEPI_StartData];
                // The echoed page number comes after the address byte and a pad byte.
                PageJustWritten = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData + 2);
            }
            catch (Exception ex)
            {
                result = false;
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderPageWriteCommand.DecodeResponse: " + ex.Message;
            }
            return result;
        }
    }
}
