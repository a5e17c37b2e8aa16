using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Command and Response to erase a selected-firmware section of a device that supports bootloading.
    /// *Note: This command is only supported in a device that is in the deviceload mode.
    /// </summary>
    public class DeviceBootloaderFlashEraseCommand : HEPICommand
    {
        // send
        public byte DeviceAddress;

        // response
        public UInt16 TimeToCompleteFlashErase;

        public DeviceBootloaderFlashEraseCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceBootloaderFlashErase);
            // 8 bytes is the 6-byte status reply plus one UInt16 giving the erase time.
            this.ResponseSizeInBytes = 8;
        }

        public override void CompileData()
        {
            try
            {
                // Device address followed by a zero pad byte, so the payload stays 2 bytes.
                this.Data = new byte[2];
                this.Data[0] = this.DeviceAddress;
                this.Data[1] = 0;
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderFlashEraseCommand.CompileData " + ex.Message;
            }
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            try
            {
                // Erase time is a little-endian UInt16 at the start of the reply data.
                TimeToCompleteFlashErase = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData);
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderFlashEraseCommand.DecodeResponse " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
