/*
 * Keeps a private List copy of a source collection and replaces its whole contents each time the
 * source changes. The source's handler takes a snapshot on whatever thread raised the change. It
 * then applies the snapshot directly when already on the dispatcher's thread, and queues it with
 * BeginInvoke otherwise. Apply runs only on the dispatcher thread, so controls bound there see
 * _items change together with the Count, Item[] and Reset notices.
 */
namespace Garlavia.Sollerix.Zenrator.Client.MultiThreadedBinding
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Threading;

    /// <summary>
    /// A read-only view of a collection for binding: it keeps a copy of the source's items and
    /// applies each change of the source on the given dispatcher's thread, so a collection that
    /// other threads change can be bound to a control of that dispatcher.
    /// </summary>
    /// <typeparam name="TCollection">The type of the source collection.</typeparam>
    /// <typeparam name="TItem">The type of the items.</typeparam>
    public class DispatchingCollection<TCollection, TItem> : IList<TItem>, IList, INotifyCollectionChanged, INotifyPropertyChanged
        where TCollection : IEnumerable<TItem>, INotifyCollectionChanged
    {
        private readonly TCollection _source;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Written only by Apply. The constructor fills it before subscribing, so the first change
        /// notice replaces this initial copy.
        /// </summary>
        private readonly List<TItem> _items;

        public DispatchingCollection(TCollection source, Dispatcher dispatcher)
        {
            // The dispatcher is checked through the helper, which requires a reference type.
            // TCollection is not constrained to one, so the source is checked inline instead.
            ArgumentHelper.AssertNotNull(dispatcher, "dispatcher");
            if (source == null)
                throw new ArgumentNullException("source");
            _source = source;
            _dispatcher = dispatcher;
            _items = new List<TItem>(source);
            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The collection this one mirrors.
        /// </summary>
        public TCollection Source
        {
            get { return _source; }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The snapshot is taken on the source's thread, while it still matches the change.
            TItem[] snapshot = _source.ToArray();
            // On the dispatcher thread the snapshot is applied before the source's event returns.
            // Otherwise BeginInvoke queues it, and queued snapshots of equal priority run in
            // order, so the latest change is applied last.
            if (_dispatcher.CheckAccess())
                Apply(snapshot);
            else
                _dispatcher.BeginInvoke(new Action<TItem[]>(Apply), snapshot);
        }

        private void Apply(TItem[] snapshot)
        {
            _items.Clear();
            _items.AddRange(snapshot);
            // Every change, however small, is reported as a Reset, after Count and the indexer
            // have been announced as changed.
            EventHelper.Raise(PropertyChanged, this, new PropertyChangedEventArgs("Count"));
            EventHelper.Raise(PropertyChanged, this, new PropertyChangedEventArgs("Item[]"));
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #region IList<TItem> and IList (read-only)
        public TItem this[int index]
        {
            get { return _items[index]; }
            set { throw ReadOnly(); }
        }

        object IList.this[int index]
        {
            get { return _items[index]; }
            set { throw ReadOnly(); }
        }

        public int Count { get { return _items.Count; } }
        public bool IsReadOnly { get { return true; } }
        bool IList.IsFixedSize { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        /// <summary>
        /// Locks taken on SyncRoot use the inner list's root, not this collection.
        /// </summary>
        object ICollection.SyncRoot { get { return ((ICollection)_items).SyncRoot; } }

        public int IndexOf(TItem item) { return _items.IndexOf(item); }
        /// <summary>
        /// A null value fails the is test, so it gives -1 here even when the list holds a null
        /// item. IList.Contains likewise gives false for null.
        /// </summary>
        int IList.IndexOf(object value) { return value is TItem ? _items.IndexOf((TItem)value) : -1; }
        public bool Contains(TItem item) { return _items.Contains(item); }
        bool IList.Contains(object value) { return value is TItem && _items.Contains((TItem)value); }
        public void CopyTo(TItem[] array, int arrayIndex) { _items.CopyTo(array, arrayIndex); }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public IEnumerator<TItem> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }

        public void Insert(int index, TItem item) { throw ReadOnly(); }
        public void RemoveAt(int index) { throw ReadOnly(); }
        public void Add(TItem item) { throw ReadOnly(); }
        public void Clear() { throw ReadOnly(); }
        public bool Remove(TItem item) { throw ReadOnly(); }
        int IList.Add(object value) { throw ReadOnly(); }
        void IList.Insert(int index, object value) { throw ReadOnly(); }
        void IList.Remove(object value) { throw ReadOnly(); }

        private static NotSupportedException ReadOnly()
        {
            return new NotSupportedException("The collection is read-only; change its source.");
        }
        #endregion
    }
}
