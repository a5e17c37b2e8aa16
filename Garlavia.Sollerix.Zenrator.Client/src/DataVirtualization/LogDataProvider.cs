namespace DataVirtualization
{
    using System;
    using System.Collections.Generic;
    using Garlavia.Sollerix.Zenrator.Client.Model;

    /// <summary>
    /// Supplies the rows of a log-file table (one list of data points per row) from memory.
    /// </summary>
    public class LogDataProvider : IItemsProvider<List<DataPoint>>
    {
        private readonly List<List<DataPoint>> _rows;

        public LogDataProvider(List<List<DataPoint>> rows)
        {
            _rows = rows;
        }

        public int FetchCount()
        {
            return _rows.Count;
        }

        public IList<List<DataPoint>> FetchRange(int startIndex, int count)
        {
            int available = Math.Max(0, Math.Min(count, _rows.Count - startIndex));
            return _rows.GetRange(startIndex, available);
        }
    }
}
