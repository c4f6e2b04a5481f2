// Stand-in for UnityEngine.ScriptableObject (an asset holding data) and Shader (found by name) and its property ids.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    // A shader, found by its name (the stand-in draws nothing, so every name finds one).
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            return Animator.StringToHash(name);
        }
    }
}
