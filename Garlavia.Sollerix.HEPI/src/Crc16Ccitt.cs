using System;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// CRC-16/CCITT (polynomial 0x1021, most significant bit first, no final XOR), table driven.
    /// With InitialCrcValue.Zeros this is the XMODEM variant: "123456789" gives 0x31C3.
    /// </summary>
    public class Crc16Ccitt
    {
        public enum InitialCrcValue { Zeros, NonZero1 = 0xFFFF, NonZero2 = 0x1D0F }

        private const ushort Poly = 0x1021;
        private readonly ushort[] _table = new ushort[256];
        private readonly ushort _initialValue;

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            _initialValue = (ushort)initialValue;
            for (int i = 0; i < _table.Length; i++)
            {
                ushort value = 0;
                ushort temp = (ushort)(i << 8);
                for (int j = 0; j < 8; j++)
                {
                    value = ((value ^ temp) & 0x8000) != 0 ? (ushort)((value << 1) ^ Poly) : (ushort)(value << 1);
                    temp <<= 1;
                }
                _table[i] = value;
            }
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = _initialValue;
            for (int i = 0; i < bytes.Length; i++)
            {
                crc = (ushort)((crc << 8) ^ _table[(crc >> 8) ^ bytes[i]]);
            }
            return crc;
        }

        /// <summary>The checksum in host byte order (low byte first on little-endian machines).</summary>
        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }
    }
}
