// Stand-in for the Carbon engine's keyed collections (Carbon.Core.Collections): SELRENEXHashSet is a hash set that can
// also be read by index; BBIHashSet one that is also walked by an iterator; KeyedCollection is the base library's.
using System.Collections.Generic;
using System.Linq;

namespace Carbon.Core.Collections
{
    public class SELRENEXHashSet<T> : HashSet<T>
    {
        public T this[uint index]
        {
            get { return this.ElementAt((int)index); }
        }
    }

    public class BBIHashSet<T> : HashSet<T>
    {
        public Iterator<T> GetIterator(out Iterator<T> iterator)
        {
            return iterator = new Iterator<T>(this.ToArray());
        }
    }
}

namespace Carbon.Core.Collections
{
    // A list whose items are also found by a key each item gives.
    public abstract class KeyedCollection<TKey, TItem> : System.Collections.ObjectModel.KeyedCollection<TKey, TItem>
    {
    }
}
