/*
 * Stores log records in a SQLite file whose path comes from a configured connection string,
 * creating the tLogs and tLogger tables when the file is missing. Initialize must run before
 * WriteLogRecord because it sets the connection string, the rotation threshold, the record count
 * and the name-to-ID cache that every write relies on. Each write opens its own connection, adds
 * an unseen logger name to tLogger, inserts the record, bumps the count and may rotate. Rotation
 * renames the file to a timestamped archive, creates a fresh database and re-adds the cached
 * logger names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using Garlavia.Sollerix.Zenrator.Config;
using Garlavia.Sollerix.Zenrator.Config.Util;
using log4net;
using System.Data.SQLite;

namespace Garlavia.Sollerix.Zenrator.SQLiteLogAppender {
    public static class DBLogger {

        /// <summary>
        /// Runs as one command text on a new file; LogDateTime holds whole seconds since EpochStart
        /// and tLoggerID holds a tLogger.LoggerID value.
        /// </summary>
        private const string _logDbCreateScript = @"pragma encoding=""UTF-16"";                         
            CREATE TABLE [tLogs]
            (
                [LogID] integer PRIMARY KEY NOT NULL,                
                [tLoggerID] integer NOT NULL,
                [Thread] text NOT NULL,
                [LogLevel] integer NOT NULL,
                [LogDateTime] integer NOT NULL,
                [LogMessage] text NOT NULL
                   
            );

            CREATE TABLE [tLogger]
            (
                [LoggerID] integer PRIMARY KEY NOT NULL,                
                [LoggerName] text NOT NULL               
                   
            );";

        /// <summary>
        /// Maps logger names to their tLogger row IDs; it is filled from the database in Initialize
        /// and extended by AddLoggerKey, so known names skip the tLogger insert.
        /// </summary>
        static readonly Dictionary<string, long> _loggerNameToIdMap = new Dictionary<string, long>();

        public static readonly DateTime EpochStart = new DateTime(1970, 1, 1);
        private static readonly ILog Logger = LogManager.GetLogger("DBLogger");

        private static FileInfo logDbFile;
        private static string logDbStr;
        /// <summary>
        /// Record count for the current file, read from max(LogID) and then incremented per write;
        /// compared with rotateSize.
        /// </summary>
        private static ulong numRecords;
        private static ulong rotateSize;

        /// <summary>
        /// Takes the text after "data source" up to the next ';' or the end and trims '=' and
        /// spaces; for example "Data Source=logs\client.db;Version=3" gives "logs\client.db".
        /// </summary>
        public static string FileNameFromCnnString(string cnnString)
        {
            var iStart = cnnString.IndexOf("data source", StringComparison.OrdinalIgnoreCase) + "data source".Length;
            var iEnd = cnnString.IndexOf(';', iStart);
            if (iEnd < 0)
                iEnd = cnnString.Length;

            var fileName = cnnString.Substring(iStart, iEnd - iStart);
            return fileName.Trim('=', ' ');
        }

        public static void Initialize(string logDbPathKey) {
            logDbStr = CnnStringRetreiver.GetConnectionString(logDbPathKey);
            var filename = FileNameFromCnnString(logDbStr);
            
            logDbFile = new FileInfo(filename);
            Logger.DebugFormat("Log worker now online, will write logs to {0}", logDbFile.Name);

            // ensure that the logging dir exists
            Directory.CreateDirectory(Path.GetDirectoryName(logDbFile.FullName));

            // A missing file gets the schema here, so the later queries on tLogs and tLogger find
            // their tables.
            if(logDbFile.Exists == false)
                CreateFreshLogDB();

            LogRotationSchedule logRotSched = LogRotation.GetLogRotationSchedule();

            // For any other rotation type rotateSize is set to the largest value, so RotateLogDB
            // does not rotate on record count.
            if(logRotSched.TypeOfRotation == LogRotationType.OnRecordNum)
                rotateSize =  logRotSched.NumRecsToRotateOn;
            else
                rotateSize = ulong.MaxValue;

            // Order matters: the count and the logger map must be loaded before RotateLogDB, which
            // checks the count and re-adds the cached names to a fresh file.
            SetNumberOfRecords();
            InitializeLoggersMap();
            RotateLogDB();
        }

        private static void InitializeLoggersMap() {
            using(var cnn = new SQLiteConnection(logDbStr)) {
                cnn.Open();
                using(SQLiteCommand command = cnn.CreateCommand()) {
                    command.CommandText = "select LoggerID, LoggerName from tLogger";
                    using(SQLiteDataReader reader = command.ExecuteReader()) {
                        while(reader.Read()) {
                            // LoggerID is an integer primary key, which SQLite returns as a long,
                            // so the casts match the column types.
                            var id = (long)reader["LoggerID"];
                            var loggerName = (string)reader["LoggerName"];
                            _loggerNameToIdMap.Add(loggerName, id);
                        }
                    }}}}

        private static void CreateFreshLogDB() {
            Logger.Debug("Creating new database file");

            using (var cnn = new SQLiteConnection(logDbStr)) {
                cnn.Open();

                using (var command = cnn.CreateCommand()) {
                    command.CommandText = _logDbCreateScript;
                    command.ExecuteNonQuery();
                }
            }
        }

        //rotates the log database
        //NOTE: this implementation does not take into account any
        //      other application attached to this database!
        private static void RotateLogDB() {
            // With any schedule other than OnRecordNum, rotateSize is ulong.MaxValue, so this
            // returns every time.
            if (numRecords < rotateSize)
                return;

            Logger.Debug("Rotating log database");
            // attempt to archive the file, with retries
            var archivePath = Path.Combine(Path.GetDirectoryName(logDbFile.FullName),
                logDbFile.Name + string.Format("_{0}", DateTime.Now.ToString("MMddyyyy_HHmmss")));

            // The archive name is the file name plus "_" and the local time as MMddyyyy_HHmmss,
            // and an existing archive with that name is deleted first. Each IOException waits one
            // second, for up to 10 tries.
            int retryCount;
            for (retryCount = 0; retryCount < 10; retryCount++) {
                try {
                    if (File.Exists(archivePath))
                        File.Delete(archivePath);
                    File.Move(logDbFile.FullName, archivePath);
                }
                catch (IOException e) {
                    Logger.Warn(
                        string.Format("Could not archive log database, will retry {0} more times",
                            (10 - retryCount - 1)), e);
                    Thread.Sleep(1000);
                    continue;
                }
                break; // sucessful rotation
            }

            // All tries failed: the count is reset so the next attempt waits another rotateSize
            // writes instead of retrying on every record.
            if (retryCount >= 10) {
                numRecords = 0;
                return;
            }

            // create a fresh db
            CreateFreshLogDB();

            var cnn = new SQLiteConnection(logDbStr);
            try {
                cnn.Open();

                // Re-inserts every cached logger name into the new file's tLogger table.
                foreach (var loggerName in _loggerNameToIdMap.Keys) {
                    AddLoggerKey(cnn, loggerName);
                }
            }
            finally {
                if (cnn != null) cnn.Dispose();
            }
            // Reads the count from the new, empty file, which gives 0.
            SetNumberOfRecords();
        }

        /// <summary>
        /// Inserts the name, then caches its new row ID only if the name is not yet in the map.
        /// </summary>
        private static void AddLoggerKey(SQLiteConnection cnn, string loggerName) {
            using (var command = cnn.CreateCommand()) {
                        command.CommandText = "insert into tLogger (LoggerName) values (@logName)";
                        command.Parameters.Add("@logName", DbType.String).Value = loggerName;
                        command.ExecuteNonQuery();                       
            }
            if (!_loggerNameToIdMap.ContainsKey(loggerName))
                _loggerNameToIdMap.Add(loggerName, GetLastInsert(cnn));
        }

        /// <summary>
        /// last_insert_rowid() is per connection, so this must be called on the connection that did
        /// the insert.
        /// </summary>
        public static long GetLastInsert(SQLiteConnection cnn) {
            using (var command = cnn.CreateCommand()) {
                command.CommandText = "select last_insert_rowid();";
                command.CommandType = CommandType.Text;

                return (long) command.ExecuteScalar();
            }
        }



        public static void WriteLogRecord(LogMessage loggingEvent) {
            bool addToLoggerLog = false;
            if (!_loggerNameToIdMap.ContainsKey(loggingEvent.LoggerName))
                addToLoggerLog = true;


            using (var cnn = new SQLiteConnection(logDbStr)) {
                try {
                    cnn.Open();
                    if (addToLoggerLog) {
                        AddLoggerKey(cnn, loggingEvent.LoggerName);
                    }
                    // The name is in the map here, either from before or just added by
                    // AddLoggerKey.
                    var loggerId = _loggerNameToIdMap[loggingEvent.LoggerName];
                    using (var command = cnn.CreateCommand()) {
                        command.CommandText = "insert into tLogs (tLoggerID, Thread, LogLevel, LogDateTime, LogMessage) " +
                                              "values (@logID, @logThr, @logLvl, @logDT, @logMsg)";
                        command.Parameters.Add("@logID", DbType.Int64).Value = loggerId;
                        command.Parameters.Add("@logThr", DbType.String).Value = loggingEvent.ThreadName;
                        command.Parameters.Add("@logLvl", DbType.Int32).Value = loggingEvent.LogLevel;
                        command.Parameters.Add("@logDT", DbType.Int64).Value = ConvertToDBTime(loggingEvent.LogTimeStamp);
                        var logMessage = loggingEvent.LogMsg;
                        // The exception text is appended directly after the message with no
                        // separator.
                        if (loggingEvent.Exception != null)
                            logMessage += loggingEvent.Exception.ToString();
                        command.Parameters.Add("@logMsg", DbType.String).Value = logMessage;

                        command.ExecuteNonQuery();
                    }

                }
                catch (SQLiteException e) {
                    Logger.Error("Error writing log entry to log database!", e);
                }
            }

            // Counted after the connection closes, whether or not the insert succeeded, and then
            // the threshold is checked.
            numRecords++;

            RotateLogDB();
        }

        public static long ConvertToDBTime(DateTime timeStamp) {
            // Whole seconds since EpochStart, rounded down: a timestamp 90.9 seconds after it
            // gives 90, and earlier timestamps give negative values.
            var epochTime = Convert.ToInt64(Math.Floor((timeStamp - EpochStart).TotalSeconds));
            return epochTime;
        }
        private static void SetNumberOfRecords() {
            using (var cnn = new SQLiteConnection(logDbStr)) {
                bool conOpened = false;
                // Retries opening every 500 ms with no limit, so Initialize and rotation block
                // until the file can be opened.
                while (!conOpened) {
                    try {
                        cnn.Open();
                        conOpened = true;
                    }
                    catch (SQLiteException e) {
                        Logger.Error("Error retreiving the number of records from the log database", e);
                        Thread.Sleep(500);
                    }
                }
                using (var command = cnn.CreateCommand()) {
                    command.CommandText = "select max(LogID) from tLogs";
                    var res = command.ExecuteScalar();

                    // max(LogID) is NULL on an empty table, which comes back as DBNull and counts
                    // as 0.
                    numRecords = (res == DBNull.Value) ? 0 : Convert.ToUInt64(res);
                }
            }
        }
    }
}
