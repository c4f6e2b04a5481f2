// Stand-in for the Carbon engine's hash sets (Carbon.Core.Collections): SELRENEXHashSet is a hash set that can also
// be read by index.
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
