// Stand-in for the Carbon engine's assertion helpers (Carbon.Core): a failed check throws; and the null test of objects
// and entities (Carbon.Core.Entities).
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;

namespace Carbon.Core
{
    public static class Optimization
    {
        public const MethodImplOptions Inline = MethodImplOptions.AggressiveInlining;
    }

    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message)
        {
        }
    }

    public static class DebugAssert
    {
        public static void IsNotNull(object value)
        {
            if (value == null)
                throw new ArgumentNullException();
        }

        public static void State(bool condition)
        {
            Assert.That(condition);
        }

        public static void State(bool condition, string message)
        {
            Assert.That(condition, message);
        }

        // The call it checks did not fail.
        public static void NonError(bool succeeded)
        {
            Assert.That(succeeded, "The call failed");
        }

        public static void Argument(bool condition)
        {
            if (!condition)
                throw new ArgumentException("Argument check failed");
        }

        // Checks of debug builds.
        public static class Debug
        {
            public static void Assert(bool condition, string message = "Assertion failed")
            {
                Core.Assert.That(condition, message);
            }
        }
    }

    public static class Assert
    {
        public static void That(bool condition)
        {
            if (!condition)
                throw new AssertionException("Assertion failed");
        }

        public static void That(bool condition, string message)
        {
            if (!condition)
                throw new AssertionException(message);
        }

    }

    public static class Argument
    {
        public static void MustNotBeNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        public static void MustNotBeNullEntity<T>(Entity<T> entity, string name)
        {
            if (entity.IsNull)
                throw new ArgumentNullException(name);
        }
    }
}

namespace Carbon.Core.Entities
{
    public static class ObjectExtensions
    {
        // True for null, and for a Unity object that has been destroyed.
        public static bool IsNull(this object value)
        {
            return value == null || (value is UnityEngine.Object unityObject && unityObject == null);
        }

        public static bool IsNull<T>(this Entity<T> entity)
        {
            return entity.IsNull;
        }

        // The GameObject's component of type T, if it has one.
        public static bool TryGet<T>(this UnityEngine.GameObject gameObject, out T component)
        {
            component = gameObject.GetComponent<T>();
            return !component.IsNull();
        }
    }
}
