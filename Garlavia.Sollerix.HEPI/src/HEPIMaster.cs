namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Fixed sizes and offsets of the HEPI frame and of its fixed-width fields.
    /// </summary>
    public static class HEPIMaster
    {
        /// <summary>Offset of the little-endian data length (bytes 2-3).</summary>
        public const int HEPI_Len = 2;
        /// <summary>Offset of the first data byte.</summary>
        public const int HEPI_StartData = 4;
        /// <summary>Size of a frame without data: address, command/status, length (2), CRC (2).</summary>
        public const int HEPI_NoData_Sz = 6;
        /// <summary>Width of an ASCII field such as a serial number.</summary>
        public const int HEPI_Ascii_Sz = 20;
        /// <summary>Width of the calibration operator identifier.</summary>
        public const int HEPI_CalOpIdent = 40;
        /// <summary>Width of the calibration operator comment.</summary>
        public const int HEPI_CalOpComment = 80;
        public const int HEPI_MaxCalInputs = 4;
        public const int HEPI_MaxCalResults = 6;
    }
}
