using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response stores a device-component calibration together with the operator identifier and comment.
    /// </summary>
    public class DeviceCalibrationStoreCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;
        public byte CalibrationNumber;
        public byte UserFailDiagnostic;
        public string UserID;
        public string UserComment;

        public DeviceCalibrationStoreCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibrationStore);
            this.ResponseSizeInBytes = 6; // 4 + crc 2. 
        }

        public override void CompileData()
        {
            // need ot compile the UserID and UserComment arrays.

            // Note: A string is maintained as a null terminated whitespace padded buffer of 'nn' size. Always save room for the Null terminated string.
            int idBufSize = HEPIMaster.HEPI_CalOpIdent;

            // Note: A string is maintained as a null terminated whitespace padded buffer of 'nn' size. Always save room for the Null terminated string.
            int cmntBufSize = HEPIMaster.HEPI_CalOpComment;

            // allocate for the computation.
            int totalSize = 4 + idBufSize + cmntBufSize;
            // Identifier and comment occupy fixed-width slots after the 4 header bytes. Unused
            // bytes stay zero, which terminates the text.
            this.Data = new byte[totalSize]; // 4+40+80
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
            this.Data[2] = this.CalibrationNumber;
            this.Data[3] = this.UserFailDiagnostic;

            // get the bytes from the ID and then copy it too a buffer of the proper length
            byte[] stringBuffer = this.StringToByteArray(this.UserID);

            // Text that fits is copied whole. Longer text is cut to one less than the slot size,
            // so at least one zero byte always remains as a terminator.
            int length = (stringBuffer.Length < idBufSize) ? stringBuffer.Length : (int)idBufSize - 1;

            int ii = HEPIMaster.HEPI_StartData;

            for (int jj = 0; jj < length; jj++)
            {
                this.Data[ii] = stringBuffer[jj];
                ++ii;
            }

            // get the bytes from the user comment
            stringBuffer = StringToByteArray(UserComment);
            // Same limit for the comment. Truncation is by byte count, so a multi-byte UTF-8
            // character can be split at the cut.
            length = (stringBuffer.Length < cmntBufSize) ? stringBuffer.Length : (int)cmntBufSize - 1;
            // The comment slot starts right after the full identifier slot, whatever the
            // identifier's actual length.
            ii = (int)(HEPIMaster.HEPI_StartData + idBufSize);

            for (int jj = 0; jj < length; jj++)
            {
                this.Data[ii] = stringBuffer[jj];
                ++ii;
            }
        }
    }
}
