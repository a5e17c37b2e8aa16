/*
 * Orders lists of data points by the timestamp of each list's first element. Null or empty lists
 * sort before all others, and two such lists compare as equal.
 */
using System;
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class DataPointListTimestampComparer : IComparer<List<DataPoint>>
    {
        public int Compare(List<DataPoint> x, List<DataPoint> y)
        {
            if (x == null || x.Count == 0)
            {
                if (y == null || y.Count == 0)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (y == null || y.Count == 0)
            {
                return 1;
            }

            // Both first elements must have a timestamp, since a null TimeStamp makes Value throw
            // InvalidOperationException.
            return x[0].TimeStamp.Value.CompareTo(y[0].TimeStamp.Value);
        }
    }
}
