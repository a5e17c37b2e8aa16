using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Generic Command to report the attributes of the firmware used to program a bootload-capable device.
    /// This command-response is used to report the size of the firmware file, the flash page size,
    /// and the device-family/model/code/ui-rev (expressed as a single vallue).
    /// *Note: This command is only supported in a device that is in the deviceload mode.
    /// </summary>
    public class DeviceBootloaderFirmwareAttributesCommand : HEPICommand
    {
        // sent data vars.
        public byte DeviceAddress;
        /// <summary>
        /// Sent as four bytes in host order, following the device address and a zero pad byte.
        /// </summary>
        public UInt32 FileSizeInBytes;

        // response data vars.
        public UInt16 DeviceCodeAndUIRevision;
        public UInt16 ProgramFlashPageSize;
        public UInt16 FlashMemoryAvailableInPages;

        public DeviceBootloaderFirmwareAttributesCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceBootloaderFirmwareAttributes);
            // 12 bytes is three UInt16 reply fields (6 bytes) plus the status-reply overhead of 6
            // bytes.
            this.ResponseSizeInBytes = 12;
        }

        /// <summary>
        /// Payload layout: device address, zero pad byte, then the 32-bit file size. That totals 6
        /// bytes.
        /// </summary>
        public override void CompileData()
        {
            try
            {
                this.Data = new byte[6];
                this.Data[0] = this.DeviceAddress;
                this.Data[1] = 0;
                byte[] arrayFilesSizeInBytes = this.StructToByteArray(this.FileSizeInBytes);
                this.Data[2] = arrayFilesSizeInBytes[0];
                this.Data[3] = arrayFilesSizeInBytes[1];
                this.Data[4] = arrayFilesSizeInBytes[2];
                this.Data[5] = arrayFilesSizeInBytes[3];
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderFirmwareAttributesCommand.CompileData: " + ex.Message;
            }
        }

        /// <summary>
        /// The three UInt16 fields sit back to back from the start of the reply data, at offsets 0,
        /// 2 and 4. A short reply throws and is recorded as a parse error.
        /// </summary>
        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            try
            {
                DeviceCodeAndUIRevision = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData);
                ProgramFlashPageSize = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData + 2);
                FlashMemoryAvailableInPages = BitConverter.ToUInt16(data, HEPIMaster.HEPI_StartData + 4);
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceBootloaderFirmwareAttributesCommand.DecodeResponse: " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
