/*
 * Calls ExportData's non-public static writers by name through reflection. Before each call it
 * builds the state the export dialog leaves behind: a new database, a temporary .hlf written from
 * ClientLogFileTests.WriteLog and parsed, and GlobalSettings.Instance.ExportParameters holding one
 * parameter filled with that log's points. The CSV theory runs one writer in its two text modes
 * and checks the first line, a parameter header and the last row. The XLSX fact opens the output
 * with ClosedXML and checks the sheet names and cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ClosedXML.Excel;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The export of a parsed log (ClientLogFileTests.WriteLog: parameter 0x81F2 "Battery Level", 7.5 then 8.5) by the
    /// client's writers, called as the export dialog calls them once the file name is chosen.
    /// </summary>
    public class ClientExportTests {
        /// <summary>Writes the log, loads its parameter for export as the log view does, runs the writer and returns the log's path.</summary>
        static string Export(string writer, string target, params object[] options) {
            Client.NewDatabase();
            // The log gets a GUID name, so any file name in the output must come from the log's
            // own contents.
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hlf");
            File.WriteAllBytes(log, ClientLogFileTests.WriteLog());
            var parser = new LogFileParser();
            parser.OpenLogFile(log);
            Hashtable data = parser.GetAllData();
            parser.CloseLogFile();
            var parameter = new ParameterViewModel((ushort)0x81F2);
            // The Hashtable keys are boxed ushorts, so the lookup needs the ushort cast; a boxed
            // int 0x81F2 would not match.
            parameter.CreateAllDataPoints((List<TDataPoint>)data[(ushort)0x81F2]);
            GlobalSettings.Instance.ExportParameters = new List<ParameterViewModel> { parameter };
            // The writer is invoked with the log path, the target path, then the options in order.
            // GetMethod gives null for an unknown name, so a misspelled writer fails here.
            typeof(ExportData).GetMethod(writer, BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { log, target }.Concat(options).ToArray());
            File.Delete(log);
            return target;
        }

        [Theory]
        [InlineData(true, "2024/05/01 10:01:00\tNormalData\t\"8.5\"\t1\t\"SN:AB12\"\t\"V3.5\"")]
        [InlineData(false, "01/05/2024\t10:01:00\tNormalData\t8.5\t1\tSN:AB12\tV3.5")]
        public void Csv_AndCsvHydras_MetadataHeaderAndRows(bool unicode, string secondRow) {
            string csv = Export("ExportLogToFile", Path.GetTempFileName(), false, unicode);
            // The file is read back in the encoding its mode uses: UTF-16 for Unicode, ASCII
            // otherwise.
            string[] lines = File.ReadAllLines(csv, unicode ? Encoding.Unicode : Encoding.ASCII);
            File.Delete(csv);
            // "Lake survey.hlf" is stored inside the log, since the temporary log file itself is
            // named by a GUID.
            Assert.Equal("File Name\tLake survey.hlf", lines[0]);
            Assert.Contains(lines, l => l.Contains("\tBattery Level % (Multiparameter Sonde)\t"));
            // Blank trailing lines are skipped and StartsWith ignores any further columns. The
            // Unicode row quotes its text and puts date and time in one column; the other splits
            // them.
            Assert.StartsWith(secondRow, lines.Last(l => l.Length > 0));
        }

        [Fact]
        public void Xlsx_ThreeSheetsWithMetadataInformationAndData() {
            string xlsx = Export("ExportLogToFileXlsx", Path.GetTempFileName() + ".xlsx", false);
            using (var book = new XLWorkbook(xlsx)) {
                Assert.Equal(new[] { "Log Details", "Information", "Data" }, book.Worksheets.Select(s => s.Name));
                IXLWorksheet data = book.Worksheet("Data");
                // Row 1 of column 3 holds the parameter header; rows 2 and 3 hold the log's values
                // in order, 7.5 and then 8.5.
                Assert.Equal(new object[] { "Battery Level % (Multiparameter Sonde)", 7.5, 8.5 },
                    new object[] { data.Cell(1, 3).GetString(), data.Cell(2, 3).GetDouble(), data.Cell(3, 3).GetDouble() });
                Assert.Equal("Lake survey", book.Worksheet("Log Details").Cell(1, 2).GetString());
            }
            // The file is deleted only after the using block has disposed the workbook.
            File.Delete(xlsx);
        }
    }
}
