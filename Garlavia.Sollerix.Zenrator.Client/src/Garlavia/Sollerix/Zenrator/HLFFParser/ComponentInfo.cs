using System;

namespace Garlavia.Sollerix.Zenrator.HLFFParser
{
    /// <summary>
    /// The device (component) that a logged reading came from, as its entry's device headers
    /// give it.
    /// </summary>
    public class ComponentInfo
    {
        public byte DeviceStatus;
        public byte DeviceFamily;
        public byte DeviceModel;
        public byte DiagCode;
        public string SerialNumber;
        /// <summary>
        /// The firmware version: the major number in bits 7-9, the minor number in bits 0-6.
        /// </summary>
        public ushort CodeRev;
        public DateTime ManufactureDate;

        public byte FirmwareMajor { get { return (byte)((CodeRev & 0x380) >> 7); } }
        public byte FirmwareMinor { get { return (byte)(CodeRev & 0x7F); } }
    }
}
