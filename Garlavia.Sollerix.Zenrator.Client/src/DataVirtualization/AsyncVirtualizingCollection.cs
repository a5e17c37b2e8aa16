/*
 * Runs the base collection's count and page fetches on thread-pool threads instead of inline. Each
 * fetch queues its work, then posts the result back through the SynchronizationContext captured at
 * construction. There the result is stored, IsLoading is cleared and a Reset is raised, so bound
 * controls read the count and the items again.
 */
namespace DataVirtualization
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// A virtualizing collection that fetches its count and pages on a worker thread. Until they
    /// arrive it reports a count of 0 and null items; when one arrives it raises a reset on the
    /// thread that created the collection, so a bound list reads it again.
    /// </summary>
    public class AsyncVirtualizingCollection<T> : VirtualizingCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged where T : class
    {
        private readonly SynchronizationContext _synchronizationContext;
        private bool _isLoading;

        public AsyncVirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize, int pageTimeout)
            : base(itemsProvider, pageSize, pageTimeout)
        {
            // Captured on the constructing thread. It is null when that thread has no context,
            // such as a plain worker thread, and then results are applied on the pool thread that
            // fetched them.
            _synchronizationContext = SynchronizationContext.Current;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (value == _isLoading)
                    return;
                _isLoading = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("IsLoading"));
            }
        }

        protected override void LoadCount()
        {
            // The count reads 0 while the fetch runs. The base getter has already moved _count off
            // -1, so reads during the fetch don't start another one.
            Count = 0;
            IsLoading = true;
            ThreadPool.QueueUserWorkItem(state =>
            {
                int count = ItemsProvider.FetchCount();
                OnCreatorThread(() =>
                {
                    Count = count;
                    Loaded();
                });
            });
        }

        protected override void LoadPage(int page)
        {
            IsLoading = true;
            ThreadPool.QueueUserWorkItem(state =>
            {
                IList<T> items = FetchPage(page);
                OnCreatorThread(() =>
                {
                    // PopulatePage stores the items only if the page's slot still exists, so a
                    // page that CleanUpPages dropped during the fetch is not brought back by a
                    // late result.
                    PopulatePage(page, items);
                    Loaded();
                });
            });
        }

        private void Loaded()
        {
            IsLoading = false;
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnCreatorThread(System.Action action)
        {
            if (_synchronizationContext == null)
                action();
            else
                _synchronizationContext.Post(state => action(), null);
        }
    }
}
