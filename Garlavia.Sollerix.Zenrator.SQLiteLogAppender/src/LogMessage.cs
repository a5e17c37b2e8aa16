/*
 * Carries one log event's fields from DBAppender to DBLogger; Exception, when set, is appended to
 * the stored message text.
 */
using System;

namespace Garlavia.Sollerix.Zenrator.SQLiteLogAppender {
    [Serializable]
    public class LogMessage {
        public string LoggerName { get; set; }
        public string ThreadName { get; set; }
        public int LogLevel { get; set; }
        public DateTime LogTimeStamp { get; set; }
        public string LogMsg { get; set; }
        public Exception Exception { get; set; }
    }
}
