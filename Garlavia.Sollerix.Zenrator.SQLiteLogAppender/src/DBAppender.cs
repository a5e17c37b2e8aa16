/*
 * Forwards each log4net event to the SQLite log through DBLogger and, when WriteToFileAlways is
 * set, also writes a copy through the inherited FileAppender. DBLogger is set up lazily on the
 * first event, so a static flag gates that one call.
 */
using System;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Config.Util;
using log4net;
using log4net.Appender;
using log4net.Core;
namespace Garlavia.Sollerix.Zenrator.SQLiteLogAppender {
    public sealed class DBAppender : FileAppender {
        /// <summary>
        /// Static, so it is shared by all instances: only the first Append from any appender
        /// initializes DBLogger.
        /// </summary>
        private static bool _firstTime = true;

        public bool WriteToFileAlways { get; set; }

        protected override void Append( LoggingEvent loggingEvent) {
            // Stays empty, so each message text reads as "<> - " followed by the rendered message.
            var resName = string.Empty;        
            var message = new LogMessage {
                LoggerName = loggingEvent.LoggerName,
                LogLevel = loggingEvent.Level.Value,
                LogMsg = string.Format("<{0}> - {1}", resName, loggingEvent.RenderedMessage),
                LogTimeStamp = loggingEvent.TimeStamp,
                ThreadName = loggingEvent.ThreadName
            };

            if (loggingEvent.ExceptionObject != null)
                message.Exception = loggingEvent.ExceptionObject;

            // initialize the DBLogger if not already done
            if(_firstTime) {
                DBLogger.Initialize("ClientLogDB");
                _firstTime = false;
            }

            DBLogger.WriteLogRecord(message);

            if(WriteToFileAlways)
                this.WriteLoggingEventToFile(resName, loggingEvent);
        }

        /// <summary>
        /// Rebuilds the event with the same prefixed message so the file copy matches the database
        /// text; the exception goes in as its string form.
        /// </summary>
        void WriteLoggingEventToFile(string resName, LoggingEvent loggingEvent) {
            LoggingEventData logData = new LoggingEventData();
            logData.Message = string.Format("<{0}> - {1}", resName, loggingEvent.RenderedMessage);
            logData.LoggerName = loggingEvent.LoggerName;
            logData.ThreadName = loggingEvent.ThreadName;
            logData.TimeStamp = loggingEvent.TimeStamp;
            logData.Level = loggingEvent.Level;
            if (loggingEvent.ExceptionObject != null)
                logData.ExceptionString = loggingEvent.ExceptionObject.ToString();
            var modifiedEvent = new LoggingEvent(logData); 
            base.Append(modifiedEvent);
        }
    }
}
