// Stand-in for the Carbon engine's Collection<T> (Carbon.Core.Collections): a growable array list, walked by an
// enumerator that knows the count or by an iterator. An item set just past its end waits in the spare capacity until the
// count grows over it. The engine's queries over sequences (Carbon.Core.Unity) and its dictionary iterator come with it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Carbon.Core.Collections
{
    public class Collection<T> : ICollection<T>
    {
        private readonly List<T> mItems;
        private T mSpare;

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

        // A collection made for a short while (the stand-in has one allocator).
        public static Collection<T> Construct(Carbon.Simulation.Allocator allocator, int capacity = 0)
        {
            return new Collection<T>(capacity);
        }

        // Setting the count grows the collection with the spare item, then default items, or drops its last ones.
        public int Count
        {
            get { return mItems.Count; }
            set
            {
                if (value < mItems.Count)
                    mItems.RemoveRange(value, mItems.Count - value);
                while (mItems.Count < value)
                {
                    mItems.Add(mSpare);
                    mSpare = default;
                }
            }
        }

        public bool IsEmpty
        {
            get { return mItems.Count == 0; }
        }

        public T this[int index]
        {
            get { return mItems[index]; }
            set
            {
                if (index == mItems.Count)
                    mSpare = value;
                else
                    mItems[index] = value;
            }
        }

        public void Resize(int count) { Count = count; }

        public bool IsReadOnly { get { return false; } }
        public void CopyTo(T[] array, int arrayIndex) { mItems.CopyTo(array, arrayIndex); }

        // Room for more items (an item may be set just past the last one).
        public void CheckSize(int count = 1) { SetCapacityMinimum(mItems.Count + count); }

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

        // Walks the items by index, as the engine's array does: an item set meanwhile is seen.
        public struct Enumerator : IEnumerator<T>
        {
            private readonly List<T> mItems;
            private int mIndex;

            internal Enumerator(List<T> items)
            {
                mItems = items;
                mIndex = -1;
                Count = items.Count;
            }

            public int Count { get; }
            public T Current { get { return mItems[mIndex]; } }
            object IEnumerator.Current { get { return Current; } }

            public bool MoveNext() { return ++mIndex < mItems.Count; }
            public void Reset() { mIndex = -1; }
            public void Dispose() { }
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

namespace Carbon.Core.Collections.Extensions
{
    public static class DictionaryExtensions
    {
        public static IEnumerable<V> ValueIterator<K, V>(this Dictionary<K, V> dictionary)
        {
            return dictionary.Values;
        }
    }
}

namespace Carbon.Core.Unity
{
    // The engine's queries over sequences.
    public static class EnumerableExtensions
    {
        public static IEnumerable<R> SelectNotNull<T, R>(this IEnumerable<T> items, System.Func<T, R> select) where R : class
        {
            foreach (var item in items)
            {
                var selected = select(item);
                if (selected != null)
                    yield return selected;
            }
        }

        public static IEnumerable<R> SelectMany<T, R>(this IEnumerable<T> items, System.Func<T, IEnumerable<R>> select)
        {
            foreach (var item in items)
            {
                foreach (var selected in select(item))
                    yield return selected;
            }
        }

        public static bool NotEmpty<T>(this IEnumerable<T> items)
        {
            foreach (var item in items)
                return true;
            return false;
        }
    }
}
