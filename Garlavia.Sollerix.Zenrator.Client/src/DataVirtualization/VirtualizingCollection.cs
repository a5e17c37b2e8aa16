/*
 * Presents an items provider as a read-only list whose pages are fetched when the indexer first
 * reaches them. _pages and _pageTouchTimes use the same page numbers as keys. RequestPage stamps
 * the touch time and, for an unseen page, adds a null slot before calling LoadPage; CleanUpPages
 * removes stale pages from both dictionaries. LoadCount and LoadPage are the override points: the
 * base versions call the provider inline, while Count's protected setter and PopulatePage let a
 * subclass deliver results later.
 */
namespace DataVirtualization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A read-only list over an items provider that fetches its items a page at a time, when an
    /// index of the page is first read. Pages not read for PageTimeout milliseconds are dropped and
    /// fetched again when needed.
    /// </summary>
    public class VirtualizingCollection<T> : IList<T>, IList where T : class
    {
        /// <summary>
        /// A null value marks a page that has been requested but whose items have not been stored
        /// yet.
        /// </summary>
        private readonly Dictionary<int, IList<T>> _pages = new Dictionary<int, IList<T>>();
        private readonly Dictionary<int, DateTime> _pageTouchTimes = new Dictionary<int, DateTime>();
        /// <summary>
        /// -1 means the count has never been requested, and Count's getter starts the load only in
        /// that state.
        /// </summary>
        private int _count = -1;

        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize, int pageTimeout)
        {
            if (itemsProvider == null)
                throw new ArgumentNullException("itemsProvider");
            ItemsProvider = itemsProvider;
            PageSize = pageSize;
            PageTimeout = pageTimeout;
        }

        public IItemsProvider<T> ItemsProvider { get; private set; }
        public int PageSize { get; private set; }
        /// <summary>Milliseconds.</summary>
        public long PageTimeout { get; private set; }

        public virtual int Count
        {
            get
            {
                // _count is set to 0 before LoadCount is called. A load that delivers later
                // therefore shows a count of 0 until it arrives, and a read during the load
                // doesn't start another load.
                if (_count == -1)
                {
                    _count = 0;
                    LoadCount();
                }
                return _count;
            }
            protected set { _count = value; }
        }

        /// <summary>
        /// The item at the index, or null while its page is still being fetched.
        /// </summary>
        public T this[int index]
        {
            get
            {
                // With PageSize 100, index 175 gives page 1 and offset 75. Since 75 > 50, page 2
                // is also requested if 200 < Count. Index 120 (offset 20) also requests page 0,
                // and an offset of exactly 50 requests no neighbour.
                int page = index / PageSize;
                int offset = index % PageSize;
                RequestPage(page);
                // The neighbouring page is fetched ahead when the index is in its half of the page.
                if (offset > PageSize / 2 && (page + 1) * PageSize < Count)
                    RequestPage(page + 1);
                if (offset < PageSize / 2 && page > 0)
                    RequestPage(page - 1);
                // Runs after the requests, so the pages just touched have fresh times and are
                // kept.
                CleanUpPages();

                IList<T> items;
                // A page still loading, or an offset past the end of a short last page, gives
                // null.
                if (_pages.TryGetValue(page, out items) && items != null && offset < items.Count)
                    return items[offset];
                return null;
            }
            set { throw ReadOnly(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw ReadOnly(); }
        }

        protected virtual void LoadCount()
        {
            Count = ItemsProvider.FetchCount();
        }

        protected virtual void LoadPage(int page)
        {
            PopulatePage(page, FetchPage(page));
        }

        protected IList<T> FetchPage(int page)
        {
            return ItemsProvider.FetchRange(page * PageSize, PageSize);
        }

        protected void PopulatePage(int page, IList<T> items)
        {
            // Only fills a slot that RequestPage created; if the page was dropped in the meantime,
            // the items are discarded.
            if (_pages.ContainsKey(page))
                _pages[page] = items;
        }

        private void RequestPage(int page)
        {
            _pageTouchTimes[page] = DateTime.Now;
            if (!_pages.ContainsKey(page))
            {
                _pages.Add(page, null);
                LoadPage(page);
            }
        }

        private void CleanUpPages()
        {
            // The keys are copied because entries are removed inside the loop, which a live
            // enumeration of the keys does not allow.
            foreach (int page in _pageTouchTimes.Keys.ToList())
            {
                // Page 0 is never dropped. Any other page whose last touch is older than
                // PageTimeout milliseconds is removed from both dictionaries and is fetched again
                // on its next read.
                if (page != 0 && (DateTime.Now - _pageTouchTimes[page]).TotalMilliseconds > PageTimeout)
                {
                    _pages.Remove(page);
                    _pageTouchTimes.Remove(page);
                }
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerating and CopyTo both read through the indexer, so they request every page in
            // turn. With a loader that delivers later, items of pages not yet stored come out as
            // null.
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The index of the item among the pages fetched so far, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            foreach (KeyValuePair<int, IList<T>> page in _pages)
            {
                if (page.Value == null)
                    continue;
                int offset = page.Value.IndexOf(item);
                if (offset >= 0)
                    return page.Key * PageSize + offset;
            }
            return -1;
        }

        int IList.IndexOf(object value) { return IndexOf(value as T); }
        public bool Contains(T item) { return IndexOf(item) >= 0; }
        bool IList.Contains(object value) { return Contains(value as T); }
        public bool IsReadOnly { get { return true; } }
        bool IList.IsFixedSize { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
                array.SetValue(this[i], index + i);
        }

        public void Add(T item) { throw ReadOnly(); }
        int IList.Add(object value) { throw ReadOnly(); }
        public void Insert(int index, T item) { throw ReadOnly(); }
        void IList.Insert(int index, object value) { throw ReadOnly(); }
        public bool Remove(T item) { throw ReadOnly(); }
        void IList.Remove(object value) { throw ReadOnly(); }
        public void RemoveAt(int index) { throw ReadOnly(); }
        public void Clear() { throw ReadOnly(); }

        private static NotSupportedException ReadOnly()
        {
            return new NotSupportedException("The collection is read-only.");
        }
    }
}
