using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using DataVirtualization;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The log table: its rows, read a page at a time through the virtualizing collection the table binds to, and
    /// its columns, chosen by the log view model (made here without a file, as the screen is not made).
    /// </summary>
    public class ClientLogTableTests {
        class LogTable : LogFileDisplayViewModel {
            LogTable() : base((string)null) { }

            public static ObservableCollection<ParameterViewModel> Columns(params ParameterViewModel[] parameters) {
                var table = (LogTable)FormatterServices.GetUninitializedObject(typeof(LogTable));
                table.AllParameters = new ObservableCollection<ParameterViewModel>(parameters);
                return table.GetTableParameters();
            }
        }

        [Fact]
        public void Columns_WhenNoCategoryIsChosen_AllParametersBesideTheNotes() {
            Client.NewDatabase();
            var temperature = new ParameterViewModel(Parameter.CreateParameter(1, "Temperature", "C", 0, 100));
            var notes = new ParameterViewModel(Parameter.CreateParameter(0, UIStrings.Calibration_Notes, "", 0, 0));
            Assert.Equal(new[] { temperature, notes }, LogTable.Columns(temperature, notes));
            Assert.True(temperature.DisplayOnGrid);
        }

        [Fact]
        public void Rows_ArriveByPage_AfterAReset() {
            var rows = Enumerable.Range(0, 250).Select(i => new List<DataPoint> { DataPoint.CreateDataPoint(System.DateTime.Today.AddMinutes(i)) }).ToList();
            var table = new AsyncVirtualizingCollection<List<DataPoint>>(new LogDataProvider(rows), 100, 10000);
            var reset = new AutoResetEvent(false);
            table.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Reset) reset.Set(); };

            _ = table.Count; // asking for the count starts its load, which may end before the getter returns
            Assert.True(reset.WaitOne(5000));
            Assert.Equal(250, table.Count);
            for (int i = 0; i < 50 && table[220] == null; i++)
                reset.WaitOne(100);
            Assert.Same(rows[220], table[220]);
        }
    }
}
