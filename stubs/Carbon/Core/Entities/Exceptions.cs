// Stand-in for the Carbon engine's entity manager exception (Carbon.Core.Entities): an entity id out of its
// manager's range.
using System;

namespace Carbon.Core.Entities
{
    public class ManagerOutOfBoundsException : Exception
    {
        public ManagerOutOfBoundsException(string message) : base(message)
        {
        }
    }
}
