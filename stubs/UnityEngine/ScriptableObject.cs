// Stand-in for UnityEngine.ScriptableObject (an asset holding data) and Shader's property ids.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public static class Shader
    {
        public static int PropertyToID(string name)
        {
            return Animator.StringToHash(name);
        }
    }
}
