using System;
using System.Collections;
using System.Collections.Generic;

namespace VisualApplicationFramework.Controls.Virtualization
{
    /// <summary>
    /// A read-only list of the provider's rows. The count is taken once; a row is fetched with
    /// its page the first time the grid asks for it, and the page is kept.
    /// </summary>
    internal class VirtualizingCollection<T> : IList
    {
        private readonly IItemsProvider<T> _provider;
        private readonly int _pageSize;
        private readonly Dictionary<int, IList<T>> _pages = new Dictionary<int, IList<T>>();

        public VirtualizingCollection(IItemsProvider<T> provider, int pageSize)
        {
            _provider = provider;
            _pageSize = pageSize;
            Count = provider.FetchCount();
        }

        public int Count { get; }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// A row missing from its page (removed after the count) reads as null.
        /// </summary>
        public object this[int index]
        {
            get
            {
                int pageIndex = index / _pageSize;
                if (!_pages.TryGetValue(pageIndex, out IList<T> page))
                {
                    page = _provider.FetchRange(pageIndex * _pageSize, _pageSize) ?? new List<T>();
                    _pages[pageIndex] = page;
                }

                // A provider whose filter asks for all rows returns them all, from the first,
                // whatever page is asked: then the row's place in the page is its index.
                int offset = page.Count > _pageSize ? index : index - pageIndex * _pageSize;
                return offset < page.Count ? (object)page[offset] : null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The position among the loaded rows, or -1 when the row's page is not loaded.
        /// </summary>
        public int IndexOf(object value)
        {
            if (value is T row)
            {
                foreach (var page in _pages)
                {
                    int i = page.Value.IndexOf(row);
                    if (i >= 0)
                    {
                        return page.Value.Count > _pageSize ? i : page.Key * _pageSize + i;
                    }
                }
            }
            return -1;
        }

        public bool Contains(object value)
        {
            return IndexOf(value) >= 0;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        public void CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        public int Add(object value)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
    }
}
