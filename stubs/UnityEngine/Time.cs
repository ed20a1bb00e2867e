// Stand-in for UnityEngine.Time: the clock that PlayerLoop advances once a frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }

        public static float realtimeSinceStartup { get { return (float)System.Environment.TickCount64 / 1000f; } }
    }
}
