/*
 * Saves the same two captured rows twice into a fresh temporary folder, checks that the second
 * save keeps the first file and takes a numbered name, then reads the first file back with
 * LogFileParser. The rows are handed over newest first, and the read-back shows them stored oldest
 * first. The check covers the log's header values and each parameter's time series. The folder is
 * deleted before the series are compared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>Captured monitoring rows saved as an .hlf log (SaveDataCaptureViewModel), read back by LogFileParser.</summary>
    public class ClientDataCaptureTests {
        public ClientDataCaptureTests() { Client.Ready(); }

        [Fact]
        public void CapturedRowsAreSavedOldestFirstAsADepthProfileLogWithoutOverwriting() {
            // A folder named by a new GUID holds only this test's files, so the listing below sees
            // exactly the two saves.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var t0 = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Local);
            var columns = new List<ParameterViewModel> { new ParameterViewModel(new Parameter { ID = 100 }), new ParameterViewModel(new Parameter { ID = 200 }) };
            // Newest row first, as the capture keeps them; the second column of the newest row has no reading.
            var rows = new List<List<DataPoint>> {
                new List<DataPoint> { DataPoint.CreateDataPoint(t0.AddSeconds(5)), new DataPoint { Value = 2.5f }, new DataPoint() },
                new List<DataPoint> { DataPoint.CreateDataPoint(t0), new DataPoint { Value = 1.5f }, new DataPoint { Value = 6f } } };
            // FileName is given without an extension; the assertions expect ".hlf" to be appended.
            var save = new SaveDataCaptureViewModel { FileName = "Lake", FilePath = dir };

            Assert.True(save.SaveCapturedData(rows, columns, true));
            // The second save of the same name must also succeed, without replacing Lake.hlf.
            Assert.True(save.SaveCapturedData(rows, columns, true));

            // The names are sorted so the check does not depend on the order the file system lists
            // them in.
            Assert.Equal(new[] { "Lake(1).hlf", "Lake.hlf" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            var parser = new LogFileParser();
            parser.OpenLogFile(Path.Combine(dir, "Lake.hlf"));
            // The start time is the older row (t0) and the stop time the newer one (t0 + 5 s),
            // although the newer row comes first in rows.
            Assert.Equal(new object[] { "Lake", (byte)3, t0, t0.AddSeconds(5) },
                         new object[] { parser.GetLogName(), parser.GetLogType(), parser.GetLogStartTime(), parser.GetLogStopTime() });
            Hashtable data = parser.GetAllData();
            // The parser is closed before the folder is deleted, so the log file is not held open.
            parser.CloseLogFile();
            Directory.Delete(dir, true);
            // Each point is shown as "seconds=value"; for parameter 100 the older row gives 00=1.5
            // and the newer gives 05=2.5.
            Func<ushort, string> series = id => string.Join(" ", ((List<TDataPoint>)data[id]).Select(d => d.TimeStamp.ToString("ss") + "=" + d.Value));
            Assert.Equal("00=1.5 05=2.5", series(100));
            // Parameter 200 has only the older reading, because the empty DataPoint of the newer
            // row adds no point.
            Assert.Equal("00=6", series(200));
        }
    }
}
