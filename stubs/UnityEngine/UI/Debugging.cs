// Stand-in for the Unity engine (UnityEngine): QualitySettings, Profiler, no rendering.
using System;

namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level = 3;

        public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Math.Clamp(index, 0, names.Length - 1);
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
        public static uint GetTotalReservedMemory() { return (uint)Math.Min(GC.GetGCMemoryInfo().HeapSizeBytes, uint.MaxValue); }
        /// <summary>
        /// Always 0 here; Unity reports the object's native memory size in bytes.
        /// </summary>
        public static int GetRuntimeMemorySize(Object o) { return 0; }
    }
}
