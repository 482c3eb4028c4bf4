/*
 * List whose adds and removes are held back until Lock applies them, so Count and the indexer see
 * an unchanged set between Lock calls. Lock applies removals first, then additions.
 */
namespace Services
{
    using System.Collections.Generic;

    public class CachedList<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly List<T> _added = new List<T>();
        private readonly List<T> _removed = new List<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(T item)
        {
            // Adding an item that has a pending removal cancels the removal, so Remove(x) then
            // Add(x) before Lock leaves the items unchanged.
            if (!_removed.Remove(item))
            {
                _added.Add(item);
            }
        }

        public void Remove(T item)
        {
            if (!_added.Remove(item))
            {
                _removed.Add(item);
            }
        }

        public void Lock()
        {
            foreach (T item in _removed)
            {
                _items.Remove(item);
            }
            _items.AddRange(_added);
            _removed.Clear();
            _added.Clear();
        }
    }
}
