namespace Garlavia.Sollerix.Zenrator.HLFFParser
{
    /// <summary>
    /// The record type of a log-file packet: the high nibble of its first byte. Header packets
    /// are type 1 and device serial-number records type 11.
    /// </summary>
    public enum RecordTypeEnum : byte
    {
        TimeStamp = 0x2,
        DeviceHeader1 = 0x3,
        DeviceHeader2 = 0x4,
        Data = 0x5,
        User = 0x6,
        System = 0x7
    }
}
