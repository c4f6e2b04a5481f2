// Stand-in for the Carbon engine's Collection<T> (Carbon.Core.Collections): a growable array list.
using System.Collections;
using System.Collections.Generic;

namespace Carbon.Core.Collections
{
    public class Collection<T> : IEnumerable<T>
    {
        private readonly List<T> mItems;

        public Collection()
        {
            mItems = new List<T>();
        }

        public Collection(int capacity)
        {
            mItems = new List<T>(capacity);
        }

        public static Collection<T> Null
        {
            get { return null; }
        }

        public int Count
        {
            get { return mItems.Count; }
        }

        public bool IsEmpty
        {
            get { return mItems.Count == 0; }
        }

        public T this[int index]
        {
            get { return mItems[index]; }
            set { mItems[index] = value; }
        }

        public void Add(T item)
        {
            mItems.Add(item);
        }

        public void Append(T item)
        {
            mItems.Add(item);
        }

        public void Insert(int index, T item)
        {
            mItems.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return mItems.Remove(item);
        }

        public void EnsureContains(T item)
        {
            if (!mItems.Contains(item))
                mItems.Add(item);
        }

        public bool RemoveByReference(T item)
        {
            var index = mItems.FindIndex(other => ReferenceEquals(other, item));
            if (index < 0)
                return false;
            mItems.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            mItems.RemoveAt(index);
        }

        public bool Contains(T item)
        {
            return mItems.Contains(item);
        }

        public void Clear()
        {
            mItems.Clear();
        }

        public List<T>.Enumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }
}
