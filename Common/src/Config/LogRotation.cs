using System;
using Garlavia.Sollerix.Zenrator.Config.Util;

namespace Garlavia.Sollerix.Zenrator.Config {
    /// <summary>
    /// How the log database is rotated: DBLogger rotates it once it holds a record count for
    /// OnRecordNum, and never for Never.
    /// </summary>
    public enum LogRotationType {
        OnRecordNum,
        Never
    }

    public class LogRotationSchedule {
        public LogRotationType TypeOfRotation { get; set; }
        public ulong NumRecsToRotateOn { get; set; }
    }

    /// <summary>
    /// Reads the rotation of the log database from the configuration file's appSettings:
    /// "LogRotationType" (a LogRotationType name) and, for OnRecordNum, "LogRotationRecords".
    /// </summary>
    public static class LogRotation {
        public static LogRotationSchedule GetLogRotationSchedule() {
            var schedule = new LogRotationSchedule {
                TypeOfRotation = (LogRotationType)Enum.Parse(typeof(LogRotationType),
                    CnnStringRetreiver.GetKeyValue("LogRotationType"), true)
            };
            if (schedule.TypeOfRotation == LogRotationType.OnRecordNum)
                schedule.NumRecsToRotateOn = ulong.Parse(CnnStringRetreiver.GetKeyValue("LogRotationRecords"));
            return schedule;
        }
    }
}
