using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using DataVirtualization;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>The log table's rows, read a page at a time through the virtualizing collection the table binds to.</summary>
    public class ClientLogTableTests {
        [Fact]
        public void Rows_ArriveByPage_AfterAReset() {
            var rows = Enumerable.Range(0, 250).Select(i => new List<DataPoint> { DataPoint.CreateDataPoint(System.DateTime.Today.AddMinutes(i)) }).ToList();
            var table = new AsyncVirtualizingCollection<List<DataPoint>>(new LogDataProvider(rows), 100, 10000);
            var reset = new AutoResetEvent(false);
            table.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Reset) reset.Set(); };

            Assert.Equal(0, table.Count);
            Assert.True(reset.WaitOne(5000));
            Assert.Equal(250, table.Count);
            for (int i = 0; i < 50 && table[220] == null; i++)
                reset.WaitOne(100);
            Assert.Same(rows[220], table[220]);
        }
    }
}
