// Stand-in for UnityEngine.Object: the base of every engine object; a destroyed object compares equal to null.
// Instantiate copies a GameObject with its children and their components' fields, less those not serialized; arrays,
// and the serializable objects in them, are copied into each instance.
using System;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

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
            // This gives the bare name, while Unity adds the type in parentheses.
            return name;
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.mDestroyed;
        }

        /// <summary>
        /// This marks the object destroyed at once, while Unity defers destruction until after the
        /// current frame's update loop.
        /// </summary>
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

        /// <summary>
        /// Only a GameObject can be copied here: any other T fails the cast, while Unity also
        /// copies components and other objects.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Clone((GameObject)(Object)original, null);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Clone(original, parent);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Clone(original, null);
            clone.transform.SetPositionAndRotation(position, rotation);
            return clone;
        }

        // The copy is named as Unity names it: its root gets "(Clone)", its children keep their names.
        private static GameObject Clone(GameObject original, Transform parent, bool isRoot = true)
        {
            var clone = new GameObject(isRoot ? original.name + "(Clone)" : original.name);
            clone.SetActive(false);
            clone.layer = original.layer;
            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            foreach (var component in original.GetComponents<Component>())
            {
                if (component is Transform)
                    continue;
                var copy = clone.AddComponent(component.GetType());
                for (var type = component.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every non-readonly field not marked NonSerialized is copied, private
                        // ones too, and referenced objects are shared. Unity copies only
                        // serialized fields and remaps references inside the copied hierarchy to
                        // the copy.
                        if (!field.IsInitOnly && (field.Attributes & FieldAttributes.NotSerialized) == 0)
                            field.SetValue(copy, CopyArray(field.GetValue(component)));
                    }
                }
                if (component is Behaviour behaviour)
                    ((Behaviour)copy).enabled = behaviour.enabled;
            }
            for (var i = 0; i < original.transform.childCount; ++i)
                Clone(original.transform.GetChild(i).gameObject, clone.transform, false);
            clone.SetActive(original.activeSelf);
            return clone;
        }

        private static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static object CopyArray(object value)
        {
            if (!(value is Array array))
                return value;
            var copy = (Array)array.Clone();
            for (var i = 0; i < copy.Length; ++i)
            {
                var item = copy.GetValue(i);
                if (item != null && !(item is string) && item.GetType().IsSerializable)
                    copy.SetValue(sMemberwiseClone.Invoke(item, null), i);
            }
            return copy;
        }
    }
}
