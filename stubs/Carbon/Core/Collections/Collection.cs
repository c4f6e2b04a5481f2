// Stand-in for the Carbon engine's Collection<T> (Carbon.Core.Collections): a growable array list, walked by an
// enumerator that knows the count or by an iterator.
using System;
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

        public Collection(IEnumerable<T> items)
        {
            mItems = new List<T>(items);
        }

        public Collection(int capacity)
        {
            mItems = new List<T>(capacity);
        }

        public int Capacity
        {
            get { return mItems.Capacity; }
            set { mItems.Capacity = Math.Max(value, mItems.Count); }
        }

        public int Length
        {
            get { return mItems.Count; }
        }

        // The target holds this collection's items, in order, and no others.
        public void CopyTo(Collection<T> target)
        {
            target.mItems.Clear();
            target.mItems.AddRange(mItems);
        }

        public void SetCapacityMinimum(int capacity)
        {
            if (mItems.Capacity < capacity)
                mItems.Capacity = capacity;
        }

        public void AddUninitializedCapacity(int count)
        {
            SetCapacityMinimum(mItems.Count + count);
        }

        public void Append(IEnumerable<T> items)
        {
            mItems.AddRange(items);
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

        public Enumerator GetEnumerator()
        {
            return new Enumerator(mItems);
        }

        // Walks a copy of the items, so that the collection may change meanwhile.
        public Iterator<T> GetIterator(out Iterator<T> iterator)
        {
            return iterator = new Iterator<T>(mItems.ToArray());
        }

        public struct Enumerator : IEnumerator<T>
        {
            private List<T>.Enumerator mEnumerator;

            internal Enumerator(List<T> items)
            {
                mEnumerator = items.GetEnumerator();
                Count = items.Count;
            }

            public int Count { get; }
            public T Current { get { return mEnumerator.Current; } }
            object IEnumerator.Current { get { return Current; } }

            public bool MoveNext() { return mEnumerator.MoveNext(); }
            public void Reset() { }
            public void Dispose() { mEnumerator.Dispose(); }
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

    public struct Iterator<T> : System.IDisposable
    {
        private readonly T[] mItems;
        private int mIndex;

        internal Iterator(T[] items)
        {
            mItems = items;
            mIndex = 0;
        }

        public bool HasCurrent { get { return mIndex < mItems.Length; } }
        public T Current { get { return mItems[mIndex]; } }

        public void MoveNext() { ++mIndex; }
        public void Dispose() { }
    }
}
