namespace Garlavia.Sollerix.Zenrator.HLFFParser
{
    /// <summary>
    /// The field ID (byte 1) of a log-file header packet (record type 1), as the log-file writer
    /// puts it. IDs 2-7 are the text fields (user, office name and detail, location name and
    /// detail, log name), 0x0E the system name and serial number, 0x0F the HEPI version.
    /// </summary>
    public enum HLFFFieldIDEnum : byte
    {
        Logfile_Creation = 0x01,
        Log_Start_Time = 0x08,
        Log_End_Time = 0x09,
        Log_Event_Definition = 0x0A,
        Log_Check_Definition = 0x0B,
        Log_Information_Check1 = 0x0C,
        Log_Information_Check2 = 0x0D
    }
}
