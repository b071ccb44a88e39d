// Stand-in for the Unity engine's profiler: the server has no profiler window, so samples are only counted.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static int Depth { get; private set; }

        public static void BeginSample(string name) => Depth++;

        public static void EndSample() => Depth--;
    }
}
