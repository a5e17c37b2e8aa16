/*
 * Computes a 32-bit checksum of a byte array one byte at a time, using a 256-entry lookup table
 * that is built once and shared by every instance.
 */
namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// The standard CRC-32 (reflected polynomial 0xEDB88320, initial value and final XOR 0xFFFFFFFF):
    /// "123456789" gives 0xCBF43926.
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] Table = CreateTable();

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint entry = i;
                for (int j = 0; j < 8; j++)
                {
                    // The register shifts right because the polynomial is reflected, so the low
                    // bit leaves first.
                    entry = (entry & 1) != 0 ? (entry >> 1) ^ 0xEDB88320 : entry >> 1;
                }
                table[i] = entry;
            }
            return table;
        }

        public uint ComputeChecksum(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                // The low byte of the register XORed with the input byte selects the table entry.
                crc = (crc >> 8) ^ Table[(crc ^ b) & 0xFF];
            }
            return ~crc;
        }
    }
}
