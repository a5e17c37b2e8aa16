/*
 * Paged item source contract: report the total count, then fetch slices by start index and count.
 */
namespace DataVirtualization
{
    using System.Collections.Generic;

    public interface IItemsProvider<T>
    {
        int FetchCount();
        IList<T> FetchRange(int startIndex, int count);
    }
}
