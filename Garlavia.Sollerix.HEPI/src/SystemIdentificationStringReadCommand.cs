using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads the system's name and serial number (command 0x0A). The reply data is the layout that
    /// SystemIdentificationStringWriteCommand sends: name, then serial number, each a zero-padded
    /// HEPI_Ascii_Sz-byte field.
    /// </summary>
    public class SystemIdentificationStringReadCommand : HEPICommand
    {
        public string SystemName;

        public string SystemSerialNumber;

        public SystemIdentificationStringReadCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x0A;
            ResponseSizeInBytes = HEPIMaster.HEPI_NoData_Sz + HEPIMaster.HEPI_Ascii_Sz * 2;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                byte[] field = new byte[HEPIMaster.HEPI_Ascii_Sz];

                Array.Copy(data, HEPIMaster.HEPI_StartData, field, 0, HEPIMaster.HEPI_Ascii_Sz);
                SystemName = ByteArrayToString(field);

                Array.Copy(data, HEPIMaster.HEPI_StartData + HEPIMaster.HEPI_Ascii_Sz, field, 0, HEPIMaster.HEPI_Ascii_Sz);
                SystemSerialNumber = ByteArrayToString(field);
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemIdentificationStringReadCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
