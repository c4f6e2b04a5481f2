// Stand-in for UnityEngine.Profiling.Profiler: sample markers, which this stand-in does not record.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name)
        {
        }

        public static void EndSample()
        {
        }
    }
}
