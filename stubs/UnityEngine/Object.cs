// Stand-in for UnityEngine.Object: the base of every engine object; a destroyed object compares equal to null.
using System;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        internal bool mDestroyed;

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj ? this == obj : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.mDestroyed;
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
                return;
            obj.OnDestroyObject();
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        internal virtual void OnDestroyObject()
        {
            mDestroyed = true;
        }
    }
}
