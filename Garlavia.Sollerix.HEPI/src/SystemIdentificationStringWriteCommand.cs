using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Writes the system's name and serial number (command 0x0B). Payload: two
    /// HEPI_Ascii_Sz-byte text fields, name first, each zero-padded and holding at most
    /// HEPI_Ascii_Sz - 1 bytes so that it stays zero-terminated. SystemIdentificationStringReadCommand
    /// reads the same layout back.
    /// </summary>
    public class SystemIdentificationStringWriteCommand : HEPICommand
    {
        public string SystemName;

        public string SystemSerialNumber;

        public SystemIdentificationStringWriteCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x0B;
            ResponseSizeInBytes = 6;
        }

        public override void CompileData() {
            Data = new byte[HEPIMaster.HEPI_Ascii_Sz * 2];

            byte[] nameBytes = StringToByteArray(SystemName);
            Array.Copy(nameBytes, 0, Data, 0, Math.Min(nameBytes.Length, HEPIMaster.HEPI_Ascii_Sz - 1));

            byte[] serialBytes = StringToByteArray(SystemSerialNumber);
            Array.Copy(serialBytes, 0, Data, HEPIMaster.HEPI_Ascii_Sz, Math.Min(serialBytes.Length, HEPIMaster.HEPI_Ascii_Sz - 1));
        }
    }
}
