// Stand-in for the Carbon engine's keyed collections (Carbon.Core.Collections): SELRENEXHashSet is a hash set that can
// also be read by index; KeyedCollection is the base library's.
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
}

namespace Carbon.Core.Collections
{
    // A list whose items are also found by a key each item gives.
    public abstract class KeyedCollection<TKey, TItem> : System.Collections.ObjectModel.KeyedCollection<TKey, TItem>
    {
    }
}
