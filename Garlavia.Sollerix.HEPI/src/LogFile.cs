using System;
using System.Collections.Generic;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// A log on the instrument or in a log file: its name, who and where, when it runs, its intervals
    /// and secondary-interval triggers, and its status.
    /// </summary>
    public class LogFile
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string OfficeName { get; set; }
        public string OfficeDetail { get; set; }
        public string LocationName { get; set; }
        public string LocationDetail { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime NextMeasurement { get; set; }
        public uint WarmUpTime { get; set; }
        public uint PrimaryInterval { get; set; }
        public uint SecondaryInterval { get; set; }
        public uint FileSize { get; set; }
        public ushort LogTagIndex { get; set; }
        public byte NumChecks { get; set; }
        public LogStatusEnum Status { get; set; }

        /// <summary>Starts empty, so a log without checks sends none.</summary>
        public List<SecondaryTrigger> SecondaryTriggers { get; set; } = new List<SecondaryTrigger>();

        public string HepiVersion { get; set; }
        public string SerialNumber { get; set; }
        public string SystemName { get; set; }
        public Dictionary<string, string> DeviceSerialNumbers { get; set; }
    }

    public enum LogStatusEnum
    {
        None,
        Scheduled,
        CurrentlyLogging,
        FinishedLogging
    }
}
