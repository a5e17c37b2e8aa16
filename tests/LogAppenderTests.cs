using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml;
using Garlavia.Sollerix.Zenrator.SQLiteLogAppender;
using log4net;
using log4net.Config;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The log database named by ClientLogDB in tests/App.config (rotation: OnRecordNum, LogRotationRecords).
    /// DBLogger's state is process-wide, so both jobs share one database; each test only relies on its own writes.
    /// </summary>
    public class LogAppenderTests {
        static readonly string CnnString = ConfigurationManager.ConnectionStrings["ClientLogDB"].ConnectionString;
        static readonly int Limit = int.Parse(ConfigurationManager.AppSettings["LogRotationRecords"]);
        static readonly FileInfo LogDb = new FileInfo(DBLogger.FileNameFromCnnString(CnnString));
        static readonly string TextLog = Path.GetFullPath("ClientLogTests.log");
        static readonly string Repo = "LogAppenderTests";

        static LogAppenderTests() {
            foreach (var f in Archives().Concat(new[] { LogDb.FullName }).Where(File.Exists))
                File.Delete(f);
            var xml = new XmlDocument();
            xml.LoadXml(@"<log4net>
                <appender name='Db' type='Garlavia.Sollerix.Zenrator.SQLiteLogAppender.DBAppender, Garlavia.Sollerix.Zenrator.SQLiteLogAppender'>
                  <file value='" + TextLog + @"' /><appendToFile value='false' /><writeToFileAlways value='true' />
                  <layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %logger %message%newline' /></layout>
                </appender>
                <root><level value='DEBUG' /><appender-ref ref='Db' /></root></log4net>");
            XmlConfigurator.Configure(LogManager.CreateRepository(Repo), xml.DocumentElement);
        }

        static string[] Archives() {
            var dir = Path.GetDirectoryName(LogDb.FullName);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir).Where(f => Path.GetFileName(f).StartsWith(LogDb.Name + "_")).ToArray()
                : new string[0];
        }

        /// <summary>The rows of sql, whose @logger, where it has one, is the given logger name.</summary>
        static List<object[]> Query(string cnnString, string sql, string logger = null) {
            var rows = new List<object[]>();
            using (var cnn = new SQLiteConnection(cnnString)) {
                cnn.Open();
                using (var cmd = new SQLiteCommand(sql, cnn)) {
                    if (logger != null)
                        cmd.Parameters.AddWithValue("@logger", logger);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) {
                            var row = new object[r.FieldCount];
                            r.GetValues(row);
                            rows.Add(row);
                        }
                }
            }
            return rows;
        }

        const string LogsOf = "select t.Thread, t.LogLevel, t.LogDateTime, t.LogMessage, t.LogID from tLogs t " +
                              "join tLogger l on l.LoggerID = t.tLoggerID where l.LoggerName = @logger order by t.LogID";

        static long LocalSeconds() => (long)Math.Floor((DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds);

        [Fact]
        public void AppenderWritesEventsIntoLogDatabase() {
            var log = LogManager.GetLogger(Repo, "Sonde.Write");
            var from = LocalSeconds();
            log.Info("sonde connected");
            log.Error("read failed", new InvalidOperationException("no reply"));
            var to = LocalSeconds();

            var rows = Query(CnnString, LogsOf, "Sonde.Write");
            Assert.Equal(2, rows.Count);
            Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(), rows[0][0]);
            Assert.Equal(new object[] { 40000L, "<> - sonde connected" }, new[] { rows[0][1], rows[0][3] });
            Assert.Equal(70000L, rows[1][1]);
            Assert.StartsWith("<> - read failedSystem.InvalidOperationException: no reply", (string)rows[1][3]);
            Assert.All(rows, r => Assert.InRange((long)r[2], from, to));
            // WriteToFileAlways: the text log gets the same prefixed message
            using (var s = new StreamReader(new FileStream(TextLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("INFO Sonde.Write <> - sonde connected", s.ReadToEnd());
        }

        [Fact]
        public void LogDatabaseRotatesAtConfiguredRecordCount() {
            var log = LogManager.GetLogger(Repo, "Sonde.Rotate");
            int n = 0;
            do log.Info("entry " + ++n);
            while (Archives().Length == 0 && n <= Limit);

            var archive = Assert.Single(Archives());
            var archived = Query("Data Source=" + archive, LogsOf, "Sonde.Rotate");
            Assert.Equal("<> - entry " + n, archived.Last()[3]);
            Assert.Equal((long)Limit, archived.Last()[4]);   // rotated once the file held Limit rows
            Assert.Empty(Query(CnnString, "select * from tLogs"));
            Assert.Single(Query(CnnString, "select * from tLogger where LoggerName = @logger", "Sonde.Rotate"));
        }

        [Theory]
        [InlineData(@"Data Source=Logs\ClientLog.db;Version=3", @"Logs\ClientLog.db")]
        [InlineData(@"Version=3; DATA SOURCE = C:\Logs\a.db ;", @"C:\Logs\a.db")]
        [InlineData("data source=a.db", "a.db")]
        public void LogDatabaseFileIsTheConnectionStringsDataSource(string cnnString, string file) {
            Assert.Equal(file, DBLogger.FileNameFromCnnString(cnnString));
        }
    }
}
